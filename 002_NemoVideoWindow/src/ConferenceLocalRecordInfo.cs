/*
 * Holds one user's local recording of a meeting; isInRecord turns true once the recording has been
 * registered and started.
 */
namespace NemoVideoWindow
{
    public class ConferenceLocalRecordInfo
    {
        public AppInfo appinfo;
        public int confid;
        public string uniqid;
        public string displayname;
        public string conferenceTitle;
        public string conferenceNum;
        public StartUpMode mode;
        public bool isInRecord;
    }
}
