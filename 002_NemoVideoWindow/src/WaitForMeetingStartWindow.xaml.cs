/*
 * The pre-meeting waiting screen, centered on the primary screen, shows the conference title, host
 * name, avatar and department, the formatted meeting number, the start time, and mic and camera
 * toggles. Until updateInfo supplies conference info with a creator uniqid, a MaskWindow covers
 * it. The mask is shown in OnContentRendered and closed by updateInfo. StartMeeting places the
 * call and hides the window once the call is acked. OnClosed drops the header subscription and
 * reports the close over the pipe.
 */
using log4net;
using NemoSDK;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;



namespace NemoVideoWindow
{
    /// <summary>
    /// 等待开会窗口
    /// </summary>
    public partial class WaitForMeetingStartWindow : Window
    {
        private MaskWindow m_mask;
        /// <summary>
        /// This stays empty until updateInfo runs. It decides whether the mask is shown and which
        /// avatar and host name are looked up.
        /// </summary>
        private string m_hostUniqid = "";//main host uniqid
        private AppInfo m_appinfo;
        /// <summary>
        /// This is null until updateInfo gets non-null info. StartMeeting and UpdateHostName read
        /// it, so updateInfo has to come first.
        /// </summary>
        private ConferenceInfo m_confinfo;

        public WaitForMeetingStartWindow(AppInfo appinfo)
        {
            m_appinfo = appinfo;

            InitializeComponent();

            watermark.AInfo = appinfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };

            // Centering uses the designed Height and Width against the primary screen size.
            this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
            this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
            // Removed in OnClosed.
            GlobalControl.Instance.HeaderChangedEvent += MemberHeaderChanged;
        }
        public void updateInfo(ConferenceInfo info, string name)
        {
            if (info == null)
            {
                return;
            }
            m_confinfo = info;
            string title = info.conferenceTitle;
            // Titles over 16 characters keep 7 characters at each end. For example, a 20-character
            // title becomes 7 + "..." + 7 = 17 characters.
            if (title.Length > 16)
            {
                title = info.conferenceTitle.Substring(0, 7) + "..." + info.conferenceTitle.Substring(info.conferenceTitle.Length - 7, 7);
            }
            meetingTitle.Text = title; 
            hostName.Text = name;
            string deps = info.creatorDepartments;
            // Only the first line of the department list is kept. If that line is over 12
            // characters, only its last 12 are shown after "...".
            var idx = deps.IndexOf('\n');
            if (idx >= 0 && idx < deps.Length)
            {
                deps = deps.Substring(0, idx);
            }
            if (deps.Length > 12)
            {
                deps = "..." + deps.Substring(deps.Length - 12);
            }
            hostOrganization.Text = deps;
            meetingNum.Text = formatMeetingNum(info.conferenceNum);

            // startTime is multiplied by 1000 before conversion and is shown in the localized
            // ConferenceTimeFormat.
            startTime.Text = CommonFunc.GetDateTime(info.startTime * 1000).ToString(CommonFunc.GetLanguageText("ConferenceTimeFormat"));
            // The toggle is disabled only for Status_Disable and checked only for Status_Open, so
            // other statuses show as enabled but unchecked.
            chkMic.IsEnabled = (InfomationCollector.CurrentMicStatus != BtnStatus.Status_Disable);
            chkMic.IsChecked = (InfomationCollector.CurrentMicStatus == BtnStatus.Status_Open);
            // An audio-only conference hides the camera toggle and unchecks it, so no camera
            // choice is shown.
            if (info.masktype == ConfMaskType.ConfMaskType_Audio)
            {
                chkVideo.Visibility = Visibility.Collapsed;
                chkVideo.IsChecked = false;
            }
            else
            {
                chkVideo.IsEnabled = (InfomationCollector.CurrentVideoStatus != BtnStatus.Status_Disable);
                chkVideo.IsChecked = (InfomationCollector.CurrentVideoStatus == BtnStatus.Status_Open);
            }

            // A null creator becomes an empty string, which keeps the mask check and header lookup
            // working on a string.
            m_hostUniqid = info.creatorUniqid ?? "";
            MemberHeaderChanged();
            // The mask comes off as soon as real conference info has been applied.
            closeMask();
        }

        /// <summary>
        /// The host's name follows the member list (code 47 and 61).
        /// </summary>
        public void UpdateHostName()
        {
            if (m_confinfo != null)
            {
                hostName.Text = GlobalControl.Instance.GetMemberName(m_confinfo.conferenceid, m_hostUniqid);
            }
        }

        public void MemberHeaderChanged()
        {
            // If there is no header entry for the host, the avatar is left unchanged. This method
            // runs again on each HeaderChangedEvent.
            if (InfomationCollector.G_Uniqid2Header.ContainsKey(m_hostUniqid))
            {
                CommonFunc.GetNetworkImage(InfomationCollector.G_Uniqid2Header[m_hostUniqid], this.hostHeader);
            }
        }

        /// <summary>
        /// The parent tells that the meeting has started: the call is made to it with the mic and camera
        /// chosen here (chkMic and chkVideo set the current states that MakeCall takes), and this window
        /// goes once the call is connected.
        /// </summary>
        public void StartMeeting(WaitForMeetingStartInfo start)
        {
            // The meeting number from the start notice replaces the stored one before the call is
            // made.
            m_confinfo.conferenceNum = start.meetingNum;
            NemoManager.Instance.Callback.CallStateEvent += (info) =>
            {
                // Only the acked call state hides the window, and every other state is ignored
                // here.
                if (info.callState == SDKCallState.SDKCallAcked)
                {
                    Hide();
                }
            };
            NemoManager.Instance.MakeCall(m_appinfo, m_confinfo);
        }
        private void showMask()
        {
            LogHelper.Info("show wait window mask");

            // At most one mask exists at a time. It matches this window's size, is owned by it,
            // and is centered on it.
            if (m_mask == null)
            {
                m_mask = new MaskWindow(m_appinfo, StartUpMode.WaitForStartMode, true);
                m_mask.Height = this.Height;
                m_mask.Width = this.Width;
                m_mask.Owner = this;
                m_mask.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                m_mask.Show();
            }
        }

        private void closeMask()
        {
            if (!(m_mask is null))
            {
                LogHelper.Info("close wait window mask");
                m_mask.Close();
                m_mask = null;
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            // The mask is shown only when no host uniqid is known yet, that is, when updateInfo
            // has not run or reported no creator.
            if (string.IsNullOrEmpty(m_hostUniqid))       
            {
                showMask();
            }
            base.OnContentRendered(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            GlobalControl.Instance.HeaderChangedEvent -= MemberHeaderChanged;

            // The close is always reported over the pipe, even when m_confinfo is still null
            // because updateInfo never ran.
            GlobalControl.Instance.WriteToPipe(m_appinfo, (int)StartUpMode.WaitForStartMode, EmVideoConfPipeMsgType.type_onWindowClosed, m_confinfo, "waitwindow");
            base.OnClosed(e);
        }

        #region 私有方法
        private string formatMeetingNum(string num)
        {
            string ret ;
            try
            {
                // "123456789012" becomes "1234-5678-9012". A number shorter than 12 characters
                // throws, is logged, and is returned unchanged, while anything past the 12th
                // character is dropped.
                ret = num.Substring(0, 4);
                ret += '-';
                ret += num.Substring(4, 4);
                ret += '-';
                ret += num.Substring(8, 4);
                return ret;
            }
            catch(Exception ex)
            {
                LogHelper.Error(ex.ToString());
                ret = num;
            }
            return ret;
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("wait window close btn click");
            // The close button and the leave button both run the same exit call.
            GlobalControl.Instance.exitConference(m_appinfo, StartUpMode.WaitForStartMode, "wait window close");
        }

        private void leaveMeeting_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("wait window leave btn click");
            GlobalControl.Instance.exitConference(m_appinfo, StartUpMode.WaitForStartMode, "wait window close");
        }

        private void testMicOrVideo_Click(object sender, RoutedEventArgs e)
        {
            GlobalControl.Instance.showMeetingSetting(SettingTab.Setting_Audio, true, true);
        }

        private void copy_Click(object sender, RoutedEventArgs e)
        {
            // Dashes added by formatMeetingNum are removed, so the clipboard gets the bare number.
            string meeting = this.meetingNum.Text;            
            if (meeting.Contains("-"))
            {
                meeting = meeting.Replace("-", "");
            }
            Clipboard.SetDataObject(meeting);
            GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("WaitForStartCopyMeetingNum"), this);
        }

        private void chkMic_Click(object sender, RoutedEventArgs e)
        {
            bool audio_mic_on = (chkMic.IsChecked == true) ? true : false;
            // Unchecking maps to Status_Forbid, not Status_Disable, at the low change level.
            NemoManager.Instance.SetMicMute(audio_mic_on? BtnStatus.Status_Open :BtnStatus.Status_Forbid, StateChangeLevel.LowLevel);
        }

        private void chkVideo_Click(object sender, RoutedEventArgs e)
        {
            bool audio_video_on = (chkVideo.IsChecked == true) ? true : false;
            // The camera toggle follows the same rule: checked opens it and unchecked forbids it.
            NemoManager.Instance.SetVideoMute(audio_video_on? BtnStatus.Status_Open : BtnStatus.Status_Forbid, StateChangeLevel.LowLevel);
        }
        #endregion

        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
