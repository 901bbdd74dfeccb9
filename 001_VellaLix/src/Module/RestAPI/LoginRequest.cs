/*
 * The account login body: the credentials, the identity of the device that logs in, a public key,
 * and the enhanced-password flag.
 */
namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// 登录请求 (account/password login body).
    /// </summary>
    public class LoginRequest
    {
        public string account;
        public string password;
        public string deviceSn;
        public int deviceType;
        public string model;
        public string deviceDisplayName;
        public string pubKey;
        public bool enhancePassword;
    }
}
