/*
 * Exercises OpenTrustEnroll through the interfaces the host uses: what it reports of itself, the
 * settings it rejects and, against the RA, the certificate and alternative names it gets back.
 * Each test gets a fresh provider wired to its own log4net repository, so log assertions see only
 * that test's events. Request builds a fully valid request that each test then breaks in one
 * place. AltNames reads the returned certificate's subjectAltName bytes to check what reached the
 * RA.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using IXVEVO.OBRANO.Contract;
using IXVEVO.OBRANO.Contract.Exception;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository;
using Xunit;

namespace IXVEVO.OBRANO.Tests
{
    /// <summary>
    /// Drives the provider as the host does. The tests that reach the RA need the stand-in that
    /// stubs/with-ra.sh starts; it names its address and its CA in OPENTRUST_RA_URL and OPENTRUST_RA_CA.
    /// </summary>
    public class OpenTrustEnrollTests
    {
        private readonly OpenTrustEnroll provider = new OpenTrustEnroll();
        private readonly MemoryAppender log = new MemoryAppender();

        public OpenTrustEnrollTests()
        {
            // A GUID name makes a new repository for every test instance, since log4net refuses to
            // create a second repository under an existing name; the MemoryAppender then collects
            // what the provider logs.
            ILoggerRepository repository = LogManager.CreateRepository(Guid.NewGuid().ToString());
            BasicConfigurator.Configure(repository, log);
            provider.Initialize(LogManager.GetLogger(repository.Name, "OpenTrust"));
        }

        private static CertificateEnrollData Request(string commonName, params SubjectAlternativeName[] altNames)
        {
            // Fills all five settings the provider reports, with the endpoint taken from
            // OPENTRUST_RA_URL, and reads request.csr from the test assembly's directory, so a
            // test that changes one value fails only because of that value.
            return new CertificateEnrollData
            {
                ClientRequestId = Guid.NewGuid().ToString(),
                ExtendedParams = new Dictionary<string, string>
                {
                    ["ClientCertificateSubjectName"] = "opentrust-ra-client",
                    ["ProfileName"] = "server",
                    ["Endpoint"] = Environment.GetEnvironmentVariable("OPENTRUST_RA_URL"),
                    ["ContactEmail"] = "pki@example.com",
                    ["Zone"] = "internal"
                },
                PkiCsrParameters = new PkiCsrParameters
                {
                    CommonName = commonName,
                    CsrString = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "request.csr")),
                    SubjectAlternativeNames = altNames.ToList()
                }
            };
        }

        private static SubjectAlternativeName AltName(SubjectAlternativeNameType type, string name)
        {
            return new SubjectAlternativeName { Type = type, Name = name };
        }

        /// <summary>
        /// The subjectAltName entries of the returned certificate as "DNS:name" and "IP:address",
        /// read from the DER.
        /// </summary>
        private static List<string> AltNames(CertificateEnrollResult result)
        {
            List<string> names = new List<string>();
            X509Extension extension = new X509Certificate2(Convert.FromBase64String(result.SignedCertString)).Extensions["2.5.29.17"];
            byte[] der = extension == null ? new byte[2] : extension.RawData;
            // RawData is a SEQUENCE header (tag and one length byte) followed by entries of tag,
            // one length byte and value, so each length must be under 128. For 30 05 82 03 61 70
            // 70: i starts at 2, reads tag 0x82 and length 3, takes "app", then steps to 2 + 2 + 3
            // = 7, the end.
            for (int i = 2; i < der.Length; i += 2 + der[i + 1])
            {
                byte[] value = der.Skip(i + 2).Take(der[i + 1]).ToArray();
                // Tag 0x82 is a dNSName; every other tag is read as an iPAddress, whose raw bytes
                // IPAddress turns back into text.
                names.Add(der[i] == 0x82 ? "DNS:" + Encoding.ASCII.GetString(value) : "IP:" + new IPAddress(value));
            }
            return names;
        }

        [Fact]
        public void ProviderInfo_NamesOpenTrustMutualSslAndTheSettingsItNeeds()
        {
            IPkiProviderInfo info = provider;

            Assert.Equal("OpenTrust", info.PkiProviderName);
            Assert.Equal(AuthenticationType.MutualSSL, info.PKIAuthenticationType);
            Assert.False(info.CanGenerateCsr);
            // Assert.Equal compares the sequences in order, so the provider must list exactly
            // these settings, with these types, in this order.
            Assert.Equal(
                new[] { "ClientCertificateSubjectName:String", "ProfileName:String", "Endpoint:String", "ContactEmail:Email", "Zone:String" },
                info.ExtendedParameters.Select(p => p.Name + ":" + p.PkiParamterDataType));
        }

        [Fact]
        public void Enroll_WithAnyRequiredSettingEmpty_ThrowsParametersNotAvalibleNamingIt()
        {
            // Each pass builds a fresh request, so only one setting is empty at a time, and the
            // message must end with that setting's name.
            foreach (PkiExtendedParamters setting in provider.ExtendedParameters)
            {
                CertificateEnrollData data = Request("app.example.com");
                data.ExtendedParams[setting.Name] = "";

                ParametersNotAvalibleException e = Assert.Throws<ParametersNotAvalibleException>(() => provider.Enroll(data));
                Assert.EndsWith("Parameter Name: " + setting.Name, e.Message);
            }
        }

        [Fact]
        public void Enroll_WithEndpointNotAUri_ThrowsUriFormatExceptionAndLogsItToTheHostsLogger()
        {
            CertificateEnrollData data = Request("app.example.com");
            data.ExtendedParams["Endpoint"] = "not a uri";

            Assert.Throws<UriFormatException>(() => provider.Enroll(data));
            // Shows that the provider logs through the logger handed to Initialize, since the
            // event lands in this test's MemoryAppender.
            Assert.Contains(log.GetEvents(), e => e.RenderedMessage.StartsWith("Invalid Uri"));
        }

        [Fact]
        public void Enroll_WithAClientCertificateNotInTheStore_ThrowsCertificateEnrollFault()
        {
            CertificateEnrollData data = Request("app.example.com");
            data.ExtendedParams["ClientCertificateSubjectName"] = "no-such-ra-client";

            // The failure is expected wrapped, with the subject name that was sought in the inner
            // exception's message.
            CertificateEnrollFaultException e = Assert.Throws<CertificateEnrollFaultException>(() => provider.Enroll(data));
            Assert.Contains("no-such-ra-client", e.InnerException.Message);
        }

        [Fact]
        public void Enroll_ReturnsTheCertificateTheRaIssuedForTheCommonName()
        {
            CertificateEnrollData data = Request("app.example.com");

            CertificateEnrollResult result = provider.Enroll(data);

            Assert.Equal(EnrollmentStatus.Success, result.Status);
            Assert.Equal("OpenTrust", result.PkiProviderName);
            Assert.Equal(data.ClientRequestId, result.ClientRequestId);
            Assert.DoesNotContain("-----", result.SignedCertString);
            X509Certificate2 certificate = new X509Certificate2(Convert.FromBase64String(result.SignedCertString));
            Assert.Equal("CN=app.example.com", certificate.Subject);
            // The chain uses the machine's default trust with no custom root, so this passes only
            // where the CA in OPENTRUST_RA_CA is trusted by the system; the chain's last element
            // must then be that CA.
            X509Chain chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            Assert.True(chain.Build(certificate));
            X509Certificate2 ca = new X509Certificate2(Environment.GetEnvironmentVariable("OPENTRUST_RA_CA"));
            Assert.Equal(ca.Thumbprint, chain.ChainElements[chain.ChainElements.Count - 1].Certificate.Thumbprint);
        }

        [Fact]
        public void Enroll_SendsTheDottedElseTheBareDnsNameAndTheFirstIpButNoUpn()
        {
            // Expects the dotted DNS name even though it is listed second, only the first of the
            // two IP addresses, and no UPN.
            CertificateEnrollResult all = provider.Enroll(Request("app.example.com",
                AltName(SubjectAlternativeNameType.DNSName, "app"),
                AltName(SubjectAlternativeNameType.DNSName, "app.example.com"),
                AltName(SubjectAlternativeNameType.IPAddress, "192.0.2.10"),
                AltName(SubjectAlternativeNameType.IPAddress, "192.0.2.11"),
                AltName(SubjectAlternativeNameType.UPN, "app@example.com")));
            CertificateEnrollResult bare = provider.Enroll(Request("app", AltName(SubjectAlternativeNameType.DNSName, "app")));
            CertificateEnrollResult upnOnly = provider.Enroll(Request("app", AltName(SubjectAlternativeNameType.UPN, "app@example.com")));

            Assert.Equal(new[] { "DNS:app.example.com", "IP:192.0.2.10" }, AltNames(all));
            Assert.Equal(new[] { "DNS:app" }, AltNames(bare));
            Assert.Empty(AltNames(upnOnly));
        }

        [Fact]
        public void Enroll_WithACsrTheRaRejects_ThrowsCertificateEnrollFault()
        {
            CertificateEnrollData data = Request("app.example.com");
            // The text has PEM framing but is no valid request, so the RA refuses it and the
            // provider must wrap the SOAP fault it receives.
            data.PkiCsrParameters.CsrString = "-----BEGIN CERTIFICATE REQUEST-----\nbm90IGEgcmVxdWVzdA==\n-----END CERTIFICATE REQUEST-----";

            CertificateEnrollFaultException e = Assert.Throws<CertificateEnrollFaultException>(() => provider.Enroll(data));
            Assert.IsAssignableFrom<System.ServiceModel.FaultException>(e.InnerException);
        }
    }
}
