using log4net;

namespace IXVEVO.OBRANO.Contract
{
    /// <summary>
    /// The contract through which the host program drives a PKI provider plug-in.
    /// </summary>
    public interface IPkiProvider
    {
        void Initialize(ILog logger);

        CertificateEnrollResult Enroll(CertificateEnrollData certData);
    }
}
