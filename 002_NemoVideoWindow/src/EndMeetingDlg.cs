/*
 * Notice dialog shown when a meeting ends: it registers its watermark while open, shows the
 * ungroup element only when the disbandment flag is set, logs once its content has rendered, and
 * closes from the button handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NemoVideoWindow
{
    /// <summary>
    /// EndMeetingDlg.xaml 的交互逻辑
    /// </summary>
    public partial class EndMeetingDlg : Window
    {
        public EndMeetingDlg(bool disbandment, AppInfo appinfo)
        {
            InitializeComponent();
            this.watermark.AInfo = appinfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            this.Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };

            this.ungroup.Visibility = disbandment ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            LogHelper.Info("end meeting tips dialog rendered");
            
        }

        /// <summary>
        /// Any button wired to this handler just closes the dialog.
        /// </summary>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
