/*
 * Holds feature flags, identity and proxy per AppInfo; ProxyInfo keeps separate HTTP and UDP proxy
 * hosts, each with its port.
 */
namespace NemoVideoWindow
{
    public class ProxyInfo
    {
        public string httpProxy;
        public int httpPort;
        public string udpProxy;
        public int udpPort;
    }

    /// <summary>
    /// The settings of one AppInfo, as the parent hands them over.
    /// </summary>
    public class ConfigInfo
    {
        public bool allowrecord;
        public bool forceRecord;
        /// <summary>
        /// Meetings are allowed unless the value is set to false.
        /// </summary>
        public bool canUseMeeting = true;
        public bool hash323flag;
        public bool wechatflag;
        public bool deviceManager;
        /// <summary>
        /// Null means no default was given.
        /// </summary>
        public bool? defaultRecord;
        public EnableShareLinkFlag enableShareLink;
        public AllowTalkFlag allowtalk;
        public ConverMeetingFlag convermeeting;
        public string appName;
        /// <summary>
        /// displayName and extUserId become the watermark's two lines; extUserId is also matched
        /// against the lists of members allowed to record locally.
        /// </summary>
        public string displayName;
        public string displayNickname;
        public string domain;
        public string extUserId;
        public string resourcePath;
        public int maxmembernumber;
        public int versionsequence;
        public MeetingType meetingtype;
        public ProxyInfo proxy;
    }
}
