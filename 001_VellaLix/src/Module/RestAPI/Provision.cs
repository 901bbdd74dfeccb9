using VellaLix.Service.Types;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The settings of this client: media and proxy settings the program sets, and the identity
    /// the login gives it.
    /// </summary>
    public class Provision
    {
        public string mediaConfig;
        public string RemoteSDKConfig;
        public string audioConfig;
        public string displayName;
        public string LanguageType;
        public bool enableIce;
        public bool enableFaceDetect;
        public int feccOri;
        public string KEY_FORCE_MEDIA_REMOTE_ADDR;

        public int maxFrameRateRx;
        public int maxFrameRateTx;
        public int maxResolutionRx;
        public int maxResolutionTx;
        public bool enableThumb360p;
        public int layoutMode;
        public string encoderGroups;
        public int KEY_DBA_DOWN_LINK_LIMIT;
        public int KEY_DBA_UP_LINK_LIMIT;

        public string SocksProxyIp;
        public int SocksProxyPort;
        public string SocksProxyUserName;
        public string SocksProxyPassword;

        public long deviceId;
        public string id;
        public string uri;
        public string softwareVersion;
        /// <summary>
        /// The device type number used in a call URI "id@deviceType": 7 for BRUCE, else 5.
        /// </summary>
        public string deviceType;

        public Provision(WinDeviceType type, CPUSpec cpuSpec)
        {
            deviceType = type == WinDeviceType.BRUCE ? "7" : "5";
        }
    }
}
