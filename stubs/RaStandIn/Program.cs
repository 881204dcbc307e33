// Stand-in for the OpenTrust PKI registration authority (RA), used by the tests and the example
// only; not the product. Over HTTPS it asks for a TLS client certificate issued by its own CA,
// serves the one SOAP operation that the provider calls, enroll, and signs each PKCS#10 request
// with that CA. Settings: --urls (where it listens) and --PkiDir (what stubs/setup.sh made).
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using Microsoft.AspNetCore.Server.Kestrel.Https;

XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
XNamespace ra = "http://www.opentrust.com/OpenTrust/PKI/Connector/RA/SOAP/2.3";
XNamespace msg = "http://www.opentrust.com/OpenTrust/XML/Message/1.2";

var builder = WebApplication.CreateBuilder(args);
string pki = builder.Configuration["PkiDir"] ?? "pki";
var ca = X509Certificate2.CreateFromPemFile(Path.Combine(pki, "ca.crt"), Path.Combine(pki, "ca.key"));
var server = X509Certificate2.CreateFromPemFile(Path.Combine(pki, "server.crt"), Path.Combine(pki, "server.key"));

builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureHttpsDefaults(https =>
{
    https.ServerCertificate = server;
    https.ClientCertificateMode = ClientCertificateMode.RequireCertificate;
    https.ClientCertificateValidation = (client, _, _) =>
    {
        using var chain = new X509Chain();
        chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
        chain.ChainPolicy.CustomTrustStore.Add(ca);
        chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
        return chain.Build(client);
    };
}));

var app = builder.Build();

app.MapPost("/{**path}", async (HttpContext http) =>
{
    if (http.Request.Headers["SOAPAction"].ToString().Trim('"') != ra.NamespaceName + "/enroll")
        return Reply(Fault("Unsupported SOAPAction"), StatusCodes.Status500InternalServerError);

    var envelope = await XDocument.LoadAsync(http.Request.Body, LoadOptions.None, http.RequestAborted);
    var items = envelope.Descendants(msg + "Message").Elements(msg + "Array").Elements(msg + "Item").ToList();
    string? profile = Find(items, "0")?.Element(msg + "Value")?.Value;
    var fields = (Find(items, "1")?.Element(msg + "HashTable")?.Elements(msg + "Item") ?? [])
        .ToDictionary(item => (string)item.Attribute("key")!, item => item.Element(msg + "Value")?.Value ?? "");
    try
    {
        string pem = Issue(profile, fields).ExportCertificatePem();
        return Reply(new XElement(ra + "enrollResponse", new XElement(ra + "OutputParameter",
            new XElement(msg + "Message", new XElement(msg + "Array",
                new XElement(msg + "Item", new XAttribute("key", "0"), new XElement(msg + "Value", pem)))))));
    }
    catch (Exception e) when (e is CryptographicException or ArgumentException or FormatException or KeyNotFoundException)
    {
        return Reply(Fault("Enrollment refused: " + e.Message), StatusCodes.Status500InternalServerError);
    }
});

app.Run();

// The subject is the common name sent, the key is the request's, the alternative names are the
// DNS and IP items sent; the request's own subject and extensions are not copied.
X509Certificate2 Issue(string? profile, Dictionary<string, string> fields)
{
    if (string.IsNullOrEmpty(profile))
        throw new ArgumentException("no profile");
    // Loading checks the request's own signature.
    var csr = CertificateRequest.LoadSigningRequestPem(fields["pkcs10"], HashAlgorithmName.SHA256);
    var subject = new X500DistinguishedNameBuilder();
    subject.AddCommonName(fields["commonName1"]);
    var request = new CertificateRequest(subject.Build(), csr.PublicKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

    var altNames = new SubjectAlternativeNameBuilder();
    bool anyAltName = false;
    if (fields.TryGetValue("subjectAltNameDNS1", out string? dns))
    {
        altNames.AddDnsName(dns);
        anyAltName = true;
    }
    if (fields.TryGetValue("subjectAltNameIP1", out string? ip))
    {
        altNames.AddIpAddress(IPAddress.Parse(ip));
        anyAltName = true;
    }
    if (anyAltName)
        request.CertificateExtensions.Add(altNames.Build());

    byte[] serial = RandomNumberGenerator.GetBytes(16);
    serial[0] &= 0x7F;
    // The certificate's validity stays inside the CA's.
    var now = DateTimeOffset.UtcNow;
    var notBefore = now.AddMinutes(-5) > ca.NotBefore ? now.AddMinutes(-5) : new DateTimeOffset(ca.NotBefore);
    var notAfter = now.AddYears(1) < ca.NotAfter ? now.AddYears(1) : new DateTimeOffset(ca.NotAfter);
    return request.Create(ca, notBefore, notAfter, serial);
}

XElement? Find(IEnumerable<XElement> items, string key) => items.FirstOrDefault(item => (string?)item.Attribute("key") == key);

XElement Fault(string reason) =>
    new(soap + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", reason));

IResult Reply(XElement body, int status = StatusCodes.Status200OK) =>
    Results.Text(new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", soap.NamespaceName),
        new XElement(soap + "Body", body)).ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8", statusCode: status);
