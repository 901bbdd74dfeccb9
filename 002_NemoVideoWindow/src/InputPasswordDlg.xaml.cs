using System;
using System.Windows;
using System.Windows.Input;

namespace NemoVideoWindow
{
    /// <summary>
    /// InputPasswordDlg.xaml 的交互逻辑
    /// </summary>
    public partial class InputPasswordDlg : Window
    {
        /// <summary>
        /// Asks for a meeting password; callers read pwd after ShowDialog returns true.
        /// wrongPwd shows the "wrong password" line, forcePwd asks to set one for a new meeting.
        /// </summary>
        public InputPasswordDlg(bool wrongPwd, bool forcePwd)
        {
            InitializeComponent();
            wrongTips.Visibility = wrongPwd ? Visibility.Visible : Visibility.Collapsed;
            inputTitle.Visibility = forcePwd ? Visibility.Collapsed : Visibility.Visible;
            forceTitle.Visibility = forcePwd ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            Keyboard.Focus(pwd);
        }

        private void cancle_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void accept_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (this.Owner != null)
                this.Owner.Activate();
        }
    }
}
