/*
 * Plain data: a response with status and error fields that nests a body of three strings.
 */
namespace VellaLix.Module.RestAPI
{
    public class MidarelAnswerRespBody
    {
        public string messgae;
        public string version;
        public string url;
    }
    public class MidarelAnswerUrlResponse
    {
        public int status;
        public int errorCode;
        public string errorMessage;
        /// <summary>
        /// Null until assigned, since nothing in these classes sets it.
        /// </summary>
        public MidarelAnswerRespBody body;
    }
}
