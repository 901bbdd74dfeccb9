/*
 * JsonUtil parses this from a licence login's answer; its token becomes HttpRequest.TOKEN before
 * handleLoginSuccessResponse receives the whole object.
 */
namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// 登录返回.
    /// </summary>
    public class LoginResponse
    {
        public string indentity;
        public string securityKey;
        public string callUri;
        public UserProfile userProfile;
        public UserDevice userDevice;
        public object userInEnterprise;
        public bool admin;
        public long enterpriseSecurityConfigTimeMillis;
        public Token token;
    }
}
