/*
 * An overlay that sits on the floating video window and shows one participant's name, host or
 * co-host badge, mute icon and a speaking animation. While the mouse is over it, it swaps this
 * info for the control bar. UpdateVideoInfo recomputes everything from SDK and InfomationCollector
 * state each time it is called. The speaking animation is driven by a thread-pool timer whose
 * ticks are sent to the UI dispatcher. When dragged, the overlay moves its owner along and records
 * the shared position.
 */
using NemoSDK;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;



namespace NemoVideoWindow
{
    /// <summary>
    /// VideoFloatingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VideoFloatingWindow : Window
    {
        /// <summary>
        /// This is non-null only while the speaking animation runs. It is created and disposed in
        /// updateMicValue, and disposed again in OnClosing.
        /// </summary>
        private System.Threading.Timer m_timer;
        /// <summary>
        /// This counts animation ticks and is reset to 0 when the animation stops, so each run
        /// starts from zero height.
        /// </summary>
        private double currValue = 0;
        public VideoFloatingWindow(bool isVoice)
        {
            InitializeComponent();
            floatingControl.InitState(false, isVoice);
        }
        public void UpdateAppinfo(AppInfo appinfo)
        {
            floatingControl.SetAppinfo(appinfo);
            watermark.AInfo = appinfo;
            // The watermark registered here stays in the global list until this window's Closed
            // event removes it.
            GlobalControl.Instance.AddWatermarkItem(watermark);
            Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };
        }


        public void UpdateMode(StartUpMode mode)
        {
            floatingControl.SetMode(mode);
        }


        public void UpdateVideoInfo(uint pid)
        {
            string uniqid ="";
            uint memberPid = pid;
            // A content-sender pid is mapped to pid − 1 for member lookups. For example, sender
            // pid 8 uses 7 for role, mute and speaker checks, while the name below still uses 8.
            if (pid == InfomationCollector.Content.ContentSenderPid)
            {
                memberPid = pid - 1;
            }
            if (InfomationCollector.G_Pid2Uniqid.ContainsKey(memberPid))
            {
                uniqid = InfomationCollector.G_Pid2Uniqid[memberPid];
            }
            // When the pid has no uniqid, the role lookup still runs with an empty uniqid.
            var role = GlobalControl.Instance.GetRoleType(NemoManager.Instance.GetCallConferenceInfo().conferenceid, uniqid);
            hostIdentity.Visibility = (role == RoleType.RoleAdmin) ? Visibility.Visible : Visibility.Collapsed;
            subHostIdentity.Visibility = (role == RoleType.RoleJoinhost) ? Visibility.Visible : Visibility.Collapsed;


            // The mute icon is shown when IsLocalMicMute reports 0 (muted). The speaking
            // animation runs only when the icon is hidden.
            bool micmute = NemoManager.Instance.IsLocalMicMute(memberPid) == 0;
            micMute.Visibility = (micmute) ? Visibility.Visible : Visibility.Collapsed;
            // The speaker highlight needs both the active-speaker match and an unmuted mic, so it
            // never shows together with the mute icon.
            bool isActiveSpeaker = (InfomationCollector.ActiveSpeakerPid == memberPid && !micmute);
            activeSpeaker.Visibility = (isActiveSpeaker) ? Visibility.Visible : Visibility.Collapsed;
            updateMicValue(isActiveSpeaker);
            

            // Only one suffix is applied. All-see-one takes priority over the "Me" and
            // screen-share labels.
            string name = NemoManager.Instance.GetMemberName(pid, true);
            if (NemoManager.Instance.IsAllSeeOneMember(pid))
            {
               name = string.Format(CommonFunc.GetLanguageText("AllSeeOneing"), name);
            }
            else if (pid == 0)
            {
                name += CommonFunc.GetLanguageText("Me");
            }
            else if (pid == InfomationCollector.Content.ContentSenderPid)
            {
                name += string.Format("({0})", CommonFunc.GetLanguageText("ScreenShare"));
            }
            // Names longer than 18 characters keep their first 9 and last 9 characters around
            // "...". For example, a 20-character name becomes 21 characters with the middle 2
            // replaced.
            if (name.Length > 18)
            {
                name = name.Substring(0, 9) + "..." + name.Substring(name.Length - 9);
            }
            displayName.Text = name;
            floatingControl.UpdateMicAndVideo();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            floatingControl.Visibility = Visibility.Visible;
            info.Visibility = Visibility.Collapsed;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            info.Visibility = Visibility.Visible;
            floatingControl.Visibility = Visibility.Collapsed;
            base.OnMouseLeave(e);
        }

        private void updateMicValue(bool start)
        {
            if (start)
            {
                if (m_timer == null)
                {
                    // The first tick comes after 100 ms and then one every 100 ms. Repeated start
                    // calls keep the timer that already exists.
                    m_timer = new Timer(timeout, this, 100, 100);
                }
            }
            else
            {
                if (m_timer != null)
                {
                    m_timer.Dispose();
                    m_timer = null;
                }
                currValue = 0;
            }
        }
        private void timeout(object sender)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Counted on the UI thread, where stopping resets it; a tick queued before the
                // stop is dropped.
                if (m_timer == null)
                    return;
                currValue++;
                // Together these make the height go up and down. With MaxHeight 20, ticks 1–19
                // give heights 1–19, tick 20 gives 20 (count 1, offset 0), tick 21 gives 19, and
                // tick 40 brings it back to 0.
                int count = (int)currValue / (int)(activeBackground.MaxHeight);
                double offset = ((currValue) % activeBackground.MaxHeight);
                if (count % 2 == 0)
                {
                    activeBackground.Height = offset;
                }
                else
                {
                    activeBackground.Height = activeBackground.MaxHeight - offset;
                }
            }));
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            LogHelper.Info("VideoFloatingWindow is closing");
            // The timer is disposed here so no further ticks get queued for a window that is
            // closing.
            if (m_timer != null)
            {
                m_timer.Dispose();
                m_timer = null;
            }
            base.OnClosing(e);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            // The owner is moved only when one is set. This keeps the background window under the
            // overlay and stores the position for later floating windows.
            if (this.Owner != null)
            {
                this.Owner.Left = this.Left;
                this.Owner.Top = this.Top;
                InfomationCollector.AbsoluteFloatWindowTop = this.Top;
                InfomationCollector.AbsoluteFloatWindowLeft = this.Left;
            }
        }

        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }

}
