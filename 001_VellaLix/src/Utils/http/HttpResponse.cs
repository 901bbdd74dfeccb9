namespace VellaLix.Utils.http
{
    /// <summary>
    /// HTTP响应。StatusCode is 0 when no response arrived (server unreachable or timed out).
    /// </summary>
    public class HttpResponse
    {
        public int StatusCode;

        public byte[] Data;

        public bool hasData()
        {
            return Data != null && Data.Length > 0;
        }
    }
}
