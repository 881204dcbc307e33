namespace IXVEVO.OBRANO.Contract.Exception
{
    /// <summary>
    /// The PKI refused the enrollment, or the enrollment failed on the way.
    /// </summary>
    public class CertificateEnrollFaultException : System.Exception
    {
        public CertificateEnrollFaultException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
