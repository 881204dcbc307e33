namespace IXVEVO.OBRANO.Contract.Exception
{
    /// <summary>
    /// A setting that the provider needs is missing or empty.
    /// </summary>
    public class ParametersNotAvalibleException : System.Exception
    {
        public ParametersNotAvalibleException(string message) : base(message)
        {
        }
    }
}
