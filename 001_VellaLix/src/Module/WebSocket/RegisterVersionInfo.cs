namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// The register message sent to the access server after it connects.
    /// </summary>
    public class RegisterVersionInfo
    {
        public long floor;
        public string hwVersion;
        public string sysType;
        public string appType;
        public string osVersion;
        public string version;
        public int lastDisconnectCode;
        public string lastDisconnectMessage;
        public string macAddress;
        public string innerIp;
        public string address;
        public double latitude;
        public double longitude;
        public string cutsomKey;
    }
}
