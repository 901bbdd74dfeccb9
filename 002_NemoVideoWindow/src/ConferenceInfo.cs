/*
 * Describes a meeting together with its breakout levels (BmMeta: a level id and a name), as the
 * windows read it.
 */
using System.Collections.Generic;

namespace NemoVideoWindow
{
    public class BmMeta
    {
        public int levelid;
        public string name;
    }

    /// <summary>
    /// The meeting the window is for. mode and the times travel to the parent as numbers.
    /// </summary>
    public class ConferenceInfo
    {
        public int conferenceid;
        /// <summary>
        /// Stays UnknownMode until a real start-up mode is assigned.
        /// </summary>
        public StartUpMode mode = StartUpMode.UnknownMode;
        public ConferenceType type;
        public string conferenceNum;
        public string conferenceTitle;
        public string conferencePwd;
        public string shareUrl;
        public string creatorUniqid;
        public string creatorDepartments;
        public bool isRalvozoMeeting;
        /// <summary>
        /// Seconds since 1970.
        /// </summary>
        public long startTime;
        public long endTime;
        public long recordStartTime;
        public long userStartTime;
        public ConferenceDetailRecordFlag cLocalRecordFlag;
        public ConferenceDetailRecordLimit cLocalRecordLimit;
        public int bmLevel;
        public ConfMaskType masktype;
        public ConverMeetingFlag convermeeting;
        /// <summary>
        /// Starts as an empty list rather than null, so it can be enumerated before any entries
        /// arrive.
        /// </summary>
        public List<BmMeta> vBmMeta = new List<BmMeta>();

        public bool IsVoice()
        {
            // Only the Audio mask counts as a voice meeting; the floating windows are told this
            // when they are created.
            return masktype == ConfMaskType.Audio;
        }
    }
}
