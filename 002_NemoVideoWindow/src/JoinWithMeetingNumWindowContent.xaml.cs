/*
 * Drives the panel for joining a meeting by number. It pre-fills and filters the display nickname,
 * mirrors microphone and camera state onto the mic and video buttons, and adapts the controls and
 * title to a voice-only conference. On enter it passes the chosen nickname to
 * GlobalControl.JoinMeeting. The placeholder holds the configured name, so a box left blank still
 * joins under that name. The mic, video and close controls are switched on only when
 * OnStartupSucess is called.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NemoVideoWindow
{
    /// <summary>
    /// JoinWithMeetingNumWindowContent.xaml 的交互逻辑
    /// </summary>
    public partial class JoinWithMeetingNumWindowContent : WindowContentBase
    {
        public JoinWithMeetingNumWindowContent(BackgroundWindow parent):base(parent)
        {
            InitializeComponent();

            // The watermark is registered globally for as long as this panel lives and is
            // unregistered in the Closed handler.
            watermark.AInfo = parent.AInfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };
      
            ConfigInfo config = GlobalControl.Instance.GetConfigInfoByAppinfo(m_parent.AInfo);
            if (config != null)
            {
                // The display nickname wins over the display name. The same value fills both the
                // box and the hidden placeholder, which enterBtn_Click falls back to.
                string nickname = config.displayNickname;
                if(string.IsNullOrEmpty(nickname))
                    nickname = config.displayName;               
                nickNameBox.Text = nickname;
                NameTbxPlaceHolder.Text = nickname;
                NameTbxPlaceHolder.Visibility = Visibility.Hidden;
                // With a versionsequence below 4 the nickname editor is collapsed and the
                // prefilled name is used unchanged.
                if (config.versionsequence < 4)
                {
                    nicknameBorder.Visibility = Visibility.Collapsed;
                    nicknameText.Visibility = Visibility.Collapsed;
                }
            }
            
            LogHelper.Info(string.Format("join with num window guid is {0}", m_guid));
        }
        public void OnStartupSucess()
        {
            mic.IsEnabled = true;
            video.IsEnabled = true;
            closeBtn.Visibility = Visibility.Visible;
         
        }
      
        public void UpdateContent(ConferenceInfo info)
        {
            bool isVoice = info.IsVoice();
            m_parent.SetVideoElementVisible(VideoElementShowFlag.ShouldShow, !isVoice);
            // A voice conference hides the camera and virtual-background buttons and forces the
            // local video closed.
            if (isVoice)
            {
                video.Visibility = Visibility.Collapsed;
                virtualSet.Visibility = Visibility.Collapsed;
                NemoManager.Instance.SetVideoMute(BtnStatus.Status_Close, StateChangeLevel.LowLevel);
            }
     
            string title = info.conferenceTitle;
            // Long titles keep their first and last 8 characters, so a 20-character title becomes
            // 8 + "..." + 8 = 19 characters.
            if (title.Length > 16)
            {
                title =  title.Substring(0, 8) + "..." + title.Substring(title.Length - 8, 8);
            }
            titleBox.Text = title;
        }
        protected override void micStateChanged(BtnStatus status)
        {
            // Any status other than Status_Open shows the button muted, and the warning badge
            // marks only Status_Disable.
            mic.IsMute = (status != BtnStatus.Status_Open);

            mic.warning.Visibility = (status == BtnStatus.Status_Disable) ? Visibility.Visible : Visibility.Collapsed;
            base.micStateChanged(status);
        }

        public override void videoStateChanged(BtnStatus status)
        {
            video.IsMute = (status != BtnStatus.Status_Open);

            video.warning.Visibility = (status == BtnStatus.Status_Disable) ? Visibility.Visible : Visibility.Collapsed;
            base.videoStateChanged(status);
        }

        private void enterBtn_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("join meeting with number enter clicked");
            // When the box is blank after trimming, the placeholder text (the configured name) is
            // used instead. The chosen name is also kept in
            // InfomationCollector.G_MySetTempNickName.
            string nickname = nickNameBox.Text.Trim();
            if(string.IsNullOrEmpty(nickname))
            {
                nickname = NameTbxPlaceHolder.Text;
            }
            InfomationCollector.G_MySetTempNickName = nickname;
            GlobalControl.Instance.JoinMeeting(m_parent.AInfo, nickname);
        }    

        private void nickNameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filtering is queued on the dispatcher rather than changing Text directly inside the
            // TextChanged handler.
            Application.Current.Dispatcher.BeginInvoke(
               new Action(
                   () =>
                   {
                       string text = nickNameBox.Text.TrimStart();
                       if (System.Text.RegularExpressions.Regex.IsMatch(text, @"[^\w\s\u4e00-\u9fa5\\\/\-]"))
                       {
                           text = System.Text.RegularExpressions.Regex.Replace(text, @"[^\w\s\u4e00-\u9fa5\\\/\-]", "");// Remove Special Chars
                           nickNameBox.Text = text;
                           nickNameBox.CaretIndex = nickNameBox.Text.Length;
                       }
                       else
                       {
                           // Assigning the trimmed text drops leading spaces even when no
                           // character was removed. Trailing ones stay, so a space can be typed
                           // between words; they are trimmed on enter.
                           nickNameBox.Text = text;
                       }
                       // Caps the name at 64 characters, truncating it and showing a toast when
                       // typed or pasted text goes past that.
                       if (nickNameBox.Text.Length > 64)
                       {
                           nickNameBox.Text = nickNameBox.Text.Substring(0, 64);
                           nickNameBox.CaretIndex = 64;
                           GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("MeetingNickNameTooLenth"), this);
                       }
                    
                       // The placeholder reappears only when the box is empty.
                       if (string.IsNullOrEmpty(nickNameBox.Text))
                           NameTbxPlaceHolder.Visibility = Visibility.Visible;
                       else
                           NameTbxPlaceHolder.Visibility = Visibility.Hidden;
                   }), null);
        }
    }
}
