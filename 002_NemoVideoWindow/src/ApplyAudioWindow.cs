/*
 * Hosts a watermark bound to the given app info, registering it with the shared GlobalControl on
 * construction and unregistering it when the window closes.
 */
using log4net;
using System.Runtime.CompilerServices;
using System.Windows;

namespace NemoVideoWindow
{
    /// <summary>
    /// ApplyAudioWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ApplyAudioWindow : Window
    {
        public ApplyAudioWindow(AppInfo appinfo)
        {
            InitializeComponent();
            this.watermark.AInfo = appinfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            this.Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };
        }
    }
}
