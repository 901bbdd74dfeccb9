/*
 * Presents a one-to-one invite that the user can accept with audio, accept in the conference's own
 * mode, or refuse. Each choice sends a response and covers the window with a MaskWindow. UpdateUI
 * picks the voice or video layout and shows the admin member as host. The host's header image is
 * loaded once, either right away or when GlobalControl raises HeaderChangedEvent. A timer closes
 * the invite through GlobalControl.CloseInvite every minute while no accept is recorded, and
 * dragging the window far from the position set by UpdateLocation asks GlobalControl to move the
 * invite.
 */
using NemoSDK;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace NemoVideoWindow
{
    /// <summary>
    /// Meeting1v1UnactiveInvite.xaml 的交互逻辑
    /// </summary>
    public partial class Meeting1v1UnactiveInvite : Window
    {
        /// <summary>
        /// Uniqid of the admin member shown as host; MemberHeaderChanged looks up the header image
        /// by it.
        /// </summary>
        string m_hostUniqid = "";
        MaskWindow m_mask = null;
        /// <summary>
        /// Set once the header image request is made, so later header events do not reload it.
        /// </summary>
        bool m_headerHaveSetted = false;
        /// <summary>
        /// True after an accept was sent successfully. While it is set the timeout timer does
        /// nothing, and StopMask clears it.
        /// </summary>
        bool m_inviteAccepted = false;
        BackgroundWindow m_parent;
        /// <summary>
        /// True for a voice conference or when the user's expected video is MEEV_DoNotWatchVideo.
        /// It decides the layout and the mode sent by accept_Click.
        /// </summary>
        bool m_bAudioType = false;
        /// <summary>
        /// This class derives from Window, not WindowContentBase, so it keeps its own parent and
        /// guid for camera state requests.
        /// </summary>
        string m_guid = Guid.NewGuid().ToString();
        Timer m_timer = null;

        /// <summary>
        /// Position last set by UpdateLocation; a drag is measured against it, not against where
        /// the drag started.
        /// </summary>
        double m_autoLocationTop = 0;
        double m_autoLocationLeft = 0;

        bool m_isMoving = false;

        public Meeting1v1UnactiveInvite(BackgroundWindow parent)
        {
            m_parent = parent;
            InitializeComponent();
           
            watermark.AInfo = parent.AInfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };

            LogHelper.Info(string.Format("meeting 1v1 unactive invite window guid is {0}", m_guid));
            GlobalControl.Instance.HeaderChangedEvent += MemberHeaderChanged;
            MemberHeaderChanged();
        }
        public void UpdateLocation(double top, double left)
        {
            m_autoLocationTop = top;
            m_autoLocationLeft = left;
            Top = top;
            Left = left;
            // A shown mask is moved along so it stays over this window.
            if (m_mask != null)
            {
                m_mask.Top = top;
                m_mask.Left = left;
            }
        }
        public void UpdateCallState(bool bConnected,string tips)
        {
            // When the flag is true the warning strip is shown with the tips and the window grows
            // by the strip's height. Otherwise the window shrinks back to MinHeight, and the mask
            // follows the new height either way.
            if(bConnected)
            {
                warning.Visibility = Visibility.Visible;
                Height = MinHeight + warning.Height;
                warningTips.Text = tips;
            }
            else
            {
                warning.Visibility = Visibility.Collapsed;
                Height = MinHeight;
            }
            if (m_mask != null)
            {
                m_mask.Height = Height;
            }
        }
        public void UpdateUI()
        {
            if (string.IsNullOrEmpty(m_parent.CInfo.conferenceNum))
            {
                return;
            }
            
            // The audio layout also applies to a video conference when the user chose not to watch
            // video.
            m_bAudioType = m_parent.CInfo.IsVoice() || (GlobalControl.Instance.MyExpectVideo == (int)MemberExopectVideo.MEEV_DoNotWatchVideo);
            int confId = m_parent.CInfo.conferenceid;
            string departName = m_parent.CInfo.creatorDepartments;
            // Only the first line of the creator's departments is shown. A line longer than 21
            // characters keeps its last 21 behind "...", so a 30-character line becomes 24
            // characters.
            int index = departName.IndexOf('\n');
            if (index >= 0 && index < departName.Length)
            {
                departName = departName.Substring(0, index);
            }
            if (departName.Length > 21)
            {
                departName = "..." + departName.Substring(departName.Length - 21, 21);
            }
            department.Text = departName;

            // The voice layout shows only justAudioAccept. The video layout shows audioAccept and
            // videoAccept and requests the camera on under m_guid.
            if (m_bAudioType)
            {
                meetingTitle.Text = CommonFunc.GetLanguageText("Invite1v1VoiceTips");
                // one one one conference
                m_parent.SetVideoElementVisible(VideoElementShowFlag.ShouldShow, false);
                background.Background = new SolidColorBrush(Color.FromArgb(217, 21, 21, 21));
                background.Opacity = 1;
                audioAccept.Visibility = Visibility.Collapsed;
                justAudioAccept.Visibility = Visibility.Visible;
                videoAccept.Visibility = Visibility.Collapsed;
            }
            else
            {
                meetingTitle.Text = CommonFunc.GetLanguageText("Invite1v1VideoTips");
                m_parent.SetVideoElementVisible(VideoElementShowFlag.ShouldShow, true);
                NemoManager.Instance.CheckAndSetVideoState(m_guid, true, false);
                background.Background = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                background.Opacity = 0.3;
                audioAccept.Visibility = Visibility.Visible;
                videoAccept.Visibility = Visibility.Visible;
                justAudioAccept.Visibility = Visibility.Collapsed;
            }
            // one one one conference.
            lock (GlobalControl.MemberLock)
            {
                //两人会议主持人相同
                if (InfomationCollector.G_AllMembers != null && InfomationCollector.G_AllMembers.ContainsKey(confId))
                {
                    // Takes the first RoleAdmin member of this conference as host; if none is
                    // found, the host fields stay as they were.
                    foreach (var member in InfomationCollector.G_AllMembers[confId])
                    {
                        if (member.Value.role == RoleType.RoleAdmin)
                        {
                           hostName.Text = member.Value.name;
                           m_hostUniqid = member.Value.uniqid;
                           break;
                        }
                    }

                }
            }

            MemberHeaderChanged();
        }

        public void MemberHeaderChanged()
        {
            if(InfomationCollector.G_Uniqid2Header.ContainsKey(m_hostUniqid) && ! m_headerHaveSetted)
            {
                m_headerHaveSetted = true;
                CommonFunc.GetNetworkImage(InfomationCollector.G_Uniqid2Header[m_hostUniqid], hostHeader);
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            try
            {
                LogHelper.Info("meeting 1v1 unactive content rendered");

                // The timer first fires after 60000 ms and then every 60000 ms on a thread-pool
                // thread, so the close is marshalled to the UI thread with Dispatcher.Invoke.
                m_timer = new Timer((a) =>
                {
                    if (!m_inviteAccepted)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            LogHelper.Info("meeting 1v1 invite timeout and close invite window");
                            GlobalControl.Instance.CloseInvite(m_parent.AInfo, m_parent.CInfo.conferenceid, ConfErr.ConfErrNotUse);
                        }));
                    }
                }, this, 1000 * 60 * 1, 60000);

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
            LogHelper.Info("meeting 1v1 unactive closed");
            // Closing tears down what this window created: the mask, the timer, the camera request
            // under m_guid and the header subscription. Without the unsubscribe, the event on
            // GlobalControl.Instance would keep this window referenced.
            if (m_mask != null)
            {
                m_mask.Close();
                m_mask = null;
            }
            if (m_timer != null)
            {
                m_timer.Dispose();
                m_timer = null;
            }
            NemoManager.Instance.CheckAndSetVideoState(m_guid, false, false);

            GlobalControl.Instance.HeaderChangedEvent -= MemberHeaderChanged;
            base.OnClosed(e);
        }

       protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            if (Owner != null)
            {
                Owner.Left = Left;
                Owner.Top = Top;
            }
            //MoveInvite
            if (m_isMoving)
            {
                // This applies only during a drag. A move of at least half the width sideways, or
                // more than half the height vertically, from the set position asks for a move;
                // with a Width of 400, a 200-pixel shift is enough.
                if((Math.Abs(m_autoLocationLeft - Left)>=Width/2)|| (Math.Abs(m_autoLocationTop - Top) > Height / 2))
                {
                    GlobalControl.Instance.MoveInvite(m_parent);
                }
            
            }
        }
        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove blocks until the button is released, so m_isMoving is set before it
                // for the location changes during the drag.
                m_isMoving = true;
                DragMove();
            }
            else
            {
                m_isMoving = false;
            }
        }
     
        private void showMask()
        {
            // Creates the mask once, sized like this window and centered on it, without a close
            // button.
            if (m_mask == null)
            {
                m_mask = new MaskWindow(m_parent.AInfo, StartUpMode.Meeting1v1UnactiveMode, false);
                m_mask.Height = Height;
                m_mask.Width = Width;
                m_mask.Owner = this;
                m_mask.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                m_mask.Show();
            }
        }
        public void StopMask()
        {
            if (m_mask != null)
            {
                m_mask.Close();
                m_mask = null;
                // Removing the mask also clears m_inviteAccepted, so the timer can time the invite
                // out again.
                m_inviteAccepted = false;
            }
        }
        /// <summary>
        /// accept invite in audio mode
        /// </summary>
        private void audioAccept_Click(object sender, RoutedEventArgs e)
        {
            // Sends "2", and only if sending succeeds shows the mask, records the accept and
            // closes local video.
            if (GlobalControl.Instance.SendAcceptInviteEvent(m_parent,"2"))
            {
                showMask();
                m_inviteAccepted = true;

                NemoManager.Instance.SetVideoMute(BtnStatus.Status_Close, StateChangeLevel.LowLevel);
            }
        }
        /// <summary>
        /// refuse invite
        /// </summary>
        private void refuse_Click(object sender, RoutedEventArgs e)
        {
            GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("Meeting1v1Ended"), null);

            // Sends "0" without setting m_inviteAccepted, so the timer stays active for this
            // invite.
            showMask();
            GlobalControl.Instance.WriteToPipe(m_parent.AInfo, (int)m_parent.CInfo.mode, EmVideoConfPipeMsgType.type_onInviteResponse, m_parent.CInfo.conferenceid, "0");
        }
        /// <summary>
        /// accept invite in the conference's own mode
        /// </summary>
        private void accept_Click(object sender, RoutedEventArgs e)
        {
            // Sends "2" for the audio layout and "1" otherwise. The mask and accept flag follow
            // only a successful send.
            if (GlobalControl.Instance.SendAcceptInviteEvent(m_parent, m_bAudioType ? "2" : "1"))
            {
                showMask();
                m_inviteAccepted = true;
            }
        }
    }
}
