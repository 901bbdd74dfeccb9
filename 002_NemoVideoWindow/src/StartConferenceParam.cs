/*
 * Plain bag of options for starting a conference, such as mute flags, passwords, subject and
 * nickname, with no logic.
 */
namespace NemoVideoWindow
{
    public class StartConferenceParam
    {
        public bool videoMute;
        public bool micMute;
        public bool autoRecord;
        public bool micJoinMute;
        public string meetingPwd;
        public string controlPwd;
        public string conferenceSubject;
        public ConfMaskType type;
        public int bmLevel;
        public string conferencenickName;
    }
}
