/*
 * Carries the account and device, a verification code, the current and new passwords, and the
 * enhancePassword and pubKey fields that LoginRequest also has.
 */
namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Change-password body.
    /// </summary>
    public class PasswordProfile
    {
        public string account;
        public string deviceSn;
        public string verificationCode;
        public string password;
        public string newPassword;
        public bool enhancePassword;
        public string pubKey;
    }
}
