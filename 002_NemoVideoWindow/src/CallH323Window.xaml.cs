/*
 * Window that registers its watermark while open; both its close and reject buttons leave the
 * conference through exitConference with join-meeting mode and the same "exitH323" string.
 */
using System.Windows;
using System.Windows.Controls;


namespace NemoVideoWindow
{
    /// <summary>
    /// CallH323Window.xaml 的交互逻辑
    /// </summary>
    public partial class CallH323Window : Window
    {
        /// <summary>
        /// Kept from the constructor so the button handlers can name which app's conference to
        /// exit.
        /// </summary>
        private AppInfo m_appinfo;
        public CallH323Window(AppInfo appinfo)
        {
            m_appinfo = appinfo;
            InitializeComponent();
            this.watermark.AInfo = appinfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            this.Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            GlobalControl.Instance.exitConference(m_appinfo, StartUpMode.JoinMeetingMode, "exitH323");
        }

        private void rejectBtn_Click(object sender, RoutedEventArgs e)
        {
            GlobalControl.Instance.exitConference(m_appinfo, StartUpMode.JoinMeetingMode, "exitH323");
        }
    }
}
