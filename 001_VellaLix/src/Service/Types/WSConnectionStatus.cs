namespace VellaLix.Service.Types
{
    /// <summary>
    /// State of a server connection: connected or not, the error of a loss, and the local IP.
    /// </summary>
    public class WSConnectionStatus
    {
        public bool connected;
        public WSError error;
        public string ip;

        public WSConnectionStatus(bool connected, WSError error, string ip)
        {
            this.connected = connected;
            this.error = error;
            this.ip = ip;
        }
    }
}
