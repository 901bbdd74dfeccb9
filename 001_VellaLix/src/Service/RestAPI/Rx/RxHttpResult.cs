using VellaLix.Module.RestAPI;

namespace VellaLix.Service.RestAPI.Rx
{
    /// <summary>
    /// The result of a request: its code and, on failure, the body the server sent.
    /// </summary>
    public class RxHttpResult
    {
        public RestAPIResults Code { get; set; }

        public string ErrorDataBuf { get; set; }

        public bool IsNoError()
        {
            return Code == RestAPIResults.NoError;
        }
    }
}
