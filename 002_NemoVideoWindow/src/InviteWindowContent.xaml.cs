/*
 * Shows an incoming conference invitation for the conference and account held by a
 * BackgroundWindow: its title, the host's department and name, up to three participants with
 * avatars, mic and camera choices, and accept and refuse buttons. The constructor records the
 * creation time and subscribes to header updates. The first render checks that the invite is still
 * alive, arms a timeout 60 seconds after creation, then fills the UI and plays the invite music.
 * Accepting or refusing covers the window with a mask window. Closing releases the mask and timer,
 * withdraws this window's video request and unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace NemoVideoWindow
{
    /// <summary>
    /// InviteWindowContent.xaml 的交互逻辑
    /// </summary>
    public partial class InviteWindowContent : Window
    {
        /// <summary>
        /// Overlay shown after the user accepts or refuses; null while none is shown, and showMask
        /// creates it at most once.
        /// </summary>
        private MaskWindow m_mask;
        private BackgroundWindow m_parent;
        /// <summary>
        /// Created at most once, on first render, and disposed in OnClosing.
        /// </summary>
        private System.Threading.Timer m_timer;
        /// <summary>
        /// Set only after the accept event is sent successfully; while true, the timeout callback
        /// leaves the invite open, and StopMask clears it.
        /// </summary>
        private bool m_inviteAccepted;
        /// <summary>
        /// Reference position (with the left value below) set by UpdateLocation or on render;
        /// OnLocationChanged measures drags against it.
        /// </summary>
        private double m_autoLocationTop;
        private double m_autoLocationLeft;
        /// <summary>
        /// True while the left button is held over the draggable border, so only user drags can
        /// trigger a move of the invite.
        /// </summary>
        private bool m_isMoving = false;
        /// <summary>
        /// Whole seconds since the 1970 epoch at construction, the base of the 60-second invite
        /// deadline.
        /// </summary>
        private double m_createTime;
        /// <summary>
        /// Uniqids of non-admin members in enumeration order; the first three fill the avatar slots
        /// and a fourth shows the "more" marker.
        /// </summary>
        private List<string> m_partids = new List<string>();
        /// <summary>
        /// Uniqids whose header image was already requested, so each image is requested once
        /// however often headers change.
        /// </summary>
        private HashSet<string> m_headerStatus = new HashSet<string>();
        /// <summary>
        /// Uniqid of the member with the admin role, found by UpdateUI; its header goes to
        /// hostHeader.
        /// </summary>
        private string m_hostUniqid = "";
        public BtnStatus InviteMicStatus { set; get; } = BtnStatus.Status_Disable;
        public BtnStatus InviteVideoStatus { set; get; } = BtnStatus.Status_Disable;
        /// <summary>
        /// Identifies this window to NemoManager's video-state tracking and in the logs.
        /// </summary>
        private String m_guid = Guid.NewGuid().ToString();


        public InviteWindowContent(BackgroundWindow parent)
        {
            m_parent = parent;
            m_partids.Clear();
            InitializeComponent();
            watermark.AInfo = parent.AInfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            // Removes the watermark registered just above, so the global list does not keep it
            // after the window closes.
            Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };

            // The same computation is repeated in OnContentRendered, so the two second counts are
            // directly comparable.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            TimeSpan ts = DateTime.Now - startTime;
            m_createTime = Convert.ToInt64(ts.TotalSeconds);

            // OnClosing removes this with a new delegate of the same method, which works because
            // delegates compare equal by target and method.
            GlobalControl.Instance.HeaderChangedEvent += new MemberHeaderChanged(MemberHeaderChanged);
            // Applies any headers already cached at construction, since they will not raise the
            // event again.
            MemberHeaderChanged();
            LogHelper.Info(string.Format("meeting invite window guid is {0}", m_guid));
        }

        /// <summary>
        /// Besides moving the window and its mask, this makes the new position the reference that
        /// OnLocationChanged compares drags with.
        /// </summary>
        public void UpdateLocation(double top, double left)
        {
            m_autoLocationTop = top;
            m_autoLocationLeft = left;
            Top = top;
            Left = left;
            if (m_mask != null)
            {
                m_mask.Top = top;
                m_mask.Left = left;
            }
        }

        /// <summary>
        /// While connected, a warning row is shown and the window grows by its height, e.g.
        /// MinHeight 200 and a 40-high row give 240; the mask is kept at the same height.
        /// </summary>
        public void UpdateCallState(bool bConnected, string tips)
        {
            if (bConnected)
            {
                warning.Visibility = System.Windows.Visibility.Visible;
                Height = MinHeight + warning.Height;
                warningTips.Text = tips;
            }
            else
            {
                warning.Visibility = System.Windows.Visibility.Collapsed;
                Height = MinHeight;
            }
            if (m_mask != null)
            {
                m_mask.Height = Height;
            }
        }

        /// <summary>
        /// An empty department swaps the host-name and department pair for the single noDepartment
        /// text, which UpdateUI then fills with the host's name.
        /// </summary>
        public void UINoDepartment(String deptText)
        {
            if (deptText.Length == 0)
            {
                hostName.Visibility = System.Windows.Visibility.Collapsed;
                department.Visibility = System.Windows.Visibility.Collapsed;
                noDepartment.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                hostName.Visibility = System.Windows.Visibility.Visible;
                department.Visibility = System.Windows.Visibility.Visible;
                noDepartment.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        public void UpdateUI()
        {
            // Without a conference number nothing is filled in, including the mic and camera
            // state.
            if (String.IsNullOrEmpty(m_parent.CInfo.conferenceNum))
            {
                return;
            }
            int confid = m_parent.CInfo.conferenceid;
            LogHelper.Info("meeting invite window update");
            InitVideoAndAudio();
            //会议标题
            string title = m_parent.CInfo.conferenceTitle;
            ConfigInfo config = GlobalControl.Instance.GetConfigInfoByAppinfo(m_parent.AInfo);
            // The creator's own ordered conference gets a shorter title: over 7 characters keeps 3
            // leading and 4 trailing, e.g. "ABCDEFGHIJ" becomes "ABC...GHIJ".
            if(m_parent.CInfo.type == ConferenceType.Ordered && m_parent.CInfo.creatorUniqid == config.extUserId)
            {
                int titleLen = title.Length;
                if (titleLen > 7)
                {
                    title = title.Substring(0, 3) + "..." + title.Substring(titleLen - 4, 4);
                }
                title = String.Format(CommonFunc.GetLanguageText("OrderConferenceTitle"), title);
            }
            else
            {
                // Other invites keep 4 leading and 5 trailing characters once over 9, e.g.
                // "ABCDEFGHIJKL" becomes "ABCD...HIJKL".
                int titleLen = title.Length;
                if (titleLen > 9)
                {
                    title = title.Substring(0, 4) + "..." + title.Substring(titleLen - 5, 5);
                }
                title = String.Format(CommonFunc.GetLanguageText("InviteConferenceTitle"), title);
            }
            tips.Text = title;
            //会议部门,部门为多个时只显示第一个
            string deptText = m_parent.CInfo.creatorDepartments;
            int deptIndex = deptText.IndexOf('\n');
            if (deptIndex >= 0 && deptIndex < deptText.Length)
                deptText = deptText.Substring(0, deptIndex);
            // Long departments keep their last 8 characters, e.g. "ABCDEFGHIJ" becomes
            // "...CDEFGHIJ".
            if (deptText.Length > 8)
            {
                deptText = "..." + deptText.Substring(deptText.Length - 8, 8);
            }
            department.Text = deptText;
            // Must run before the member loop, which picks hostName or noDepartment for the host's
            // name by the visibility set here.
            UINoDepartment(department.Text);

            //会议成员姓名及头像
            if (m_partids.Count > 3)
            {
                return;
            }

            m_partids.Clear();
            List<string> names = new List<string>();
            // The shared member table is read under GlobalControl.MemberLock; names and m_partids
            // are appended in step so their indexes match.
            lock (GlobalControl.MemberLock)
            {
                if (InfomationCollector.G_AllMembers != null && InfomationCollector.G_AllMembers.ContainsKey(confid))
                {
                    foreach (KeyValuePair<string, MemberInfo> member in InfomationCollector.G_AllMembers[confid])
                    {
                        MemberInfo memberInfo = member.Value;
                        if (memberInfo.role == RoleType.RoleAdmin)
                        {
                            if (noDepartment.Visibility == System.Windows.Visibility.Visible)
                            {
                                noDepartment.Text = memberInfo.name;
                            }
                            else
                            {
                                hostName.Text = memberInfo.name;
                            }
                            m_hostUniqid = memberInfo.uniqid;
                        }
                        else
                        {
                            m_partids.Add(memberInfo.uniqid);
                            names.Add(memberInfo.name);
                        }
                    }
                }
            }

            // Slots are only ever made visible here, never hidden again.
            if (m_partids.Count > 0)
            {
                part1.Visibility = System.Windows.Visibility.Visible;
                user1Name.Text = names[0];
            }
            if (m_partids.Count > 1)
            {
                part2.Visibility = System.Windows.Visibility.Visible;
                user2Name.Text = names[1];
            }
            if (m_partids.Count > 2)
            {
                part3.Visibility = System.Windows.Visibility.Visible;
                user3Name.Text = names[2];
            }
            if (m_partids.Count > 3)
            {
                more.Visibility = System.Windows.Visibility.Visible;
            }
            // Headers already cached fire no later event, so they are shown for the ids just filled.
            MemberHeaderChanged();
        }

        /// <summary>
        /// A voice conference hides both camera buttons and the video element whatever
        /// InviteVideoStatus holds.
        /// </summary>
        public void videoStateChanged()
        {
            if (m_parent.CInfo.IsVoice())
            {
                videoUnmute.Visibility = System.Windows.Visibility.Hidden;
                videoMute.Visibility = System.Windows.Visibility.Hidden;
                m_parent.SetVideoElementVisible(VideoElementShowFlag.ShouldShow, false);
                return;
            }

            // The unmuted button shows while the camera is chosen open; clicking it closes it.
            videoUnmute.Visibility = InviteVideoStatus == BtnStatus.Status_Open ? Visibility.Visible : Visibility.Hidden;
            videoMute.Visibility = InviteVideoStatus == BtnStatus.Status_Open ? Visibility.Hidden : Visibility.Visible;
            // Registers this window's camera choice under m_guid; OnClosing sets it back to false.
            NemoManager.Instance.CheckAndSetVideoState(m_guid, InviteVideoStatus == BtnStatus.Status_Open);
            m_parent.SetVideoElementVisible(VideoElementShowFlag.ShouldShow, InviteVideoStatus == BtnStatus.Status_Open);
        }

        /// <summary>
        /// Both Status_Close and Status_Disable show the muted button, because only Status_Open
        /// shows the unmuted one.
        /// </summary>
        public void micStateChanged()
        {
            // The unmuted button shows while the mic is chosen open; clicking it mutes.
            micUnmute.Visibility = InviteMicStatus == BtnStatus.Status_Open? Visibility.Visible : Visibility.Hidden;
            micMute.Visibility = InviteMicStatus == BtnStatus.Status_Open ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// The host and each of the first three participants get their image requested once its URL
        /// appears in G_Uniqid2Header. The uniqid is marked before the request, so a later header
        /// event for an already loaded avatar is skipped.
        /// </summary>
        public void MemberHeaderChanged()
        {
            if (InfomationCollector.G_Uniqid2Header.ContainsKey(m_hostUniqid) && !m_headerStatus.Contains(m_hostUniqid))
            {
                m_headerStatus.Add(m_hostUniqid);
                CommonFunc.GetNetworkImage(InfomationCollector.G_Uniqid2Header[m_hostUniqid], hostHeader);
            }
            if (m_partids.Count > 0)
            {
                string uniqid1 = m_partids[0];
                if (InfomationCollector.G_Uniqid2Header.ContainsKey(uniqid1) && !m_headerStatus.Contains(uniqid1))
                {
                    LogHelper.Info(String.Format("invite window begin request header 1 : {0}", InfomationCollector.G_Uniqid2Header[uniqid1]));
                    m_headerStatus.Add(uniqid1);
                    CommonFunc.GetNetworkImage(InfomationCollector.G_Uniqid2Header[uniqid1], user1Header);
                }
            }
            if (m_partids.Count > 1)
            {
                string uniqid2 = m_partids[1];
                if (InfomationCollector.G_Uniqid2Header.ContainsKey(uniqid2) && !m_headerStatus.Contains(uniqid2))
                {
                    LogHelper.Info(String.Format("invite window begin request header 2 : {0}", InfomationCollector.G_Uniqid2Header[uniqid2]));
                    m_headerStatus.Add(uniqid2);
                    CommonFunc.GetNetworkImage(InfomationCollector.G_Uniqid2Header[uniqid2], user2Header);
                }
            }
            if (m_partids.Count > 2)
            {
                string uniqid3 = m_partids[2];
                if (InfomationCollector.G_Uniqid2Header.ContainsKey(uniqid3) && !m_headerStatus.Contains(uniqid3))
                {
                    LogHelper.Info(String.Format("invite window begin request header 3 : {0}", InfomationCollector.G_Uniqid2Header[uniqid3]));
                    m_headerStatus.Add(uniqid3);
                    CommonFunc.GetNetworkImage(InfomationCollector.G_Uniqid2Header[uniqid3], user3Header);
                }
            }
        }

        /// <summary>
        /// Steps run in order: liveness check, timeout timer, reference position, UI fill, music.
        /// Any exception is logged and the base handler still runs.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            try
            {
                if (!GlobalControl.Instance.IsInviteAlive(m_parent.AInfo, m_parent.CInfo.conferenceid))
                {
                    LogHelper.Info("invite is not alive");
                    Close();
                    return;
                }
                // The null check keeps a second timer from being started if the content renders
                // again.
                if (m_timer == null)
                {
                    DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                    TimeSpan ts = DateTime.Now - startTime;
                    // Seconds left until 60 s after creation, e.g. created at 1000 and rendered at
                    // 1015 gives 45, so the timer first fires after 45000 ms and repeats at that
                    // period until disposed.
                    int waitTime = Convert.ToInt32(m_createTime + 60 - Convert.ToInt64(ts.TotalSeconds));
                    if (waitTime <= 0)
                    {
                        GlobalControl.Instance.CloseInvite(m_parent.AInfo, m_parent.CInfo.conferenceid, ConfErr.ConfErrNotUse);
                    }
                    else
                    {
                        m_timer = new System.Threading.Timer((sender) =>
                        {
                            // The timer runs on a thread-pool thread, so closing is marshalled to
                            // the UI dispatcher.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (!m_inviteAccepted)
                                {
                                    LogHelper.Info("invite timeout and close invite window");
                                    GlobalControl.Instance.CloseInvite(m_parent.AInfo, m_parent.CInfo.conferenceid, ConfErr.ConfErrNotUse);
                                }
                            }));
                        }, this, waitTime * 1000, waitTime * 1000);
                    }
                }
                m_autoLocationTop = Top;
                m_autoLocationLeft = Left;
                LogHelper.Info("meeting invite window rendered"); 
                UpdateUI();
                GlobalControl.Instance.PlayInviteMusic(m_parent);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
            base.OnContentRendered(e);
        }
       
        /// <summary>
        /// With a usable device, the saved normal setting decides open or closed. Both button pairs
        /// are then refreshed from the result.
        /// </summary>
        private void InitVideoAndAudio()
        {
            if (InfomationCollector.CurrentMicStatus != BtnStatus.Status_Disable)
            {
                InviteMicStatus = CommonFunc.GetNormalSetting(m_parent.AInfo, Normal_Set.Type_Mic) ? BtnStatus.Status_Open : BtnStatus.Status_Close;
            }
            else
            {
                InviteMicStatus = BtnStatus.Status_Disable;
            }
            if (InfomationCollector.CurrentVideoStatus != BtnStatus.Status_Disable)
            {
                InviteVideoStatus = CommonFunc.GetNormalSetting(m_parent.AInfo, Normal_Set.Type_Video) ? BtnStatus.Status_Open : BtnStatus.Status_Close;
            }
            else
            {
                InviteVideoStatus = BtnStatus.Status_Disable;
            }
            micStateChanged();
            videoStateChanged();
        }

        /// <summary>
        /// The mask is sized like this window, owned by it and centred on it, so it covers the
        /// content while a response is pending.
        /// </summary>
        void showMask()
        {
            if (m_mask == null)
            {
                m_mask = new MaskWindow(m_parent.AInfo, StartUpMode.InviteMode, false);
                m_mask.Height = Height;
                m_mask.Width = Width;
                m_mask.Owner = this;
                m_mask.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                m_mask.Show();
            }
        }

        /// <summary>
        /// The accepted flag is cleared only when a mask existed, letting the timeout close the
        /// invite again.
        /// </summary>
        public void StopMask()
        {
            if (m_mask != null)
            {
                m_mask.Close();
                m_mask = null;
                m_inviteAccepted = false;
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            LogHelper.Info(String.Format("invite window closing guid : {0}", m_guid));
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
            // Withdraws any open-camera request this window registered under m_guid.
            NemoManager.Instance.CheckAndSetVideoState(m_guid, false);
            GlobalControl.Instance.HeaderChangedEvent -= new MemberHeaderChanged(MemberHeaderChanged);
            base.OnClosing(e);
        }

        /// <summary>
        /// Sends response "0" through the pipe with the conference mode and id, after covering the
        /// window.
        /// </summary>
        private void refuse_Click(object sender, RoutedEventArgs e)
        {
            showMask();
            GlobalControl.Instance.WriteToPipe(m_parent.AInfo, (int)m_parent.CInfo.mode, EmVideoConfPipeMsgType.type_onInviteResponse, m_parent.CInfo.conferenceid, "0");
        }

        private void accept_Click(object sender, RoutedEventArgs e)
        {
            // The mask and accepted flag are set only when the accept event was sent, so a failed
            // send leaves the invite usable and still subject to the timeout.
            if (GlobalControl.Instance.SendAcceptInviteEvent(m_parent, "1"))
            {
                showMask();
                m_inviteAccepted = true;
            }
        }

        /// <summary>
        /// The mic buttons change state only while a mic device is usable; otherwise a toast
        /// reports the missing device and the state is left unchanged.
        /// </summary>
        private void micUnmute_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("invite set mic mute");
            if (InfomationCollector.CurrentMicStatus != BtnStatus.Status_Disable)
            {
                InviteMicStatus = BtnStatus.Status_Close;
                micStateChanged();
            }
            else
            {
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("HaveNoMicDev"), null);
            }
        }

        private void micMute_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("invite set mic unmute");
            if (InfomationCollector.CurrentMicStatus != BtnStatus.Status_Disable)
            {
                InviteMicStatus = BtnStatus.Status_Open;
                micStateChanged();
            }
            else
            {
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("HaveNoMicDev"), null);
            }
        }

        private void videoUnmute_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("invite set video mute");
            if (InfomationCollector.CurrentVideoStatus != BtnStatus.Status_Disable)
            {
                // The video request is updated before videoStateChanged, which sets it again from
                // the new status.
                NemoManager.Instance.CheckAndSetVideoState(m_guid, false);
                InviteVideoStatus = BtnStatus.Status_Close;
                videoStateChanged();
            }
            else
            {
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("HaveNoCameraDev"), null);
            }
        }

        private void videoMute_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("invite set video unmute");
            if (InfomationCollector.CurrentVideoStatus != BtnStatus.Status_Disable)
            {
                NemoManager.Instance.CheckAndSetVideoState(m_guid, true);
                InviteVideoStatus = BtnStatus.Status_Open;
                videoStateChanged();
            }
            else
            {
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("HaveNoCameraDev"), null);
            }
        }

        /// <summary>
        /// The owner window follows this one. While dragging, moving at least half the width
        /// sideways or more than half the height vertically from the reference asks GlobalControl
        /// to move the invite, e.g. width 400, reference left 100, new left 300 gives 200 ≥ 200.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            if (Owner != null)
            {
                Owner.Left = Left;
                Owner.Top = Top;
            }
            if (m_isMoving)
            {
                if (Math.Abs(m_autoLocationLeft - Left) >= Width / 2 || Math.Abs(m_autoLocationTop - Top) > Height / 2)
                {
                    GlobalControl.Instance.MoveInvite(m_parent);
                }
            }
        }

        protected void Border_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                m_isMoving = true;
                // DragMove returns only when the button is released, so m_isMoving stays true
                // through every location change of the drag.
                DragMove();
            }
            else
            {
                m_isMoving = false;
            }
        }
    }
}
