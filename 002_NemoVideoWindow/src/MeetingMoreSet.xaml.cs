/*
 * Shows a dialog of meeting options: recording, a meeting password, a host control password and
 * joining with the microphone muted. The constructor fills the controls from InfomationCollector
 * values and from the configuration that GlobalControl resolves for the given appinfo. It also
 * registers the watermark with GlobalControl and unregisters it when the window closes. OK checks
 * each enabled password and closes with DialogResult true only if all pass; close returns false. A
 * keystroke filter and a paste handler keep the password boxes to digits, and this code writes
 * nothing back to InfomationCollector.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using log4net.Config;
using log4net.Appender;
using log4net.Layout;
using System.Text.RegularExpressions;

namespace NemoVideoWindow
{
    /// <summary>
    /// MeetingMoreSet.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingMoreSet : Window
    {

        public MeetingMoreSet(AppInfo appinfo)
        {
            InitializeComponent();
            // When no configuration is found, ci is null and recordGrid and chkRecord keep their
            // XAML defaults.
            ConfigInfo ci = GlobalControl.Instance.GetConfigInfoByAppinfo(appinfo);
            if (ci != null)
            {
                recordGrid.Visibility = ci.allowrecord ? Visibility.Visible : Visibility.Collapsed;
                // Recording starts checked only when the stored default is true or recording is
                // forced, and configuration allows it.
                chkRecord.IsChecked = (InfomationCollector.G_DefaultRecord == true || ci.forceRecord) && ci.allowrecord ? true : false;
                // When recording is forced the box stays checked and cannot be changed.
                chkRecord.IsEnabled = !ci.forceRecord;
            }
           
            // A non-empty stored password turns the option on; an empty one leaves the box
            // unchecked with an empty password.
            chkMeetingPwd.IsChecked = InfomationCollector.G_MeetingPwd.Length > 0;
            meetingPassword.Password = InfomationCollector.G_MeetingPwd;

            chkContrlPwd.IsChecked = InfomationCollector.G_ControlPwd.Length > 0;
            controlPassword.Password = InfomationCollector.G_ControlPwd;
            chkMicMute.IsChecked = InfomationCollector.G_JoinMicMute;

            // The watermark is registered here and removed in the Closed handler, so GlobalControl
            // stops tracking it once this window is gone.
            watermark.AInfo = appinfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            this.Closed += (closedSender, closedArgs) => {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };
        }

        protected override void OnClosed(EventArgs e)
        {
            // The owner is reactivated after closing so focus returns to the parent window.
            base.OnClosed(e);
            if (Owner != null)
            {
                Owner.Activate();
            }
        }

        private void meetingPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The placeholder shows only while the box is empty and hides as soon as a character
            // is entered.
            meetingPasswordPlaceHolder.Visibility = string.IsNullOrEmpty(meetingPassword.Password) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void hostPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            controlPasswordPlaceHolder.Visibility = string.IsNullOrEmpty(controlPassword.Password) ? Visibility.Visible : Visibility.Collapsed;
        }
      
        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // Checks run meeting password first, then host password, and each failure shows a
            // toast and returns with the dialog still open. An unchecked option skips its check
            // whatever the box holds. An empty box gets its own message before the length rule, so
            // "1234" gets the hint message.
            if (chkMeetingPwd.IsChecked == true)
            {
                if (meetingPassword.Password.Length == 0)
                {
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("MeetingPasswordCanNotEmpty"),this);
                    return;
                }
                if (meetingPassword.Password.Length < 6)
                {
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("MeetingPasswordHint"), this);
                    return;
                }
            }
            if (chkContrlPwd.IsChecked == true)
            {
                if (controlPassword.Password.Length == 0)
                {
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("HostMeetingPasswordCanNotEmpty"), this);
                    return;
                }
                if (controlPassword.Password.Length < 6)
                {
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("HostMeetingPasswordHint"), this);
                    return;
                }
            }
            // DialogResult true tells the caller of ShowDialog that the options were accepted.
            this.DialogResult = true;
            this.Close();
        }

        private void onPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            // Any input containing a non-digit is blocked whole: "5" passes, "12a" is rejected.
            e.Handled = regex.IsMatch(e.Text);
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string text = Clipboard.GetText();

            // Non-digits are stripped before truncation, so "ab12-34 5678" becomes "12345678" and
            // then "123456".
            text = Regex.Replace(text, "[^0-9]", "");

            //也会截断纯文本这种，不过这个情况很少
            if (text.Length > 6)
            {
                text = text.Substring(0, 6);
            }

            // The paste replaces the whole password instead of inserting at the caret, and a
            // non-PasswordBox source receives nothing.
            if (e.Source is PasswordBox passwordbox)
            {
                passwordbox.Password = text;
                // PasswordBox has no public caret API, so its non-public Select is found by
                // reflection; if a framework update removes or renames it, selectMethod is null and the next
                // line throws.
                var selectMethod = passwordbox.GetType().GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic);
                // Select(text.Length, 0) puts the caret after the pasted digits with nothing
                // selected.
                selectMethod.Invoke(passwordbox, new object[] { text.Length, 0 });
            }
                
        }

    }
}
