using System;
using System.IO;
using System.Linq;
using System.Windows.Interop;
using NemoSDK;

namespace NemoVideoWindow
{
    /// <summary>
    /// Sharing part of GlobalControl: the share picker, the region frame, media-file sharing and
    /// the sharer's annotation window, kept in step with the content state the SDK reports.
    /// </summary>
    internal partial class GlobalControl
    {
        private RegionSelectWindow m_regionSelectWindow;
        private AnnotationWindow m_annotationWindow;
        private MultiMediaPreviewContentWindow m_multiMediaWindow;
        private ContentSharePanel m_contentSharePanel;
        /// <summary>
        /// Set when media files are shared, so the content state drives the media player instead
        /// of the annotation window.
        /// </summary>
        private bool m_isMediaSharing;

        public void showShareSelectWindow()
        {
            ShareSelectWindow wnd = new ShareSelectWindow();
            wnd.Owner = G_MeetingWindow;
            wnd.ShowDialog();
        }

        public void showRegionSeleceWindow(bool show, bool withVoice)
        {
            if (show)
            {
                if (m_regionSelectWindow == null)
                {
                    m_regionSelectWindow = new RegionSelectWindow(withVoice, G_MeetingWindow.AInfo);
                    m_regionSelectWindow.Closed += (a, b) =>
                    {
                        m_regionSelectWindow = null;
                    };
                    m_regionSelectWindow.Show();
                }
            }
            else if (m_regionSelectWindow != null)
            {
                m_regionSelectWindow.Close();
            }
        }

        public IntPtr GetRegionWindowHwnd()
        {
            return m_regionSelectWindow == null ? IntPtr.Zero : new WindowInteropHelper(m_regionSelectWindow).Handle;
        }

        /// <summary>
        /// rect is the shared region in screen pixels; the annotation window covers it.
        /// </summary>
        public void AnnotationSetWindowSize(System.Drawing.Rectangle rect)
        {
            if (m_annotationWindow != null)
            {
                m_annotationWindow.SetWindowSize(rect);
            }
        }

        /// <summary>
        /// Adds the chosen files to the shared media list. Returns null when nothing was chosen.
        /// </summary>
        public string ShowSelectMultiMediaDialog()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Multiselect = true;
            dlg.Filter = "Media|*.mp4;*.avi;*.mkv;*.mov;*.wmv;*.flv;*.mp3;*.wav;*.aac;*.wma;*.jpg;*.jpeg;*.png;*.bmp|*.*|*.*";
            if (dlg.ShowDialog() != true)
            {
                return null;
            }
            foreach (string file in dlg.FileNames)
            {
                if (!InfomationCollector.G_MultiMediaSharingList.Any(x => x.mediaFilePath == file))
                {
                    InfomationCollector.G_MultiMediaSharingList.Add(new MultiMediaSharingItem() { mediaFilePath = file, mediaFileName = Path.GetFileName(file) });
                }
            }
            return dlg.FileName;
        }

        /// <summary>
        /// Starts sharing the first chosen file; the player opens once the SDK reports the share.
        /// </summary>
        public void startShareMultiMedia()
        {
            if (ShowSelectMultiMediaDialog() == null)
            {
                return;
            }
            InfomationCollector.G_CurrentMediaSharingItem = InfomationCollector.G_MultiMediaSharingList[0];
            InfomationCollector.G_CurrentMediaType = NemoManager.Instance.GetMediaFileInfo(InfomationCollector.G_CurrentMediaSharingItem.mediaFilePath).type;
            m_isMediaSharing = true;
            NemoManager.Instance.StartMediaFileSharing(InfomationCollector.G_CurrentMediaSharingItem.mediaFilePath);
        }

        public void stopShare()
        {
            if (m_multiMediaWindow != null)
            {
                // Closing the player stops the media-file share.
                m_multiMediaWindow.Close();
            }
            else
            {
                NemoManager.Instance.StopShareContent();
            }
        }

        /// <summary>
        /// Called by the SDK dealer on the UI thread after InfomationCollector.G_ContentState is set.
        /// </summary>
        public void OnContentStateChanged(SDKShareState state)
        {
            bool sharing = (state == SDKShareState.CONTENT_SHARING);
            if (G_MeetingWindow != null)
            {
                G_MeetingWindow.setShareBtnStatus(sharing);
            }

            if (m_isMediaSharing)
            {
                if (sharing)
                {
                    if (m_multiMediaWindow == null)
                    {
                        // The player prepares the current file when it first renders.
                        m_multiMediaWindow = new MultiMediaPreviewContentWindow(G_MeetingWindow.AInfo);
                        m_multiMediaWindow.Closed += (a, b) =>
                        {
                            m_multiMediaWindow = null;
                        };
                        m_multiMediaWindow.Show();
                    }
                    else if (InfomationCollector.G_ShouldRestartMediaShare)
                    {
                        InfomationCollector.G_ShouldRestartMediaShare = false;
                        NemoManager.Instance.MediaFilePrepare(InfomationCollector.G_CurrentMediaSharingItem.mediaFilePath, 0.5f);
                    }
                }
                else if (InfomationCollector.G_ShouldRestartMediaShare && m_multiMediaWindow != null)
                {
                    // The player stopped the share to change the file type; share the new file.
                    NemoManager.Instance.StartMediaFileSharing(InfomationCollector.G_CurrentMediaSharingItem.mediaFilePath);
                }
                else
                {
                    m_isMediaSharing = false;
                    InfomationCollector.G_ShouldRestartMediaShare = false;
                    if (m_multiMediaWindow != null)
                    {
                        m_multiMediaWindow.Close();
                    }
                }
                return;
            }

            if (sharing)
            {
                if (InfomationCollector.G_AnnotationEnable)
                {
                    showAnnotationWindow();
                }
                // A stop button at the top of the screen (above the annotation window), as the
                // meeting window may be hidden behind what is shared.
                if (m_contentSharePanel == null)
                {
                    m_contentSharePanel = new ContentSharePanel(G_MeetingWindow);
                    m_contentSharePanel.Closed += (a, b) =>
                    {
                        m_contentSharePanel = null;
                    };
                    m_contentSharePanel.Left = (System.Windows.SystemParameters.PrimaryScreenWidth - m_contentSharePanel.Width) / 2;
                    m_contentSharePanel.Show();
                }
            }
            else
            {
                if (InfomationCollector.G_BeginAnnotation)
                {
                    NemoManager.Instance.StopAnnotation();
                }
                InfomationCollector.G_InAnnotation = false;
                if (m_annotationWindow != null)
                {
                    m_annotationWindow.Close();
                }
                if (m_contentSharePanel != null)
                {
                    m_contentSharePanel.Close();
                }
                showRegionSeleceWindow(false, false);
            }
        }

        /// <summary>
        /// The sharer's annotation window over what is shared: the region frame, the shared
        /// screen, or (followed by the window itself) the shared application.
        /// </summary>
        private void showAnnotationWindow()
        {
            if (m_annotationWindow != null)
            {
                return;
            }
            AnnotationWindow annotationWindow = new AnnotationWindow(G_MeetingWindow.AInfo);
            m_annotationWindow = annotationWindow;
            m_annotationWindow.Closed += (a, b) =>
            {
                m_annotationWindow = null;
            };
            // The toolbar exists once the window has loaded; after the window's own first render it
            // is reset, placed and shown with its hint.
            m_annotationWindow.ContentRendered += (a, b) =>
            {
                annotationWindow.Dispatcher.BeginInvoke(new Action(() => annotationWindow.ShowToobar(true)));
            };
            if (InfomationCollector.G_ShareType == ShareType.Share_Regional && m_regionSelectWindow != null)
            {
                m_annotationWindow.SetWindowSize(m_regionSelectWindow.CaptureRegion());
            }
            else if (InfomationCollector.G_ShareType == ShareType.Share_Desktop)
            {
                System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.AllScreens.FirstOrDefault(x => x.DeviceName == NemoManager.Instance.GetShareMonitorName());
                m_annotationWindow.SetWindowSize((screen ?? System.Windows.Forms.Screen.PrimaryScreen).Bounds);
            }
            else if (InfomationCollector.G_ShareType == ShareType.Share_App)
            {
                Win32Api.RECT rc = new Win32Api.RECT();
                Win32Api.GetWindowRect(InfomationCollector.G_SharingAppHwnd, ref rc);
                m_annotationWindow.SetWindowSize(new System.Drawing.Rectangle(rc.Left, rc.Top, rc.Right - rc.Left, rc.Bottom - rc.Top));
            }
            m_annotationWindow.Show();
            InfomationCollector.G_InAnnotation = true;
            NemoManager.Instance.SetStartAnnotationWithClear(true);
        }
    }
}
