namespace IXVEVO.OBRANO.Contract.Exception
{
    /// <summary>
    /// The PKI did not answer in time.
    /// </summary>
    public class RequestTimedOutException : System.Exception
    {
        public RequestTimedOutException(bool canRetry, string message, System.Exception innerException) : base(message, innerException)
        {
            CanRetry = canRetry;
        }

        public bool CanRetry { get; }
    }
}
