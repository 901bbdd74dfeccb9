/*
 * Lets the user enter a conference number and a nickname and join that conference for the account
 * of the parent BackgroundWindow. The number is prefilled from the parent's conference info and
 * the nickname from the account configuration, which also serves as the fallback name. Key, text
 * and paste handlers filter what the two boxes accept. The enter button passes the number and name
 * to GlobalControl.JoinMeeting. The mic and camera overrides mirror the status on their controls,
 * then defer to the base class.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NemoVideoWindow
{
    /// <summary>
    /// JoinMeetingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class JoinMeetingWindowContent : WindowContentBase
    {
        public JoinMeetingWindowContent(BackgroundWindow parent)
            : base(parent)
        {
            InitializeComponent();
            watermark.AInfo = parent.AInfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };
            // The caret goes after a prefilled number, so typing continues it.
            if(parent.CInfo != null)
            {
                string confText = parent.CInfo.conferenceNum;
                if (!String.IsNullOrEmpty(confText))
                {
                    meetingNumBox.Text = confText;
                    meetingNumBox.CaretIndex = confText.Length;
                }
            }

            ConfigInfo info = GlobalControl.Instance.GetConfigInfoByAppinfo(m_parent.AInfo);
            if (info != null)
            {
                // The configured nickname, or the display name when none is set, fills the box and
                // is kept in the hidden placeholder as the fallback name on enter.
                String nickName = info.displayNickname;
                if (String.IsNullOrEmpty(nickName)) nickName = info.displayName;
                nickNameBox.Text = nickName;
                NameTbxPlaceHolder.Text = nickName;
                NameTbxPlaceHolder.Visibility = Visibility.Hidden;
                // Configurations with versionsequence below 4 hide the whole nickname row.
                if (info.versionsequence < 4)
                {
                    nicknameBorder.Visibility = System.Windows.Visibility.Collapsed;
                    nicknameText.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            LogHelper.Info(String.Format("join meeting window guid is {0}", m_guid));
        }

        /// <summary>
        /// Enables the device controls and video preview; focus moves to the number box only if
        /// this window is active, so another window does not lose focus.
        /// </summary>
        public void OnStartupSucess()
        {
            mic.IsEnabled = true;
            video.IsEnabled = true;
            closeBtn.Visibility = System.Windows.Visibility.Visible;
            m_parent.SetVideoElementVisible(VideoElementShowFlag.ShouldShow, true);
            if (IsActive)
            {
                Keyboard.Focus(meetingNumBox);
            }
        }

        private void meetingNumBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            ConfigInfo info = GlobalControl.Instance.GetConfigInfoByAppinfo(m_parent.AInfo);
            if (info != null && info.hash323flag)
            {
                // With the 323 flag set, input containing CJK or Latin letters is dropped, while
                // digits and other symbols pass, e.g. "." is accepted. Otherwise any non-digit is
                // dropped, e.g. "a" or ".".
                Regex ex = new Regex("[\\u4e00-\\u9fa5a-zA-Z]+");
                bool unexpected = ex.IsMatch(e.Text);
                e.Handled = unexpected;
            }
            else
            {
                Regex ex = new Regex("[^0-9]+");
                bool unexpected = ex.IsMatch(e.Text);
                e.Handled = unexpected;
            }
        }

        private void meetingNumBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Blocks the space key in the number box.
            if (e.Key == Key.Space)
            {
                //屏蔽识别空格 
                e.Handled = true;
                return;
            }
            e.Handled = false;
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //屏蔽粘贴下来的空格
            String pasteText = Clipboard.GetText();
            // The whole box text is replaced by the cleaned clipboard text rather than inserted at
            // the caret. Spaces and zero-width and direction-mark characters are removed.
            pasteText = pasteText.Trim();
            pasteText = pasteText.Replace(" ", string.Empty);
            pasteText = Regex.Replace(pasteText, @"[\u200b-\u200f\uFEFF\u202A-\u202E]", "");
            TextBox box = (e.Source) as TextBox;
            if (box != null)
            {
                box.Text = pasteText;
                box.CaretIndex = pasteText.Length;
            }
        }

        protected override void micStateChanged(BtnStatus status)
        {
            // Only Status_Open is shown unmuted; Status_Disable also shows the missing-device
            // warning.
            mic.IsMute = status != BtnStatus.Status_Open;
            mic.warning.Visibility = status == BtnStatus.Status_Disable ? Visibility.Visible : Visibility.Collapsed;
            base.micStateChanged(status);
        }

        public override void videoStateChanged(BtnStatus status)
        {
            // Same mapping as for the mic: only Status_Open is unmuted and Status_Disable adds the
            // warning.
            video.IsMute = status != BtnStatus.Status_Open;
            video.warning.Visibility = status == BtnStatus.Status_Disable ? Visibility.Visible : Visibility.Collapsed;
            base.videoStateChanged(status);
        }

        private void enterMeeting_Click(object sender, RoutedEventArgs e)
        {
            String confNum = meetingNumBox.Text;
            // The typed number is stored back into the conference info when one exists, so the
            // parent sees what was joined.
            if (m_parent.CInfo != null)
                m_parent.CInfo.conferenceNum = confNum;
            LogHelper.Info(string.Format("join meeting enter clicked {0}", confNum));
            //入会获取的用户昵称为从姓名获取的（1.登录时候输入的昵称2.setting中昵称设置）
            String nickName = nickNameBox.Text.Trim();
            if (String.IsNullOrEmpty(nickName))
                nickName = NameTbxPlaceHolder.Text;
            InfomationCollector.G_MySetTempNickName = nickName;
            GlobalControl.Instance.JoinMeeting(confNum, "", m_parent.AInfo, nickName);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            Keyboard.Focus(meetingNumBox);
            base.OnContentRendered(e);
        }

        private void meetingNumBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Enter stays disabled while the number box is empty.
            enterMeeting.IsEnabled = meetingNumBox.Text.Length > 0;
        }

        private void nickNameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Deferred so the text is rewritten after the current change finishes. Each rewrite
            // raises TextChanged again, which stops once the text no longer changes. Only leading
            // spaces are trimmed here, so a space can be typed between words; the trailing ones
            // are trimmed on enter.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                String nickName = nickNameBox.Text.TrimStart();
                // Keeps only word characters, whitespace, CJK, backslash, slash and hyphen, e.g. "
                // a@b" becomes "ab".
                if (Regex.IsMatch(nickName, @"[^\w\s\u4e00-\u9fa5\\\/\-]"))
                {
                    nickName = Regex.Replace(nickName, @"[^\w\s\u4e00-\u9fa5\\\/\-]", "");
                    nickNameBox.Text = nickName;
                    nickNameBox.CaretIndex = nickNameBox.Text.Length;
                }
                else
                {
                    nickNameBox.Text = nickName;
                }
                // Names over 64 characters are cut to 64 with a toast.
                if (nickNameBox.Text.Length > 64)
                {
                    nickNameBox.Text = nickNameBox.Text.Substring(0, 64);
                    nickNameBox.CaretIndex = 64;
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("MeetingNickNameTooLenth"), this);
                }
                // The placeholder shows only while the box is empty.
                if (String.IsNullOrEmpty(nickNameBox.Text))
                {
                    NameTbxPlaceHolder.Visibility = Visibility.Visible;
                }
                else
                {
                    NameTbxPlaceHolder.Visibility = Visibility.Hidden;
                }
            }));
        }
    }
}
