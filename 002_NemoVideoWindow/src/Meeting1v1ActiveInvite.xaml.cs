/*
 * Fills in the one-to-one invite panel from the parent's conference info. It picks the voice or
 * video layout, names the first participant who is not an admin, loads that person's header image
 * and plays the invite sound once the content is rendered. Refusing shows a MaskWindow over the
 * panel and reports response "3" through the pipe. In video mode the camera is requested on under
 * this panel's m_guid, and that request is released under the same guid when the panel closes.
 * Dragging the panel drags its owner along.
 */
using NemoSDK;
using System;
using System.Windows;
using System.Windows.Media;

namespace NemoVideoWindow
{
    /// <summary>
    /// Meeting1v1ActiveInvite.xaml 的交互逻辑
    /// </summary>
    public partial class Meeting1v1ActiveInvite : WindowContentBase
    {
        /// <summary>
        /// Uniqid of the participant shown on the panel. UpdateUI sets it, and it is used to look
        /// up the header image.
        /// </summary>
        string m_otherUniqid = "";
        /// <summary>
        /// Overlay created at most once by showMask and owned by this panel.
        /// </summary>
        MaskWindow m_mask = null;
        public Meeting1v1ActiveInvite(BackgroundWindow parent) : base(parent)
        {
            InitializeComponent();
           
            watermark.AInfo = parent.AInfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };

            LogHelper.Info(string.Format("meeting 1v1 active invite window guid is {0}", m_guid));
        }


        public void UpdateUI()
        {
            // Without a conference number nothing is filled in, so the panel keeps its XAML
            // defaults.
            if(string.IsNullOrEmpty(m_parent.CInfo.conferenceNum))
            {
                return;
            }

            int confId = m_parent.CInfo.conferenceid;
            bool isVoice = m_parent.CInfo.IsVoice();


            // Voice mode disables and hides the camera controls and uses a dark backdrop at alpha
            // 217 (about 85% opaque). Video mode shows the controls and uses black at 30% opacity.
            if (isVoice)
            {
                mic.IsEnabled = true;
                video.IsEnabled = false;
                video.Visibility = Visibility.Collapsed;
                virtualSet.Visibility = Visibility.Collapsed;
                m_parent.SetVideoElementVisible(VideoElementShowFlag.ShouldShow, false);
                NemoManager.Instance.CheckAndSetVideoState(m_guid, false, false);
                background.Background = new SolidColorBrush(Color.FromArgb(217, 21, 21, 21));
                background.Opacity = 1;
            }
            else
            {
                mic.IsEnabled = true;
                video.IsEnabled = true;
                video.Visibility = Visibility.Visible;
                virtualSet.Visibility = Visibility.Visible;
                m_parent.SetVideoElementVisible(VideoElementShowFlag.ShouldShow, true);
                NemoManager.Instance.CheckAndSetVideoState(m_guid, true, false);
                background.Background = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                background.Opacity = 0.3;
            }

            // Members are read under GlobalControl.MemberLock, and the loop stops at the first
            // member whose role is not RoleAdmin.
            lock (GlobalControl.MemberLock)
            {
                if (InfomationCollector.G_AllMembers != null && InfomationCollector.G_AllMembers.ContainsKey(confId))
                {
                    foreach (var member in InfomationCollector.G_AllMembers[confId])
                    {
                        if (member.Value.role != RoleType.RoleAdmin)
                        {
                            hostName.Text = member.Value.name;
                            m_otherUniqid = member.Value.uniqid;
                            department.Visibility = Visibility.Visible;
                            break;
                        }
                    }
                }
            }

            
          
            // This panel does not subscribe to header changes, so only an image already in
            // G_Uniqid2Header at this point is shown.
            if (InfomationCollector.G_Uniqid2Header.ContainsKey(m_otherUniqid))
            {
                CommonFunc.GetNetworkImage(InfomationCollector.G_Uniqid2Header[m_otherUniqid], hostHeader);
            }
        }

        private void showMask()
        {
            if (m_mask == null)
            {
                // The mask copies this panel's size and is centered on it, with its close button
                // hidden.
                m_mask = new MaskWindow(m_parent.AInfo, StartUpMode.Meeting1v1ActiveMode, false);
                m_mask.Height = Height;
                m_mask.Width = Width;
                m_mask.Owner = this;
                m_mask.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                m_mask.Show();
            }
        }

        private void refuse_Click(object sender, RoutedEventArgs e)
        {
            GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("Meeting1v1Cancled"), null);

            showMask();

            // Response code "3" is sent after the mask is shown; the panel itself is not closed by
            // this handler.
            GlobalControl.Instance.WriteToPipe(m_parent.AInfo, (int)m_parent.CInfo.mode, EmVideoConfPipeMsgType.type_onInviteResponse, m_parent.CInfo.conferenceid, "3");
        }

        protected override void OnContentRendered(EventArgs e)
        {
            // Errors from filling the UI or playing the sound are logged, so
            // base.OnContentRendered still runs.
            try
            {
                LogHelper.Info("meeting 1v1 active content rendered");
                UpdateUI();
                GlobalControl.Instance.PlayInviteMusic(m_parent);
            }
            catch(Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
            base.OnContentRendered(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            LogHelper.Info("meeting 1v1 active invite window closed");
            NemoManager.Instance.CheckAndSetVideoState(m_guid, false, false);
            base.OnClosed(e);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            // Moving this panel moves its owner to the same top-left corner.
            if (Owner != null)
            {
                Owner.Left = Left;
                Owner.Top = Top;
            }
        }
        protected override void micStateChanged(BtnStatus status)
        {
            mic.IsMute = (status != BtnStatus.Status_Open);

            mic.warning.Visibility = (status == BtnStatus.Status_Disable) ? Visibility.Visible : Visibility.Collapsed;
            base.micStateChanged(status);
        }

        public override void videoStateChanged(BtnStatus status)
        {
            video.IsMute = (status != BtnStatus.Status_Open);

            video.warning.Visibility = (status == BtnStatus.Status_Disable) ? Visibility.Visible : Visibility.Collapsed;
            base.videoStateChanged(status);
        }
   
    }
}
