/*
 * Holds helpers for a video meeting window. Requested stream sizes are picked from the width of
 * the area that shows them. Member call and audio states become status text according to the app's
 * current run mode, and that text picks the colour it is drawn in. A small content-share window
 * stops sharing when its button is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing;

using Microsoft.Win32;
using NemoSDK;

namespace NemoVideoWindow
{
    /// <summary>
    /// A width and height in pixels for a requested video stream, defaulting to 320x180 when built
    /// with no arguments.
    /// </summary>
    public class RequestVideoSize
    {
        public UInt32 m_nWidth = 320;
        public UInt32 m_nHeight = 180;

        public RequestVideoSize()
        {
            m_nWidth = 320;
            m_nHeight = 180; 
        }

        public RequestVideoSize(UInt32 nWidth, UInt32 nHeight)
        {
            m_nWidth = nWidth;
            m_nHeight = nHeight;
        }
    }

    public class StatusStringConverter
    {
        /// <summary>
        /// Reads the run mode from the current App on every call. Live-out mode uses the live-out
        /// wording; every other mode, including live-in and unknown values, falls back to the
        /// video-conference wording.
        /// </summary>
        public static String MemberStatusWithVAToString(MemberInfo memberInfo, LocalVAStatus localVAStatus)
        {
            NemoVideoWindowAppRunMode nemoVideoWindowAppRunMode = ((App)Application.Current).m_emAppRunMode;
            switch (nemoVideoWindowAppRunMode)
            {
                case NemoVideoWindowAppRunMode.VideoConfMode:
                    return MemberStatusWithVAToStringForVideoConf(memberInfo, localVAStatus);
                case NemoVideoWindowAppRunMode.LiveOutMode:
                    return MemberStatusWithVAToStringForLiveOut(memberInfo, localVAStatus);
                case NemoVideoWindowAppRunMode.LiveInMode:
                    return MemberStatusWithVAToStringForVideoConf(memberInfo, localVAStatus); ;
                default:
                    return MemberStatusWithVAToStringForVideoConf(memberInfo, localVAStatus);
            }
        }

        /// <summary>
        /// Returns an empty string for a null member. An online member shows the muted text only
        /// when the local mute flag is set, since the member's own audio state is not checked here.
        /// Any other case falls through to the plain status mapping.
        /// </summary>
        private static String MemberStatusWithVAToStringForLiveOut(MemberInfo memberInfo, LocalVAStatus localVAStatus)
        {
            if (memberInfo == null)
            {
                return "";
            }

            if (MemberStatus.MemberStatusOnline == memberInfo.m_emStatus)
            {
                if (localVAStatus.m_bAudioMute == true)
                {
                    return "已静音";
                }
            }
            return MemberStatusToStringForLiveOut(memberInfo.m_emStatus);
        }

        /// <summary>
        /// In live-out mode most states that are not connecting, live or left show the
        /// camera-preview text. Unmapped values give an empty string.
        /// </summary>
        private static String MemberStatusToStringForLiveOut(MemberStatus emMemberStatus)
        {
            switch (emMemberStatus)
            {
                case MemberStatus.MemberStatusNotJoined:
                    return "摄像头画面预览";
                case MemberStatus.MemberStatusCalling:
                    return "连接中";
                case MemberStatus.MemberStatusConnecting:
                    return "连接中";
                case MemberStatus.MemberStatusNotResponse:
                    return "摄像头画面预览";
                case MemberStatus.MemberStatusRejected:
                    return "摄像头画面预览";
                case MemberStatus.MemberStatusRingOff:
                    return "摄像头画面预览";
                case MemberStatus.MemberStatusOnline:
                    return "直播中";
                case MemberStatus.MemberStatusLeaved:
                    return "已退出";
                case MemberStatus.MemberStatusRemove:
                    return "摄像头画面预览";
                case MemberStatus.MemberStatusEnded:
                    return "摄像头画面预览";
                default:
                    return "";
            }
        }

        /// <summary>
        /// An online member counts as muted when their own audio state is Muted, ApplyOpen or Off.
        /// It also counts as muted when their audio is Open but the local mute flag is set.
        /// Otherwise the result comes from the plain status mapping, and a null member gives an
        /// empty string.
        /// </summary>
        private static String MemberStatusWithVAToStringForVideoConf(MemberInfo memberInfo, LocalVAStatus localVAStatus)
        {
            if (memberInfo == null)
            {
                return "";
            }
 
            if (MemberStatus.MemberStatusOnline == memberInfo.m_emStatus)
            {
                if (memberInfo.m_emAudioStatus == MemberAudioStatus.AudioMuted
                    || memberInfo.m_emAudioStatus == MemberAudioStatus.AudioApplyOpen
                    || memberInfo.m_emAudioStatus == MemberAudioStatus.AudioOff)
                {
                    return "已静音";
                }

                if ((memberInfo.m_emAudioStatus == MemberAudioStatus.AudioOpen) && localVAStatus.m_bAudioMute == true)
                {
                    return "已静音";
                }
            }
            return MemberStatusToStringForVideoConf(memberInfo.m_emStatus);
        }

        /// <summary>
        /// Groups the states into calling, not answered, connected and exited texts. States not
        /// listed here, such as NotJoined, give an empty string.
        /// </summary>
        private static String MemberStatusToStringForVideoConf(MemberStatus emMemberStatus)
        {
            switch (emMemberStatus)
            {
                case MemberStatus.MemberStatusCalling:
                    return "呼叫中";
                case MemberStatus.MemberStatusConnecting:
                    return "呼叫中";
                case MemberStatus.MemberStatusNotResponse:
                    return "未接通";
                case MemberStatus.MemberStatusRejected:
                    return "未接通";
                case MemberStatus.MemberStatusRingOff:
                    return "未接通";
                case MemberStatus.MemberStatusOnline:
                    return "已接通";
                case MemberStatus.MemberStatusLeaved:
                    return "已退出";
                case MemberStatus.MemberStatusRemove:
                    return "已退出";
                case MemberStatus.MemberStatusEnded:
                    return "已退出";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Matches the exact text produced by the converters above, so changing a status string
        /// there also changes its colour here. The two listed strings get an opaque red tone; any
        /// other text, including an empty string, gets opaque white.
        /// </summary>
        public static System.Windows.Media.Color MemberStatusTextColor(String strText) 
        {
            if (strText == "已静音" || strText == "已禁言")
            {
                return System.Windows.Media.Color.FromArgb(255, 254, 91, 108);
            }
            return System.Windows.Media.Color.FromArgb(255, 255, 255, 255);
        }
    }

    public class WndSizeToRequestSize
    {
        /// <summary>
        /// Only the width picks the tier. For example, a width of 500 is not below 320 but is below
        /// 640, so the result is 640x360. A width of 640 or more gives 1280x720.
        /// </summary>
        public static RequestVideoSize Calc(double dWidth, double dHeight)
        {
            RequestVideoSize memberSize = new RequestVideoSize(1280, 720);
            if (dWidth < 320.0) // small Area
            {
                memberSize.m_nWidth = 320;
                memberSize.m_nHeight = 180;
            }
            else if(dWidth < 640.0)
            {
                memberSize.m_nWidth = 640;
                memberSize.m_nHeight = 360;
            }
            else
            {
                memberSize.m_nWidth = 1280;
                memberSize.m_nHeight = 720;
            }
 
            return memberSize; 
        }

    }

    /// <summary>
    /// ContentSharePanel.xaml 的交互逻辑
    /// </summary>
    public partial class ContentSharePanel : Window
    {
   
        private MeetingWindow m_videoWnd = null;
        public ContentSharePanel(MeetingWindow videoWnd)
        {
            InitializeComponent();

            m_videoWnd = videoWnd;
        }

        /// <summary>
        /// The stop request goes through the shared GlobalControl instance. Any exception is logged
        /// and swallowed, so the panel stays open and the click does not crash the window.
        /// </summary>
        private void btnStopContentShare_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Instance().WriteInfo("user click to stop content share");
            try
            {
                GlobalControl.Instance.stopShare();
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance().WriteError("user click to stop content share [catch Exception]" + ex.ToString());        
            }
 
       }
    }

}
