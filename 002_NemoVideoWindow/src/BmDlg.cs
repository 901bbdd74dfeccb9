/*
 * Selection dialog with an app-info watermark: it can be dragged by its grid, drops always-on-top
 * shortly after first rendering, and closes with DialogResult true only once BmBox's current key
 * is not "0"; closing reactivates the owner.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace NemoVideoWindow
{
    /// <summary>
    /// BmDlg.xaml 的交互逻辑
    /// </summary>
    public partial class BmDlg : Window
    {
        public BmDlg(AppInfo appinfo)
        {
            InitializeComponent();
            this.watermark.AInfo = appinfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            this.Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is only valid while the left button is held, hence the check.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            LogHelper.Info("tips dialog rendered");//图片机制需求中删除蒙层  因为有澄清弹窗 第二个tips弹窗就需要取消置顶 否则会阻挡图片机制中的蒙层

            // The 100 ms delay lets the window first appear on top; Topmost is then cleared
            // through the dispatcher because the task runs off the UI thread.
            Task.Run(async () =>
            {
                await Task.Delay(100);
                await Application.Current.Dispatcher.BeginInvoke(new Action(() => { this.Topmost = false; }));
            });
            
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (this.Owner != null)
                this.Owner.Activate();
        }

        private void cancle_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void accept_Click(object sender, RoutedEventArgs e)
        {
            // Key "0" keeps the dialog open with a prompt toast, leaving DialogResult unset.
            if (BmBox.m_curKey == "0")
            {
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("SelectMeetLevel"), this);
                return;
            }

            this.DialogResult = true;
            this.Close();
        }
    }
}
