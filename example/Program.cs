/*
 * Runs one enrollment from the command line. It reads the CSR file and the common name, prints
 * what the provider reports of itself, and turns each further argument into an alternative name or
 * a setting in ExtendedParams. It then prints Enroll's result as PEM. The exit code is 2 for bad
 * arguments, 1 for any exception from Enroll and 0 for success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.OBRANO.Contract;
using log4net;
using log4net.Config;

namespace IXVEVO.OBRANO.Example
{
    /// <summary>
    /// Does the host program's part: creates the provider, shows what it reports of itself and
    /// enrolls one CSR with the settings and alternative names given on the command line.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Keys match case-sensitively, so "DNS:host" is not an alternative name; since it also has
        /// no '=', it is rejected as a bad argument.
        /// </summary>
        private static readonly Dictionary<string, SubjectAlternativeNameType> AltNameTypes = new Dictionary<string, SubjectAlternativeNameType>
        {
            ["dns"] = SubjectAlternativeNameType.DNSName,
            ["ip"] = SubjectAlternativeNameType.IPAddress,
            ["upn"] = SubjectAlternativeNameType.UPN
        };

        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: OpenTrustExample.exe CSR_FILE COMMON_NAME [Setting=Value ...] [dns:NAME ...] [ip:ADDRESS ...] [upn:NAME ...]");
                return 2;
            }

            // Gives log4net's root logger a console appender before Initialize, so whatever the
            // provider logs through the logger it is given shows on the console.
            BasicConfigurator.Configure();
            OpenTrustEnroll provider = new OpenTrustEnroll();
            provider.Initialize(LogManager.GetLogger(typeof(Program)));

            IPkiProviderInfo info = provider;
            Console.WriteLine("Provider: " + info.PkiProviderName);
            Console.WriteLine("Authentication: " + info.PKIAuthenticationType);
            Console.WriteLine("Can generate CSR: " + info.CanGenerateCsr);
            foreach (PkiExtendedParamters parameter in info.ExtendedParameters)
            {
                Console.WriteLine("Setting: " + parameter.Name + " (" + parameter.PkiParamterDataType + ")");
            }

            CertificateEnrollData data = new CertificateEnrollData
            {
                ClientRequestId = Guid.NewGuid().ToString(),
                ExtendedParams = new Dictionary<string, string>(),
                PkiCsrParameters = new PkiCsrParameters
                {
                    CsrString = File.ReadAllText(args[0]),
                    CommonName = args[1],
                    SubjectAlternativeNames = new List<SubjectAlternativeName>()
                }
            };
            foreach (string arg in args.Skip(2))
            {
                // Both splits keep everything after the first separator. For example, "Note=a:b"
                // splits on ':' into "Note=a" and "b"; "Note=a" is no alternative-name key, so the
                // argument falls through to the setting Note with value "a:b".
                string[] altName = arg.Split(new[] { ':' }, 2);
                string[] setting = arg.Split(new[] { '=' }, 2);
                // The alternative-name prefix is tested first, so "dns:a=b" becomes the DNS name
                // "a=b". A setting name given twice keeps its last value.
                if (AltNameTypes.TryGetValue(altName[0], out SubjectAlternativeNameType type) && altName.Length == 2)
                {
                    data.PkiCsrParameters.SubjectAlternativeNames.Add(new SubjectAlternativeName { Type = type, Name = altName[1] });
                }
                else if (setting.Length == 2)
                {
                    data.ExtendedParams[setting[0]] = setting[1];
                }
                else
                {
                    Console.Error.WriteLine("neither Setting=Value nor dns:, ip: or upn: NAME: " + arg);
                    return 2;
                }
            }

            try
            {
                CertificateEnrollResult result = provider.Enroll(data);
                Console.WriteLine("Status: " + result.Status);
                Console.WriteLine("Provider: " + result.PkiProviderName);
                // SignedCertString is base64 without markers, so the markers are added here to
                // print it as PEM.
                Console.WriteLine("-----BEGIN CERTIFICATE-----\n" + result.SignedCertString + "\n-----END CERTIFICATE-----");
                return 0;
            }
            catch (Exception e)
            {
                // Only the exception's type name and message are printed, so the type name is what
                // tells a missing setting apart from a refused enrollment.
                Console.WriteLine(e.GetType().Name + ": " + e.Message);
                return 1;
            }
        }
    }
}
