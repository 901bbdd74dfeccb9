/*
 * Shows the main participant's video in a floating window, or no video for a voice call, together
 * with a header image, and keeps a VideoFloatingWindow overlay on top of it for the name, role and
 * mic details. The constructor builds the overlay before SetVideoElement runs, because that call
 * fills the video host and header and then asks the overlay to refresh its role info.
 * OnContentRendered subscribes to NemoManager's video and mic events and shows the overlay with
 * this window as its owner. OnClosing removes both subscriptions and closes the overlay. Both
 * event handlers act only while InfomationCollector.MainPid is 0.
 */
using log4net;
using NemoSDK;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;



namespace NemoVideoWindow
{
    /// <summary>
    /// VideoFloatingBackgroundWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VideoFloatingBackgroundWindow : Window
    {
        private AppInfo m_appinfo;
        private bool m_isVoice;
        private VideoFloatingWindow m_content;

        public VideoFloatingBackgroundWindow(AppInfo appinfo, bool isVoice)
        {
            m_appinfo = appinfo;
            m_isVoice = isVoice;
            InitializeComponent();
            // The position comes from the shared floating-window coordinates, and the overlay is
            // placed at the same values later, so the two windows line up exactly.
            this.Top = InfomationCollector.AbsoluteFloatWindowTop;
            this.Left = InfomationCollector.AbsoluteFloatWindowLeft;


            m_content = new VideoFloatingWindow(isVoice);
            m_content.UpdateAppinfo(m_appinfo);
            // The overlay takes its mode from the current conference info, not from a value passed
            // in.
            m_content.UpdateMode(NemoManager.Instance.GetCallConferenceInfo().mode);

            // This must run after m_content is assigned; otherwise UpdateRoleInfo would find no
            // overlay and skip the role refresh.
            SetVideoElement();
        }
        public void SetVideoElement()
        {
            // For a voice call the host's child is cleared, so no video element stays attached.
            if (!m_isVoice)
            {
                //获取视频窗口的指针
                var videoElement = NemoManager.Instance.GetVideoElement(InfomationCollector.MainPid, control);
                // The SDK is given both the participant id and the host control, and the element
                // it returns becomes the host's only child.
                control.Child = videoElement;
            }
            else
            {
                control.Child = null;
            }
            UpdateVideoHeader();
            UpdateRoleInfo();
        }

        public void UpdateRoleInfo()
        {
            if (m_content != null)
            {
                m_content.UpdateVideoInfo(InfomationCollector.MainPid);
            }
        }
        public void OnVideoStateChanged(BtnStatus status)
        {
            // This reacts only when MainPid is 0, the id that VideoFloatingWindow labels as the
            // local user ("Me").
            if (InfomationCollector.MainPid == 0)
            {
                SetVideoElement();
            }
        }
        public void OnMicStateChanged(BtnStatus status)
        {
            if (InfomationCollector.MainPid == 0)
            {
                UpdateRoleInfo();
            }
        }
        private void UpdateVideoHeader()
        {
            try
            {
                string uniqid = "";
                // The header is found in two steps, pid to uniqid and then uniqid to image URL. If
                // either map has no entry, the device-type defaults below are used.
                if (InfomationCollector.G_Pid2Uniqid.ContainsKey(InfomationCollector.MainPid))
                {
                    uniqid = InfomationCollector.G_Pid2Uniqid[InfomationCollector.MainPid];
                }

                if (!string.IsNullOrEmpty(uniqid) && InfomationCollector.G_Uniqid2Header.ContainsKey(uniqid))
                {
                    // The network image is loaded into the header, and the generic header path is
                    // passed for use when the download can't be shown.
                    CommonFunc.GetNetworkImage(InfomationCollector.G_Uniqid2Header[uniqid], this.header, "pack://application:,,,/../../image/header/header.png");
                }
                else 
                {
                    // Windows, Mac and unknown devices get the generic header, phones get the
                    // phone image, and ApiV3 or H323 endpoints get a third image.
                    var type = NemoManager.Instance.GetMemberType(InfomationCollector.MainPid);
                    switch(type)
                    {
                        case SDKDeviceType.SDKDeviceType_PCWin:
                        case SDKDeviceType.SDKDeviceType_PCMac:
                            this.header.Source = new BitmapImage(new Uri("pack://application:,,,/../../image/header/header.png"));
                            break;
                        case SDKDeviceType.SDKDeviceType_Phone:
                            this.header.Source = new BitmapImage(new Uri("pack://application:,,,/../../image/header/phone_headerr.png"));
                            break;
                        case SDKDeviceType.SDKDeviceType_ApiV3:
                        case SDKDeviceType.SDKDeviceType_H323:
                            this.header.Source = new BitmapImage(new Uri("pack://application:,,,/../../image/header/xy_header.png"));
                            break;
                        default:
                            this.header.Source = new BitmapImage(new Uri("pack://application:,,,/../../image/header/header.png"));
                            break;
                    }
                }                
            }
            catch (Exception ex)
            {
                // Any failure in the lookup or image load is only logged, and the header keeps
                // whatever it showed before.
                LogHelper.Error(ex.ToString());
            }
        }
       
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);   
            // The subscriptions are made here and removed in OnClosing, so they last only while
            // the window is shown.
            NemoManager.Instance.VideoStateChangedEvent += OnVideoStateChanged;
            NemoManager.Instance.MicStateChangedEvent += OnMicStateChanged;
            if (m_content != null)
            {
                // Ownership keeps the overlay above this window. It also gives the overlay's
                // OnLocationChanged an Owner to drag along when the user moves it.
                m_content.Owner = this;
                m_content.Top = InfomationCollector.AbsoluteFloatWindowTop;
                m_content.Left = InfomationCollector.AbsoluteFloatWindowLeft;
                m_content.Show();
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            LogHelper.Info("video floating background window closing");
            NemoManager.Instance.VideoStateChangedEvent -= OnVideoStateChanged;
            NemoManager.Instance.MicStateChangedEvent -= OnMicStateChanged;
            if (m_content != null)
            {
                // Closing the overlay also runs its Closed handler, which removes its watermark.
                // The field is then cleared so it is not closed a second time.
                m_content.Close();
                m_content = null;
            }
            base.OnClosing(e);
        }
    }
}
