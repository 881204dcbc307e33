namespace IXVEVO.OBRANO.Contract.Exception
{
    /// <summary>
    /// The connection to the PKI web service could not be made.
    /// </summary>
    public class WebServiceConnectionException : System.Exception
    {
        public WebServiceConnectionException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
