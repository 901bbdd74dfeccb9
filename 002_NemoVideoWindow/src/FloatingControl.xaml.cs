/*
 * A compact floating panel that mirrors the meeting's microphone and camera state and lets the
 * user toggle both. It can also fold the panel or bring the meeting window back. InitState sets
 * the fold buttons and voice-only mode, and UpdateMicAndVideo resyncs the buttons from the shared
 * state in InfomationCollector. For each device, one of two buttons is visible at a time: the mute
 * button while the device is open, and the unmute button otherwise. Unmute clicks pass the stored
 * AppInfo and StartUpMode to GlobalControl.SendBtnEvent, so SetAppinfo and SetMode must be called
 * before those clicks.
 */
using log4net.Core;
using System.Windows;
using System.Windows.Controls;

namespace NemoVideoWindow
{
    /// <summary>
    /// FloatingControl.xaml 的交互逻辑
    /// </summary>
    public partial class FloatingControl : UserControl
    {
        private AppInfo m_appinfo;
        private StartUpMode m_mode;

        /// <summary>
        /// Set only by InitState. When true, the video buttons stay collapsed and UpdateMicAndVideo
        /// leaves them untouched.
        /// </summary>
        private bool m_isVoice;

        public FloatingControl()
        {
            InitializeComponent();
        }

        public void SetAppinfo(AppInfo appinfo)
        {
            m_appinfo = appinfo;
        }

        public void SetMode(StartUpMode mode)
        {
            this.m_mode = mode;
        }

        public void InitState(bool bFold, bool isVoice)
        {
            // When folded, only the unfold button shows. When unfolded, only the fold button
            // shows.
            this.fold.Visibility = bFold ? Visibility.Collapsed: Visibility.Visible;
            this.unfold.Visibility = bFold ? Visibility.Visible: Visibility.Collapsed; 
            m_isVoice = isVoice;

            // In voice-only mode, both video buttons are collapsed. Nothing here shows them again
            // if a later call passes false.
            if(isVoice)
            {
                this.videoMute.Visibility = Visibility.Collapsed;
                this.videoUnmute.Visibility = Visibility.Collapsed;
            }
        }

        public void UpdateMicAndVideo()
        {
            // Any status other than Status_Open, Status_Disable included, shows the unmute button.
            // For example, Status_Open gives micMute Visible and micUnmute Collapsed.
            micMute.Visibility = InfomationCollector.CurrentMicStatus != BtnStatus.Status_Open ? Visibility.Collapsed : Visibility.Visible;
            micUnmute.Visibility = InfomationCollector.CurrentMicStatus != BtnStatus.Status_Open ? Visibility.Visible : Visibility.Collapsed;

            // Skipped in voice-only mode so that the collapsed video buttons do not reappear.
            if(!m_isVoice)
            {
                videoMute.Visibility = InfomationCollector.CurrentVideoStatus != BtnStatus.Status_Open ? Visibility.Collapsed : Visibility.Visible;
                videoUnmute.Visibility = InfomationCollector.CurrentVideoStatus != BtnStatus.Status_Open ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void recovery_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("FloatingControl:recovery_Click");

            // The meeting window may not exist, in which case the click only logs.
            if(GlobalControl.G_MeetingWindow != null)
            {
                GlobalControl.G_MeetingWindow.showNormal();
            }
        }

        private void micUnmute_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("FloatingControl:micUnmute_Click");
            // A disabled microphone means no device, so the click shows a toast instead of
            // changing state.
            if(InfomationCollector.CurrentMicStatus != BtnStatus.Status_Disable)
            {
                LogHelper.Info("current member mic status : " + InfomationCollector.CurrentMemberMicStatus.ToString());
                // If the member's audio is off, the action goes to GlobalControl as a
                // Status_ForceClose event for the mic button instead of calling SetMicMute
                // directly.
                if(InfomationCollector.CurrentMemberMicStatus == MemberAudioStatus.AudioOff)
                {
                    LogHelper.Info("current member micstatus is off");
                    GlobalControl.Instance.SendBtnEvent(m_appinfo, m_mode, BtnType.micBtn, BtnStatus.Status_ForceClose, "");
                }
                else
                    NemoManager.Instance.SetMicMute(BtnStatus.Status_Open,StateChangeLevel.LowLevel);
                
                // The buttons swap right after the call on both branches, without waiting for a
                // status change.
                micMute.Visibility = Visibility.Visible;
                micUnmute.Visibility = Visibility.Collapsed;
            }
            else
            {
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("HaveNoMicDev"));
            }

        }

        private void micMute_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("FloatingControl:micMute_Click");
            // Muting follows the same disabled-device check as unmuting, but calls SetMicMute with
            // Status_Close directly.
            if (InfomationCollector.CurrentMicStatus != BtnStatus.Status_Disable)
            {
                NemoManager.Instance.SetMicMute(BtnStatus.Status_Close,StateChangeLevel.LowLevel);
                micUnmute.Visibility = Visibility.Visible;
                micMute.Visibility = Visibility.Collapsed;
            }
            else
            {
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("HaveNoMicDev"));
            }
        }

        private void videoUnmute_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("FloatingControl:videoUnmute_Click");
            if (InfomationCollector.CurrentVideoStatus != BtnStatus.Status_Disable)
            {
                LogHelper.Info("current member video status : " + InfomationCollector.CurrentMemberVideoStatus.ToString());
                // Same pattern as micUnmute_Click: when the member's video is off, a
                // Status_ForceClose event for the video button goes to GlobalControl instead of
                // calling SetVideoMute.
                if (InfomationCollector.CurrentMemberVideoStatus == MemberVideoStatus.VideoOff)
                {
                    LogHelper.Info("current member video status is off");
                    GlobalControl.Instance.SendBtnEvent(m_appinfo, m_mode, BtnType.videoBtn, BtnStatus.Status_ForceClose, "");
                }
                else
                    NemoManager.Instance.SetVideoMute(BtnStatus.Status_Open,StateChangeLevel.LowLevel);

                // The buttons swap on both branches, as in micUnmute_Click.
                videoMute.Visibility = Visibility.Visible;
                videoUnmute.Visibility = Visibility.Collapsed;
            }
            else
            {
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("HaveNoCameraDev"));
            }
        }

        private void videoMute_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("FloatingControl:videoMute_Click");
            // A disabled camera shows the "HaveNoCameraDev" toast and leaves the buttons
            // unchanged.
            if (InfomationCollector.CurrentVideoStatus != BtnStatus.Status_Disable)
            {
                NemoManager.Instance.SetVideoMute(BtnStatus.Status_Close, StateChangeLevel.LowLevel);
                videoUnmute.Visibility = Visibility.Visible;
                videoMute.Visibility = Visibility.Collapsed;
            }
            else
            {
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("HaveNoCameraDev"));
            }
        }

        private void unfold_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("FloatingControl:unfold_Click");

            // Only asks GlobalControl to unfold. This control's fold and unfold buttons change
            // when InitState is called again.
            GlobalControl.Instance.FoldFloatingWindow(false);
        }

        private void fold_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("FloatingControl:fold_Click");
            // Passing true asks GlobalControl to fold the floating window.
            GlobalControl.Instance.FoldFloatingWindow(true);
        }
    }
}
