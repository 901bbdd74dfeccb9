/*
 * Holds only device identity and hardware fields; unlike LoginRequest, it carries no account or
 * password.
 */
namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// SDK auto-register body.
    /// </summary>
    public class AutoRegisterAndLogin
    {
        public string deviceSn;
        public int deviceType;
        public int cores;
        public int freq;
        public string cpu;
        public string deviceDisplayName;
        public string model;
    }
}
