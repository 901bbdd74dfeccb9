/*
 * Runs a meeting settings window with tabs for general start-up preferences and the meeting
 * nickname, microphone and speaker choice with live level tests, camera choice with a mirrored
 * preview, the local recording folder, virtual background with beauty and filter effects, and
 * network route selection with a bandwidth test. Each tab is filled by its Init method when
 * UpdateUI runs or when the user switches to it, and user actions go to NemoManager.Instance and
 * are saved through CommonFunc. Route and bandwidth test results arrive as SDK callback events
 * that OnContentRendered subscribes and OnClosed removes. A separate popup holds the beauty or
 * filter strength slider and reports back through HandleEffectValueChanged, HandleShowOriView and
 * HandleResetValue. Closing stops the sound tests, closes the owner window and the popup, and
 * saves the list of background images.
 */
using log4net;
using NemoSDK;
using NemoVideoWindow.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Media;
using System.Windows.Media.Imaging;
using System.Timers;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace NemoVideoWindow
{
    /// <summary>
    /// MeetingSettingDlg.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingSettingDlg : Window
    {
        /// <summary>
        /// Read-only view of the AppInfo fetched from NemoManager in the constructor; every setting
        /// read and write in this window is keyed by it.
        /// </summary>
        public AppInfo Ainfo
        {
            get
            {
                return m_appinfo;
            }
        }
        /// <summary>
        /// Returns the flag passed to the constructor as bNativeOpen.
        /// </summary>
        public bool IsNativeOpen
        {
            get
            {
                return m_bNativeOpen;
            }
        }

        /// <summary>
        /// Which of the three sub-panels of the virtual video tab is active; the popup handlers use
        /// it to decide whether a slider value goes to a beauty effect, to a filter, or to neither.
        /// </summary>
        enum VirBgBeautyFilterMode
        {
            VirtualBg,
            Beauty,
            Filter
        }
        /// <summary>
        /// Radio group shared by the none, blur and image items, so only one background is checked
        /// at a time; the add item uses an empty group name instead.
        /// </summary>
        const string VirtualBackgroundGroup = "virtual_background_group";
        /// <summary>
        /// Full paths of the user's background images, newest first. addVirtual inserts new ones at
        /// index 0, virtualRemoved drops them, and OnClosed saves them as bare file names joined by
        /// ';'.
        /// </summary>
        private List<string> m_allVirtualImg = new List<string>();
        /// <summary>
        /// The 'no background' item, kept so virtualRemoved can check it when the active image is
        /// deleted.
        /// </summary>
        private VirtualBgItem m_noneModeItem;
        /// <summary>
        /// True from startNetworkTestBtn_Click until OnTestCompleted or the stop button;
        /// IsInNetworkChecking exposes it.
        /// </summary>
        private bool m_isRunningNetworkTest = false;
        /// <summary>
        /// Route rows keyed by site path id. The system default row uses the empty key, and
        /// addRouteItem2Ui ignores any later row whose key is already present.
        /// </summary>
        private Dictionary<string,NetworkLineInfoItem> m_allRoutes = new Dictionary<string,NetworkLineInfoItem>();
        private bool m_bNativeOpen = false;
        /// <summary>
        /// Site path id currently applied; set from config in InitNetwork and replaced in
        /// OnSetRoute only when the SDK reports success.
        /// </summary>
        private string m_sitePath;
        /// <summary>
        /// One-shot 500 ms timer started when a route row is picked; OnSetRoute cancels it,
        /// otherwise timeout shows a toast.
        /// </summary>
        private System.Timers.Timer m_timer;
        private WatermarkWindow m_watermark;
        /// <summary>
        /// Best send and receive quality levels seen during a bandwidth test, where OnTestResult
        /// treats a lower sum as better. They start at 6, are reset to 5 when a test starts, and
        /// are written to the system default row in OnTestCompleted.
        /// </summary>
        private uint m_defultSendLevel = 6;
        private uint m_defultRecvLevel = 6;
        /// <summary>
        /// Popup holding the strength slider for the selected beauty or filter effect; created by
        /// OpenEffectValueSetWin and disposed by CloseEffectValueWin or a tab switch.
        /// </summary>
        private SetBeautyFilterEffectValuewin effectValueWin;
        private BeautyEffectType selectedBeaEffectType;
        private FilterEffectType selectedFilterEffectType;
        /// <summary>
        /// Active sub-panel; HandleEffectValueChanged, HandleShowOriView and HandleResetValue
        /// switch on it.
        /// </summary>
        private VirBgBeautyFilterMode selectedMode = VirBgBeautyFilterMode.VirtualBg;
        /// <summary>
        /// Beauty and filter strengths for the user; loaded from JSON in InitVirtual and serialized
        /// again after every change.
        /// </summary>
        private UserVirBgSettingInfo settingInfo = new UserVirBgSettingInfo();
        /// <summary>
        /// While true, the effect handlers return without applying or saving anything. It starts
        /// true, becomes false only at the end of a full InitVirtual, and Uninit sets it back.
        /// </summary>
        private bool isIniting = true;
        private AppInfo m_appinfo;
        /// <summary>
        /// These flags are set by the first InitMic, InitSpeaker, InitCamera, InitVirtual and
        /// InitNetwork; later calls that don't force an update return early.
        /// </summary>
        private bool micHaveInited = false;
        private bool speakerHaveInited = false;
        private bool cameraHaveInited = false;
        private bool virtualHaveInited = false;
        private bool networkHaveInited = false;
        /// <summary>
        /// Set in OnContentRendered; until then tab_SelectionChanged ignores tab switches, so the
        /// first tab is filled by UpdateUI instead.
        /// </summary>
        private bool alreadyRendered = false;
        /// <summary>
        /// Random id, logged at start-up and passed to every CheckAndSetVideoState call made by
        /// this window.
        /// </summary>
        private string m_guid = System.Guid.NewGuid().ToString();
        /// <summary>
        /// Timers that poll the audio peak meters every 100 ms during a speaker or microphone test;
        /// a non-null timer means that test is running.
        /// </summary>
        private System.Timers.Timer speakerInputTimer;
        private System.Timers.Timer micInputTimer;
        /// <summary>
        /// Hover example window opened by picExample_MouseEnter and closed on mouse leave.
        /// </summary>
        private FlippingPicExampleWindow picExampleWindow;
        /// <summary>
        /// Window whose moves and visibility the effect popup follows; once OpenEffectValueSetWin
        /// has run it is always this window.
        /// </summary>
        private Window parentWin;
        /// <summary>
        /// The 'waiting' storyboard resource that animates the loading element while a nickname
        /// change is pending.
        /// </summary>
        private Storyboard storyboard;
        /// <summary>
        /// Captures the app info before InitializeComponent, hides the network tab unless the call
        /// state is disconnected, centres the window and selects the start tab. The tab's content
        /// is filled later by UpdateUI.
        /// </summary>
        public MeetingSettingDlg(SettingTab startTab, bool bNativeOpen)
        {
            m_bNativeOpen = bNativeOpen;
            m_appinfo = NemoManager.Instance.GetNemoAppinfo();

            InitializeComponent();
            // Routes can be changed only outside a call: any other call state collapses the
            // network tab.
            if (InfomationCollector.CallState != (int)SDKCallState.SDKCallDisconnected)
            {
                this.networkSet.Visibility = Visibility.Collapsed;
            }

            LogHelper.Info(string.Format("meeting setting window guid is {0}", m_guid));

            // Centres on the primary screen from the declared Width and Height; e.g. a 700x500
            // window on a 1920x1080 screen gets Left 610 and Top 290.
            Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
            Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
            // This selection happens before rendering, so tab_SelectionChanged ignores it and only
            // the video state request inside UpdateSelected takes effect.
            UpdateSelected(startTab);

            storyboard = this.Resources["waiting"] as Storyboard;
            Closing += VirtualBgAndBeautySettingWin_Closing;
        }

        /// <summary>
        /// The value popup is closed before the window goes away, and isIniting is set back so late
        /// events from it change nothing. Both sound tests are stopped however the window closes.
        /// </summary>
        private void VirtualBgAndBeautySettingWin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Both stop handlers accept null arguments and still work when no test is running;
            // they switch off the ring or listen test and reset the level bars.
            stopMicTest_Click(null, null);
            stopSpeakerTest_Click(null, null);
            Uninit();
        }

        /// <summary>
        /// Closes the strength popup and sets isIniting, so the effect handlers do nothing until
        /// InitVirtual runs to its end again.
        /// </summary>
        public void Uninit()
        {
            CloseEffectValueWin();
            isIniting = true;
        }

        /// <summary>
        /// Closes and forgets the popup; the next OpenEffectValueSetWin builds a fresh one and
        /// subscribes its handlers again.
        /// </summary>
        private void CloseEffectValueWin()
        {
            if (effectValueWin != null)
            {
                effectValueWin.Close();
                effectValueWin = null;
            }
        }

        /// <summary>
        /// Selects a tab from code and tells NemoManager whether this window needs video: the
        /// camera and virtual background tabs pass true for both flags, every other tab passes
        /// false. The tab's Init method is not called here.
        /// </summary>
        public void UpdateSelected(SettingTab tab)
        {
            LogHelper.Info(string.Format("update setting tab {0}", tab));
            switch (tab)
            {
                case SettingTab.Setting_Normal: normalSet.IsSelected = true; NemoManager.Instance.CheckAndSetVideoState(m_guid, false, false); break;
                case SettingTab.Setting_Audio: audioSet.IsSelected = true; NemoManager.Instance.CheckAndSetVideoState(m_guid, false, false); break;
                case SettingTab.Setting_Video: videoSet.IsSelected = true; NemoManager.Instance.CheckAndSetVideoState(m_guid, true, true); break;
                case SettingTab.Setting_Record: localRecordSet.IsSelected = true; NemoManager.Instance.CheckAndSetVideoState(m_guid, false, false); break;
                case SettingTab.Setting_Virtual: virtualVideoSet.IsSelected = true; NemoManager.Instance.CheckAndSetVideoState(m_guid, true, true); break;
                case SettingTab.Setting_Network: networkSet.IsSelected = true; NemoManager.Instance.CheckAndSetVideoState(m_guid, false, false); break;
            }
        }
        /// <summary>
        /// Fills only the selected tab, and because the Init methods get their default bUpdate of
        /// true, device lists are rebuilt. Checking VirtualBgRbtn first makes the virtual tab open
        /// on the background panel; the tab control is revealed last.
        /// </summary>
        public void UpdateUI()
        {
            VirtualBgRbtn.IsChecked = true;

            if (normalSet.IsSelected)
                InitNormal();
            else if (audioSet.IsSelected)
            {
                InitMic();
                InitSpeaker();
            }
            else if (videoSet.IsSelected)
                InitCamera();
            else if (localRecordSet.IsSelected)
                InitLocalRecord();
            else if (virtualVideoSet.IsSelected)
                InitVirtual();
            else if (networkSet.IsSelected)
                InitNetwork();
            tab.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Outside a call the check boxes show the saved start-up preferences; during a call they
        /// mirror the live microphone and camera state instead. The nickname box stays read-only
        /// until the edit button is pressed.
        /// </summary>
        private void InitNormal()
        {
            LogHelper.Info("init normal setting");
            if (InfomationCollector.CallState == (int)SDKCallState.SDKCallDisconnected)
            {
                micChk.IsChecked = CommonFunc.GetNormalSetting(m_appinfo, Normal_Set.Type_Mic);
                videoChk.IsChecked = CommonFunc.GetNormalSetting(m_appinfo, Normal_Set.Type_Video);
            }
            else
            {
                micChk.IsChecked = (InfomationCollector.CurrentMicStatus == BtnStatus.Status_Open);
                videoChk.IsChecked = (InfomationCollector.CurrentVideoStatus == BtnStatus.Status_Open);
            }
            floatingWindow.IsChecked = InfomationCollector.ShowFloatingWindow;

            // The nickname falls back to the account display name when no meeting nickname is set,
            // and the placeholder always holds the display name.
            string nickname = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo).displayNickname;
            if (string.IsNullOrEmpty(nickname))
            {
                nickname = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo).displayName;
            }
            SettingConferenceNameTbx.Text = nickname;
            // Editing is unlocked by settingConferenceNameBtn_Click, which also shows the clear
            // button.
            SettingConferenceNameTbx.IsEnabled = false;
            ClearNameBtn.Visibility = Visibility.Hidden;
            NameTbxPlaceHolder.Text = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo).displayName;
            NameTbxPlaceHolder.Visibility = Visibility.Hidden;

            // Configurations whose versionsequence is below 4 get no nickname editing: its grid
            // and both texts are collapsed.
            if (GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo).versionsequence < 4)
            {
                nicknameGrid.Visibility = Visibility.Collapsed;
                nicknameText1.Visibility = Visibility.Collapsed;
                nicknameText2.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Builds the microphone list with a leading 'default device' entry whose value is the id
        /// stored in config, followed by every capture device from the SDK. With bUpdate false, as
        /// on tab switches, the list is built only once; UpdateUI always rebuilds it. The volume
        /// slider is refreshed only when the guard lets the call through.
        /// </summary>
        public void InitMic(bool bUpdate = true)
        {
            LogHelper.Info("init mic setting");
            if (micHaveInited && !bUpdate)
                return;

            micHaveInited = true;
            // A null and an empty device array both take the empty branch below.
            var micList = NemoManager.Instance.GetDevList(SDKMediaDevType.SDKMediaDevType_Audio_Capture);

            if (micList != null && micList.Length > 0)
            {
                string systemdefault = CommonFunc.GetLanguageText("DefaultDevice");
                string id = "";
                bool isdefault = false;
                // Reads the saved device id and whether the saved choice was the system default;
                // both seed the list and its first selection.
                CommonFunc.GetDefaultDeviceIdFromConfig(m_appinfo, SDKMediaDevType.SDKMediaDevType_Audio_Capture, ref id, ref isdefault);

                List<DevInfo> devList = new List<DevInfo>();

                DevInfo systemInfo = new DevInfo();
                systemInfo.Name = systemdefault;
                systemInfo.Value = id;
                devList.Add(systemInfo);
                for (int i = 0; i < micList.Length; i++)
                {
                    SDKMediaDevInfo sDKMediaDev = micList[i];
                    DevInfo info = new DevInfo();
                    info.Name = sDKMediaDev.devName;
                    info.Value = sDKMediaDev.devId;
                    devList.Add(info);
                }

                // The callback gets the chosen entry's id and display text. The choice counts as
                // 'system default' only when the text equals the localized default label. An entry
                // with an empty id, such as the default entry when config holds no id, changes
                // nothing.
                micBox.Init(devList, id, isdefault, (key, value) =>
                {
                    if (!string.IsNullOrEmpty(key))
                    {
                        NemoManager.Instance.ChooseDev(key, value == CommonFunc.GetLanguageText("DefaultDevice"), SDKMediaDevType.SDKMediaDevType_Audio_Capture);
                        micBox.btn.Content = value;
                    }
                });
            }
            else
            {
                // With no devices the box is initialised empty and its callback ignores
                // selections.
                micBox.Init(null, "", false, (key, value) =>
                {
                });
            }
            micSet.Value = NemoManager.Instance.GetMicVolume();
        }
        /// <summary>
        /// Builds the speaker list the same way InitMic builds the microphone list, with the same
        /// bUpdate guard, for render devices.
        /// </summary>
        public void InitSpeaker(bool bUpdate = true)
        {
            LogHelper.Info("init speaker setting");
            if (speakerHaveInited && !bUpdate)
                return;

            speakerHaveInited = true;
            var speakerList = NemoManager.Instance.GetDevList(SDKMediaDevType.SDKMediaDevType_Audio_Render);
            if (speakerList != null && speakerList.Length > 0)
            {
                List<DevInfo> devList = new List<DevInfo>();
                string systemdefault = CommonFunc.GetLanguageText("DefaultDevice");
                string id = "";
                bool isdefault = false;
                CommonFunc.GetDefaultDeviceIdFromConfig(m_appinfo, SDKMediaDevType.SDKMediaDevType_Audio_Render, ref id, ref isdefault);
                DevInfo systemInfo = new DevInfo();
                systemInfo.Name = systemdefault;
                systemInfo.Value = id;
                devList.Add(systemInfo);
                for (int i = 0; i < speakerList.Length; i++)
                {
                    SDKMediaDevInfo sDKMediaDev = speakerList[i];
                    // Case-insensitive name match, so a device named 'Stereo Mix' is left out of
                    // the list.
                    if (!sDKMediaDev.devName.ToLower().Contains("stereo"))
                    {
                        DevInfo info = new DevInfo();
                        info.Name = sDKMediaDev.devName;
                        info.Value = sDKMediaDev.devId;
                        devList.Add(info);
                    }
                }
                speakerBox.Init(devList, id, isdefault, (key, value) =>
                {
                    if (!string.IsNullOrEmpty(key))
                    {
                        NemoManager.Instance.ChooseDev(key, value == CommonFunc.GetLanguageText("DefaultDevice"), SDKMediaDevType.SDKMediaDevType_Audio_Render);
                        speakerBox.btn.Content = value;
                    }
                });

            }
            else
            {
                speakerBox.Init(null, "", false, (key, value) =>
                {

                });
            }
            speakerSet.Value = NemoManager.Instance.GetSpeakerVolume();
        }

        public void UpdateVideo()
        {
            if (videoSet.IsSelected)
                InitCamera();
            else if (virtualVideoSet.IsSelected)
                InitVirtual();
        }
        /// <summary>
        /// Re-attaches the local preview element on every call, even when the device list is
        /// already built. The camera list has no default entry, and 'is default' is passed as false
        /// both to the box and to ChooseDev.
        /// </summary>
        public void InitCamera(bool bUpdate = true)
        {
            LogHelper.Info("init camera setting");
            videoPreview.Child = NemoManager.Instance.GetVideoElement4LocalDuplicatePreview(videoPreview);
            if (cameraHaveInited && !bUpdate)
                return;

            cameraHaveInited = true;
            SDKMediaDevInfo[] cameraList = NemoManager.Instance.GetDevList(SDKMediaDevType.SDKMediaDevType_Video_Capture);
            if (cameraList != null && cameraList.Length > 0)
            {
                flipping1.Visibility = Visibility.Visible;
                // The mirror box reflects the saved mode: it is checked only when the mode equals
                // MIRROR_MODE_FLIPPING.
                flipping1.IsChecked = CommonFunc.GetVideoMirrorMode(m_appinfo) == (int)MirrorModeType.MIRROR_MODE_FLIPPING;
                noneCameraGrid1.Visibility = Visibility.Collapsed;
                noneCameraGrid2.Visibility = Visibility.Collapsed;
                List<DevInfo> devList = new List<DevInfo>();
                for (int i = 0; i < cameraList.Length; i++)
                {
                    SDKMediaDevInfo sDKMediaDev = cameraList[i];
                    DevInfo info = new DevInfo();
                    info.Name = sDKMediaDev.devName;
                    info.Value = sDKMediaDev.devId;
                    devList.Add(info);
                }
                string id = "";
                bool isdefault = false;
                CommonFunc.GetDefaultDeviceIdFromConfig(m_appinfo, SDKMediaDevType.SDKMediaDevType_Video_Capture, ref id, ref isdefault);
                cameraBox.Init(devList, id, false, (key, value) =>
                {
                    if (!string.IsNullOrEmpty(key))
                    {
                        NemoManager.Instance.ChooseDev(key, false, SDKMediaDevType.SDKMediaDevType_Video_Capture);
                        cameraBox.btn.Content = value;
                    }
                });
            }
            else
            {
                // Without cameras the mirror box is hidden and both 'no camera' grids, one per
                // video tab, are shown.
                flipping1.Visibility = Visibility.Collapsed;
                noneCameraGrid1.Visibility = Visibility.Visible;
                noneCameraGrid2.Visibility = Visibility.Visible;
                cameraBox.Init(null, "", false, (key, value) =>
                {

                });
            } 
        }

        /// <summary>
        /// Shows the configured resource path as the recording folder; openPathBtn_Click opens
        /// whatever this box holds.
        /// </summary>
        public void InitLocalRecord()
        {
            LogHelper.Info("init local setting");
            ConfigInfo configInfo = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
            localRecordFilePath.Text = configInfo.resourcePath;
        }

        /// <summary>
        /// The first part runs on every call: it re-attaches the preview, shows the mirror box
        /// unless video is disabled, and toggles the no-camera grid. Everything after the
        /// virtualHaveInited check runs once per window: it loads the saved images, builds the
        /// items in the order none, blur, add, saved images, loads and applies the beauty and
        /// filter settings, and finally clears isIniting. Any exception is logged and leaves
        /// isIniting unchanged.
        /// </summary>
        public void InitVirtual()
        {
            LogHelper.Info("init virtual setting");
            try
            {
                virtualVideoPreview.Child = NemoManager.Instance.GetVideoElement4LocalDuplicatePreview(virtualVideoPreview);
                if (InfomationCollector.CurrentVideoStatus == BtnStatus.Status_Disable)
                {
                    flipping2.Visibility = Visibility.Collapsed;
                }
                else
                {
                    flipping2.Visibility = Visibility.Visible;
                    flipping1.IsChecked = CommonFunc.GetVideoMirrorMode(m_appinfo) == (int)MirrorModeType.MIRROR_MODE_FLIPPING;
                }

                SDKMediaDevInfo[] cameraList = NemoManager.Instance.GetDevList(SDKMediaDevType.SDKMediaDevType_Video_Capture);
                if (cameraList != null && cameraList.Length > 0)
                {
                    noneCameraGrid2.Visibility = Visibility.Collapsed;
                }
                else
                {
                    noneCameraGrid2.Visibility = Visibility.Visible;
                }

                if (virtualHaveInited)
                    return;

                virtualHaveInited = true;
                // Mode and selected image come from config; the mode decides which of the none,
                // blur or image items starts checked.
                SDKVirtualBackgroundMode mode = (SDKVirtualBackgroundMode)CommonFunc.GetVideoVirtualMode(m_appinfo);
                string virtualAllImages = CommonFunc.GetVideoVirtualAllImgPath(m_appinfo);
                LogHelper.Info(string.Format("init virtual all img : {0}", virtualAllImages));
                if (!string.IsNullOrEmpty(virtualAllImages))
                {
                    string[] arr = virtualAllImages.Split(';');
                    ConfigInfo configInfo = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    string userId = configInfo == null ? "unknow" : configInfo.extUserId;
                    string all = $"{path}\\video_virtual\\{userId}";
                    m_allVirtualImg = new List<string>();
                    for (int i = 0; i < arr.Length; ++i)
                    {
                        string s = arr[i];
                        if (string.IsNullOrEmpty(s))
                            continue;
                        if (s.StartsWith("C:\\"))
                            m_allVirtualImg.Add(s);
                        else
                            m_allVirtualImg.Add(Path.Combine(all, s));
                    }

                }

                // Children are rebuilt from scratch so the fixed items always sit at indexes 0 to
                // 2, which addVirtual relies on when it inserts new images at index 3.
                virtualPics.Children.Clear();
                // The none and blur items pass canRemove false, so addVirtual gives them no
                // thumbnail and no remove handler, and their icon paths never enter
                // m_allVirtualImg.
                VirtualBgItem item = addVirtual("../../image/settingdlg/virtualRemove-100.png", VirtualBackgroundGroup, mode == SDKVirtualBackgroundMode.SDKVirtualBgMode_None, false);
                item.radioBtn.Click += (sender,arg) =>
                {
                    LogHelper.Info("set virtual none");
                    NemoManager.Instance.SetVirtualBgMode(SDKVirtualBackgroundMode.SDKVirtualBgMode_None, true);
                };
                m_noneModeItem = item;

                item = addVirtual("../../image/settingdlg/virtual-100.png", VirtualBackgroundGroup, mode == SDKVirtualBackgroundMode.SDKVirtualBgMode_Blur, false);
                item.radioBtn.Click += (sender, arg) =>
                {
                    LogHelper.Info("set virtual blur");
                    NemoManager.Instance.SetVirtualBgMode(SDKVirtualBackgroundMode.SDKVirtualBgMode_Blur, true);
                };

                // The add item has an empty group name; its click opens a file dialog instead of
                // changing the background.
                item = addVirtual("../../image/settingdlg/virtualAdd-100.png", "", false, false);
                item.ToolTip = CommonFunc.GetLanguageText("AddVirtualPic");
                item.radioBtn.Click += (sender, arg) =>
                {
                    System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                    dlg.Multiselect = false;
                    dlg.Title = CommonFunc.GetLanguageText("SelectVirtualPic");
                    dlg.Filter = $"{CommonFunc.GetLanguageText("VirtualPic")}(*.jpg;*.jpeg;*.png;*.bmp)|*.jpg;*.jpeg;*.png;*.bmp";
                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        LogHelper.Info(string.Format("add virtual imgs : {0}", dlg.FileName));
                        // CheckAndCopyImgFile returns an empty string when the file fails
                        // validation or its copy is already listed, so a rejected or duplicate
                        // pick adds nothing.
                        string filePath = CheckAndCopyImgFile(dlg.FileName);
                        if (!string.IsNullOrEmpty(filePath))
                        {
                            // A new item goes to the front of m_allVirtualImg and to panel index
                            // 3, right after the add item.
                            VirtualBgItem newItem = addVirtual(filePath, VirtualBackgroundGroup);
                            newItem.radioBtn.Click += (s, e) =>
                            {
                                NemoManager.Instance.SetVirtualBgMode(SDKVirtualBackgroundMode.SDKVirtualBgMode_Image, true);
                                NemoManager.Instance.SetVirtualBgImg(filePath);
                            };

                            // After a 10 ms delay the dispatcher applies the new image and checks
                            // its item, doing what a click on it would do; setting IsChecked does
                            // not raise the item's Click handler.
                            Task.Run(async () =>
                            {
                                await Task.Delay(10);
                                await System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                {
                                    NemoManager.Instance.SetVirtualBgMode(SDKVirtualBackgroundMode.SDKVirtualBgMode_Image, true);
                                    NemoManager.Instance.SetVirtualBgImg(filePath);
                                    newItem.radioBtn.IsChecked = true;
                                }));
                            });
                        }
                    }
                };

                // Saved images are validated again on load. A file that is missing, too large, of
                // the wrong type or outside the size range gets no item but stays in
                // m_allVirtualImg and is saved again on close; every failure except a missing file
                // shows a message box.
                string imgPath = CommonFunc.GetVideoVirtualImgPath(m_appinfo);
                foreach (string file in m_allVirtualImg)
                {
                    if (CheckImgFile(file))
                    {
                        // At most one item starts checked: the image whose full path matches the
                        // saved one while the saved mode is Image.
                        bool bg = imgPath == file && mode == SDKVirtualBackgroundMode.SDKVirtualBgMode_Image;
                        VirtualBgItem vb = addVirtual(file, VirtualBackgroundGroup, bg);
                        vb.radioBtn.Click += (s, e) =>
                        {
                            NemoManager.Instance.SetVirtualBgMode(SDKVirtualBackgroundMode.SDKVirtualBgMode_Image, true);
                            NemoManager.Instance.SetVirtualBgImg(file);
                        };
                    }
                }

                // Beauty and filter settings are stored as a JSON string. A non-empty string that
                // deserializes to null resets the controls to defaults; otherwise the stored
                // values are converted to effect values before use. An empty string keeps the
                // default settingInfo.
                string filterAndBeautyInfo = CommonFunc.GetBeautyFilterInfo(m_appinfo);

                if (!string.IsNullOrEmpty(filterAndBeautyInfo))
                {
                    UserVirBgSettingInfo info = JsonConvert.DeserializeObject<UserVirBgSettingInfo>(filterAndBeautyInfo);
                    if (info == null)
                    {
                        selectedMode = VirBgBeautyFilterMode.VirtualBg;
                        OpenBeautyEffectBtn.IsChecked = false;
                        NoFilterEffectBtn.IsChecked = true;
                    }
                    else
                    {
                        info.TransDbValuesToEffectValue();
                        settingInfo = info;
                    }
                }

                // Radio state is restored before HandleShowOriView(false) pushes the stored beauty
                // and filter values to the SDK, and isIniting is cleared only afterwards, so the
                // handlers ignore the radio changes made here.
                InitBeautyMode(settingInfo);
                InitFilterMode(settingInfo.FilterMode);

                HandleShowOriView(false);
                // HideEffectValueWin only hides a popup that already exists; on a first load there
                // is none yet.
                HideEffectValueWin();

                isIniting = false;
            }
            catch (Exception e)
            {
                LogHelper.Error(e.ToString());
            }
        }

        /// <summary>
        /// Parses a colour string and rotates its channels: the parsed blue becomes alpha, alpha
        /// becomes red, red becomes green and green becomes blue. If the eight digits are parsed as
        /// alpha, red, green, blue, the text is read as red, green, blue, alpha; e.g. 'E5EEFFFF'
        /// yields red E5, green EE, blue FF and alpha FF.
        /// </summary>
        public Color ColorData(string mRgbaStr)
        {
            System.Drawing.Color color = System.Drawing.ColorTranslator.FromHtml(mRgbaStr);
            return Color.FromArgb(color.B, color.A, color.R, color.G);
        }

        /// <summary>
        /// Unchecks the beauty switch only when beauty was saved as off, always makes Smooth the
        /// current effect, and gives each effect button one brush when its stored value is above 0
        /// and another at 0. The brush checks read the field settingInfo, which is the object
        /// InitVirtual passes in; the same brush logic sits in HandleEffectValueChanged and
        /// ChangeBeautyEffect, and all three must stay in step.
        /// </summary>
        private void InitBeautyMode(UserVirBgSettingInfo info)
        {
            if (info.IsNoBeautyEffect)
            {
                OpenBeautyEffectBtn.IsChecked = false;
            }

            SmoothEffectBtn.IsChecked = true;
            selectedBeaEffectType = BeautyEffectType.Smooth;

            if (settingInfo.BeautySmoothEffectValue > 0)
            {
                this.Resources["Smoothnormal_color"] = new SolidColorBrush(ColorData("#E5EEFFFF"));
            }
            else
            {
                this.Resources["Smoothnormal_color"] = new SolidColorBrush(ColorData("#F2F3F4FF"));
            }
            if (settingInfo.BeautyBlushEffectValue > 0)
            {
                this.Resources["Blushnormal_color"] = new SolidColorBrush(ColorData("#E5EEFFFF"));
            }
            else
            {
                this.Resources["Blushnormal_color"] = new SolidColorBrush(ColorData("#F2F3F4FF"));
            }
            if (settingInfo.BeautyWhitenEffectValue > 0)
            {
                this.Resources["Whitennormal_color"] = new SolidColorBrush(ColorData("#E5EEFFFF"));
            }
            else
            {
                this.Resources["Whitennormal_color"] = new SolidColorBrush(ColorData("#F2F3F4FF"));
            }
        }

        /// <summary>
        /// Values that are not defined in FilterEffectType still set selectedFilterEffectType but
        /// check no radio, so the XAML default "None" stays checked.
        /// </summary>
        private void InitFilterMode(int value)
        {
            selectedFilterEffectType = (FilterEffectType)value;
            if (Enum.IsDefined(typeof(FilterEffectType), value))
            {
                // Stops at the first radio in FilterWrap whose Tag equals the value; children that
                // are not radio buttons, or carry another tag, are passed over.
                foreach (UIElement child in FilterWrap.Children)
                {
                    object radioTag = (child as RadioButton)?.Tag;
                    if (radioTag is FilterEffectType && (FilterEffectType)radioTag == (FilterEffectType)value)
                    {
                        (child as RadioButton).IsChecked = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Runs once per window: it pushes the saved route to the SDK, remembers it as the current
        /// path and requests the route list. The reply arrives through OnGetRoute, which
        /// OnContentRendered subscribed.
        /// </summary>
        public void InitNetwork()
        {
            LogHelper.Info("init network setting");
            if (networkHaveInited)
                return;

            NemoManager.Instance.SetRouteOption(CommonFunc.GetCurrentNetRoute(m_appinfo));
            networkHaveInited = true;
            m_sitePath = CommonFunc.GetCurrentNetRoute(m_appinfo);

            LogHelper.Info("init network");
            NemoManager.Instance.GetRouteOptions();
        }

        public bool IsInNetworkChecking()
        {
            return m_isRunningNetworkTest;
        }

        /// <summary>
        /// Builds one row for the system default route and one row per path of each site whose
        /// enterpriseId is 'default'; sites of other enterprises are not listed. A row is marked
        /// selected when its path id equals the SDK's current one, and a null reply or site list
        /// disables the test button. Missing-field errors are logged as warnings; other exceptions
        /// are not caught here.
        /// </summary>
        private void OnGetRoute(SDKRouteOptionsResponse routes)
        {
            try
            {
                if (routes != null && routes.siteList != null)
                {
                    startNetworkTestBtn.IsEnabled = true;
                    string sitePath = string.IsNullOrEmpty(routes.currentSitePathId) ? "" : routes.currentSitePathId;
                    // The default row has an empty path and address, so it is keyed '' and never
                    // found by getItemByAddress, whose lookups always contain ':'; it gets its
                    // levels only in OnTestCompleted.
                    addRouteItem2Ui(CommonFunc.GetLanguageText("SystemDefaultNetLine"), "", "", sitePath);
                    foreach (var item in routes.siteList)
                    {
                        if (item.enterpriseId.Equals("default"))
                        {
                            string display = CommonFunc.GetLanguageText("PublicNetLine") + item.displayName;
                            // The site name is built once and each path row adds its own suffix.
                            if (item.pathList.Count > 0)
                            {
                                foreach (var site in item.pathList)
                                {
                                    string pathDisplay;
                                    // networkType "0" gets the intranet suffix; every other value
                                    // gets the external suffix.
                                    if (site.networkType.Equals("0"))
                                    {
                                        pathDisplay = display + CommonFunc.GetLanguageText("IntranetNetLine");
                                    }
                                    else
                                    {
                                        pathDisplay = display + CommonFunc.GetLanguageText("ExternalNetLine");
                                    }
                                    // Null path ids and tool servers become '', so a path without
                                    // an id shares the default row's key and addRouteItem2Ui drops
                                    // it.
                                    addRouteItem2Ui(pathDisplay, string.IsNullOrEmpty(site.sitePathId) ? "" : site.sitePathId, string.IsNullOrEmpty(site.netToolServer) ? "" : site.netToolServer, sitePath);
                                }
                            }
                        }
                    }
                }
                else
                {
                    startNetworkTestBtn.IsEnabled = false;
                }

            }catch(MissingFieldException e)
            {
                LogHelper.Warning(e.ToString());
            }
        }

        /// <summary>
        /// SDK reply to SetRouteOption. On failure a toast is shown and m_sitePath keeps the
        /// previous route, so that row is marked selected again; on success the new route becomes
        /// current and is saved to config. In both cases every other row is reset, the pending
        /// timer is cancelled, and the summary is refreshed for the current row if it has one.
        /// </summary>
        private void OnSetRoute(string sitePath, SDKError error)
        {
            if (error != SDKError.SDKErr_OK)
            {
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("SwitchError"), this);
            }
            else
            {
                m_sitePath = sitePath;
                CommonFunc.SetCurrentNetRoute(m_appinfo, sitePath);
            }

            // This also clears the row that was showing as checking when the switch failed.
            foreach (var item in m_allRoutes)
            {
                if (item.Key != m_sitePath)
                {
                    item.Value.SetNetworkStatus(NetworkStatus.Status_None);
                }
            }

            // Nulling m_timer here means that a timeout tick already queued on the dispatcher
            // finds it null and shows no 'Switch' toast.
            if (m_timer != null)
            {
                m_timer.Elapsed -= timeout;
                m_timer.Stop();
                m_timer = null;
            }

            if (m_allRoutes.ContainsKey(m_sitePath))
            {
                m_allRoutes[m_sitePath].SetNetworkStatus(NetworkStatus.Status_Selected);
                updateNetTestResult();
            }
        }

        /// <summary>
        /// Each result updates the row whose Address equals 'serverIp:serverPort' and may replace
        /// the best levels kept for the default row. Because &amp;&amp; binds tighter than ||, a
        /// result is taken when its sum is below the best sum and both levels are under 5, or when
        /// the sum ties and its send level is lower. E.g. from 5/5 (sum 10), 2/3 is taken; then 1/4
        /// (sum 5, send 1 &lt; 2) replaces it; 3/2 does not.
        /// </summary>
        private void OnTestResult(SDKBwTestResult result)
        {
            if (result != null)
            {
                if (result.detectResult != null)
                {
                    if ((result.detectResult.sendQualityLevel + result.detectResult.recvQualityLevel < (m_defultSendLevel + m_defultRecvLevel)
                        && result.detectResult.sendQualityLevel < 5 && result.detectResult.recvQualityLevel < 5)
                        || result.detectResult.sendQualityLevel + result.detectResult.recvQualityLevel == m_defultSendLevel + m_defultRecvLevel
                        && result.detectResult.sendQualityLevel < m_defultSendLevel)
                    {
                        m_defultRecvLevel = result.detectResult.recvQualityLevel;
                        m_defultSendLevel = result.detectResult.sendQualityLevel;
                    }

                    NetworkLineInfoItem item = getItemByAddress(String.Format("{0}:{1}", result.detectResult.serverIp, result.detectResult.serverPort));
                    item?.SetVeak(result.detectResult.sendQualityLevel, result.detectResult.recvQualityLevel);
                }
            }
        }

        /// <summary>
        /// An exception with errorCode 2 leaves its row unchanged; any other code gives the row
        /// level 6 on both sides, the value the best-level fields start with.
        /// </summary>
        private void OnTestException(SDKBwTestException exception)
        {
            if (exception != null)
            {
                if (exception.errorCode != 2)
                {
                    NetworkLineInfoItem item = getItemByAddress(String.Format("{0}:{1}", exception.serverIp, exception.serverPort));
                    item?.SetVeak(6, 6);
                }
            }
        }

        /// <summary>
        /// Ends the test: the start button becomes a retry button, rows can be picked again, the
        /// default row receives the best levels gathered by OnTestResult (5/5 if no result
        /// qualified), and the summary is redrawn.
        /// </summary>
        private void OnTestCompleted()
        {
            LogHelper.Info("network test over");
            m_isRunningNetworkTest = false;
            startNetworkTestBtn.Visibility = Visibility.Visible;
            startNetworkTestBtn.Content = CommonFunc.GetLanguageText("RetryNetTest");
            stopNetworkTestBtn.Visibility = Visibility.Collapsed;
            setAllRouteItemEnable(true);
            if (m_allRoutes.ContainsKey(""))
            {
                var item = m_allRoutes[""];
                item?.SetVeak(m_defultSendLevel, m_defultRecvLevel);
            }

            updateNetTestResult();
        }

        /// <summary>
        /// Linear search over the rows; returns the first row with that exact address or null,
        /// which callers skip with '?.'.
        /// </summary>
        private NetworkLineInfoItem getItemByAddress(string address)
        {
            foreach (var item in m_allRoutes)
            {
                if (item.Value != null)
                {
                    if (item.Value.Address == address)
                    {
                        return item.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Summarises the first selected row by comparing its status texts with localized strings,
        /// in the order NetTestResultVeak, NetTestResultPoor, NetTestError, then any receive text
        /// other than NetTestWaitStart. The first two and the last show networkCheckOver with
        /// matching tips, NetTestError shows networkVeak with timeout tips, and a row still waiting
        /// changes only the title. Changing those localized texts or what SetVeak writes changes
        /// this matching.
        /// </summary>
        private void updateNetTestResult()
        {
            netTestTitle.Text = CommonFunc.GetLanguageText("NetTestTitleOver");
            foreach (var item in m_allRoutes)
            {
                if (item.Value.IsSelected())
                {
                    if (item.Value.testRecvStatus.Text == CommonFunc.GetLanguageText("NetTestResultVeak")
                        || item.Value.testSendStatus.Text == CommonFunc.GetLanguageText("NetTestResultVeak"))
                    {
                        netTestTips.Text = CommonFunc.GetLanguageText("NetTestTipsVeak");
                        networkStatus.Visibility = Visibility.Collapsed;
                        networkChecking.Visibility = Visibility.Collapsed;
                        networkCheckOver.Visibility = Visibility.Visible;
                        networkVeak.Visibility = Visibility.Collapsed;
                    }
                    else if (item.Value.testRecvStatus.Text == CommonFunc.GetLanguageText("NetTestResultPoor")
                        || item.Value.testSendStatus.Text == CommonFunc.GetLanguageText("NetTestResultPoor"))
                    {
                        netTestTips.Text = CommonFunc.GetLanguageText("NetTestTipsPoor");
                        networkStatus.Visibility = Visibility.Collapsed;
                        networkChecking.Visibility = Visibility.Collapsed;
                        networkCheckOver.Visibility = Visibility.Visible;
                        networkVeak.Visibility = Visibility.Collapsed;
                    }
                    else if (item.Value.testRecvStatus.Text == CommonFunc.GetLanguageText("NetTestError")
                        || item.Value.testSendStatus.Text == CommonFunc.GetLanguageText("NetTestError"))
                    {
                        netTestTips.Text = CommonFunc.GetLanguageText("NetTestTipsTimeout");
                        networkStatus.Visibility = Visibility.Collapsed;
                        networkChecking.Visibility = Visibility.Collapsed;
                        networkCheckOver.Visibility = Visibility.Collapsed;
                        networkVeak.Visibility = Visibility.Visible;
                    }
                    else if (item.Value.testRecvStatus.Text != CommonFunc.GetLanguageText("NetTestWaitStart"))
                    {
                        netTestTips.Text = CommonFunc.GetLanguageText("NetTestTipsRetry");
                        networkStatus.Visibility = Visibility.Collapsed;
                        networkChecking.Visibility = Visibility.Collapsed;
                        networkCheckOver.Visibility = Visibility.Visible;
                        networkVeak.Visibility = Visibility.Collapsed;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Adds a row to routeItems in a new auto-height grid row and registers it under its site
        /// path; a path already registered is ignored, so the first row for a key wins.
        /// </summary>
        private void addRouteItem2Ui(string displayName, string sitePath, string address, string currentSitePath)
        {
            if (m_allRoutes.ContainsKey(sitePath))
                return;

            routeLines.Visibility = Visibility.Visible;
            NetworkLineInfoItem item = new NetworkLineInfoItem(this);
            item.SitePath = sitePath;
            item.Address = address;
            item.networkLineName.Text = displayName;
            item.SetNetworkStatus(sitePath == currentSitePath ? NetworkStatus.Status_Selected : NetworkStatus.Status_None);
            // Picking a row unselects the first selected row, shows this one as checking and asks
            // the SDK to switch; OnSetRoute settles the final selection. The 500 ms one-shot timer
            // calls timeout if no reply cancels it first.
            item.selectedEvent += () =>
            {
                LogHelper.Info(string.Format("selected network {0}", sitePath));
                foreach (var e in m_allRoutes)
                {
                    if (e.Value != null && e.Value.IsSelected())
                    {
                        e.Value.SetNetworkStatus(NetworkStatus.Status_None);
                        break;
                    }
                }
                item.SetNetworkStatus(NetworkStatus.Status_Checking);
                NemoManager.Instance.SetRouteOption(sitePath);

                if (m_timer == null)
                    m_timer = new System.Timers.Timer();
                m_timer.Elapsed += timeout;
                m_timer.Interval = 500;
                m_timer.AutoReset = false;
                m_timer.Enabled = true;
                m_timer.Start();
            };
            item.DataContext = sitePath;
            RowDefinition row = new RowDefinition();
            row.Height = new GridLength(1, GridUnitType.Auto);
            routeItems.RowDefinitions.Add(row);
            Grid.SetRow(item, routeItems.RowDefinitions.Count - 1);
            routeItems.Children.Add(item);
            m_allRoutes[sitePath] = item;
        }

        /// <summary>
        /// Runs on a timer thread, so it marshals to the dispatcher. The toast appears only if
        /// m_timer is still set there, that is, when OnSetRoute has not answered in the meantime.
        /// </summary>
        private void timeout(Object source, System.Timers.ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (m_timer != null)
                {
                    m_timer.Elapsed -= timeout;
                    m_timer.Stop();
                    m_timer = null;
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("Switch"), this);
                }
            }), null);
        }
        /// <summary>
        /// Subscribes to the SDK route and test events, creates the watermark, and sizes the owner
        /// window around this one: 80 wider and taller, shifted 40 left and 32 up. E.g. a 700x500
        /// dialog at 610,290 gets an owner of 780x580 at 570,258; Window_LocationChanged keeps that
        /// offset.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            LogHelper.Info("meeting setting dialog rendered");
            NemoSDKCallbackDealer callback = NemoManager.Instance.Callback;
            callback.GetRouteEvent += OnGetRoute;
            callback.SetRouteEvent += OnSetRoute;
            callback.TestResultEvent += OnTestResult;
            callback.TestExceptionEvent += OnTestException;
            callback.TestCompletedEvent += OnTestCompleted;
            m_watermark = new WatermarkWindow(this, m_appinfo);

            alreadyRendered = true;
            if (Owner != null)
            {
                Owner.Width = Width + 80;
                Owner.Height = Height + 80;
                Owner.Top = Top - 32;
                Owner.Left = Left - 40;
            }
            LogHelper.Info("meeting setting shadow dialog show");
            // Topmost is cleared on the UI thread 100 ms after the first render.
            Task.Run(async () =>
            {
                await Task.Delay(100);
                await System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    Topmost = false;
                }));
            });
        }
        /// <summary>
        /// Closes the owner and the watermark, sends this window's final video state request,
        /// removes the SDK handlers added in OnContentRendered, and saves the image list if the
        /// virtual tab was ever built. Each path is reduced to its file name, giving e.g.
        /// 'a.jpg;b.jpg', which the next InitVirtual resolves against the per-user folder.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            LogHelper.Info("meeting setting window closed");
            if (Owner != null)
            {
                Owner.Close();
            }
            if (m_watermark != null)
            {
                m_watermark.Close();
                m_watermark = null;
            }

            NemoManager.Instance.CheckAndSetVideoState(m_guid, false, false);
            NemoSDKCallbackDealer callback = NemoManager.Instance.Callback;
            callback.GetRouteEvent -= OnGetRoute;
            callback.SetRouteEvent -= OnSetRoute;
            callback.TestResultEvent -= OnTestResult;
            callback.TestExceptionEvent -= OnTestException;
            callback.TestCompletedEvent -= OnTestCompleted;

            if (virtualHaveInited)
            {
                string allPath = "";
                foreach (string path in m_allVirtualImg)
                {
                    FileInfo f = new FileInfo(path);
                    if (!string.IsNullOrEmpty(allPath))
                    {
                        allPath += ";";
                    }
                    allPath += f.Name;
                }
                LogHelper.Info(string.Format("save all video virtual img {0}", allPath));
                CommonFunc.SetVideoVirtualAllImgPath(m_appinfo, allPath);
            }
            GlobalControl.Instance.CheckSomeVideoWindowAlive(m_appinfo, StartUpMode.MeetingSetMode);
        }

        /// <summary>
        /// Accepts an image only if it exists, is at most 10 MiB (10,485,760 bytes), has a png,
        /// jpeg, jpg or bmp extension, and decodes to more than 160 pixels on both sides and at
        /// most 1920x1080. Every failure except a missing file shows a message box and is logged;
        /// e.g. 1920x1200 is too big and 160x600 too small.
        /// </summary>
        private bool CheckImgFile(string path)
        {
            bool result = false;
            if (File.Exists(path))
            {
                FileInfo fileInfo = new FileInfo(path);
                if (fileInfo.Length <= 1048576 * 10)
                {
                    // The extension is lower-cased before matching, and only the name is checked
                    // here; decoding the bitmap below rejects content that is not an image.
                    if (Regex.IsMatch(fileInfo.Extension.ToLower(), @"^[\s\S]*\.(png|jpeg|jpg|bmp)$"))
                    {
                        // The bitmap is disposed in finally, so GDI+ does not keep the file locked
                        // after validation.
                        System.Drawing.Bitmap bit = null;
                        try
                        {
                            bit = new System.Drawing.Bitmap(path);
                            if (bit.Width > 160 && bit.Height > 160)
                            {
                                if (bit.Width <= 1920 && bit.Height <= 1080)
                                {
                                    result = true;
                                }
                                else
                                {
                                    GlobalControl.Instance.ShowMsg(CommonFunc.GetLanguageText("VirtualPicIsTooBig"), this, CommonFunc.GetLanguageText("VirtualPicRatioError"));
                                    LogHelper.Info(string.Format("{0} is too big", path));
                                }
                            }
                            else
                            {
                                GlobalControl.Instance.ShowMsg(CommonFunc.GetLanguageText("VirtualPicIsTooSmall"), this, CommonFunc.GetLanguageText("VirtualPicRatioError"));
                                LogHelper.Info(string.Format("{0} is too small", path));
                            }
                        }
                        catch (OutOfMemoryException)
                        {
                            // GDI+ reports unreadable or unsupported image data as
                            // OutOfMemoryException, so this case shows the 'too big' message.
                            LogHelper.Info(string.Format("{0} is out of memory", path));
                            GlobalControl.Instance.ShowMsg(CommonFunc.GetLanguageText("VirtualPicIsTooBig"), this, CommonFunc.GetLanguageText("VirtualPicRatioError"));
                        }
                        catch (Exception e)
                        {
                            GlobalControl.Instance.ShowMsg(CommonFunc.GetLanguageText("ReadVirtualPicError"), this, "");
                            LogHelper.Error(e.ToString());
                        }
                        finally
                        {
                            if (bit != null)
                            {
                                bit.Dispose();
                            }
                        }

                    }
                    else
                    {
                        GlobalControl.Instance.ShowMsg(CommonFunc.GetLanguageText("VirtualPicFormError"), this, "");
                        LogHelper.Info(string.Format("{0} extension is error", path));
                    }
                }
                else
                {
                    GlobalControl.Instance.ShowMsg(CommonFunc.GetLanguageText("VirtualPicMemError"), this, CommonFunc.GetLanguageText("VirtualPicLimitError"));
                    LogHelper.Info(string.Format("{0} is too big", path));
                }
            }               
            return result;
        }

        /// <summary>
        /// Validates the pick, then stores it under %AppData%\video_virtual\&lt;extUserId&gt; as
        /// '&lt;md5&gt;.jpg', named by the MD5 of the file's bytes. Identical content maps to one
        /// file: if that file exists and is listed, the pick is refused with an empty result; if it
        /// exists but was removed from the list, its path is reused without saving again. Otherwise
        /// the image is re-encoded as JPEG whatever its source format.
        /// </summary>
        private string CheckAndCopyImgFile(string path)
        {
            if(!CheckImgFile(path))
            {
                return string.Empty;
            }

            string md5 = "";
            using (FileStream fileStream = File.OpenRead(path))
            {
                using (var md5Hash = MD5.Create())
                {
                    // ComputeHash gives 16 bytes; BitConverter writes them as 'AB-CD-…', and
                    // removing the dashes and lowering gives a 32-character name.
                    md5 = BitConverter.ToString(md5Hash.ComputeHash(fileStream)).Replace("-", "").ToLowerInvariant();
                }
            }
            string paths = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string vpath = $@"{paths}\video_virtual";
            if (!Directory.Exists(vpath))
            {
                Directory.CreateDirectory(vpath);
            }
            ConfigInfo configInfo = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
            string userId = configInfo == null ? "unknow" : configInfo.extUserId;
            vpath = $@"{vpath}\{userId}";
            if (!Directory.Exists(vpath))
            {
                Directory.CreateDirectory(vpath);
            }
            string newPath = Path.Combine(vpath, $@"{md5}.jpg");
            if (File.Exists(newPath))
            {
                if (m_allVirtualImg.Contains(newPath))
                    return string.Empty;
                return newPath;
            }

            System.Drawing.Bitmap bit = new System.Drawing.Bitmap(path);
            bit.Save(newPath, System.Drawing.Imaging.ImageFormat.Jpeg);
            bit.Dispose();

            return newPath;
        }

        /// <summary>
        /// Loads a thumbnail that fits in 94x64 while keeping the aspect ratio: the larger of w/94
        /// and h/64 becomes the divisor. E.g. 1920x1080 gives 20.43 and 16.88, so it decodes at
        /// 94x52. Returns null and logs if reading fails.
        /// </summary>
        private BitmapImage scaleImage(string path)
        {
            try
            {
                BitmapImage bitImage= new BitmapImage(); 
                using (FileStream s = new FileStream(path, FileMode.Open))
                {
                    BitmapDecoder decoder = BitmapDecoder.Create(s, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                    BitmapFrame frame = decoder.Frames[0];
                    double w = frame.Width;
                    double h = frame.Height;
                    double scaleW = w / 94;
                    double scaleH = h / 64;
                    double scale = scaleW;
                    if (scaleW < scaleH)
                    {
                        scale = scaleH;
                    }

                    // The decoder has already read the stream, so it is rewound before BitmapImage
                    // reads it; with CacheOption OnLoad the pixels are copied during EndInit, so
                    // the stream may close when the using block ends.
                    s.Seek(0, SeekOrigin.Begin);
                    bitImage.BeginInit();
                    bitImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    bitImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitImage.DecodePixelWidth = (int)(w / scale);
                    bitImage.DecodePixelHeight = (int)(h / scale);
                    bitImage.StreamSource = s;
                    bitImage.EndInit();
                }
                return bitImage;
            }
            catch (Exception e)
            {
                LogHelper.Error(e.ToString());
            }
            return null;
        }

        /// <summary>
        /// Creates a background item and adds it to virtualPics. Removable items get a thumbnail, a
        /// remove handler and, if their path is new, an entry at the front of m_allVirtualImg.
        /// Paths already listed, as during InitVirtual's load, are appended, so the saved order is
        /// kept.
        /// </summary>
        private VirtualBgItem addVirtual(string path, string groupname, bool ischecked = false, bool canRemove = true)
        {
            LogHelper.Info(string.Format("add new virtual img {0}", path));
            VirtualBgItem item = new VirtualBgItem(groupname, ischecked, canRemove);
            if (canRemove)
            {
                item.VirtualImage = scaleImage(path);
            }
            item.ImagePath = path;

            bool isNew = false;

            if (canRemove)
            {
                item.removeBtn.Click += (sender, e) =>
                {
                    virtualRemoved(item);
                };

                if (!m_allVirtualImg.Contains(path))
                {
                    m_allVirtualImg.Insert(0, path);
                    isNew = true;
                }
            }


            // 'Count > 3' means at least one image follows the fixed items; with exactly three the
            // item is appended, which also lands at index 3.
            if (virtualPics.Children.Count > 3 && isNew)
                virtualPics.Children.Insert(3, item);
            else
                virtualPics.Children.Add(item);
            return item;
        }

        /// <summary>
        /// Removes an image item; if it was the active background, the SDK is switched to no
        /// background and the none item is checked. The copied file stays on disk, so adding the
        /// same picture again reuses it.
        /// </summary>
        private void virtualRemoved(VirtualBgItem sender)
        {
            if (sender != null)
            {
                if (sender.radioBtn.IsChecked == true)
                {
                    NemoManager.Instance.SetVirtualBgMode(SDKVirtualBackgroundMode.SDKVirtualBgMode_None, true);
                    m_noneModeItem.radioBtn.IsChecked = true;
                }
                LogHelper.Info(string.Format("remove virtual img {0}", sender.ImagePath));
                virtualPics.Children.Remove(sender);
                m_allVirtualImg.Remove(sender.ImagePath);
            }
        }
        /// <summary>
        /// Both sound tests are stopped by the Closing handler, so the ring and listen test do not
        /// keep running.
        /// </summary>
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("meeting setting window close btn click");
            Close();
        }

        /// <summary>
        /// Slider values are truncated to int before they reach the SDK, e.g. 47.8 becomes 47; the
        /// speaker slider does the same.
        /// </summary>
        private void micSet_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            NemoManager.Instance.SetMicVolume((int)e.NewValue);
        }

        private void speakerSet_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            NemoManager.Instance.SetSpeakerVolume((int)e.NewValue);
        }

        /// <summary>
        /// Plays the test ring and polls the render peak meter every 100 ms. A running microphone
        /// test is stopped first, so at most one sound test runs. A second click while running
        /// calls PlayRing(true) again but creates no second timer.
        /// </summary>
        private void speakerTest_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("start speaker test");
            if (micInputTimer != null)
            {
                stopMicTest_Click(null, null);
            }
            NemoManager.Instance.PlayRing(true);
            if (speakerInputTimer == null)
            {
                speakerInputTimer = new System.Timers.Timer();
                speakerInputTimer.Elapsed += OnSpeakerInputTimerEvent;
                speakerInputTimer.Interval = 100;
                speakerInputTimer.AutoReset = true;
                speakerInputTimer.Enabled = true;
                speakerInputTimer.Start();

                speakerTest.Visibility = Visibility.Hidden;
                stopSpeakerTest.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Runs on a timer thread and marshals to the dispatcher; the stop button's visibility
        /// guards against ticks queued after the test stopped. The bar is treated as 12 segments,
        /// with 44 px reserved and 4 px counted per segment: above the 10th segment it turns red,
        /// above the 7th amber, otherwise green. E.g. a 284 px bar has 20 px segments, so red above
        /// 240/284 ≈ 0.85 and amber above 168/284 ≈ 0.59.
        /// </summary>
        private void OnSpeakerInputTimerEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (stopSpeakerTest.Visibility == Visibility.Visible)
                {
                    float val = NemoManager.Instance.GetRenderPeakMeter();
                    // The peak value is shown as a percentage, e.g. 0.37 becomes 37.
                    int show = (int)(val * 100);
                    speakerInput.Value = show;
                    double barWidth = (speakerInput.ActualWidth - 44) / 12;
                    if (val > (10 * barWidth + 10 * 4.0) / speakerInput.ActualWidth)
                    {
                        speakerInput.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 73, 92));
                    }
                    else if (val > (7 * barWidth + 7 * 4.0) / speakerInput.ActualWidth)
                    {
                        speakerInput.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 177, 22));
                    }
                    else
                    {
                        speakerInput.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(34, 210, 95));
                    }
                }
            }), null);
        }

        /// <summary>
        /// Works whether or not a test is running: it always calls PlayRing(false), drops the timer
        /// if there is one, and resets the bar and buttons. Closing and tab_SelectionChanged call
        /// it with null arguments.
        /// </summary>
        private void stopSpeakerTest_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("stop speaker test");
            NemoManager.Instance.PlayRing(false);
            if (speakerInputTimer != null)
            {
                speakerInputTimer.Elapsed -= OnSpeakerInputTimerEvent;
                speakerInputTimer.Stop();
                speakerInputTimer = null;
            }
            speakerInput.Value = 0;
            speakerTest.Visibility = Visibility.Visible;
            stopSpeakerTest.Visibility = Visibility.Hidden;
            LogHelper.Info("stop speaker test end");
        }

        /// <summary>
        /// Turns the listen test on, stopping a running speaker test first, and polls the capture
        /// peak meter every 100 ms. The tip toast appears on every click, including repeated clicks
        /// while the test runs.
        /// </summary>
        private void micTest_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("start mic test");
            if (speakerInputTimer != null)
            {
                stopSpeakerTest_Click(null, null);
            }

            NemoManager.Instance.EnableListenTest(true);

            if (micInputTimer == null)
            {
                micInputTimer = new System.Timers.Timer();
                micInputTimer.Elapsed += OnMicInputTimerEvent;
                micInputTimer.Interval = 100;
                micInputTimer.AutoReset = true;
                micInputTimer.Enabled = true;
                micInputTimer.Start();

                micTest.Visibility = Visibility.Hidden;
                stopMicTest.Visibility = Visibility.Visible;
            }

            V8Toast toast = new V8Toast(this, 14);
            toast.toastTxt.Text = CommonFunc.GetLanguageText("MicTestTips");
            toast.Show();
        }

        /// <summary>
        /// For the microphone a low level is the warning: below one segment plus 14 px the bar is
        /// red, below three segments plus 20 px amber, otherwise green. With a 284 px bar (20 px
        /// segments), red is under 34/284 ≈ 0.12 and amber under 80/284 ≈ 0.28.
        /// </summary>
        private void OnMicInputTimerEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (stopMicTest.Visibility == Visibility.Visible)
                {
                    float val = NemoManager.Instance.GetCapturePeakMeter();
                    int showVal = (int)(val * 100);
                    micInput.Value = showVal;
                    double barWidth = (micInput.ActualWidth - 44) / 12;
                    if (val < (barWidth + 1 * 14.0) / micInput.ActualWidth)
                    {
                        micInput.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 73, 92));
                    }
                    else if (val < (3 * barWidth + 20.0) / micInput.ActualWidth)
                    {
                        micInput.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 177, 22));
                    }
                    else
                    {
                        micInput.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(34, 210, 95));
                    }
                }
            }), null);
        }

        /// <summary>
        /// Like stopSpeakerTest_Click, it runs fine with no test active and always switches the
        /// listen test off.
        /// </summary>
        private void stopMicTest_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("stop mic test");
            NemoManager.Instance.EnableListenTest(false);
            if (micInputTimer != null)
            {
                micInputTimer.Elapsed -= OnMicInputTimerEvent;
                micInputTimer.Stop();
                micInputTimer = null;
            }

            micInput.Value = 0;
            micTest.Visibility = Visibility.Visible;
            stopMicTest.Visibility = Visibility.Hidden;
            LogHelper.Info("stop mic test end");
        }

        /// <summary>
        /// Saves the preference and shows the floating video window at once only when the meeting
        /// window exists and is minimized; unchecking always hides it.
        /// </summary>
        private void floatingWindow_Checked(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("set float window checked");
            InfomationCollector.ShowFloatingWindow = true;
            if (GlobalControl.G_MeetingWindow != null && GlobalControl.G_MeetingWindow.WindowState == WindowState.Minimized)
            {
                GlobalControl.Instance.ShowVideoFloatingWindow(true);
            }
            CommonFunc.SetNormalSetting(m_appinfo ,Normal_Set.Type_Float, true);
        }

        private void floatingWindow_Unchecked(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("set float window unchecked");
            GlobalControl.Instance.ShowVideoFloatingWindow(false);
            InfomationCollector.ShowFloatingWindow = false;
            CommonFunc.SetNormalSetting(m_appinfo, Normal_Set.Type_Float, false);
        }

        /// <summary>
        /// Always saves the start-up preference. During a call it also sets the microphone open
        /// with StateChangeLevel.LowLevel, unless the microphone is disabled, in which case a 'no
        /// microphone' toast appears instead. The unchecked handler and both video handlers follow
        /// the same pattern.
        /// </summary>
        private void micChk_Checked(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("set mic checked");
            CommonFunc.SetNormalSetting(m_appinfo, Normal_Set.Type_Mic, true);
            if (InfomationCollector.CallState != (int)SDKCallState.SDKCallDisconnected)
            {
                if (InfomationCollector.CurrentMicStatus != BtnStatus.Status_Disable)
                {
                    NemoManager.Instance.SetMicMute(BtnStatus.Status_Open, StateChangeLevel.LowLevel);
                }
                else
                {
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("HaveNoMicDev"), this);
                }
            }
        }

        private void micChk_Unchecked(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("set mic unchecked");
            CommonFunc.SetNormalSetting(m_appinfo, Normal_Set.Type_Mic, false);
            if (InfomationCollector.CallState != (int)SDKCallState.SDKCallDisconnected)
            {
                if (InfomationCollector.CurrentMicStatus != BtnStatus.Status_Disable)
                {
                    NemoManager.Instance.SetMicMute(BtnStatus.Status_Close, StateChangeLevel.LowLevel);
                }
                else
                {
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("HaveNoMicDev"), this);
                }
            }
        }

        private void videoChk_Checked(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("set video checked");
            CommonFunc.SetNormalSetting(m_appinfo, Normal_Set.Type_Video, true);
            if (InfomationCollector.CallState != (int)SDKCallState.SDKCallDisconnected)
            {
                if (InfomationCollector.CurrentVideoStatus != BtnStatus.Status_Disable)
                {
                    NemoManager.Instance.SetVideoMute(BtnStatus.Status_Open, StateChangeLevel.LowLevel);
                }
                else
                {
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("HaveNoCameraDev"), this);
                }
            }
        }

        private void videoChk_Unchecked(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("set video unchecked");
            CommonFunc.SetNormalSetting(m_appinfo, Normal_Set.Type_Video, false);
            if (InfomationCollector.CallState != (int)SDKCallState.SDKCallDisconnected)
            {
                if (InfomationCollector.CurrentVideoStatus != BtnStatus.Status_Disable)
                {
                    NemoManager.Instance.SetVideoMute(BtnStatus.Status_Close, StateChangeLevel.LowLevel);
                }
                else
                {
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("HaveNoCameraDev"), this);
                }
            }
        }

        /// <summary>
        /// DragMove throws unless the left button is down, hence the check.
        /// </summary>
        private void dragBorder_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void retry_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Applies the clicked box's state to the local preview; an indeterminate state counts as
        /// off. Nothing is saved here.
        /// </summary>
        private void flipping_Click(object sender, RoutedEventArgs e)
        {
           if(sender is CheckBox cb)
            {
                bool flipp = cb.IsChecked == true;
                NemoManager.Instance.SetLocalPreviewFlipping(flipp);
            }
        }

        /// <summary>
        /// Ignored until the first render, so the constructor's selection runs no Init. After that
        /// each switch closes the effect popup, sends the tab's video state request and runs its
        /// Init with bUpdate false, so device lists are built only once per window. Leaving the
        /// audio tab stops both sound tests.
        /// </summary>
        private void tab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (alreadyRendered == false)
                return;

            if(effectValueWin != null)
            {
                effectValueWin.Close();
                effectValueWin = null;
            }

            if (normalSet.IsSelected)
            {
                NemoManager.Instance.CheckAndSetVideoState(m_guid, false, false);
                InitNormal();
            }
            else if (audioSet.IsSelected)
            {
                NemoManager.Instance.CheckAndSetVideoState(m_guid, false, false);
                InitMic(false);
                InitSpeaker(false);
            }
            else if (videoSet.IsSelected)
            {
                NemoManager.Instance.CheckAndSetVideoState(m_guid, true, true);
                InitCamera(false);
            }
            else if (localRecordSet.IsSelected)
            {
                NemoManager.Instance.CheckAndSetVideoState(m_guid, false, false);
                InitLocalRecord();
            }
            else if (virtualVideoSet.IsSelected)
            {
                NemoManager.Instance.CheckAndSetVideoState(m_guid, true, true);
                InitVirtual();

                //每次重新进入虚拟背景tab后重置选中的是虚拟背景
                ResetAllModeScrollView();
                VirBgScroollV.Visibility = Visibility.Visible;
                selectedMode = VirBgBeautyFilterMode.VirtualBg;
                VirtualBgRbtn.IsChecked = true;
            }
            else if (networkSet.IsSelected)
            {
                NemoManager.Instance.CheckAndSetVideoState(m_guid, false, false);
                InitNetwork();
            }

            // Runs on every switch to a non-audio tab, even when no test is active.
            if (!audioSet.IsSelected)
            {
                stopMicTest_Click(null, null);
                stopSpeakerTest_Click(null, null);
            }
        }

        /// <summary>
        /// Shows the spinning indicator, resets the best levels to 5/5 and every row's status, then
        /// starts the SDK test on all routes. Results come back through OnTestResult,
        /// OnTestException and OnTestCompleted.
        /// </summary>
        private void startNetworkTestBtn_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("start network test click");
            startNetworkTestBtn.Visibility = Visibility.Collapsed;
            stopNetworkTestBtn.Visibility = Visibility.Visible;
            networkCheckOver.Visibility = Visibility.Collapsed;
            networkVeak.Visibility = Visibility.Collapsed;
            networkStatus.Visibility = Visibility.Collapsed;
            networkChecking.Visibility = Visibility.Visible;
            RotateTransform animatedTransform = new RotateTransform();
            networkChecking.RenderTransform = animatedTransform;
            networkChecking.RenderTransformOrigin = new Point(0.5, 0.5);
            // One full turn every 2.5 seconds, repeating until stopNetworkTestBtn_Click removes
            // the transform.
            DoubleAnimation doubleAnimation = new DoubleAnimation
            {
                From = 0,
                To = 360,
                Duration = new Duration(TimeSpan.FromSeconds(2.5)),
                RepeatBehavior = RepeatBehavior.Forever
            };
            animatedTransform.BeginAnimation(RotateTransform.AngleProperty, doubleAnimation);

            m_isRunningNetworkTest = true;
            netTestTitle.Text = CommonFunc.GetLanguageText("InNetTestingTitle");
            netTestTips.Text = CommonFunc.GetLanguageText("InNetTestingTips");
            m_defultRecvLevel = 5;
            m_defultSendLevel = 5;

            foreach (var item in m_allRoutes)
            {
                item.Value.ResetStatus();
            }

            NemoManager.Instance.NetTestAllStart();
        }

        /// <summary>
        /// Enables or disables the selection control of every route row.
        /// </summary>
        private void setAllRouteItemEnable(bool isEnable)
        {
            foreach(var item in m_allRoutes)
            {
                item.Value.selected.IsEnabled = isEnable;
            }
        }

        /// <summary>
        /// Stops the SDK test and restores the idle controls; removing the RenderTransform drops
        /// the spinning animation. The summary is redrawn from whatever rows finished, then its
        /// tips are overwritten with the retry text.
        /// </summary>
        private void stopNetworkTestBtn_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info("stop network test click");
            startNetworkTestBtn.Visibility = Visibility.Visible;
            startNetworkTestBtn.Content = CommonFunc.GetLanguageText("RetryNetTest");
            stopNetworkTestBtn.Visibility = Visibility.Collapsed;
            networkChecking.Visibility = Visibility.Collapsed;   
            networkChecking.RenderTransform = null;
            networkStatus.Visibility = Visibility.Visible;

            m_isRunningNetworkTest = false;
            setAllRouteItemEnable(true);
            NemoManager.Instance.NetTestStop();

            updateNetTestResult();
            netTestTips.Text = CommonFunc.GetLanguageText("NetTestTipsRetry");
        }

        /// <summary>
        /// Creates the example window once per hover and places it centred above picExample with a
        /// gap of 8 device pixels. PointToScreen gives device pixels, so positions are divided by
        /// the value from GetDpiFromVisual; e.g. with 1.5 a point at 900,600 becomes 600,400.
        /// </summary>
        private void picExample_MouseEnter(object sender, MouseEventArgs e)
        {
            if(picExampleWindow == null)
            {
                picExampleWindow = new FlippingPicExampleWindow(flipping1.IsChecked == true);
                picExampleWindow.Owner = this;

                double dpi = CommonFunc.GetDpiFromVisual(this);
                System.Windows.Point screenPoint = new System.Windows.Point(0, 0);
                screenPoint = picExample.PointToScreen(screenPoint);
                picExampleWindow.Top = screenPoint.Y / dpi - picExampleWindow.Height - 8.0 / dpi;
                picExampleWindow.Left = screenPoint.X / dpi - picExampleWindow.Width / 2 + picExample.ActualWidth / 2;
                picExampleWindow.Show();
            }
        }

        private void picExample_MouseLeave(object sender, MouseEventArgs e)
        {
            if(picExampleWindow != null)
            {
                picExampleWindow.Close();
                picExampleWindow = null;
            }
        }

        /// <summary>
        /// Opens the recording folder in Explorer; the path is quoted so a folder with spaces
        /// arrives as one argument.
        /// </summary>
        private void openPathBtn_Click(object sender, RoutedEventArgs e)
        {
            Process proc = new Process();
            proc.StartInfo.FileName = "explorer.exe";
            proc.StartInfo.Arguments = "\"" + localRecordFilePath.Text + "\"";
            proc.Start();
        }

        /// <summary>
        /// Keeps the owner window at the offset set in OnContentRendered, 40 left and 32 up.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            if (Owner != null)
            {
                Owner.Top = Top - 32;
                Owner.Left = Left - 40;
            }
        }

        /// <summary>
        /// Hides without closing, so the popup keeps its subscriptions and is reused by the next
        /// ShowEffectValueWin or OpenEffectValueSetWin.
        /// </summary>
        private void HideEffectValueWin()
        {
            if (CommonFunc.CheckWindowExist<SetBeautyFilterEffectValuewin>(effectValueWin))
            {
                effectValueWin.Hide();
            }
        }

        private void ShowEffectValueWin()
        {
            if (CommonFunc.CheckWindowExist<SetBeautyFilterEffectValuewin>(effectValueWin))
            {
                effectValueWin.Show();
            }
        }

        /// <summary>
        /// Does nothing before the window is loaded. The popup is created on first use, wired to
        /// the three value handlers, and follows this window's moves, resizes and visibility; its
        /// Closed handler removes those subscriptions. Each call sets the name and value, moves the
        /// popup over virtualVideoPreview and shows it.
        /// </summary>
        private void OpenEffectValueSetWin(string tag, uint value)
        {
            if (!this.IsLoaded)
            {
                return;
            }
            parentWin = this;

            if (!CommonFunc.CheckWindowExist<SetBeautyFilterEffectValuewin>(effectValueWin))
            {
                effectValueWin = new SetBeautyFilterEffectValuewin(240, 470, 36);
                effectValueWin.Owner = this;
                effectValueWin.OnSelectValueChanged += HandleEffectValueChanged;
                effectValueWin.OnShowOriViewValueChanged += HandleShowOriView;
                effectValueWin.OnResetValue += HandleResetValue;
                effectValueWin.Closed += (s, e) =>
                {
                    parentWin.LocationChanged -= VirtualBgAndBeautySettingWin_LocationChanged;
                    this.SizeChanged -= VirtualBgAndBeautySettingWin_SizeChanged;
                    parentWin.IsVisibleChanged -= VirtualBgAndBeautySettingWin_IsVisibleChanged;
                };
                parentWin.LocationChanged += VirtualBgAndBeautySettingWin_LocationChanged;
                this.SizeChanged += VirtualBgAndBeautySettingWin_SizeChanged;
                parentWin.IsVisibleChanged += VirtualBgAndBeautySettingWin_IsVisibleChanged;
            }

            // tag is an enum name such as 'Smooth' and also serves as the language key for the
            // displayed name.
            string effectName = CommonFunc.GetLanguageText(tag);
            effectValueWin.SetEffectValue(effectName, value);
            UpdateEffectValueWinPos();
            effectValueWin.Show();
        }

        /// <summary>
        /// With show true the selected beauty or filter effect is sent with strength 0 while the
        /// stored values stay untouched; in the background panel nothing is sent. With show false
        /// every stored beauty value and the current filter are sent again, which is how
        /// InitVirtual applies the saved settings.
        /// </summary>
        public void HandleShowOriView(bool show)
        {
            if (show)
            {
                switch (selectedMode)
                {
                    case VirBgBeautyFilterMode.Beauty:
                        NemoManager.Instance.SetVideoEffect(selectedBeaEffectType.ToString(), 0);
                        break;
                    case VirBgBeautyFilterMode.Filter:
                        if (selectedFilterEffectType != FilterEffectType.FilterNone)
                        {
                            NemoManager.Instance.SetVideoEffect(selectedFilterEffectType.ToString(), 0);
                        }
                        break;
                }
            }
            else
            {
                SetBeautyEffect(settingInfo);
                SetFilterEffect(settingInfo);
            }
        }

        /// <summary>
        /// Beauty reset sets the selected effect to 0. Filter reset sends 0 to the SDK and sets the
        /// stored strength and the popup to 50; moving the slider there sends 50, unless it stood
        /// at 50 already. Both paths persist the settings at once.
        /// </summary>
        public void HandleResetValue(bool show)
        {
            switch (selectedMode)
            {
                case VirBgBeautyFilterMode.Beauty:
                    if (selectedBeaEffectType != BeautyEffectType.BeautyNone)
                    {
                        NemoManager.Instance.SetVideoEffect(selectedBeaEffectType.ToString(), 0);
                        OpenEffectValueSetWin(selectedBeaEffectType.ToString(), 0);
                        switch (selectedBeaEffectType)
                        {
                            case BeautyEffectType.Blush:
                                settingInfo.BeautyBlushEffectValue = 0;
                                break;
                            case BeautyEffectType.Whiten:
                                settingInfo.BeautyWhitenEffectValue = 0;
                                break;
                            case BeautyEffectType.Smooth:
                                settingInfo.BeautySmoothEffectValue = 0;
                                break;
                        }
                    }
                    break;
                case VirBgBeautyFilterMode.Filter:
                    if (selectedFilterEffectType != FilterEffectType.FilterNone)
                    {
                        NemoManager.Instance.SetVideoEffect(selectedFilterEffectType.ToString(), 0);
                        settingInfo.FilterEffectValues[settingInfo.FilterMode] = 50;
                        OpenEffectValueSetWin(((FilterEffectType)settingInfo.FilterMode).ToString(),
                            (uint)settingInfo.FilterEffectValues[settingInfo.FilterMode]);
                    }
                    break;
            }

            // Saving runs even when nothing was reset, e.g. in the background panel.
            settingInfo.TransEffectValueToDbValues();
            string infoStr = JsonConvert.SerializeObject(settingInfo);
            CommonFunc.UpdateBeautyFilterInfo(m_appinfo, infoStr);
        }

        /// <summary>
        /// Slider callback from the popup, ignored while isIniting. Otherwise the value goes to the
        /// SDK for the selected effect and into settingInfo, and the whole settings object is
        /// saved. In the background panel, or with no effect selected, nothing is applied but the
        /// settings are still saved.
        /// </summary>
        private void HandleEffectValueChanged(int value)
        {
            if (isIniting)
            {
                return;
            }
            switch (selectedMode)
            {
                case VirBgBeautyFilterMode.Beauty:
                    if (selectedBeaEffectType != BeautyEffectType.BeautyNone)
                    {
                        NemoManager.Instance.SetVideoEffect(selectedBeaEffectType.ToString(), value);
                        switch (selectedBeaEffectType)
                        {
                            case BeautyEffectType.Blush:
                                settingInfo.BeautyBlushEffectValue = (uint)value;
                                break;
                            case BeautyEffectType.Smooth:
                                settingInfo.BeautySmoothEffectValue = (uint)value;
                                break;
                            case BeautyEffectType.Whiten:
                                settingInfo.BeautyWhitenEffectValue = (uint)value;
                                break;
                        }

                        // The same brush choice appears in InitBeautyMode and ChangeBeautyEffect;
                        // all three must agree.
                        if (settingInfo.BeautySmoothEffectValue > 0)
                        {
                            this.Resources["Smoothnormal_color"] = new SolidColorBrush(ColorData("#E5EEFFFF"));
                        }
                        else
                        {
                            this.Resources["Smoothnormal_color"] = new SolidColorBrush(ColorData("#F2F3F4FF"));
                        }
                        if (settingInfo.BeautyBlushEffectValue > 0)
                        {
                            this.Resources["Blushnormal_color"] = new SolidColorBrush(ColorData("#E5EEFFFF"));
                        }
                        else
                        {
                            this.Resources["Blushnormal_color"] = new SolidColorBrush(ColorData("#F2F3F4FF"));
                        }
                        if (settingInfo.BeautyWhitenEffectValue > 0)
                        {
                            this.Resources["Whitennormal_color"] = new SolidColorBrush(ColorData("#E5EEFFFF"));
                        }
                        else
                        {
                            this.Resources["Whitennormal_color"] = new SolidColorBrush(ColorData("#F2F3F4FF"));
                        }
                    }
                    break;
                case VirBgBeautyFilterMode.Filter:
                    if (selectedFilterEffectType != FilterEffectType.FilterNone)
                    {
                        NemoManager.Instance.SetVideoEffect(selectedFilterEffectType.ToString(), value);
                        // Filter strengths are kept per filter, indexed by the filter's numeric
                        // mode.
                        settingInfo.FilterEffectValues[settingInfo.FilterMode] = value;
                    }
                    break;
            }

            settingInfo.TransEffectValueToDbValues();
            string infoStr = JsonConvert.SerializeObject(settingInfo);
            CommonFunc.UpdateBeautyFilterInfo(m_appinfo, infoStr);
        }

        /// <summary>
        /// Zeroes all three beauty effects without touching the stored values, so turning beauty
        /// back on restores them.
        /// </summary>
        private void ClearBeautyEffect()
        {
            NemoManager.Instance.SetVideoEffect(BeautyEffectType.Blush.ToString(), 0);
            NemoManager.Instance.SetVideoEffect(BeautyEffectType.Whiten.ToString(), 0);
            NemoManager.Instance.SetVideoEffect(BeautyEffectType.Smooth.ToString(), 0);
        }

        /// <summary>
        /// With beauty off only BeautyNone is sent, with 0; with it on all three stored strengths
        /// are sent, zeros included.
        /// </summary>
        public void SetBeautyEffect(UserVirBgSettingInfo settingInfo)
        {
            if (settingInfo.IsNoBeautyEffect)
            {
                NemoManager.Instance.SetVideoEffect(BeautyEffectType.BeautyNone.ToString(), 0);
            }
            else
            {
                NemoManager.Instance.SetVideoEffect(BeautyEffectType.Blush.ToString(), (int)settingInfo.BeautyBlushEffectValue);
                NemoManager.Instance.SetVideoEffect(BeautyEffectType.Whiten.ToString(), (int)settingInfo.BeautyWhitenEffectValue);
                NemoManager.Instance.SetVideoEffect(BeautyEffectType.Smooth.ToString(), (int)settingInfo.BeautySmoothEffectValue);
            }
        }

        /// <summary>
        /// Sends the stored strength of the current filter; an undefined mode sends nothing, and
        /// the previous filter is not cleared here.
        /// </summary>
        public void SetFilterEffect(UserVirBgSettingInfo settingInfo)
        {
            if (Enum.IsDefined(typeof(FilterEffectType), settingInfo.FilterMode))
            {
                FilterEffectType type = (FilterEffectType)settingInfo.FilterMode;
                NemoManager.Instance.SetVideoEffect(type.ToString(), settingInfo.FilterEffectValues[settingInfo.FilterMode]);
            }
        }

        private void UpdateEffectValueWinPos()
        {
            effectValueWin?.UpdatePosition(this, virtualVideoPreview);
        }

        private void VirtualBgAndBeautySettingWin_LocationChanged(object sender, EventArgs e)
        {
            UpdateEffectValueWinPos();
        }

        /// <summary>
        /// Copies this window's Visibility to the popup once loaded, so hiding the dialog hides the
        /// popup as well.
        /// </summary>
        private void VirtualBgAndBeautySettingWin_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                if (CommonFunc.CheckWindowExist<SetBeautyFilterEffectValuewin>(effectValueWin))
                {
                    effectValueWin.Visibility = this.Visibility;
                }
            }
        }

        private void VirtualBgAndBeautySettingWin_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateEffectValueWinPos();
        }

        /// <summary>
        /// Collapses all three sub-panels; each mode handler then shows its own.
        /// </summary>
        private void ResetAllModeScrollView()
        {
            VirBgScroollV.Visibility = Visibility.Collapsed;
            BeautyStkp.Visibility = Visibility.Collapsed;
            FilterScrollV.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the background panel and hides the strength popup.
        /// </summary>
        private void VirtualBgRbtn_OnChecked(object sender, RoutedEventArgs e)
        {
            ResetAllModeScrollView();
            HideEffectValueWin();

            VirBgScroollV.Visibility = Visibility.Visible;
            selectedMode = VirBgBeautyFilterMode.VirtualBg;
        }

        /// <summary>
        /// Shows the filter panel and reopens the popup for the stored filter and its strength,
        /// unless 'no filter' is checked.
        /// </summary>
        private void FilterRbtn_OnChecked(object sender, RoutedEventArgs e)
        {
            ResetAllModeScrollView();
            FilterScrollV.Visibility = Visibility.Visible;
            selectedMode = VirBgBeautyFilterMode.Filter;

            if (NoFilterEffectBtn.IsChecked != true)
            {
                OpenEffectValueSetWin(((FilterEffectType)settingInfo.FilterMode).ToString(),
                    (uint)settingInfo.FilterEffectValues[settingInfo.FilterMode]);
            }
            else
            {
                HideEffectValueWin();
            }
        }

        /// <summary>
        /// Acts on the box's own checked state. On: the effect buttons appear, Smooth becomes
        /// current with its stored strength in the popup, beauty is saved as on and all three
        /// stored strengths are applied. Off: the buttons and popup are hidden, all three effects
        /// are zeroed in the SDK and beauty is saved as off, keeping the stored strengths for next
        /// time.
        /// </summary>
        private void OpenBeautyEffectBtn_OnChecked(object sender, RoutedEventArgs e)
        {
            if (isIniting)
            {
                return;
            }

            if (sender is CheckBox cb)
            {
                if (cb.IsChecked == true)
                {
                    BeautyStkp1.Visibility = Visibility.Visible;

                    SmoothEffectBtn.IsChecked = true;
                    if (SmoothEffectBtn.IsChecked == true)
                    {
                        selectedBeaEffectType = BeautyEffectType.Smooth;
                        OpenEffectValueSetWin(BeautyEffectType.Smooth.ToString(), settingInfo.BeautySmoothEffectValue);
                    }
                    else if (WhitenEffectBtn.IsChecked == true)
                    {
                        selectedBeaEffectType = BeautyEffectType.Whiten;
                        OpenEffectValueSetWin(BeautyEffectType.Whiten.ToString(), settingInfo.BeautyWhitenEffectValue);
                    }
                    else if (BlushEffectBtn.IsChecked == true)
                    {
                        selectedBeaEffectType = BeautyEffectType.Blush;
                        OpenEffectValueSetWin(BeautyEffectType.Blush.ToString(), settingInfo.BeautyBlushEffectValue);
                    }

                    ShowEffectValueWin();
                    settingInfo.IsNoBeautyEffect = false;
                    settingInfo.TransEffectValueToDbValues();
                    string settingStr = JsonConvert.SerializeObject(settingInfo);
                    CommonFunc.UpdateBeautyFilterInfo(m_appinfo, settingStr);

                    SetBeautyEffect(settingInfo);
                }
                else
                {
                    BeautyStkp1.Visibility = Visibility.Collapsed;
                    HideEffectValueWin();
                    selectedBeaEffectType = BeautyEffectType.BeautyNone;
                    ClearBeautyEffect();
                    settingInfo.IsNoBeautyEffect = true;
                    settingInfo.TransEffectValueToDbValues();
                    string settingStr = JsonConvert.SerializeObject(settingInfo);
                    CommonFunc.UpdateBeautyFilterInfo(m_appinfo, settingStr);
                }
            }
        }

        /// <summary>
        /// Refreshes the three button brushes first. Then, when beauty is on and the sender is a
        /// checked radio tagged with a BeautyEffectType, that effect becomes current and the popup
        /// opens at its stored strength; an unchecked sender only refreshes the brushes.
        /// </summary>
        private void ChangeBeautyEffect(object sender, RoutedEventArgs e)
        {
            if (isIniting)
            {
                return;
            }

            if (settingInfo.BeautySmoothEffectValue > 0)
            {
                this.Resources["Smoothnormal_color"] = new SolidColorBrush(ColorData("#E5EEFFFF"));
            }
            else
            {
                this.Resources["Smoothnormal_color"] = new SolidColorBrush(ColorData("#F2F3F4FF"));
            }
            if (settingInfo.BeautyBlushEffectValue > 0)
            {
                this.Resources["Blushnormal_color"] = new SolidColorBrush(ColorData("#E5EEFFFF"));
            }
            else
            {
                this.Resources["Blushnormal_color"] = new SolidColorBrush(ColorData("#F2F3F4FF"));
            }
            if (settingInfo.BeautyWhitenEffectValue > 0)
            {
                this.Resources["Whitennormal_color"] = new SolidColorBrush(ColorData("#E5EEFFFF"));
            }
            else
            {
                this.Resources["Whitennormal_color"] = new SolidColorBrush(ColorData("#F2F3F4FF"));
            }

            if (settingInfo.IsNoBeautyEffect)
            {
                return;
            }

            object radioTag = (sender as RadioButton)?.Tag;
            bool? isChecked = (sender as RadioButton)?.IsChecked;
            if (radioTag is BeautyEffectType)
            {
                if (isChecked == true)
                {
                    selectedBeaEffectType = (BeautyEffectType)radioTag;
                    uint value = 0;
                    switch (selectedBeaEffectType)
                    {
                        case BeautyEffectType.Blush:
                            value = settingInfo.BeautyBlushEffectValue;
                            break;
                        case BeautyEffectType.Whiten:
                            value = settingInfo.BeautyWhitenEffectValue;
                            break;
                        case BeautyEffectType.Smooth:
                            value = settingInfo.BeautySmoothEffectValue;
                            break;
                    }
                    if (!settingInfo.IsNoBeautyEffect)
                    {
                        OpenEffectValueSetWin(((BeautyEffectType)radioTag).ToString(), value);
                    }
                    else
                    {
                        HideEffectValueWin();
                    }
                }
            }
        }

        /// <summary>
        /// Opening the beauty panel always makes Smooth the current effect. With the switch off the
        /// effect buttons and popup are hidden; with it on the popup opens with the Smooth
        /// strength.
        /// </summary>
        private void BeautyRbtn_OnChecked(object sender, RoutedEventArgs e)
        {
            ResetAllModeScrollView();
            BeautyStkp.Visibility = Visibility.Visible;
            selectedMode = VirBgBeautyFilterMode.Beauty;
            SmoothEffectBtn.IsChecked = true;

            if (OpenBeautyEffectBtn.IsChecked == false)
            {
                HideEffectValueWin();
                BeautyStkp1.Visibility = Visibility.Collapsed;
                return;
            }
            BeautyStkp1.Visibility = Visibility.Visible;

            if (SmoothEffectBtn.IsChecked == true)
            {
                selectedBeaEffectType = BeautyEffectType.Smooth;
                OpenEffectValueSetWin(BeautyEffectType.Smooth.ToString(), settingInfo.BeautySmoothEffectValue);
            }
            else if (WhitenEffectBtn.IsChecked == true)
            {
                selectedBeaEffectType = BeautyEffectType.Whiten;
                OpenEffectValueSetWin(BeautyEffectType.Whiten.ToString(), settingInfo.BeautyWhitenEffectValue);
            }
            else if (BlushEffectBtn.IsChecked == true)
            {
                selectedBeaEffectType = BeautyEffectType.Blush;
                OpenEffectValueSetWin(BeautyEffectType.Blush.ToString(), settingInfo.BeautyBlushEffectValue);
            }
        }

        /// <summary>
        /// The previous filter is zeroed before switching, so only one filter is active. The new
        /// one is sent at its stored strength, and again when its popup reports a value.
        /// </summary>
        private void ChangeFilterEffect(object sender, RoutedEventArgs e)
        {
            if (isIniting)
            {
                return;
            }

            object radioTag = (sender as RadioButton)?.Tag;

            if (radioTag is FilterEffectType)
            {
                FilterEffectType type = (FilterEffectType)radioTag;
                if (selectedFilterEffectType != FilterEffectType.FilterNone)
                {
                    NemoManager.Instance.SetVideoEffect(selectedFilterEffectType.ToString(), 0);
                }

                // FilterMode is set before SetFilterEffect, which reads the mode from settingInfo.
                settingInfo.FilterMode = (int)type;
                selectedFilterEffectType = type;
                if (type != FilterEffectType.FilterNone)
                {
                    SetFilterEffect(settingInfo);
                    OpenEffectValueSetWin(type.ToString(), (uint)settingInfo.FilterEffectValues[settingInfo.FilterMode]);
                }
                else
                {
                    HideEffectValueWin();
                }

                // Saved on every switch, including the switch to no filter.
                settingInfo.TransEffectValueToDbValues();
                string settingStr = JsonConvert.SerializeObject(settingInfo);
                CommonFunc.UpdateBeautyFilterInfo(m_appinfo, settingStr);
            }
        }

        /// <summary>
        /// Two-step button. While the box is read-only, a click unlocks it and relabels the button
        /// as save; the next click validates and submits. An empty box falls back to the display
        /// name, the text is trimmed, and a name still empty shows a toast and keeps editing open.
        /// The request goes through the pipe and the loading overlay stays until
        /// settingConferenceNameBtnEnd hides it.
        /// </summary>
        private void settingConferenceNameBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!SettingConferenceNameTbx.IsEnabled)
            {
                SettingConferenceNameTbx.IsEnabled = true;
                ClearNameBtn.Visibility = Visibility.Visible;
                SettingConferenceNameBtn.Content = CommonFunc.GetLanguageText("SettingConferenceNameButtonSave");
            }
            else
            {
                storyboard.Begin(loading, true);
                loadingGrid.Visibility = Visibility.Visible;

                string nickname = SettingConferenceNameTbx.Text;
                if (string.IsNullOrEmpty(nickname))
                {
                    nickname = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo).displayName;
                    SettingConferenceNameTbx.Text = nickname;
                }
                // Trimming affects only the name that is sent; the box keeps its text until
                // settingConferenceNameBtnEnd reloads it.
                nickname = nickname.Trim();
                if (string.IsNullOrEmpty(nickname))
                {
                    loadingGrid.Visibility = Visibility.Collapsed;
                    storyboard.Stop(loading);
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("EnterCorrectDisplayName"), this);
                    return;
                }

                SettingConferenceNameTbx.IsEnabled = false;
                ClearNameBtn.Visibility = Visibility.Hidden;
                SettingConferenceNameBtn.Content = CommonFunc.GetLanguageText("SettingConferenceNameButtonChanged");

                ModifyConferenceNicknameData data = new ModifyConferenceNicknameData();
                data.nickName = nickname;
                GlobalControl.Instance.WriteToPipe(m_appinfo, (int)StartUpMode.MeetingSetMode, EmVideoConfPipeMsgType.type_ModifyConferenceNickName, data, "");
            }
        }

        /// <summary>
        /// Deferred to the dispatcher, so the edits happen after the current change has been
        /// processed. Leading whitespace is removed and every character other than word characters,
        /// whitespace, U+4E00–U+9FA5, backslash, slash and hyphen is stripped, e.g. ' a@b!c'
        /// becomes 'abc'. Above 45 characters the box switches to right-to-left flow with swapped
        /// padding; above 64 it is cut to 64 with a toast; the placeholder shows only when the box
        /// is empty.
        /// </summary>
        private void SettingConferenceNameTbx_TextChanged(object sender, TextChangedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                string text = SettingConferenceNameTbx.Text.TrimStart();
                // Assigning Text below raises this handler again when the text changed; that
                // second pass finds nothing left to strip.
                if (Regex.IsMatch(text, @"[^\w\s\u4e00-\u9fa5\\\/\-]"))
                {
                    text = Regex.Replace(text, @"[^\w\s\u4e00-\u9fa5\\\/\-]", "");
                    SettingConferenceNameTbx.Text = text;
                    SettingConferenceNameTbx.CaretIndex = SettingConferenceNameTbx.Text.Length;
                }
                else
                {
                    SettingConferenceNameTbx.Text = text;
                }
                int conferenceNameTbxWidthMax = 45;
                if (SettingConferenceNameTbx.Text.Length > conferenceNameTbxWidthMax)
                {
                    SettingConferenceNameTbx.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                    SettingConferenceNameTbx.Padding = new Thickness(20, 5, 0, 1);
                }
                else
                {
                    SettingConferenceNameTbx.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                    SettingConferenceNameTbx.Padding = new Thickness(0, 5, 20, 1);
                }
                if (SettingConferenceNameTbx.Text.Length > 64)
                {
                    SettingConferenceNameTbx.Text = SettingConferenceNameTbx.Text.Substring(0, 64);
                    SettingConferenceNameTbx.CaretIndex = 64;
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("MeetingNickNameTooLenth"), this);
                }
                if (string.IsNullOrEmpty(SettingConferenceNameTbx.Text))
                {
                    NameTbxPlaceHolder.Visibility = Visibility.Visible;
                }
                else
                {
                    NameTbxPlaceHolder.Visibility = Visibility.Hidden;
                }
            }), null);
        }

        /// <summary>
        /// Ends a nickname change started by settingConferenceNameBtn_Click: hides the loading
        /// overlay, reloads the box from the configured nickname whatever the outcome, and shows a
        /// success or failure toast.
        /// </summary>
        public void settingConferenceNameBtnEnd(bool isSuccessful)
        {
            loadingGrid.Visibility = Visibility.Collapsed;
            SettingConferenceNameTbx.Text = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo).displayNickname;
            storyboard.Stop(loading);
            if (isSuccessful == false)
            {
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("OptError"), this);
            }
            else
            {
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("SettingConferenceNameButtonSaved"), this);
            }
        }

        /// <summary>
        /// Replaces a PasswordBox's content with the digits from the clipboard, at most the first
        /// six, e.g. '12-34 5678' becomes '123456'. The box's non-public Select method is called by
        /// reflection with (length, 0), leaving an empty selection after the last digit; other
        /// sources are ignored.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dataStr = System.Windows.Clipboard.GetText();
            dataStr = System.Text.RegularExpressions.Regex.Replace(dataStr, "[^0-9]", "");
            if (dataStr.Length > 6)
            {
                dataStr = dataStr.Substring(0, 6);
            }
            if (e.Source is PasswordBox psBox)
            {
                psBox.Password = dataStr;
                psBox.GetType().GetMethod("Select", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(psBox, new object[] { dataStr.Length, 0 });
            }
        }

        private void ClearNameBtn_Click(object sender, RoutedEventArgs e)
        {
            SettingConferenceNameTbx.Text = "";
        }
    }
}
