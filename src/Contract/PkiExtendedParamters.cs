namespace IXVEVO.OBRANO.Contract
{
    /// <summary>
    /// A setting that a provider needs in CertificateEnrollData.ExtendedParams.
    /// </summary>
    public class PkiExtendedParamters
    {
        public string Name { get; set; }

        public PkiParamDataType PkiParamterDataType { get; set; }
    }

    public enum PkiParamDataType
    {
        String,
        Email
    }

    public enum AuthenticationType
    {
        MutualSSL
    }
}
