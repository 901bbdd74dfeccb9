/*
 * Besides the account and an int verification code, it describes the device: its serial number,
 * type, CPU, software and hardware versions, package name and device token.
 */
namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Verification-code login body.
    /// </summary>
    public class PhoneLoginRequest
    {
        public string account;
        public int verificationCode;
        public string deviceSn;
        public int deviceType;
        public int cores;
        public int freq;
        public string deviceDisplayName;
        public string model;
        public string softVersion;
        public string hardVersion;
        public string packageName;
        public string cpu;
        public string deviceToken;
    }
}
