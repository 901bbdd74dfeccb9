namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Error body of a failed request.
    /// </summary>
    public class ErrorResponse
    {
        public int errorCode;
        public string userMessage;
    }
}
