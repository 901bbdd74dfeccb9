/*
 * Holds the device, a display name, an auth code, account credentials with a pubKey, and a country
 * code.
 */
namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// SDK auth login body.
    /// </summary>
    public class SDKAuthLogin
    {
        public string deviceSn;
        public int deviceType;
        public string displayName;
        public string authCode;
        public string account;
        public string password;
        public string pubKey;
        public string countryCode;
    }
}
