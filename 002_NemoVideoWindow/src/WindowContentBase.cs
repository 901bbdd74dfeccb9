/*
 * Base WPF window for meeting content, owned by a BackgroundWindow, holding the handlers that XAML
 * subclasses wire to their controls. The mic and camera buttons toggle mute through NemoManager
 * and show a toast. Their dropdown checkboxes build a DevSelectWindow popup, and a chosen device
 * goes back to NemoManager.ChooseDev. OnContentRendered subscribes to NemoManager's mic and video
 * state events and pushes the current states once. OnClosing unsubscribes and turns off this
 * window's video request. Moving the window drags its owner along.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Runtime.InteropServices;

using NemoSDK;

namespace NemoVideoWindow
{
    public class WindowContentBase : Window
    {
        /// <summary>
        /// Supplies AInfo, used to read device defaults and config, and CInfo, whose startup mode
        /// affects the video request.
        /// </summary>
        protected BackgroundWindow m_parent;
        /// <summary>
        /// Identifies this window in every CheckAndSetVideoState call, including the one in
        /// OnClosing that switches its video off.
        /// </summary>
        protected string m_guid = System.Guid.NewGuid().ToString();
        public WindowContentBase(BackgroundWindow parent)
        {
            m_parent = parent;
        }
        //关闭
        protected void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Uses Owner rather than m_parent; the close button hides the owning BackgroundWindow
            // and does nothing if there is no such owner.
            BackgroundWindow backwindow = this.Owner as BackgroundWindow;
            if (backwindow != null)
            {
                backwindow.HideWindow();
            }
        }
        protected void virtualSet_Click(object sender, RoutedEventArgs e)
        {
            GlobalControl.Instance.showMeetingSetting(SettingTab.Setting_Virtual, true, true);
        }

        /// <summary>
        /// Empty hook for subclasses. It runs after each mic toggle here, on every
        /// MicStateChangedEvent and once in OnContentRendered.
        /// </summary>
        protected virtual void micStateChanged(BtnStatus status)
        {
        }
        //麦克风
        protected void mic_BtnClick(object sender, RoutedEventArgs e)
        {
            if (InfomationCollector.CurrentMicStatus != BtnStatus.Status_Disable)
            {
                // Asks for the opposite status: Open becomes Close, and any other enabled status
                // becomes Open.
                NemoManager.Instance.SetMicMute(InfomationCollector.CurrentMicStatus == BtnStatus.Status_Open ? BtnStatus.Status_Close : BtnStatus.Status_Open,
                    StateChangeLevel.LowLevel);

                showToast(CommonFunc.GetLanguageText(InfomationCollector.CurrentMicStatus == BtnStatus.Status_Open ? "BaseWinMicUnmute" : "BaseWinMicMute"));

                micStateChanged(InfomationCollector.CurrentMicStatus);
            }
            else
                showToast(CommonFunc.GetLanguageText("HaveNoMicDev"));
        }
        protected void mic_SelectClick(object sender, RoutedEventArgs e)
        {
            // The sender is a CheckBox used as a dropdown toggle; it is unchecked again when the
            // popup closes or when there is no microphone.
            System.Windows.Controls.CheckBox thischk = e.OriginalSource as System.Windows.Controls.CheckBox;
            if (thischk == null) return;
            if (InfomationCollector.CurrentMicStatus == BtnStatus.Status_Disable)
            {
                showToast(CommonFunc.GetLanguageText("HaveNoMicDev"));
                if (thischk != null)
                    thischk.IsChecked = false;
                return;
            }
            DevSelectWindow select = new DevSelectWindow(m_parent.AInfo);
            select.DevSelectedEvent += new System.EventHandler<DevSelectedEventArgs>(this.devSelectedEvent);
            select.Closed += delegate
            {
                Activate();
                thischk.IsChecked = false;
            };
            double dpi;
            Point p;

            // The popup height is summed by hand: 46 base, 20 per title, 32 per row, 36 and 4 for
            // the split lines, 52 for the settings entry. With two mics and one speaker this gives
            // 46+20+32+64+36+20+32+32+4+52 = 338.
            int height = 46;
            SDKMediaDevInfo[] micdevs = NemoManager.Instance.GetDevList(SDKMediaDevType.DevType_MIC, false);
            select.AddDevTitle(CommonFunc.GetLanguageText("BaseWinSelectMic"));
            height += 20;

            string micid = "";
            bool ismicdev = false;
            // Fills micid and ismicdev from config. The Default row is selected when ismicdev is
            // true; otherwise the listed device whose id equals micid is selected.
            CommonFunc.GetDefaultDeviceIdFromConfig(m_parent.AInfo, SDKMediaDevType.DevType_MIC, ref micid, ref ismicdev);
            select.AddDevItem(CommonFunc.GetLanguageText("DefaultDevice"), micid, ismicdev, "mic_dev_list", SDKMediaDevType.DevType_MIC);
            height += 32;
            foreach (SDKMediaDevInfo dev in micdevs)
            {
                select.AddDevItem(dev.devName, dev.devId, (dev.devId == micid && !ismicdev), "mic_dev_list", SDKMediaDevType.DevType_MIC);
                height += 32;
            }
            select.AddSplitLine(true);
            height += 36;
            SDKMediaDevInfo[] speakerdevs = NemoManager.Instance.GetDevList(SDKMediaDevType.DevType_SPK, false);
            select.AddDevTitle(CommonFunc.GetLanguageText("BaseWinSelectSpeaker"));
            height += 20;

            string speakerid = "";
            bool isspeakerdef = false;
            CommonFunc.GetDefaultDeviceIdFromConfig(m_parent.AInfo, SDKMediaDevType.DevType_SPK, ref speakerid, ref isspeakerdef);
            select.AddDevItem(CommonFunc.GetLanguageText("DefaultDevice"), speakerid, isspeakerdef, "speaker_dev_list", SDKMediaDevType.DevType_SPK);
            height += 32;
            foreach (SDKMediaDevInfo dev in speakerdevs)
            {
                // Devices with "stereo" in their name, in any case, are left out and add no
                // height.
                if (dev.devName.ToLower().Contains("stereo"))
                    continue;
                select.AddDevItem(dev.devName, dev.devId, (dev.devId == speakerid && !isspeakerdef),
                     "speaker_dev_list", SDKMediaDevType.DevType_SPK);
                height += 32;
            }
            select.AddSplitLine(false);
            height += 4;
            // The audio test entry carries SettingTab.Setting_Audio as DataContext, and the same
            // tab comes back through DevSetEvent to open settings.
            DevSetItem testItem = select.AddDevSet("../../image/settingdlg/mic-100.png", CommonFunc.GetLanguageText("BaseWinAudioTest"));
            testItem.DataContext = SettingTab.Setting_Audio;
            testItem.DevSetEvent += (s, tab) =>
                    {
                        GlobalControl.Instance.showMeetingSetting(tab, true, true);
                    };
            height += 52;
            select.Height = height;

            dpi = CommonFunc.GetDpiFromVisual(this);
            p = new Point(0, 0);
            p = thischk.PointToScreen(p);
            // Puts the popup above the checkbox, dividing the screen point by dpi and leaving a
            // 4/dpi gap. With p.Y = 1000, dpi = 1.25 and height 338, Top = 800 - 338 - 3.2 =
            // 458.8. Left centres the popup horizontally on the checkbox.
            select.Top = p.Y / dpi - select.Height - 4 / dpi;
            select.Left = p.X / dpi - select.Width / 2 + thischk.Width / 2;

            select.Show();
        }
        public virtual void videoStateChanged(BtnStatus status)
        {
            ConfigInfo config = GlobalControl.Instance.GetConfigInfoByAppinfo(m_parent.AInfo);
            // With no config for this app, the video state is left unchanged.
            if (config == null)
                return;
            // The third argument is true only when not started in JoinWithNumMode and the meeting
            // type is not Audio.
            NemoManager.Instance.CheckAndSetVideoState(m_guid, status == BtnStatus.Status_Open, m_parent.CInfo.mode != StartUpMode.JoinWithNumMode && config.meetingtype != MeetingType.Audio);
        }
        //摄像头
        protected void video_BtnClick(object sender, RoutedEventArgs e)
        {
            if (InfomationCollector.CurrentVideoStatus != BtnStatus.Status_Disable)
            {
                NemoManager.Instance.SetVideoMute(InfomationCollector.CurrentVideoStatus == BtnStatus.Status_Open ? BtnStatus.Status_Close : BtnStatus.Status_Open,
                    StateChangeLevel.LowLevel);
                showToast(CommonFunc.GetLanguageText(InfomationCollector.CurrentVideoStatus == BtnStatus.Status_Open ? "BaseWinVideoUnmute" : "BaseWinVideoMute"));
            }
            else
                showToast(CommonFunc.GetLanguageText("HaveNoCameraDev"));
        }
        protected void video_SelectClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.CheckBox thischk = e.OriginalSource as System.Windows.Controls.CheckBox;
            // Unlike mic_SelectClick, the no-device check comes before the null check, so the
            // toast shows even if the source is not a CheckBox.
            if (InfomationCollector.CurrentVideoStatus == BtnStatus.Status_Disable)
            {
                showToast(CommonFunc.GetLanguageText("HaveNoCameraDev"));
                if (thischk != null)
                    thischk.IsChecked = false;
                return;
            }
            if (thischk == null) return;

            SDKMediaDevInfo[] videodevs = NemoManager.Instance.GetDevList(SDKMediaDevType.DevType_VIDEO, false);
            DevSelectWindow select = new DevSelectWindow(m_parent.AInfo);
            select.DevSelectedEvent += new System.EventHandler<DevSelectedEventArgs>(this.devSelectedEvent);
            select.Closed += delegate
            {
                Activate();
                thischk.IsChecked = false;
            };
            double dpi;
            Point p;

            int height = 46;
            select.AddDevTitle(CommonFunc.GetLanguageText("BaseWinSelectCamera"));
            height += 20;
            string videoId = "";
            bool isvideodef = false;
            CommonFunc.GetDefaultDeviceIdFromConfig(m_parent.AInfo, SDKMediaDevType.DevType_VIDEO, ref videoId, ref isvideodef);
            // Cameras get no Default row; a row is selected when its id equals videoId, whatever
            // isvideodef holds.
            foreach (SDKMediaDevInfo dev in videodevs)
            {
                select.AddDevItem(dev.devName, dev.devId, dev.devId == videoId, "video_dev_list", SDKMediaDevType.DevType_VIDEO);
                height += 32;
            }
            select.AddSplitLine(false);
            height += 4;
            DevSetItem setitem = select.AddDevSet("../../image/settingdlg/video-100.png", CommonFunc.GetLanguageText("BaseWinCameraSet"));
            setitem.DataContext = SettingTab.Setting_Video;
            setitem.DevSetEvent += (s, tab) =>
            {
                GlobalControl.Instance.showMeetingSetting(tab, true, true);
            };
            height += 52;
            select.Height = height;

            dpi = CommonFunc.GetDpiFromVisual(this);
            p = new Point(0, 0);
            p = thischk.PointToScreen(p);
            select.Top = p.Y / dpi - select.Height - 4 / dpi;
            select.Left = p.X / dpi - select.Width / 2 + thischk.Width / 2;

            select.Show();
        }
        /// <summary>
        /// Shared by both popups; the event args carry the device type, so one handler serves mic,
        /// speaker and camera choices.
        /// </summary>
        protected void devSelectedEvent(object sender, DevSelectedEventArgs args)
        {
            NemoManager.Instance.ChooseDev(args.DevId, args.IsDefault, args.DevType);
        }
        //toast
        protected void showToast(string text)
        {
            new V8Toast(this, 40) { toastTxt = { Text = text } }.Show();
        }
        protected override void OnContentRendered(EventArgs e)
        {
            // Subscribing here and then pushing the current statuses once makes the window's
            // controls match the state before any event arrives.
            NemoManager.Instance.MicStateChangedEvent += new StateChangeHandler(this.micStateChanged);
            NemoManager.Instance.VideoStateChangedEvent += new StateChangeHandler(this.videoStateChanged);
            micStateChanged(InfomationCollector.CurrentMicStatus);
            videoStateChanged(InfomationCollector.CurrentVideoStatus);
            base.OnContentRendered(e);
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            LogHelper.Info(string.Format("meeting content window closing {0}", m_parent.CInfo.mode));
            // Removing a newly built delegate works because delegates compare equal by target and
            // method, so this detaches the handler added in OnContentRendered.
            NemoManager.Instance.MicStateChangedEvent -= new StateChangeHandler(this.micStateChanged);
            NemoManager.Instance.VideoStateChangedEvent -= new StateChangeHandler(this.videoStateChanged);
            // Withdraws this window's video request, keyed by m_guid.
            NemoManager.Instance.CheckAndSetVideoState(m_guid,false,false);
            base.OnClosing(e);
        }
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            // Keeps the owner at the same Left and Top as this window, so the two move together.
            if (this.Owner != null)
            {
                this.Owner.Left = Left;
                this.Owner.Top = Top;
            }
        }
        protected void Border_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // DragMove is called only while the left button is held, so plain hovering does
            // nothing.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
