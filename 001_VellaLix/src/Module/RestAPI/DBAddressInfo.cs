namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Server address record.
    /// </summary>
    public class DBAddressInfo
    {
        public string mServerAddress;
        public int mHttpPort;
        public int mHttpsPort;
    }
}
