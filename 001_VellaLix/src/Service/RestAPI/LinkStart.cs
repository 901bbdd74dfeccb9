/*
 * Defines the string constants for custom-scheme links and their parameter names, plus a plain
 * data class whose properties carry token login values. The URI prefixes are built at compile time
 * by joining a scheme, the "://" separator and a host. Changing a scheme or host constant
 * therefore changes every prefix that uses it.
 */
namespace VellaLix.Service.RestAPI
{
    public class LinkStart
    {
        public const string XyScheme = "torrera";
        public const string XyPrivateScheme = "torrera-private";
        public const string SchemeHostHyphen = "://";
        public const string HostJoinMeeting = "joinMeeting";
        public const string HostWxwork = "wxworklocal";
        public const string HostThirdAuth = "thirdAuth";
        public const string HostAnnoCall = "annoCall";
        public const string HostOutlook = "OutlookAddin";

        public const string UriPrefixJoinMeeting = $"{XyScheme}{SchemeHostHyphen}{HostJoinMeeting}";
        public const string UriPrefixJoinMeetingPri = $"{XyPrivateScheme}{SchemeHostHyphen}{HostJoinMeeting}";
        public const string UriPrefixWxwork = $"{XyScheme}{SchemeHostHyphen}{HostWxwork}";
        public const string UriPrefixThirdAuth = $"{XyScheme}{SchemeHostHyphen}thridAuth";
        public const string UriPrefixAnnoCall = $"{XyScheme}{SchemeHostHyphen}{HostAnnoCall}";
        public const string UriPrefixOutlook = $"{XyScheme}{SchemeHostHyphen}{HostOutlook}";


        /// <summary>
        /// Parameter name constants; the values of KeyLoginToken, KeyLoginPath, KeyWithMcuDetect,
        /// KeyLoginType and KeyAccessServer match the property names of LinkTokenLogin below
        /// exactly.
        /// </summary>
        public const string LoginTypeMeeting = "meeting";
        public const string LoginTypeLogin = "login";
        public const string KeyUserName = "username";
        public const string KeyUserPwd = "userpwd";
        public const string KeyNumber = "number";
        public const string KeyTopic = "topic";
        public const string KeyPwd = "pwd";
        public const string KeyDisplayName = "displayName";
        public const string KeyLoginType = "loginType";
        public const string KeyLoginPath = "loginPath";
        public const string KeyLoginToken = "loginToken";
        public const string KeyAccessServer = "accessServer";
        public const string KeyAutoAudioMute = "autoAudioMute";
        public const string KeyAutoVideoMute = "autoVideoMute";
        public const string KeyQuitWhenCallFinish = "quitWhenCallFinish";
        public const string KeyWithMcuDetect = "withMcuDetect";
        public const string KeyParam = "param";
    }

    /// <summary>
    /// All properties are settable and the strings are nullable, so a value that is never set stays
    /// null, and withMcuDetect defaults to false.
    /// </summary>
    public class LinkTokenLogin
    {
        public string? loginToken { get; set; }
        public string? loginPath { get; set; }
        public bool withMcuDetect { get; set; }
        public string? loginType { get; set; }
        public string? accessServer { get; set; }
    }
}
