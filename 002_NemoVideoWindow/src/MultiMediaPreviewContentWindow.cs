/*
 * Shows a second preview window once this window first renders. This window takes its size, owns
 * it and centers it, closes it on exit and passes on its minimize and maximize state. Also holds a
 * playing flag, path and name for a shared media item.
 */
using System;
using System.Windows;

namespace NemoVideoWindow
{
    /// <summary>
    /// MultiMediaPreviewContentWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MultiMediaPreviewContentWindow : Window
    {
        MultiMediaPreviewWindow m_contentWindow;
        AppInfo m_appinfo;

        public MultiMediaPreviewContentWindow(AppInfo appinfo)
        {
            m_appinfo = appinfo;

            InitializeComponent();
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // Built after first render, not in the constructor, so this window already exists on
            // screen when it becomes the owner.
            m_contentWindow = new MultiMediaPreviewWindow(this, m_appinfo);
            this.Width = m_contentWindow.Width;
            this.Height = m_contentWindow.Height;
            m_contentWindow.Owner = this;
            m_contentWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Closed += (a, b) => m_contentWindow.Close();
            m_contentWindow.Show();
        }
    
        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);

            // State changes can arrive before first render, when no preview window exists yet.
            if (m_contentWindow != null)
            {
                m_contentWindow.WindowState = this.WindowState;
            }
        }
    }

    public class MultiMediaSharingItem
    {
        public bool isMediaPlaying = false;
        public string mediaFilePath = "";
        public string mediaFileName = "";
    }
}
