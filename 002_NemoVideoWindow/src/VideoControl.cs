using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NemoVideoWindow
{
    /// <summary>
    /// 一个成员（或共享内容、空位、图片）的视频格子：视频画面，无画面时显示头像，底部显示名字和静音标识
    /// </summary>
    public partial class VideoControl : UserControl
    {
        private const string DefaultHeader = "pack://application:,,,/../../image/header/header.png";
        private const string MicMuteImage = "pack://application:,,,/image/meeting/mic_mute.png";

        /// <summary>
        /// Position in the current layout; -1 marks a control that the last refresh did not place.
        /// </summary>
        public int Index { get; set; } = -1;

        private uint m_pid;
        private string m_headerUrl = null;

        private Border m_videoBorder = new Border();
        private Image m_header = new Image();
        private DpiImage m_micMute = new DpiImage();
        private TextBlock m_name = new TextBlock();

        public VideoControl(uint pid)
        {
            m_pid = pid;

            Grid grid = new Grid();
            grid.Background = Brushes.Black;
            this.Margin = new Thickness(1);

            m_header.Width = 96;
            m_header.Height = 96;
            m_header.Stretch = Stretch.Uniform;
            grid.Children.Add(m_header);
            grid.Children.Add(m_videoBorder);

            StackPanel info = new StackPanel();
            info.Orientation = Orientation.Horizontal;
            info.VerticalAlignment = VerticalAlignment.Bottom;
            info.HorizontalAlignment = HorizontalAlignment.Left;
            info.Background = new SolidColorBrush(Color.FromArgb(0x7f, 0, 0, 0));
            m_micMute.Width = 16;
            m_micMute.Height = 16;
            m_micMute.Visibility = Visibility.Collapsed;
            try
            {
                m_micMute.Source = new BitmapImage(new Uri(MicMuteImage));
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
            m_name.Foreground = Brushes.White;
            m_name.Margin = new Thickness(4, 2, 4, 2);
            info.Children.Add(m_micMute);
            info.Children.Add(m_name);
            grid.Children.Add(info);

            this.Content = grid;
            this.SizeChanged += (a, b) => UpdateContentSize();
        }

        /// <summary>
        /// A null element shows the header instead of video.
        /// </summary>
        public void SetElement(UIElement element)
        {
            if (m_videoBorder.Child != element)
            {
                CommonFunc.SetParentNull(element as FrameworkElement, null);
                m_videoBorder.Child = element;
            }
            m_header.Visibility = (element == null) ? Visibility.Visible : Visibility.Collapsed;
            UpdateContentSize();
        }

        /// <summary>
        /// The content tile has no microphone of its own, and a pid missing from the roster (2) is
        /// not shown as muted.
        /// </summary>
        public void UpdateAudioStatus()
        {
            try
            {
                bool mute = (m_pid != InfomationCollector.Content.ContentSenderPid) && (NemoManager.Instance.IsLocalMicMute(m_pid) == 0);
                m_micMute.Visibility = mute ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Fetches the pid's video element again: the camera or a stream may have started or
        /// stopped, and the floating window may have borrowed the element.
        /// </summary>
        public void UpdateVideoStatus()
        {
            try
            {
                FrameworkElement element = null;
                if (!NemoManager.Instance.IsPictureMode(m_pid))
                {
                    element = NemoManager.Instance.GetVideoElement(m_pid, m_videoBorder);
                }
                SetElement(element);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Refreshes the name and the header image; the image is loaded again only when its
        /// address changed, or always with bReload.
        /// </summary>
        public void UpdateHeader(bool bReload)
        {
            try
            {
                string name = NemoManager.Instance.GetMemberName(m_pid, true);
                if (NemoManager.Instance.IsAllSeeOneMember(m_pid))
                {
                    name = string.Format(CommonFunc.GetLanguageText("AllSeeOneing"), name);
                }
                else if (m_pid == 0)
                {
                    name += CommonFunc.GetLanguageText("Me");
                }
                else if (m_pid == InfomationCollector.Content.ContentSenderPid)
                {
                    name += string.Format("({0})", CommonFunc.GetLanguageText("ScreenShare"));
                }
                m_name.Text = name;

                string url = null;
                if (NemoManager.Instance.IsPictureMode(m_pid))
                {
                    url = InfomationCollector.Pid2PicPreviewInfo[m_pid].strPreviewParam1;
                }
                else
                {
                    // The content pid is one above its sender's pid.
                    uint memberPid = (m_pid == InfomationCollector.Content.ContentSenderPid) ? m_pid - 1 : m_pid;
                    if (InfomationCollector.G_Pid2Uniqid.ContainsKey(memberPid))
                    {
                        string uniqid = InfomationCollector.G_Pid2Uniqid[memberPid];
                        if (InfomationCollector.G_Uniqid2Header.ContainsKey(uniqid))
                        {
                            url = InfomationCollector.G_Uniqid2Header[uniqid];
                        }
                    }
                }

                if (bReload || url != m_headerUrl || m_header.Source == null)
                {
                    m_headerUrl = url;
                    if (!string.IsNullOrEmpty(url))
                    {
                        CommonFunc.GetNetworkImage(url, m_header, DefaultHeader);
                    }
                    else
                    {
                        m_header.Source = new BitmapImage(new Uri(DefaultHeader));
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Shared content keeps the size ratio of the content stream inside the tile, so drawings
        /// on it line up; every other video fills the tile.
        /// </summary>
        public void UpdateContentSize()
        {
            double width = InfomationCollector.G_AnnotationWidth;
            double height = InfomationCollector.G_AnnotationHeight;
            if (m_pid == InfomationCollector.Content.ContentSenderPid && width > 0 && height > 0 && ActualWidth > 0 && ActualHeight > 0)
            {
                double ratio = Math.Min(ActualWidth / width, ActualHeight / height);
                m_videoBorder.Width = width * ratio;
                m_videoBorder.Height = height * ratio;
            }
            else
            {
                m_videoBorder.Width = double.NaN;
                m_videoBorder.Height = double.NaN;
            }
        }
    }
}
