namespace IXVEVO.OBRANO.Contract
{
    /// <summary>
    /// The outcome of an enrollment, for the request it was made for.
    /// </summary>
    public class CertificateEnrollResult
    {
        public CertificateEnrollResult(string clientRequestId)
        {
            ClientRequestId = clientRequestId;
        }

        public string ClientRequestId { get; }

        public string PkiProviderName { get; set; }

        public EnrollmentStatus Status { get; set; }

        /// <summary>
        /// The signed certificate, base64 without PEM markers.
        /// </summary>
        public string SignedCertString { get; set; }
    }

    public enum EnrollmentStatus
    {
        Success
    }
}
