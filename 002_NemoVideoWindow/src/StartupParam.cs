/*
 * Plain public fields for startup settings with no initializers, so flags start false, the int
 * starts at 0 and strings start null.
 */
namespace NemoVideoWindow
{
    public class StartupParam
    {
        public bool defaultRecord;
        public bool forceRecord;
        public bool justaudio;
        public bool allowrecord;
        public bool hash323flag;
        public int maxmembernumber;
        public string domain;
        public string subject;
        public string departments;
        public string meetingnum;
        public string extUserId;
        public string displayName;
    }
}
