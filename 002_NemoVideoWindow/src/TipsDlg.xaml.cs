using System;
using System.Windows;

namespace NemoVideoWindow
{
    /// <summary>
    /// TipsDlg.xaml 的交互逻辑
    /// </summary>
    public partial class TipsDlg : Window
    {
        /// <summary>
        /// Question box over owner: callers fill title, tipsBlock and the button texts and add
        /// their own BtnOK.Click before ShowDialog.
        /// </summary>
        public TipsDlg(Window owner, AppInfo appinfo)
        {
            InitializeComponent();
            this.watermark.AInfo = appinfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            this.Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };
            this.Owner = owner;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Both buttons close the dialog; a caller's BtnOK.Click handler still runs after this one.
        /// </summary>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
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
