/*
 * Shows an overlay window that plays the "waiting" storyboard from its resources while open. Its
 * optional close button exits the conference for the given app info and startup mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NemoVideoWindow
{
    /// <summary>
    /// MaskWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MaskWindow : Window
    {
        private Storyboard storyboard = null;
        private AppInfo m_appinfo;
        private StartUpMode m_mode;

        public MaskWindow(AppInfo appinfo,StartUpMode mode, bool hasClose = true)
        {
            m_appinfo = appinfo;
            m_mode = mode;

            InitializeComponent();

            watermark.AInfo = appinfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };
           

            // Callers pass hasClose as false to show the overlay without an exit button.
            closeBtn.Visibility = hasClose ? Visibility.Visible : Visibility.Collapsed;
            storyboard = this.Resources["waiting"] as Storyboard;
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            GlobalControl.Instance.exitConference(m_appinfo, m_mode, "mask window");
        }

        protected override void OnContentRendered(EventArgs e)
        {
            // The storyboard is begun on the loading element as controllable, which lets OnClosed
            // stop it.
            storyboard.Begin(loading, true);
            base.OnContentRendered(e);
            this.Focus();
        }
        protected override void OnClosed(EventArgs e)
        {
            storyboard.Stop();
            base.OnClosed(e);
        }
    
    }
}
