/*
 * Data holder with a meeting's number, title, host name, id and organization, start time, and mic
 * and video mute flags; it has no logic.
 */
using log4net;
using Microsoft.Win32;
using NemoSDK;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;

namespace NemoVideoWindow
{
    //保存等待入会页面跳转开始会议的消息
    public class WaitForMeetingStartInfo
    {
        public string meetingNum;
        public string meetingTitle;
        public string hostName;
        public string hostUniqid;
        public string hostOrganization;

        public long startTime;
        public bool micMute;
        public bool videoMute;
    }
}
