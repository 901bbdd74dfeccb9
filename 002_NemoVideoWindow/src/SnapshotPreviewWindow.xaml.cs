/*
 * Shows a preview window whose content comes from NemoManager once loaded, and saves a screenshot
 * of it on a button click. The click hides the control, waits briefly on a worker thread, then
 * marshals back to the UI thread. There it copies the window's screen area into a bitmap, writes
 * it as a JPEG in the temp folder and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Drawing;
using System.Threading;

namespace NemoVideoWindow
{
    /// <summary>
    /// SnapshotPreviewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SnapshotPreviewWindow : Window
    {
        public SnapshotPreviewWindow()
        {
            InitializeComponent();
            this.Loaded += SnapshotPreviewWindow_Loaded;
        }

        /// <summary>
        /// Sets the preview host's child only after Loaded, passing the host itself to the manager
        /// call.
        /// </summary>
        void SnapshotPreviewWindow_Loaded(object sender, RoutedEventArgs e)
        {
            preview.Child = NemoManager.Instance.GetVideoElement4LocalDuplicatePreview(preview);
        }

        private void snapshot_Click(object sender, RoutedEventArgs e)
        {
            control.IsOpen = false;

            // Sleeping on a separate thread keeps the UI thread free, so the hidden control can
            // repaint away before the screen is copied.
            Thread th = new Thread(new ThreadStart(() =>
                {
                    Thread.Sleep(100);
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                double dpi = CommonFunc.GetDpiFromVisual(this);

                                // Converts the window's device-independent size to pixels, e.g.
                                // Width 400 with a factor of 1.5 gives 600.
                                int width = (int)(this.Width * dpi);
                                int height = (int)(this.Height * dpi);

                                using System.Drawing.Bitmap mbmp = new System.Drawing.Bitmap(width, height);
                                using (System.Drawing.Graphics gh = System.Drawing.Graphics.FromImage(mbmp))
                                {
                                    System.Drawing.Size size = new System.Drawing.Size(width, height);
                                    Win32Api.RECT rect = new Win32Api.RECT();
                                    // The copy starts at the window's on-screen rectangle, so
                                    // anything overlapping the window is captured too.
                                    Win32Api.GetWindowRect(CommonFunc.getWndHandle(this), ref rect);
                                    gh.CopyFromScreen(rect.Left, rect.Top, 0, 0, size, System.Drawing.CopyPixelOperation.SourceCopy);
                                }

                                string filePath = System.IO.Path.GetTempPath();
                                filePath += "video_";
                                // The file name is seconds since local-time 1970 with a fraction,
                                // e.g. 12.5 seconds gives video_12.5.jpg.
                                TimeSpan ts = DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                                filePath += Convert.ToString(ts.TotalSeconds);
                                filePath += ".jpg";
                                mbmp.Save(filePath, System.Drawing.Imaging.ImageFormat.Jpeg);

                                // Reached only when the save succeeds; on any exception the window
                                // stays open and the error is logged.
                                this.Close();
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Error(ex.ToString());
                            }
                        }));
                }));

            th.Start();
        }
    }
}
