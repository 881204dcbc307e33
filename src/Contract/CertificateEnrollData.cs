using System.Collections.Generic;

namespace IXVEVO.OBRANO.Contract
{
    /// <summary>
    /// One enrollment request handed to a provider: the provider's settings and the CSR.
    /// </summary>
    public class CertificateEnrollData
    {
        public string ClientRequestId { get; set; }

        public Dictionary<string, string> ExtendedParams { get; set; }

        public PkiCsrParameters PkiCsrParameters { get; set; }
    }

    public class PkiCsrParameters
    {
        public string CommonName { get; set; }

        /// <summary>
        /// The PKCS#10 request in PEM.
        /// </summary>
        public string CsrString { get; set; }

        public List<SubjectAlternativeName> SubjectAlternativeNames { get; set; }
    }

    public class SubjectAlternativeName
    {
        public SubjectAlternativeNameType Type { get; set; }

        public string Name { get; set; }
    }

    public enum SubjectAlternativeNameType
    {
        DNSName,
        IPAddress,
        UPN
    }
}
