/*
 * loginIdentifier and verificationCode identify the account, and the nested
 * PhoneRegisterAndLoginUser holds the phone number and display name. The other fields describe the
 * device, as in PhoneLoginRequest, plus the registration source and type and an
 * activity-qualification value held as an int.
 */
namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Register-and-login body.
    /// </summary>
    public class PhoneRegisterAndLoginRequest
    {
        public string loginIdentifier;
        public int verificationCode;
        public string deviceSn;
        public string deviceDisplayName;
        public string password;
        public PhoneRegisterAndLoginUser user;
        public string registerSource;
        public int cores;
        public string cpu;
        public string deviceToken;
        public int deviceType;
        public int freq;
        public string hardVersion;
        public int hasActivityQualification;
        public string model;
        public string softVersion;
        public string registerType;
    }
}
