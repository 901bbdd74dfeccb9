/*
 * getServerConfig fills this through JsonUtil and stores it in mUris.mServerCofig, but only when
 * parsing gives an object, so an earlier config stays in place after a failed or empty answer.
 * Every field is a plain string, so a host or address missing from the JSON stays null.
 */
namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Server configuration: hosts and web-page addresses.
    /// </summary>
    public class ServerConfigResponse
    {
        public string accessServer;
        public string logServer;
        public string vodUpload;
        public string aiUpload;
        public string vodBrokerHost;
        public string semanticServer;
        public string contentSourceServer;
        public string matrixApplicationServer;
        public string shortConnectUrl;
        public string webServerUrl;
        public string meetingControl;
        public string meetingControlMemebersUrl;
        public string shareCenterUrl;
        public string pcclientLiveEntryUrl;
        public string pcScheduledMeetingUrl;
        public string pcEditScheduledMeetingUrl;
        public string pcJoinMeetingUrl;
        public string pcInviteMeetingUrl;
        public string pcHostMeetingUrl;
        public string pcEditLiveUrl;
        public string pcCalendarUrl;
        public string pcContactUrl;
        public string pcMeetingDetailUrl;
        public string commandClientCurrentUrl;
        public string hardwareLiveUrl;
        public string deviceSettingsWebViewPrefix;
        public string albumServerClearPrefix;
    }
}
