/*
 * Runs the main video-meeting window. It lays out participant video cells in the current layout,
 * keeps the mic, camera, speaker and recording buttons in step with device state, and passes user
 * actions either to the SDK wrapper or, through GlobalControl's pipe writes and button events, to
 * the host process. A layout change flows from SwitchLayoutMode into RefreshAll, which rebuilds
 * the pid list, fills the grid and then pushes video. A one-second timer updates the meeting and
 * recording clocks and auto-hides the bars in full screen. Much of the state is shared through
 * InfomationCollector's static fields, and closing is cancelled unless G_DoExitConference is
 * already set.
 */
using Newtonsoft.Json;
using NemoSDK;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using PlacementMode = System.Windows.Controls.Primitives.PlacementMode;
using ListView = System.Windows.Controls.ListView;
using RadioButton = System.Windows.Controls.RadioButton;
using WatermarkItem = NemoVideoWindow.WatermarkItem;
using System.Windows.Interop;
using Size = System.Drawing.Size;
using System.Windows.Documents;
using Image = System.Windows.Controls.Image;
using System.Windows.Threading;
using Point = System.Windows.Point;


namespace NemoVideoWindow
{
    /// <summary>
    /// MeetingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingWindow : Window
    {
        /// <summary>
        /// Only UpdateLocalRecordLimit and LostHostRoleTips change this value. Because it starts at
        /// -1, the first grant passes silently; the "host allowed you" toast fires only on a real
        /// change from 0 to 1. record_Click and localRecord_Click let the user record only when it
        /// is 1.
        /// </summary>
        private int m_haveLocalRecordLimit = -1; //-1初始化 0无本地录制权限 1有本地录制权限
        /// <summary>
        /// Nothing in this class assigns these two flags. For non-hosts in isRalvozoMeeting
        /// meetings they decide whether CanUnmuteVideo and CanUnmuteAudio allow unmuting.
        /// </summary>
        public bool IsCanUnmuteVideo { get; set; }
        public bool IsCanUnmuteAudio { get; set; }

        public long RecordStartTime { get; set; }

        public ConferenceInfo CInfo { get { return m_confinfo; } }
        public AppInfo AInfo { get { return m_appinfo; } }

        /// <summary>
        /// Speaking-request state read by mic_Click. It is set to 1 when the user confirms the
        /// request dialog, and mic_Click resets 2 to 0 while sending the speaking end. Any other
        /// value falls through to the normal unmute path.
        /// </summary>
        public int SpeakingRequestStatus = 0;

        /// <summary>
        /// fullScreen_Click sets this, and only Window_StateChanged clears it, when it sees the
        /// Normal state. It gates Esc handling, auto-hiding of the bars and pointer tracking in
        /// DoMouseMove.
        /// </summary>
        private bool IsFullScreen = false;

        private AppInfo m_appinfo = null;
        private ConferenceInfo m_confinfo = null;

        /// <summary>
        /// updateRecordBtn sets this limit. The record status methods read it to decide whether
        /// each indicator is clickable and how the record button reflects the running recordings.
        /// </summary>
        private RecordLimit m_currentRecordLimit = RecordLimit.NoneLimit;

        /// <summary>
        /// A System.Threading timer created in OnContentRendered and disposed in OnClosing. Its
        /// callback runs off the UI thread, so DispatcherTimerCallBack does its work through the
        /// dispatcher.
        /// </summary>
        private Timer m_timer = null;
        /// <summary>
        /// Counts timer ticks since the last pointer move in full screen. DoMouseMove resets it to
        /// 0 and each tick adds one. The bars hide on the tick where it reaches 4, roughly four
        /// seconds after the pointer stops.
        /// </summary>
        private UInt64 m_lastMouseMoveSince = 0;
        /// <summary>
        /// One storyboard is reused both to show and to hide the bars. m_animationStep records
        /// which of the two is running, and Storyboard_Completed resets it to Step_None.
        /// </summary>
        private Storyboard m_storyboard = null;
        private AnimationStep m_animationStep = AnimationStep.Step_None;
        /// <summary>
        /// Supplies a VideoControl per pid. RefreshAll resets these controls, refetches them for
        /// the new list and then prunes with RemoveInvalidControl.
        /// </summary>
        private VideoControlFactory Factory = null;
        /// <summary>
        /// The sidebar holds the cells for every layout except AllSeeOneMode. That layout uses the
        /// left sidebar of the separate VideoContentWindow, which ResizeContentWindow places over
        /// this window's video area.
        /// </summary>
        private SlidebarArea m_scrlSidebar = null;
        private VideoContentWindow m_videoContentWindow = null;
        /// <summary>
        /// Child windows kept one at a time. Each one's Closed handler sets its field back to null,
        /// so the next request creates a fresh window.
        /// </summary>
        private ConferenceDetailWindow m_conferenceDetailWindow = null;
        private NetworkWindow m_NetworkStatusPage = null;
        private WatermarkWindow m_watermark = null;

        /// <summary>
        /// Identifies this window when calling CheckAndSetVideoState. OnClosing reports video off
        /// under the same id.
        /// </summary>
        private string m_guid = Guid.NewGuid().ToString();
        /// <summary>
        /// Pids in display order. UpdateRealWindow turns each position into the control's Index,
        /// and RefreshAll uses this list as the baseline when it tries to keep members in their old
        /// positions.
        /// </summary>
        private List<uint> m_currentDispPids = new List<uint>();

        /// <summary>
        /// The last cursor position seen by DoMouseMove, in screen pixels. Mouse events that do not
        /// actually move the cursor therefore do not reset the hide countdown.
        /// </summary>
        private Point m_lastMousePoint = new Point(0,0);
        /// <summary>
        /// Parts taken from the button templates in MeetingWindow_Loaded. They stay null before
        /// that, or when a template has no part with that name.
        /// </summary>
        private CheckBox micSet = null;
        private CheckBox videoSet = null;
        private CheckBox speakerSet = null;
        private CheckBox recordSet = null;
        private TextBlock partInfo = null;
        private ApplyAudioWindow m_applyAudioWindow = null;
        private struct DevSetInfo
        {
            public SDKMediaDevType type;
            public String devId;
            public String devName;
        }
        /// <summary>
        /// Epoch seconds of the last weak-network toast. Because it starts at 0, the first weak
        /// report always produces a toast.
        /// </summary>
        private Int64 lastToastTime = 0; // 最后一次弹出网络提示框
        /// <summary>
        /// The constructor only builds child objects and hooks Loaded. SDK event subscription,
        /// roles and the initial layout happen in MeetingWindow_Loaded; the timer, watermark and
        /// key hook come later in OnContentRendered.
        /// </summary>
        public MeetingWindow(AppInfo appinfo, ConferenceInfo conf)
        {
            m_appinfo = appinfo;
            m_confinfo = conf;
            InitializeComponent();
            GlobalControl.Instance.initResolution(this);

            NemoManager.Instance.SetRouteOption("");

            m_scrlSidebar = new SlidebarArea(this);
            m_scrlSidebar.Margin = new System.Windows.Thickness(0, 0, 0, 1);
            // The sidebar becomes the single child of VideoContent, the area every layout other
            // than AllSeeOneMode draws into.
            this.VideoContent.Child = m_scrlSidebar;

            // The factory receives the startup mode as it stands at construction, taken from the
            // conference info.
            Factory = new VideoControlFactory(m_confinfo.mode);

            // Created here but not shown. SwitchLayoutMode shows it only for AllSeeOneMode, and
            // OnContentRendered makes this window its owner.
            m_videoContentWindow = new VideoContentWindow();

            // 设置会议标题
            String title = m_confinfo.conferenceTitle;
            conferenceTitle.Content = title;
            
            this.Loaded += new RoutedEventHandler(MeetingWindow_Loaded);
        }


        /// <summary>
        /// Rebuilds the displayed pid list and the video cells for the current layout, then pushes
        /// video. Nothing happens until the call state is SDKCallAcked. While minimized the grid
        /// rebuild is skipped but layout info and video are still updated, which is why
        /// Window_StateChanged calls this again after a restore.
        /// </summary>
        public void RefreshAll()
        {
            try
            {
                if(InfomationCollector.CallState != (int)SDKCallState.SDKCallAcked)
                {
                    return;
                }
                LogHelper.Info("MeetingWindow begin refresh all videocontrol");
                LayoutMode mode = InfomationCollector.CurLayoutMode;
                List<uint> pids = NemoManager.Instance.GetFilterDispPidList(mode);
                if (System.Windows.WindowState.Minimized != WindowState)
                {
                    this.Factory.ResetAllVideoControl();

                    // In AllSeeOneMode the main pid leaves the grid list and becomes index 0, the
                    // main picture of the content window. For example, pids [5, 9, 12] with main 9
                    // leave [5, 12] for the sidebar.
                    if (mode == LayoutMode.AllSeeOneMode)
                    {
                        uint mainpid = InfomationCollector.MainPid;
                        pids.Remove(mainpid);
                        this.Factory.GetVideoControl(mainpid, null).Index = 0;
                        if(null != m_videoContentWindow)
                        {
                            m_videoContentWindow.SetMainControl();
                        } 
                    }

                    // For layouts that ask for it, the new list is reordered so members stay at
                    // their old positions in m_currentDispPids where possible, and cells do not
                    // jump on every refresh.
                    if (LayoutTool.NeedKeepMemberPositionAsPosible(mode))
                    {
                        PidListTool.UpdateNewListWithOriListKeepIndexAsPosible(ref pids, ref m_currentDispPids);
                    }
                    LogHelper.Info("filter member ret:" + JsonConvert.SerializeObject(pids));
                    // The grid is sized to the count before any controls are added.
                    // m_currentDispPids must be assigned before UpdateRealWindow, which reads it,
                    // and RemoveInvalidControl runs only after the controls for the new list have
                    // been fetched.
                    m_scrlSidebar.SidbarSwitchLayoutMode(mode, pids.Count);
                    m_currentDispPids = pids;
                    UpdateRealWindow();
                    Factory.RemoveInvalidControl();
                }

                // These two steps also run while minimized, so layout info and video stay current.
                GlobalControl.Instance.UpdateLayoutInfo();

                UpdateAllVideo();
                LogHelper.Info("refresh all videocontrol end");
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Records the new layout in InfomationCollector, tells the host process, refits the
        /// content window and rebuilds the cells. The specify-preview list is stored only for modes
        /// other than AllSeeOneMode, so the last list survives a switch into AllSeeOne.
        /// </summary>
        public void SwitchLayoutMode(LayoutMode mode, SpecifyPreviewListInfo specifyListInfo = null)
        {
            try
            {
                LogHelper.Info("new layout : " + mode.ToString() + ", old layout : " + InfomationCollector.CurLayoutMode.ToString());
               
                if(LayoutMode.AllSeeOneMode != mode)
                {
                    InfomationCollector.LastSpecifyListInfo = specifyListInfo;
                }
                if(null != m_videoContentWindow)
                {
                    if(LayoutMode.AllSeeOneMode == mode)
                    {
                        // After the content window is shown, the watermark is hidden and shown
                        // again, so it is the later of the two windows to appear.
                        m_videoContentWindow.Show();
                        if(null != m_watermark)
                        {
                            m_watermark.Hide();
                            m_watermark.Show();
                        }
                    }
                    else
                    {
                        m_videoContentWindow.Hide();
                    }
                }
                // A layout toast shows only when arriving from a different mode that is not
                // AllSeeOneMode. For example, MxN to NplusOne toasts, while AllSeeOne to NplusOne,
                // or NplusOne to NplusOne, does not.
                switch (mode)
                {
                    case LayoutMode.NplusOneMode:
                        if (InfomationCollector.CurLayoutMode != LayoutMode.NplusOneMode && LayoutMode.AllSeeOneMode != InfomationCollector.CurLayoutMode)
                        {
                            GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("CutToStandardLayout"), this);
                        }
                        break;
                    case LayoutMode.MxNMode:
                        if (InfomationCollector.CurLayoutMode != LayoutMode.MxNMode && LayoutMode.AllSeeOneMode != InfomationCollector.CurLayoutMode)
                        {
                            GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("CutToMxNLayout"), this);
                        }
                        break;
                    case LayoutMode.CustomLShape_8:
                        if (InfomationCollector.CurLayoutMode != LayoutMode.CustomLShape_8 && LayoutMode.AllSeeOneMode != InfomationCollector.CurLayoutMode)
                        {
                            GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("CutToLLayout"), this);
                        }
                        break;
                    case LayoutMode.SpecifyPreview:
                        if (InfomationCollector.CurLayoutMode != LayoutMode.SpecifyPreview && LayoutMode.AllSeeOneMode != InfomationCollector.CurLayoutMode)
                        {
                            GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("CutToCustomLayout"), this);

                        }
                        break;
                    case LayoutMode.AllSeeOneMode:
                        // Entering AllSeeOneMode clears its changed flag.
                        InfomationCollector.G_AllSeeOneInfo.AllSeeOneChanged = false;
                        break;
                    default:
                        break;
                }
                // LastLayoutMode only ever records layouts other than AllSeeOneMode. After any
                // number of trips into and out of AllSeeOne, it still names the last grid layout.
                if(InfomationCollector.CurLayoutMode != LayoutMode.AllSeeOneMode)
                {
                    InfomationCollector.LastLayoutMode = InfomationCollector.CurLayoutMode;
                }
                // This must be set before ResizeContentWindow and RefreshAll below, because both
                // read CurLayoutMode.
                InfomationCollector.CurLayoutMode = mode;

                //已经发送picpreview的列表情况，布局切换将发送重置
                InfomationCollector.Pid2PicPreviewInfo.Clear();

                JsonLayoutMode layoutmode = new JsonLayoutMode();
                layoutmode.layout = mode;
                // The host process hears about the new layout before the local rebuild;
                // picture-preview requests already sent were forgotten on the line above.
                GlobalControl.Instance.WriteToPipe(m_appinfo, (int)m_confinfo.mode, EmVideoConfPipeMsgType.type_onLayoutModeChanged, layoutmode, "");
                ResizeContentWindow();
                RefreshAll();
                GlobalControl.Instance.UpdateLocalRecordLayout(InfomationCollector.CurLayoutMode);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// While the floating window is showing, it takes the video and the grid controls are not
        /// updated at all.
        /// </summary>
        public void UpdateAllVideo()
        {
            try
            {
                if(GlobalControl.Instance.IsShowFloatingWindow)
                {
                    GlobalControl.Instance.SetFloatingWindowVideo();
                    return;
                }
                Factory.UpdateAllVideoControl();
            }
            catch(Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        // 授权发言窗口
        public void ShowApplyAudioControl(List<String> uniqids, List<string> names)
        {
            
            // A null or empty id list, or null names, closes any open prompt instead. The window
            // is built once, and its handlers are attached at that moment. Its Closed handler
            // clears the field, so the next call builds a fresh window with fresh handlers.
            if (null != uniqids && uniqids.Count > 0 && null != names)
            {
                #region 初始化授权发言窗口，并绑定相关事件
                if (null == m_applyAudioWindow)
                {
                    m_applyAudioWindow = new ApplyAudioWindow(m_appinfo);
                    m_applyAudioWindow.Owner = this;
                    m_applyAudioWindow.clsBtn.Click += (a, b) =>
                    {
                        m_applyAudioWindow.Close();
                    };
                    m_applyAudioWindow.gotoMeetingControl.Click += (a, b) =>
                    {
                        GlobalControl.Instance.SendBtnEvent(m_appinfo, m_confinfo.mode, BtnType.meetingControlBtn, BtnStatus.Status_Open, "");
                        m_applyAudioWindow.Close();
                    };
                    m_applyAudioWindow.agreeBtn.Click += (a, b) =>
                    {
                        // DataContext carries the single applicant's uniqid, set further down.
                        // With several applicants it is empty, so agreeing sends nothing and only
                        // closes the window.
                        String uniqid = m_applyAudioWindow.DataContext as String;

                        if (!String.IsNullOrEmpty(uniqid))
                        {

                            GlobalControl.Instance.WriteToPipe(m_appinfo, (int)m_confinfo.mode, EmVideoConfPipeMsgType.type_onAgreeApplyAudio, m_confinfo.conferenceid, uniqid);
                        }

                        m_applyAudioWindow.Close();
                    };
                    m_applyAudioWindow.Closed += (a, b) =>
                    {
                        m_applyAudioWindow = null;
                    };
                }
                #endregion
                // One applicant shows the name, a prompt and the agree button. Several applicants
                // show only a count with the agree button hidden; for example, 3 ids format
                // ApplyAudioTips with 3.
                if (uniqids.Count == 1)
                {
                    m_applyAudioWindow.agreeBtn.Visibility = Visibility.Visible;
                    // Only names[0] is read here, so names must have at least one entry whenever
                    // exactly one id is given.
                    m_applyAudioWindow.applyTip1.Text = names[0];
                    m_applyAudioWindow.applyTip2.Text = CommonFunc.GetLanguageText("SomeoneApplyAudio");
                    m_applyAudioWindow.applyTip2.Visibility = Visibility.Visible;
                    m_applyAudioWindow.DataContext = uniqids[0];
                }
                else
                {
                    m_applyAudioWindow.agreeBtn.Visibility = Visibility.Hidden;
                    m_applyAudioWindow.applyTip1.Text = String.Format(
                        CommonFunc.GetLanguageText("ApplyAudioTips"), uniqids.Count);
                    m_applyAudioWindow.applyTip2.Visibility = Visibility.Hidden;
                    m_applyAudioWindow.DataContext = "";
                }
                // Placed 60 units below the title bar and 20 in from this window's right edge. For
                // example, Left 100, ActualWidth 1280 and a width of 300 give Left 1060.
                // ResizeContentWindow repeats this placement on moves and resizes.
                m_applyAudioWindow.Top = this.Top + this.titleBar.Height + 60;
                m_applyAudioWindow.Left = this.Left + ActualWidth - (m_applyAudioWindow.Width) - 20;
                m_applyAudioWindow.Show();
            }
            else
            {
                if (null != m_applyAudioWindow)
                {
                    m_applyAudioWindow.Close();                   
                }
            }
            return;
            
        }

        /// <summary>
        /// Switches to SpecifyPreview first, which stores the list, then subscribes the roster for
        /// member-type entries only; other preview types add no uri. An exception stops the rest of
        /// the method and is only logged.
        /// </summary>
        public void ShowSpecifyPreview(SpecifyPreviewListInfo stuSpecifyPreviewListInfo)
        {
            try
            {
                SwitchLayoutMode(LayoutMode.SpecifyPreview, stuSpecifyPreviewListInfo); //切换布局
                List<string> urilist = new List<string>();
                foreach(var previewInfo in stuSpecifyPreviewListInfo.lstSpecifyPreviewInfo)
                {
                    if(SpecifyPreviewType.PreviewTypeMember == previewInfo.emPreviewType)
                    {
                        string uri = NemoSDK.SDKUtils.GetUriFromDevice(previewInfo.deviceInfo.deviceId, previewInfo.deviceInfo.devType);
                        urilist.Add(uri);
                    }    
                }
                LogHelper.Info("SubscribeRoster:" + JsonConvert.SerializeObject(urilist));
                NemoManager.Instance.SubscribeRoster(urilist);//订阅
            }
            catch (Exception ex)
            {
                LogHelper.Error("ShowSpecifyPreview Exception : " + ex.ToString());
            }
        }

        /// <summary>
        /// Keeps a single status window: a second request just activates the existing one. On
        /// close, the field is cleared and this window is activated again.
        /// </summary>
        public void ShowNetworkStatusWindow()
        {
            try
            {
                LogHelper.Info("show net status window");
                if (null != m_NetworkStatusPage)
                {
                    m_NetworkStatusPage.Activate();
                }
                else
                {
                    m_NetworkStatusPage = new NetworkWindow(m_appinfo);
                    m_NetworkStatusPage.Owner = this;
                    m_NetworkStatusPage.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    m_NetworkStatusPage.Show();
                    m_NetworkStatusPage.Closed += (a, b) =>
                    {
                        m_NetworkStatusPage = null;
                        CommonFunc.activeWnd(this);
                    };
                }
                
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        public void setShareBtnStatus(Boolean isInSharing)
        {
            share.Status = isInSharing ? BtnStatus.Status_Open : BtnStatus.Status_Close;
        }

        /// <summary>
        /// The icon comes from the resource key network_level_N; for example, level 3 loads
        /// network_level_3, and a missing key leaves null content. Only level 1 can raise the
        /// weak-network tip, and at most once every 300 seconds.
        /// </summary>
        public void updateNetworkLevel(int lvl)
        {
            try
            {
                networkLevel.Content = (DpiImage)TryFindResource(string.Format("network_level_{0}", lvl));
                if (1 == lvl) //网络弱提示
                {
                    // Seconds since the epoch, computed the same way as in the timer and recording
                    // code.
                    DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
                    TimeSpan localTimeStamp = DateTime.Now - startTime;
                    Int64 lastToastTimeLocal = Convert.ToInt64(localTimeStamp.TotalSeconds);

                    LogHelper.Info(string.Format("confirm show veak tips : {0}, {1}", lastToastTimeLocal, lastToastTime));
                    // Example: with the last toast at 1000, a report at 1250 gives 250, so no
                    // toast. A report at 1301 gives 301, which toasts and moves the mark to 1301.
                    if ((lastToastTimeLocal - lastToastTime) > 5 * 60)
                    {
                        lastToastTime = lastToastTimeLocal;
                        GlobalControl.Instance.showNetworkVeakTips();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("updateNetworkLevel Exception : " + ex.ToString());
            }
        }

        /// <summary>
        /// Only a minimized window is restored; a Normal or Maximized window is left as it is.
        /// </summary>
        public void showNormal()
        {
            LogHelper.Info("meeting window show normal");
            if (WindowState == WindowState.Minimized)
            {
                SystemCommands.RestoreWindow(this);
            }
            
        }

        /// <summary>
        /// Esc only leaves full screen. fullScreen_Click with IsFullScreen set restores the window,
        /// and Window_StateChanged then clears the flag and brings the border back.
        /// </summary>
        public void EscDown()
        {
            try
            {
                if (IsFullScreen)
                {
                    fullScreen_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// This is the leave-meeting flow, tried in order. A meeting that is not isRalvozoMeeting
        /// gets the H.323 exit prompt. A one-to-one call gets the hang-up prompt. A host who is
        /// group admin asks the host process about disbanding the group first. Any other host sees
        /// the end dialog. A non-host exits at once.
        /// </summary>
        public void CloseWindow()
        {
            if(!m_confinfo.isRalvozoMeeting)
            {
                showExitH323Tips();
                return;
            }
            if(m_confinfo.type == ConferenceType.One2One)
            {
                showEnd1V1Tips();
                return;
            }
            
            // Any role at or above RoleJoinhost in the enum ordering counts as host here.
            if (GlobalControl.Instance.GetMyRole(m_appinfo, m_confinfo.conferenceid) >= RoleType.RoleJoinhost)
            {
                if(InfomationCollector.G_IsGroupAdmin)
                {
                    GlobalControl.Instance.WriteToPipe(m_appinfo, (int)m_confinfo.mode, EmVideoConfPipeMsgType.type_onFetchGroupDisbandment, null, "");
                }
                else
                {
                    showEndMeetingTips(false);
                }
            }
            else
            {
                // Non-hosts exit directly with a button event and no dialog.
                GlobalControl.Instance.SendBtnEvent(m_appinfo, m_confinfo.mode, BtnType.exitMeetingBtn, BtnStatus.Status_Open, "");
            }
        }

        /// <summary>
        /// Relabels the end and participant buttons according to role. One-to-one calls keep their
        /// labels, and OffsiteHost or any unlisted role leaves the current text unchanged.
        /// </summary>
        public void UpdateRole(RoleType type)
        {
            LogHelper.Info(string.Format("update role {0}", m_confinfo.mode));

            if (m_confinfo.type != ConferenceType.One2One)
            {
                LogHelper.Info(string.Format("update my role {0}", type));
                switch (type)
                {
                    case RoleType.RoleAdmin:
                    case RoleType.RoleJoinhost:
                        end.Content = CommonFunc.GetLanguageText("End");
                        part.BtnText = CommonFunc.GetLanguageText("MeetingControl");
                        break;
                    case RoleType.OffsiteHost:
                        break;
                    case RoleType.RoleUnSet:
                    case RoleType.RoleUnkwon:
                        end.Content = CommonFunc.GetLanguageText("Quit");
                        part.BtnText = CommonFunc.GetLanguageText("PartControl");
                        break;
                    default:
                        break;
                }
            } 
        }

        /// <summary>
        /// Reports the recording button state to the host process, shows or hides the cloud
        /// indicator and recomputes the record button. The indicator is clickable only when the
        /// current limit includes cloud recording. On stop, its time resets to 00:00 and is
        /// collapsed; the timer shows it again once a cloud start time is known.
        /// </summary>
        public void showCloudRecordStatus(bool show)
        {
            //修改菜单
            BtnCommandParam param = new BtnCommandParam();
            param.btn = BtnType.recordingBtn;
            param.btnStatus = show ? BtnStatus.Status_Open: BtnStatus.Status_Close;
            GlobalControl.Instance.WriteToPipe(m_appinfo, (int)m_confinfo.mode, EmVideoConfPipeMsgType.type_onGetBtnStatus, param, "");
            if(!show)
            {
                cloudRecordTime.Text = "00:00";
                cloudRecordTime.Visibility = Visibility.Collapsed;
            }
            cloudRecordingBtn.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            cloudRecordingBtn.IsEnabled = (show && (m_currentRecordLimit == RecordLimit.CloudRecord || m_currentRecordLimit == RecordLimit.LocalAndCloudRecord));
            // With both kinds allowed, the button is open if either recording runs; with cloud
            // only, it follows cloud recording alone. When the limit has no cloud part, the status
            // is left as it was.
            if(m_currentRecordLimit == RecordLimit.CloudRecord || m_currentRecordLimit == RecordLimit.LocalAndCloudRecord)
            {
                this.record.Status = (InfomationCollector.G_IsInCloudRecord || (InfomationCollector.G_IsInLocalRecord && m_currentRecordLimit == RecordLimit.LocalAndCloudRecord)) ? BtnStatus.Status_Open : BtnStatus.Status_Close;
            }
        }

        /// <summary>
        /// Epoch second the local recording clock counts from. While it is 0, the timer shows no
        /// local time.
        /// </summary>
        long LocalRecordStartTime = 0;
        /// <summary>
        /// Shows the local indicator and, whenever it is enabled, restarts the local clock from
        /// now.
        /// </summary>
        public void showLocalRecordStatus(bool show)
        {
            localRecordingBtn.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            localRecordingBtn.IsEnabled = (show && (m_currentRecordLimit == RecordLimit.LocalRecord || m_currentRecordLimit == RecordLimit.LocalAndCloudRecord));
            if (localRecordingBtn.IsEnabled)
            {
                DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
                TimeSpan localTimeStamp = DateTime.Now - startTime;
                Int64 localts = Convert.ToInt64(localTimeStamp.TotalSeconds);
                // Starting one second back means the next tick shows a positive span such as
                // 00:01, because the timer skips spans of 0.
                LocalRecordStartTime = localts - 1;
                localRecordTime.Text = "00:00";

            }
            // Mirrors the cloud case: with both kinds allowed, either recording keeps the button
            // open.
            if (m_currentRecordLimit == RecordLimit.LocalRecord || m_currentRecordLimit == RecordLimit.LocalAndCloudRecord)
            {
                this.record.Status = (InfomationCollector.G_IsInLocalRecord || (InfomationCollector.G_IsInCloudRecord && m_currentRecordLimit == RecordLimit.LocalAndCloudRecord)) ? BtnStatus.Status_Open : BtnStatus.Status_Close;
            }
        }

        /// <summary>
        /// When the meeting's local recording switch is open, this recomputes whether the user may
        /// record locally. Hosts, the all-members limit, or the partial limit with HaveLimit grant
        /// it; anything else revokes it. When the switch is closed, the stored permission is left
        /// untouched. Finally it sets recordSet visibility and refreshes the record button.
        /// </summary>
        public void UpdateLocalRecordLimit(RoleType type, RoleType oldType)
        {
            //获取应用配置，并更新限制
            GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
            if (ConferenceDetailRecordFlag.ConferenceDetailRecordOpen == m_confinfo.cLocalRecordFlag) //会议本地录制开关开启
            {
                LocalRecordLimit limit = GlobalControl.Instance.GetLocalRecordLimit(m_appinfo, m_confinfo.conferenceid);
                ConferenceDetailRecordLimit detailLimit = m_confinfo.cLocalRecordLimit;
                if (type == RoleType.RoleAdmin || type == RoleType.RoleJoinhost || ConferenceDetailRecordLimit.AllLocalRecordLimit == detailLimit || (ConferenceDetailRecordLimit.PartLocalRecordLimit == detailLimit && LocalRecordLimit.HaveLimit == limit))
                {
                    // The grant toast needs a real change from 0, so the first evaluation from -1
                    // is silent, and hosts never see it.
                    if(0 == m_haveLocalRecordLimit && type != RoleType.RoleAdmin && type != RoleType.RoleJoinhost)
                    {
                        GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("HostAllowYouLocalRecord"), this);
                    }
                    m_haveLocalRecordLimit = 1;
                }
                else
                {
                    bool tipFlag = (1 == m_haveLocalRecordLimit);
                    m_haveLocalRecordLimit = 0;
                    if (InfomationCollector.G_IsInLocalRecord)
                    {
                        // A local recording in progress is stopped at once, its indicator hidden,
                        // and a message explains the change. Otherwise a toast appears only if
                        // permission was held before and the old role was not host.
                        NemoManager.Instance.StopLocalRecord();
                        showLocalRecordStatus(false);
                        GlobalControl.Instance.ShowMsg(CommonFunc.GetLanguageText("LocalRecordNoLimitTips"), this, CommonFunc.GetLanguageText("LocalRecordLimitChange"));
                    }
                    else if(tipFlag && oldType != RoleType.RoleAdmin && oldType != RoleType.RoleJoinhost)
                    {
                        GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("LocalRecordNoLimitToast"), this);
                    }
                }
            }
            // The limit-menu checkbox is shown only to hosts, and only in meetings whose local
            // recording switch is open.
            recordSet.Visibility = (ConferenceDetailRecordFlag.ConferenceDetailRecordOpen == m_confinfo.cLocalRecordFlag && (type == RoleType.RoleAdmin || type == RoleType.RoleJoinhost)) ? Visibility.Visible : Visibility.Collapsed;
            updateRecordBtn(type);
        }

        /// <summary>
        /// Changes are measured against the old m_confinfo before it is replaced. A type change to
        /// One2One or Instant rewrites the startup mode; Instant also recomputes the role and
        /// reopens the meeting buttons. Local record limits are recomputed when the limit or the
        /// type changes.
        /// </summary>
        public void UpdateConference(ConferenceInfo info)
        {
            Boolean maskTypeChanged = (info.masktype != m_confinfo.masktype);
            // The startup mode is kept only in m_confinfo, so it is copied onto the incoming info.
            // It survives the replacement unless the type switch below rewrites it.
            info.mode = m_confinfo.mode;
            Boolean typeChanged = (info.type != m_confinfo.type);
            Boolean localRecordLimitChange = info.cLocalRecordLimit != m_confinfo.cLocalRecordLimit;
            m_confinfo = info;
            if(typeChanged)
            {
                switch (info.type)
                {
                    case ConferenceType.One2One:
                        info.mode = StartUpMode.Meeting1v1ActiveMode;
                        break;
                    case ConferenceType.Instant:
                        part.Status = BtnStatus.Status_Open;
                        info.mode = StartUpMode.StartMeetingMode;
                        RoleType roleType = GlobalControl.Instance.GetMyRole(m_appinfo, m_confinfo.conferenceid);
                        UpdateRole(roleType);
                        part.Status = BtnStatus.Status_Open;
                        chat.Status = BtnStatus.Status_Open;
                        layout.Status = BtnStatus.Status_Open;
                        invite.Status = BtnStatus.Status_Hidden;
                        break;
                    default:
                        break;
                }
            }
            if (localRecordLimitChange || typeChanged)
            {
                RoleType roleType = GlobalControl.Instance.GetMyRole(AInfo, info.conferenceid);
                // Passing the current role as both old and new role means a non-host who loses
                // permission still gets the toast, while a host gets none.
                UpdateLocalRecordLimit(roleType, roleType);
            }
            
            // A voice meeting forces video off and returns early, so a mask type change there
            // never triggers RefreshAll. Otherwise the video button is resynced to the current
            // state.
            if (m_confinfo.IsVoice())
            {
                NemoManager.Instance.SetVideoMute(BtnStatus.Status_Close,StateChangeLevel.LowLevel);
                return;
            }
            else
            {
                VideoStateChanged(InfomationCollector.CurrentVideoStatus);
            }
            if (maskTypeChanged)
            {
                RefreshAll();
            }
        }

        /// <summary>
        /// Counts this conference's members that are not flagged removed, while holding
        /// GlobalControl.MemberLock. For example, 6 entries with 2 removed show 4. If the
        /// conference has no entry, the text is left unchanged.
        /// </summary>
        public void UpdateMemberCount()
        {
            //更新会议人数
            lock (GlobalControl.MemberLock)
            {
                if (InfomationCollector.G_AllMembers != null && InfomationCollector.G_AllMembers.ContainsKey(m_confinfo.conferenceid))
                {
                    int count = 0;
                    foreach (var member in InfomationCollector.G_AllMembers[m_confinfo.conferenceid])
                    {
                        if (!member.Value.removed) count++;
                    }
                    partInfo.Text = count.ToString();
                }
            }
        }

        /// <summary>
        /// Refreshes the header of each listed member that maps to a pid with an existing control;
        /// unknown uniqids and pids without a control are skipped.
        /// </summary>
        public void UpdateVideoHeader(List<String> changeHeaders)
        {
            //换名字
            foreach (String uniqid in changeHeaders)
            {
                if(InfomationCollector.G_Uniqid2Pid.ContainsKey(uniqid))
                {
                    uint pid = InfomationCollector.G_Uniqid2Pid[uniqid];
                    VideoControl target = Factory.GetVideoControl(pid);
                    if(null != target)
                    {
                        target.UpdateHeader(false);
                    }    
                }
            }
        }


        public void updateSettingBtnStatus()
        {
        }

        public VideoControl GetVideoControl(uint pid,System.Windows.Controls.Border border = null)
        {
            return this.Factory.GetVideoControl(pid, border);
        }

        /// <summary>
        /// Returns the field's list object itself, not a copy.
        /// </summary>
        public List<uint> getPids()
        {
            return this.m_currentDispPids;
        }

        /// <summary>
        /// Makes the same mode choice as UpdateRealWindow, so callers get the grid the cells were
        /// added to.
        /// </summary>
        public System.Windows.Controls.Grid GetVideoControlGrid()
        {
            if (InfomationCollector.CurLayoutMode == LayoutMode.AllSeeOneMode)
            {
                return m_videoContentWindow.LeftSlidbar.CellsGrid;
            }
            else
            {
                return m_scrlSidebar.CellsGrid;
            }
        }

        /// <summary>
        /// Called for NemoManager's VideoStateChangedEvent and directly to resync. The SDK always
        /// gets the real on/off state plus the one-to-one flag, but the button is hidden in voice
        /// meetings other than one-to-one. While minimized, the pid 0 control is not refreshed.
        /// </summary>
        public void VideoStateChanged(BtnStatus status)
        {
            BtnStatus videoctlStatus = status;
            if(m_confinfo.IsVoice() && m_confinfo.type != ConferenceType.One2One)
            {
                videoctlStatus = BtnStatus.Status_Hidden;    
            }
            NemoManager.Instance.CheckAndSetVideoState(m_guid, BtnStatus.Status_Open == status,
                m_confinfo.type == ConferenceType.One2One);

            video.Status = videoctlStatus;
            GlobalControl.Instance.UpdateLocalRecordLayout(InfomationCollector.CurLayoutMode);
            if (System.Windows.WindowState.Minimized != WindowState)
            {
                VideoControl videoControl = Factory.GetVideoControl(0);
                if (null != videoControl)
                {
                    videoControl.UpdateVideoStatus();
                }
            }
        }

        /// <summary>
        /// Unlike VideoStateChanged, the pid 0 control is updated here even while minimized.
        /// </summary>
        public void MicStateChanged(BtnStatus status)
        {
            mic.Status = status;
            VideoControl videoControl = Factory.GetVideoControl(0);
            if(null != videoControl)
            {
                videoControl.UpdateAudioStatus();
            }
            GlobalControl.Instance.UpdateLocalRecordLayout(InfomationCollector.CurLayoutMode);
        }

        public void SpeakerStateChanged(BtnStatus status)
        {
            speaker.Status = status;
        }

        /// <summary>
        /// Reads the global cursor position, so it works without event data. Moves are ignored
        /// outside full screen and while the show animation is running.
        /// </summary>
        public void DoMouseMove()
        {
            if(IsFullScreen && m_animationStep != AnimationStep.Step_Showing)
            {
                System.Drawing.Point point = System.Windows.Forms.Cursor.Position;
                if(m_lastMousePoint.X != point.X || m_lastMousePoint.Y != point.Y)
                {
                    m_lastMousePoint.X = point.X;
                    m_lastMousePoint.Y = point.Y;
                    // Any height other than the full 56 restarts the show animation, for example 0
                    // after hiding or a value partway through the hide.
                    if(controlBar.Height != 56) //56为完整高度
                    {
                        ShowControlBar();
                    }
                    m_lastMouseMoveSince = 0;
                }
            }
        }

        /// <summary>
        /// For each displayed pid, fetches or creates a control in the chosen grid, stamps its list
        /// index and adds it along with the total count. For example, 4 pids give indices 0 to 3
        /// with count 4. An exception stops the loop, leaving later pids unplaced, and is only
        /// logged.
        /// </summary>
        private void UpdateRealWindow()
        {
            try
            {
                SlidebarArea area;
                if (InfomationCollector.CurLayoutMode == LayoutMode.AllSeeOneMode)
                {
                    area = m_videoContentWindow.LeftSlidbar;
                }
                else
                {
                    area = m_scrlSidebar;
                }
                for (int index = 0; index < m_currentDispPids.Count; index++)
                {
                    uint pid = m_currentDispPids[index];
                    VideoControl ctl = Factory.GetVideoControl(pid, area.CellsGrid);
                    ctl.Index = index;
                    area.AddVideoControlToGrid(ctl, m_currentDispPids.Count);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// In AllSeeOneMode, moves the separate content window over this window's area between the
        /// title bar and the control bar, in physical pixels. The bar heights are in
        /// device-independent units, so they are scaled by the DPI factor. At 1.5, with a 36 title
        /// bar and 56 control bar, y moves down 54 and the height shrinks by 138.
        /// </summary>
        private void ResizeContentWindow()
        {
            try
            {
                if (InfomationCollector.CurLayoutMode == LayoutMode.AllSeeOneMode)
                {
                    Win32Api.RECT rect;
                    rect = new Win32Api.RECT();

                    Win32Api.GetWindowRect(CommonFunc.getWndHandle(this), ref rect);

                    double dpi = CommonFunc.GetDpiFromVisual(this);
                    int y = rect.Top;
                    int x = rect.Left;
                    int height = rect.Bottom - rect.Top;
                    int width = rect.Right - rect.Left;
                    y += (int)(titleBar.Height * dpi);
                    height -= (int)(titleBar.Height * dpi + controlBar.Height * dpi);
                    // The final false asks MoveWindow not to repaint during the move.
                    Win32Api.MoveWindow(CommonFunc.getWndHandle(this.m_videoContentWindow), x, y, width, height, false);
                    
                }
                
                // The speaking-request prompt follows this window at the same offsets used in
                // ShowApplyAudioControl.
                if(null != m_applyAudioWindow && m_applyAudioWindow.IsVisible)
                {
                    m_applyAudioWindow.Top = this.Top + this.titleBar.Height + 60;
                    m_applyAudioWindow.Left = this.Left + ActualWidth - (m_applyAudioWindow.Width) - 20;
                }
            }
            catch (Exception ex)
            {
               LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// 录制按钮刷新逻辑处理
        /// 读取配置数据优先级：所有权限 --> 云端录制 --> 本地录制
        /// </summary>
        /// <param name="role"></param>
        private void updateRecordBtn(RoleType role)
        {
            // A null config leaves the button and m_currentRecordLimit as they were, but the cloud
            // status and the one-to-one override below still run.
            ConfigInfo config = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
            // The order of the branches matters. The combined case is tested first, because a host
            // with cloud rights and the local switch open would also match the cloud-only case.
            // For example, allowrecord true, a host role and the local switch open give
            // LocalAndCloudRecord.
            if (null != config) //如果配置信息为空，则录制按钮设置为隐藏
            {
                //如果指示允许云端录制&&主持人 or 指示允许云端录制&&本会议允许本地录制
                if (config.allowrecord && (role == RoleType.RoleAdmin || role == RoleType.RoleJoinhost) && ConferenceDetailRecordFlag.ConferenceDetailRecordOpen == m_confinfo.cLocalRecordFlag)
                {
                    //修改录制按钮资源、状态
                    record.CloseImg = Resources["record"] as DpiImage;
                    record.OpenImg = Resources["record_open"] as DpiImage;
                    record.CloseText = CommonFunc.GetLanguageText("RecordBtnTexts");
                    // In the combined case the button is open if either recording is running.
                    this.record.Status = (InfomationCollector.G_IsInLocalRecord || InfomationCollector.G_IsInCloudRecord) ? BtnStatus.Status_Open : BtnStatus.Status_Close;
                    //修改录制限制
                    m_currentRecordLimit = RecordLimit.LocalAndCloudRecord;
                }
                //如果指示允许云端录制&&主持人
                else if (config.allowrecord && (role == RoleType.RoleAdmin || role == RoleType.RoleJoinhost))
                {
                    //修改录制按钮资源、状态
                    record.CloseImg = Resources["cloud_record"] as DpiImage;
                    record.OpenImg = Resources["cloud_record_open"] as DpiImage;
                    record.CloseText = CommonFunc.GetLanguageText("CloudRecordBtnText");
                    record.OpenText = CommonFunc.GetLanguageText("StopRecordBtnText");
                    //修改录制限制
                    record.Status = InfomationCollector.G_IsInCloudRecord ? BtnStatus.Status_Open : BtnStatus.Status_Close;
                    m_currentRecordLimit = RecordLimit.CloudRecord;
                }
                //如果本会议允许本地录制
                else if (ConferenceDetailRecordFlag.ConferenceDetailRecordOpen == m_confinfo.cLocalRecordFlag)
                {
                    //修改录制按钮资源、状态
                    record.CloseImg = Resources["record"] as DpiImage;
                    record.OpenImg = Resources["record_open"] as DpiImage;
                    record.CloseText = CommonFunc.GetLanguageText("LocalRecordBtnText");
                    record.OpenText = CommonFunc.GetLanguageText("StopRecordBtnText");
                    record.Status = InfomationCollector.G_IsInLocalRecord ? BtnStatus.Status_Open : BtnStatus.Status_Close;
                    //修改录制限制
                    m_currentRecordLimit = RecordLimit.LocalRecord;
                }
                else
                {
                    m_currentRecordLimit = RecordLimit.NoneLimit;
                    // With no recording rights the button is hidden.
                    record.Status = BtnStatus.Status_Hidden;
                }
            }
            // This runs after m_currentRecordLimit is set, because showCloudRecordStatus reads the
            // limit to enable the cloud indicator and set the button.
            showCloudRecordStatus(InfomationCollector.G_IsInCloudRecord);

            // One-to-one calls always end with no recording rights and a hidden button, overriding
            // every branch above. showCloudRecordStatus has already run with the earlier limit.
            if (m_confinfo.type == ConferenceType.One2One)
            {
                m_currentRecordLimit = RecordLimit.NoneLimit;
                record.Status = BtnStatus.Status_Hidden;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread every second and does all its work on the UI dispatcher. It
        /// fixes up the meeting start time, formats the meeting, local and cloud recording clocks,
        /// and counts down the full-screen bar hiding. MeetingWindow_Loaded also calls it once with
        /// null, so the clock shows before the first tick.
        /// </summary>
        private void DispatcherTimerCallBack(object sender)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(
                () =>
                {
                    DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
                    TimeSpan localTimeStamp = DateTime.Now - startTime;
                    Int64 localts = Convert.ToInt64(localTimeStamp.TotalSeconds);

                    // A start time in the future, or one that is unset, is replaced with now plus
                    // G_TimeDiff. The elapsed value below is then now minus (now plus diff) plus
                    // diff, which is 0, so the clock starts at 00:00.
                    if (localts < m_confinfo.startTime)
                    {
                        m_confinfo.startTime = localts + InfomationCollector.G_TimeDiff;
                        LogHelper.Info("update meeting start time : " + localts.ToString());
                    }
                    else if (m_confinfo.startTime == 0)
                    {
                        m_confinfo.startTime = localts + InfomationCollector.G_TimeDiff;
                        LogHelper.Info("meeting start time is zero, update to current time : " + localts.ToString());
                    }

                    Int64 localTimespan = 0;
                    // The local clock counts only after showLocalRecordStatus has stamped a start
                    // time.
                    if (LocalRecordStartTime > 0)
                    {
                        localTimespan = localts - LocalRecordStartTime;
                    }

                    Int64 remoteTimespan = 0;
                    // The cloud clock counts from the server's record start time, with the same
                    // G_TimeDiff correction as the meeting clock.
                    if (InfomationCollector.G_IsInCloudRecord && m_confinfo.recordStartTime > 0)
                    {
                        cloudRecordTime.Visibility = Visibility.Visible;
                        remoteTimespan = localts - m_confinfo.recordStartTime + InfomationCollector.G_TimeDiff;
                    }

                    // From here on, localts holds the elapsed meeting seconds rather than the
                    // current time.
                    localts = localts - m_confinfo.startTime + InfomationCollector.G_TimeDiff;
                    String strTimespan1 = "";
                    // Hours appear only from 3600 seconds and are not padded; minutes and seconds
                    // always take two digits. So 59 gives 00:59, 3725 gives 1:02:05, and 36000
                    // gives 10:00:00.
                    if (localts <= 0)
                    {
                        strTimespan1 = "00:00";
                    }
                    else
                    {
                        if (localts >= 3600)
                        {
                            strTimespan1 += (localts / 3600).ToString();
                            localts %= 3600;
                            strTimespan1 += ":";
                        }

                        strTimespan1 += string.Format("{0:D2}", (localts / 60));
                        strTimespan1 += ":";
                        strTimespan1 += string.Format("{0:D2}", (localts % 60));
                    }

                    this.meetingTime.Text = strTimespan1;
                    // The same text is also passed to GlobalControl.
                    GlobalControl.Instance.updateMeetingTime(strTimespan1);

                    // Formatted the same way. A span of 0 or less leaves the previous text in
                    // place.
                    if (localTimespan > 0)
                    {
                        String strTimespan2 = "";
                        if (localTimespan >= 3600)
                        {
                            strTimespan2 += (localTimespan / 3600).ToString();
                            localTimespan %= 3600;
                            strTimespan2 += ":";
                        }

                        strTimespan2 += string.Format("{0:D2}", (localTimespan / 60));
                        strTimespan2 += ":";
                        strTimespan2 += string.Format("{0:D2}", (localTimespan % 60));
                        this.localRecordTime.Text = strTimespan2;
                    }

                    // Same formatting for the cloud clock, shown only while cloud recording runs
                    // with a known start time.
                    if (remoteTimespan > 0)
                    {
                        String strTimespan3 = "";
                        if (remoteTimespan >= 3600)
                        {
                            strTimespan3 += (remoteTimespan / 3600).ToString();
                            remoteTimespan %= 3600;
                            strTimespan3 += ":";
                        }

                        strTimespan3 += string.Format("{0:D2}", (remoteTimespan / 60));
                        strTimespan3 += ":";
                        strTimespan3 += string.Format("{0:D2}", (remoteTimespan % 60));
                        this.cloudRecordTime.Text = strTimespan3;
                    }

                    //判断：是否需要隐藏控制条
                    if (IsFullScreen)
                    {
                        // The counter reaches 4 about four ticks after the last move. The bars
                        // then hide and the count starts over.
                        if(++m_lastMouseMoveSince > 3)
                        {
                            HideControlBar();
                            m_lastMouseMoveSince = 0;
                        }
                    }
                }
                );
            }
            catch(Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Animates the control bar to 56 and the title bar to 36 over 200 ms, starting from their
        /// current heights, so an interrupted hide reverses smoothly. The storyboard is created on
        /// first use with Completed hooked once, then stopped and emptied before each reuse so old
        /// animations do not pile up.
        /// </summary>
        private void ShowControlBar()
        {
            if(null == m_storyboard)
            {
                m_storyboard = new Storyboard();
                m_storyboard.Completed += Storyboard_Completed;
            }
            m_storyboard.Stop();
            m_storyboard.Children.Clear();
            //动画1
            DoubleAnimation animation1 = new DoubleAnimation();
            animation1.To = 56;
            animation1.From = controlBar.Height;
            animation1.Duration = TimeSpan.FromMilliseconds(200);
            Storyboard.SetTarget(animation1, controlBar);
            Storyboard.SetTargetProperty(animation1, new PropertyPath("Height", new object[0]));
            m_storyboard.Children.Add(animation1);
            //动画2
            DoubleAnimation animation2 = new DoubleAnimation();
            animation2.To = 36;
            animation2.From = titleBar.Height;
            animation2.Duration = TimeSpan.FromMilliseconds(200);
            Storyboard.SetTarget(animation2, titleBar);
            Storyboard.SetTargetProperty(animation2, new PropertyPath("Height", new object[0]));
            m_storyboard.Children.Add(animation2);
            // HoldEnd keeps the final heights after the animation completes.
            m_storyboard.FillBehavior = FillBehavior.HoldEnd;
            // Set before Begin, so DoMouseMove ignores moves while the bars are growing.
            m_animationStep = AnimationStep.Step_Showing;
            m_storyboard.Begin();
        }

        /// <summary>
        /// Mirror of ShowControlBar: both bars go to 0 over 300 ms, and moves are not ignored
        /// meanwhile, so the pointer can bring them back.
        /// </summary>
        private void HideControlBar()
        {
            if (null == m_storyboard)
            {
                m_storyboard = new Storyboard();
                m_storyboard.Completed += Storyboard_Completed;
            }
            m_storyboard.Stop();
            m_storyboard.Children.Clear();
            //动画1
            DoubleAnimation animation1 = new DoubleAnimation();
            animation1.To = 0;
            animation1.From = controlBar.Height;
            animation1.Duration = TimeSpan.FromMilliseconds(300);
            Storyboard.SetTarget(animation1, controlBar);
            Storyboard.SetTargetProperty(animation1, new PropertyPath("Height", new object[0]));
            m_storyboard.Children.Add(animation1);
            //动画2
            DoubleAnimation animation2 = new DoubleAnimation();
            animation2.To = 0;
            animation2.From = titleBar.Height;
            animation2.Duration = TimeSpan.FromMilliseconds(300);
            Storyboard.SetTarget(animation2, titleBar);
            Storyboard.SetTargetProperty(animation2, new PropertyPath("Height", new object[0]));
            m_storyboard.Children.Add(animation2);
            m_storyboard.FillBehavior = FillBehavior.HoldEnd;
            m_animationStep = AnimationStep.Step_Hiding;
            m_storyboard.Begin();
        }

        /// <summary>
        /// Once the heights have settled, the content window is refitted, since ResizeContentWindow
        /// reads the bar heights.
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e)
        {
            m_animationStep = AnimationStep.Step_None;
            ResizeContentWindow();
        }

        /// <summary>
        /// The role is read when the dialog is built. Accepting then sends endMeetingBtn for a host
        /// and exitMeetingBtn otherwise. ShowDialog blocks until the dialog closes.
        /// </summary>
        public void showEndMeetingTips(Boolean ungroup)
        {

            LogHelper.Info("create end meeting tips");
            RoleType role = GlobalControl.Instance.GetMyRole(m_appinfo, m_confinfo.conferenceid);
            Boolean bHost = (role == RoleType.RoleAdmin || role == RoleType.RoleJoinhost);
            EndMeetingDlg dlg = new EndMeetingDlg(ungroup, this.m_appinfo);
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.accept.Click += (sender, e) =>
            {
                string para = "";
                // The ungroup parameter is sent only when the box is checked. IsChecked is a
                // nullable bool, hence the comparison with true.
                if(dlg.ungroup.IsChecked == true)
                {
                    para = "ungroup";
                }
                GlobalControl.Instance.SendBtnEvent(m_appinfo, m_confinfo.mode,  
                    bHost ? BtnType.endMeetingBtn : BtnType.exitMeetingBtn, BtnStatus.Status_Open, para);
            };
            LogHelper.Info("show end meeting tips");
            dlg.ShowDialog();
        }

        /// <summary>
        /// Confirming leaves through exitConference with the exitH323 tag rather than through a
        /// button event.
        /// </summary>
        private void showExitH323Tips()
        {
            LogHelper.Info("create exit h323 tips");
            TipsDlg dlg = new TipsDlg(this, this.m_appinfo);
            dlg.tipsBlock.Text = CommonFunc.GetLanguageText("IsSureQuitMeeting");
            dlg.BtnOK.Content = CommonFunc.GetLanguageText("QuitMeeting");
            dlg.BtnCancle.Content = CommonFunc.GetLanguageText("Cancle");
            dlg.BtnOK.Click += (sender, e) =>
            {   
                GlobalControl.Instance.exitConference(m_appinfo, m_confinfo.mode, "exitH323");
            };
            LogHelper.Info("show exit h323 tips");
            dlg.ShowDialog();

        }

        /// <summary>
        /// Confirming sends endMeetingBtn, the same event a host uses to end a meeting.
        /// </summary>
        private void showEnd1V1Tips()
        {
            LogHelper.Info("create end 1v1 tips");
            TipsDlg dlg = new TipsDlg(this, this.m_appinfo);
            dlg.tipsBlock.Text = CommonFunc.GetLanguageText("IsSureQuitMeeting");
            dlg.BtnOK.Content = CommonFunc.GetLanguageText("HangUp");
            dlg.BtnCancle.Content = CommonFunc.GetLanguageText("Cancle");
            dlg.BtnOK.Click += (sender, e) =>
            {
                GlobalControl.Instance.SendBtnEvent(m_appinfo, m_confinfo.mode, BtnType.endMeetingBtn, BtnStatus.Status_Open, "");
            };
            LogHelper.Info("show end 1v1 tips");
            dlg.ShowDialog();
        }
        /// <summary>
        /// Shown when CanUnmuteAudio refuses. Confirming sends the mic button event with
        /// Status_ForceClose; cancelling does nothing.
        /// </summary>
        private void showApplyMicTips()
        {
            LogHelper.Info("create apply mic unmute tips");
            TipsDlg dlg = new TipsDlg(this, this.m_appinfo);
            dlg.tipsBlock.Text = CommonFunc.GetLanguageText("ApplyUnmuteMic");
            dlg.BtnOK.Content = CommonFunc.GetLanguageText("UnmuteMic");
            dlg.BtnCancle.Content = CommonFunc.GetLanguageText("KeepMuteMic");
            dlg.BtnOK.Click += (sender, e) =>
            {
                GlobalControl.Instance.SendBtnEvent(m_appinfo, m_confinfo.mode, BtnType.micBtn, 
                    BtnStatus.Status_ForceClose, "");
            };
            LogHelper.Info("show apply mic unmute tips");
            dlg.ShowDialog();
        }

        /// <summary>
        /// Camera counterpart of showApplyMicTips, shown when CanUnmuteVideo refuses.
        /// </summary>
        private void showApplyVideoTips()
        {
            LogHelper.Info("create apply mic unmute tips");
            TipsDlg dlg = new TipsDlg(this, this.m_appinfo);
            dlg.tipsBlock.Text = CommonFunc.GetLanguageText("ApplyUnmuteCamera");
            dlg.BtnOK.Content = CommonFunc.GetLanguageText("UnmuteCamera");
            dlg.BtnCancle.Content = CommonFunc.GetLanguageText("KeepMuteCamera");
            dlg.BtnOK.Click += (sender, e) =>
            {
                GlobalControl.Instance.SendBtnEvent(m_appinfo, m_confinfo.mode, BtnType.videoBtn,
                    BtnStatus.Status_ForceClose, "");
            };
            LogHelper.Info("show apply mic unmute tips");
            dlg.ShowDialog();
        }


        /// <summary>
        /// Formats the localized message with the new host's name. If local recording is running
        /// and the limit is host-only, or partial with NotHaveLimit for this user, recording is
        /// stopped, permission is set to 0 and the longer message is used.
        /// </summary>
        public void LostHostRoleTips(string newHostName)
        {
            string tips = CommonFunc.GetLanguageText("SomeoneApplyFroHost");//字符串格式与后面参数对应“%s 申请主持人，原主持人已退出会议。”
            if (InfomationCollector.G_IsInLocalRecord)
            {
                ConferenceDetailRecordLimit detailLimit = m_confinfo.cLocalRecordLimit;
                LocalRecordLimit limit = GlobalControl.Instance.GetLocalRecordLimit(m_appinfo, m_confinfo.conferenceid);
                if (ConferenceDetailRecordLimit.HostLocalRecordLimit == detailLimit || (ConferenceDetailRecordLimit.PartLocalRecordLimit == detailLimit && LocalRecordLimit.NotHaveLimit == limit))
                {
                    tips = CommonFunc.GetLanguageText("SomeoneApplyFroHostAndStopLocalRecord");//字符串格式与后面参数对应“%s 申请主持人，原主持人已退出会议，并停止本地录制。”
                    m_haveLocalRecordLimit = 0;
                    NemoManager.Instance.StopLocalRecord();
                    showLocalRecordStatus(false);
                }
            }
            
            GlobalControl.Instance.ShowMsg(string.Format(tips, newHostName), this, "");
        }

        /// <summary>
        /// Finishes the setup that needs a rendered window: the content window's owner, the
        /// watermark and the timer. After a 500 ms delay it also drops Topmost, shows the
        /// voice-join toast, installs the Esc key hook and may show the Ordered-meeting call-all
        /// prompt.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            LogHelper.Info(string.Format("MeetingWindow rendered {0}", m_guid));
            if (null != m_videoContentWindow)
            {
                m_videoContentWindow.Owner = this;
            }

            m_watermark = new WatermarkWindow(this, m_appinfo);

            // The first tick comes after 1000 ms, then every 1000 ms. This window is passed as the
            // state, though the callback does not read it.
            m_timer = new Timer(DispatcherTimerCallBack, this, 1000, 1000);

            //主窗口显示后 延迟500ms 切换topmost 为false  来实现会议窗口在顶层
            Task.Run(async () =>
            {
                await Task.Delay(500);
                await System.Windows.Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    Topmost = false;
                    if (m_confinfo.mode == StartUpMode.JoinMeetingMode && m_confinfo.IsVoice())
                    {
                        GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("JoinVoiceMeetingAndMuteCamera"), this);
                    }
                    // Without a window handle, the key hook is not installed and the call-all
                    // prompt below is skipped too.
                    IntPtr wndHandle = CommonFunc.getWndHandle(this);
                    if (IntPtr.Zero == wndHandle)
                    {
                        return;
                    }
                    HwndSource.FromHwnd(wndHandle).AddHook(new HwndSourceHook(_HwndSourceHook));

                    ConfigInfo config = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
                    DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
                    TimeSpan localTimeStamp = DateTime.Now - startTime;
                    Int64 now = Convert.ToInt64(localTimeStamp.TotalSeconds);
                    // Asked only of the creator of an Ordered meeting whose scheduled start is
                    // still in the future.
                    if (m_confinfo.type == ConferenceType.Ordered && m_confinfo.creatorUniqid == config.extUserId && m_confinfo.userStartTime > now)
                    {
                        LogHelper.Info("show askfor call all");
                        TipsDlg dlg = new TipsDlg(this, this.m_appinfo);
                        dlg.tipsBlock.Text = CommonFunc.GetLanguageText("OrderCallAllTips");
                        dlg.BtnOK.Content = CommonFunc.GetLanguageText("CallAll");
                        dlg.BtnCancle.Content = CommonFunc.GetLanguageText("DontCallAll");
                        dlg.BtnOK.Click += (a, b) =>
                        {
                            GlobalControl.Instance.WriteToPipe(m_appinfo, (int)m_confinfo.mode, EmVideoConfPipeMsgType.type_callAllPart, null, "");
                        };
                        dlg.ShowDialog();
                    }
                }
                ), null);
            });

        }

        /// <summary>
        /// Catches message 0x100 when its wParam is the Escape key code, sends it to EscDown and
        /// marks it handled; every other message passes on. It always returns zero.
        /// </summary>
        protected IntPtr _HwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 0x100)
            {
                if (wParam.ToInt32() == (int)System.Windows.Forms.Keys.Escape)
                {
                    EscDown();
                    handled = true;
                }
                else
                {
                    handled = false;
                }
            }
            else
            {
                handled = false;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// On every move: refit the content window, resize the shared-content view if content is
        /// being previewed, and pick a resolution tier from the current screen. A height under
        /// 1080, such as 900 or 1050, gives 720P; 1080 or more gives 1080P. Layout info is
        /// recomputed only when the tier changes.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            ResizeContentWindow();
            ResolutionType resolution;
            //如果当前共享帧内容时，刷新共享画面区域
            if (NemoManager.Instance.HasContentPreview())
            {
                VideoControl frommember = GetVideoControl(InfomationCollector.Content.ContentSenderPid, null);
                if (frommember != null)
                    frommember.UpdateContentSize();
            }
            if (System.Windows.Forms.Screen.FromHandle(CommonFunc.getWndHandle(this)).Bounds.Height < 1080)
            {
                resolution = ResolutionType.Type_720P;
            }
            else
            {
                resolution = ResolutionType.Type_1080P;
            }
            if (resolution != GlobalControl.Instance.CurrentResolution)
            {
                LogHelper.Info("change resolution old : " + GlobalControl.Instance.CurrentResolution.ToString()
                + ", new : " + resolution.ToString());
                GlobalControl.Instance.CurrentResolution = resolution;
                GlobalControl.Instance.UpdateLayoutInfo();
            }
            
        }

        /// <summary>
        /// Set on minimize, so that only a restore following a minimize hides the floating window
        /// and refreshes.
        /// </summary>
        private bool isShowMin = false;
        /// <summary>
        /// Subscribes to the SDK device events, then replays the current states so the buttons
        /// match. Template parts are looked up here, once the templates are applied. Start modes
        /// count as admin whatever the role lookup returns. The initial layout is stored as both
        /// current and last before switching, so no toast shows.
        /// </summary>
        private void MeetingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            NemoManager.Instance.VideoStateChangedEvent += VideoStateChanged;
            NemoManager.Instance.MicStateChangedEvent += MicStateChanged;
            NemoManager.Instance.SpeakerStateChangedEvent += SpeakerStateChanged;
            MicStateChanged(InfomationCollector.CurrentMicStatus);
            VideoStateChanged(InfomationCollector.CurrentVideoStatus);
            SpeakerStateChanged(InfomationCollector.CurrentSpeakerStatus);
            micSet = mic.Template.FindName("set", mic) as CheckBox;
            videoSet = video.Template.FindName("set", video) as CheckBox;
            speakerSet = speaker.Template.FindName("set", speaker) as CheckBox;
            recordSet = record.Template.FindName("set", record) as CheckBox;
            partInfo = part.Template.FindName("info", part) as TextBlock;
            if (null != micSet)
            {
                micSet.Visibility = Visibility.Visible;
                micSet.Click += new RoutedEventHandler(micSet_Click);
            }
            if (null != videoSet)
            {
                videoSet.Visibility = Visibility.Visible;
                videoSet.Click += new RoutedEventHandler(videoSet_Click);
            }
            if (null != speakerSet)
            {
                speakerSet.Visibility = Visibility.Visible;
                speakerSet.Click += new RoutedEventHandler(speakerSet_Click);
            }
            if (null != recordSet)
            {
                recordSet.Visibility = Visibility.Visible;
                recordSet.Click += new RoutedEventHandler(recordSet_Click);
            }
            if (null != partInfo)
            {
                partInfo.Visibility = Visibility.Visible;
            }
            RoleType role = GlobalControl.Instance.GetMyRole(m_appinfo, m_confinfo.conferenceid);
            if(m_confinfo.mode == StartUpMode.StartMeetingMode || m_confinfo.mode == StartUpMode.StartWithNumMode)
            {
                role = RoleType.RoleAdmin;
            }
            UpdateRole(role);
            UpdateLocalRecordLimit(role, role);
            // Fills the clock right away instead of waiting for the first timer tick.
            DispatcherTimerCallBack(null);
            // Hides record when neither cloud recording nor the local switch is on, or for
            // meetings that are not isRalvozoMeeting. This overrides whatever updateRecordBtn set.
            if ((GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo).allowrecord == false && m_confinfo.cLocalRecordFlag == ConferenceDetailRecordFlag.ConferenceDetailRecordClose) || !m_confinfo.isRalvozoMeeting)
            {
                record.Status = BtnStatus.Status_Hidden;
            }
            if(!m_confinfo.isRalvozoMeeting)
            {
                part.Status = BtnStatus.Status_Hidden;
                chat.Status = BtnStatus.Status_Hidden;
            }
            updateSettingBtnStatus();
            if(m_confinfo.type == ConferenceType.One2One)
            {
                end.Content = CommonFunc.GetLanguageText("HangUp");
                part.Status = BtnStatus.Status_Hidden;
                chat.Status = BtnStatus.Status_Hidden;
                record.Status = BtnStatus.Status_Hidden;
                ConfigInfo config = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
                // Invite is forbidden when meetings can't be used, when talk is not AllowPart and
                // the config forbids converting, or when the conference itself forbids converting;
                // otherwise it is open.
                invite.Status = (!config.canUseMeeting || (config.allowtalk != AllowTalkFlag.AllowPart && config.convermeeting == ConverMeetingFlag.NotAllow) || m_confinfo.convermeeting == ConverMeetingFlag.NotAllow) ? BtnStatus.Status_Forbidden : BtnStatus.Status_Open;
            }

            if (m_confinfo.IsVoice() && (m_confinfo.type != ConferenceType.One2One))
            {
                InfomationCollector.LastLayoutMode = LayoutMode.MxNMode;
                InfomationCollector.CurLayoutMode = LayoutMode.MxNMode;
            }
            else
            {
                InfomationCollector.LastLayoutMode = LayoutMode.CustomLShape_8;
                InfomationCollector.CurLayoutMode = LayoutMode.CustomLShape_8;
            }
            SwitchLayoutMode(InfomationCollector.LastLayoutMode);

        }

        /// <summary>
        /// Minimizing hands video to the floating window. Returning from a minimize hides that
        /// window, turns off EnableNeedSpeakers and reruns RefreshAll, whose grid rebuild was
        /// skipped while minimized.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            
            if(System.Windows.WindowState.Minimized == WindowState)
            {
                GlobalControl.Instance.ShowVideoFloatingWindow(true,false);
                isShowMin = true;
            }
            else
            {
                if (isShowMin)
                {
                    isShowMin = false;
                    GlobalControl.Instance.ShowVideoFloatingWindow(false, false);
                    NemoManager.Instance.EnableNeedSpeakers(false);
                    RefreshAll();
                }
            }

            switch (this.WindowState)
            {
                // Any return to Normal ends full screen and restores the border and resizing; this
                // is how the restore in fullScreen_Click completes the exit.
                case System.Windows.WindowState.Normal:
                    maxBtn.Visibility = Visibility.Visible;
                    revertBtn.Visibility = Visibility.Hidden;

                    //退出窗口全屏
                    IsFullScreen = false;
                    WindowStyle = System.Windows.WindowStyle.SingleBorderWindow;
                    ResizeMode = System.Windows.ResizeMode.CanResize;
                    fullScreen.IsChecked = false;
                    break;
                case System.Windows.WindowState.Minimized:

                    break;
                case System.Windows.WindowState.Maximized:
                    maxBtn.Visibility = Visibility.Hidden;
                    revertBtn.Visibility = Visibility.Visible;
                    break;
            }

            // Outside full screen the bars are always shown again, undoing any auto-hide.
            if(!IsFullScreen)
            {
                ShowControlBar();
            }

            ResizeContentWindow();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ResizeContentWindow();
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            DoMouseMove();
        }

        /// <summary>
        /// A close request before the exit flag is set is cancelled and turned into the leave flow,
        /// so the title-bar close or Alt+F4 leads to a prompt instead of closing. Once the flag is
        /// set, the real teardown below runs before the base close.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            try
            {
                LogHelper.Info(string.Format("VideoWindow:OnClosing doExit : {0}", InfomationCollector.G_DoExitConference));
                if (!InfomationCollector.G_DoExitConference)
                {
                    e.Cancel = true;
                    Activate();
                    CloseWindow();
                    return;
                }
                // The order is child windows first, then the timer, then the SDK handlers, and
                // finally reporting video off under m_guid.
                if (null != m_videoContentWindow)
                {
                    m_videoContentWindow.Close();
                    m_videoContentWindow = null;
                }

                if(null != m_NetworkStatusPage)
                {
                    m_NetworkStatusPage.Close();
                    m_NetworkStatusPage = null;
                }
                if (null != m_timer)
                {
                    // Disposing stops further timer ticks for this window.
                    m_timer.Dispose();
                    m_timer = null;
                }
                NemoManager.Instance.VideoStateChangedEvent -= VideoStateChanged;
                NemoManager.Instance.MicStateChangedEvent -= MicStateChanged;
                NemoManager.Instance.SpeakerStateChangedEvent -= SpeakerStateChanged;
                NemoManager.Instance.CheckAndSetVideoState(m_guid, false, false);

                base.OnClosing(e);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// The host process is told with the final conference info, after the watermark and
        /// floating window have been dismissed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if(null != m_watermark)
            {
                m_watermark.Close();
                m_watermark = null;
            }
            GlobalControl.Instance.ShowVideoFloatingWindow(false);

            GlobalControl.Instance.WriteToPipe(m_appinfo, (int)m_confinfo.mode, EmVideoConfPipeMsgType.type_onWindowClosed, m_confinfo, "videowindow");
            base.OnClosed(e);
        }

        private void networkLevel_Click(object sender, RoutedEventArgs e)
        {
            ShowNetworkStatusWindow();
        }
        /// <summary>
        /// Opens at most one detail window, placed under the title on Loaded. The screen point, in
        /// pixels, is divided by the DPI factor: point (300, 60) at 1.5 gives Left 200 and Top 40
        /// plus the title height plus 4. Closing it unchecks the title toggle and reactivates this
        /// window.
        /// </summary>
        private void conferenceTitle_Click(object sender, RoutedEventArgs e)
        {
            if (null == m_conferenceDetailWindow)
            {
                m_conferenceDetailWindow = new ConferenceDetailWindow(m_confinfo, m_appinfo);
                m_conferenceDetailWindow.Loaded += (a,b)=>{
                    double dpi = CommonFunc.GetDpiFromVisual(this);
                    Point point = conferenceTitle.PointToScreen(new Point(0, 0));
                    m_conferenceDetailWindow.Left = point.X / dpi;
                    m_conferenceDetailWindow.Top = (point.Y / dpi) + this.conferenceTitle.ActualHeight + 4;
                };
                m_conferenceDetailWindow.Closed += (a,b)=>{
                    CommonFunc.activeWnd(this);
                    conferenceTitle.IsChecked = false;
                    m_conferenceDetailWindow = null;
                        };
                m_conferenceDetailWindow.Show();
            }
        }

        /// <summary>
        /// Entering full screen: a maximized window is first set to Normal, so the maximize that
        /// follows takes effect with the border removed. Leaving: only RestoreWindow is called, and
        /// Window_StateChanged clears IsFullScreen and restores the border when it sees Normal.
        /// </summary>
        private void fullScreen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!IsFullScreen)
                {
                    if(WindowState == WindowState.Maximized)
                    {
                        WindowState = WindowState.Normal;
                    }

                    IsFullScreen = true;
                    WindowStyle = System.Windows.WindowStyle.None;
                    ResizeMode = System.Windows.ResizeMode.NoResize;

                    //设置视频窗口全屏
                    SystemCommands.MaximizeWindow(this);

                    fullScreen.IsChecked = true;
                }
                else
                {
                    SystemCommands.RestoreWindow(this);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        private void minBtn_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void maxBtn_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        private void revertBtn_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        /// <summary>
        /// One-to-one calls go straight to CloseWindow. Other meetings open the end/quit popup
        /// under the close button, with End meeting shown only to hosts.
        /// </summary>
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            if(m_confinfo.type == ConferenceType.One2One)
            {
                CloseWindow();
                return;
            }
            endMeetingControl.PlacementTarget = closeBtn;
            endMeetingControl.VerticalOffset = 92;
            endMeetingControl.HorizontalOffset = -60;
            RoleType role = GlobalControl.Instance.GetMyRole(m_appinfo,m_confinfo.conferenceid);
            if (role != RoleType.RoleAdmin && role != RoleType.RoleJoinhost)
            {
                endMeeting.Visibility = Visibility.Hidden;
            }
            else
            {
                endMeeting.Visibility = Visibility.Visible;
            }
            endMeetingControl.IsOpen = true;
        }

        /// <summary>
        /// This returns false only for a non-host in an isRalvozoMeeting meeting who has not been
        /// allowed to unmute. Meetings that are not isRalvozoMeeting never block unmuting.
        /// </summary>
        private bool CanUnmuteAudio(int confid)
        {
            RoleType role = GlobalControl.Instance.GetMyRole(m_appinfo, confid);
            if (m_confinfo.isRalvozoMeeting && role != RoleType.RoleAdmin && role != RoleType.RoleJoinhost && !IsCanUnmuteAudio)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unmuting depends on permission and speaking state. Without permission a request prompt
        /// shows. With status 1 a toast says a request is pending, and with 2 speaking ends. When
        /// conference audio is muted, confirming sends a request and sets 1. If the member's mic is
        /// off, a ForceClose mic event goes to the host process; otherwise the SDK unmutes.
        /// </summary>
        public void mic_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(InfomationCollector.CurrentMicStatus == BtnStatus.Status_Disable)
                {
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("MicDeviceError"), this);
                    return;
                }
                else if (InfomationCollector.CurrentMicStatus == BtnStatus.Status_Open)
                {
                    NemoManager.Instance.SetMicMute(BtnStatus.Status_Close,StateChangeLevel.LowLevel);
                }
                else
                {
                    if(CanUnmuteAudio(m_confinfo.conferenceid))
                    {
                        if (SpeakingRequestStatus == 1)
                        {//已经发送请求，再次点击将会提示
                            GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("YouHaveApplyMic"), this);
                        }
                        else if(SpeakingRequestStatus == 2)
                        {//已进入发耳麦状态，再次点击将会停止发耳麦
                            SpeakingRequestStatus = 0;
                            NemoManager.Instance.SendSpeakingEnd();
                        }
                        else if((InfomationCollector.CurrentAudioState == SDKConfAudioMuteState.eSDKConfAudioMuted) && (InfomationCollector.CurrentMicStatus != BtnStatus.Status_Open))
                        {
                            LogHelper.Info("show send speaking request tips");
                            TipsDlg dlg = new TipsDlg(this, this.m_appinfo);
                            dlg.tipsBlock.Text = CommonFunc.GetLanguageText("ApplyUnmuteMic");
                            dlg.BtnCancle.Content = CommonFunc.GetLanguageText("KeepMuteMic");
                            dlg.BtnOK.Content = CommonFunc.GetLanguageText("UnmuteMic");
                            dlg.BtnOK.Click += (s, a) =>
                            {//“我还是想发言”发送发言请求
                                SpeakingRequestStatus = 1;
                                NemoManager.Instance.SendSpeakingRequest();
                            };
                            dlg.ShowDialog();
                        }
                        else
                        {
                            LogHelper.Info("current member mic status : " + InfomationCollector.CurrentMemberMicStatus.ToString());
                            if (InfomationCollector.CurrentMemberMicStatus == MemberAudioStatus.AudioOff)
                            {
                                LogHelper.Info("current member micstatus is off");
                                GlobalControl.Instance.SendBtnEvent(m_appinfo, m_confinfo.mode, BtnType.micBtn, BtnStatus.Status_ForceClose, "");
                            }
                            else
                            {
                                NemoManager.Instance.SetMicMute(BtnStatus.Status_Open, StateChangeLevel.LowLevel);
                            }
                            
                        }

                    }
                    else
                    {
                        showApplyMicTips();
                    }
                }
            }
            catch(Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }
        #region "设置菜单"
        protected void devSelectedEvent(object sender, DevSelectedEventArgs args)
        {
            NemoManager.Instance.ChooseDev(args.DevId, args.IsDefault, args.DevType);
        }

        /// <summary>
        /// Appends a greyed message in a new auto-height row at the end of devList; when the list
        /// was just cleared, that is row 0.
        /// </summary>
        private void AddDisableItem(String tips)
        {
            var text = new TextBlock();
            text.Text = tips;
            text.FontSize = 14;
            text.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x7a, 0x24, 0x2e, 0x3e));
            RowDefinition row = new RowDefinition();
            row.Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto);
            devList.RowDefinitions.Add(row);
            Grid.SetRow(text, devList.RowDefinitions.Count - 1);
            devList.Children.Add(text);
            return;
        }

        /// <summary>
        /// Appends one radio button in its own auto-height row, using the row count minus one as
        /// the index, so the third item lands in row 2. The shared group name keeps entries
        /// exclusive. Picking one closes the popup and selects the device, flagged as default only
        /// when its label equals the localized DefaultDevice text.
        /// </summary>
        private void AddDevItem(String devName, String devId, SDKMediaDevType type, Boolean isSelect, String groupName)
        {
            DevSetInfo info = new DevSetInfo();
            info.devName = devName;
            info.devId = devId;
            info.type = type;
            var btn = new RadioButton();
            btn.Content = devName;
            btn.GroupName = groupName;
            btn.IsChecked = isSelect;
            btn.Style = Resources["V8Style"] as Style;
            btn.Margin = new System.Windows.Thickness(0, 12, 0, 0);
            btn.Width = 210;
            btn.Click += (s, a) =>
            {
                devSetControl.IsOpen = false;
                NemoManager.Instance.ChooseDev(devId, devName == CommonFunc.GetLanguageText("DefaultDevice"), type);
            };
            RowDefinition row = new RowDefinition();
            row.Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto);
            devList.RowDefinitions.Add(row);
            Grid.SetRow(btn, devList.RowDefinitions.Count - 1);
            devList.Children.Add(btn);
            return;
        }

        /// <summary>
        /// Tracks the mic device popup. While set, the next click on the checkbox only clears the
        /// flag, so that click closes the popup rather than reopening it.
        /// </summary>
        bool isMicSetOpen = false;
        private void micSet_Click(object sender, RoutedEventArgs e)
        {
            // Marking the click handled stops it from bubbling to the mic button and toggling the
            // mic.
            e.Handled = true;
            if (isMicSetOpen)
            {
                isMicSetOpen = false;
                return;
            }
            devSetControl.PlacementTarget = mic;
            devSetControl.DataContext = SDKMediaDevType.ecaptureDev;
            devList.Children.Clear();
            devList.RowDefinitions.Clear();
            devSetTitle.Text = CommonFunc.GetLanguageText("BaseWinSelectMic");
            if (InfomationCollector.CurrentMicStatus == BtnStatus.Status_Disable)
            {
                AddDisableItem(CommonFunc.GetLanguageText("NoMicTips"));
            }
            else
            {
                
                // The default entry comes first and is checked when the config says the default is
                // in use. A real device is checked only when its id matches the configured one and
                // the default is not in use.
                SDKMediaDevInfo[] devices = NemoManager.Instance.GetDevList(SDKMediaDevType.ecaptureDev);
                String selectedId = "";
                bool isDefaultDev = false;
                CommonFunc.GetDefaultDeviceIdFromConfig(m_appinfo,SDKMediaDevType.ecaptureDev, ref selectedId, ref isDefaultDev);
                AddDevItem(CommonFunc.GetLanguageText("DefaultDevice"), selectedId, SDKMediaDevType.ecaptureDev, isDefaultDev, "mic_dev_list");
                foreach (SDKMediaDevInfo dev in devices)
                {
                    AddDevItem(dev.devName, dev.devId, SDKMediaDevType.ecaptureDev, (dev.devId == selectedId) && !isDefaultDev, "mic_dev_list");
                }
            }
            devImg.Child = Resources["mic_dev_set"] as DpiImage;
            devName.Text = CommonFunc.GetLanguageText("BaseWinMicSet");
            devSet.DataContext = SettingTab.Setting_Audio;
            devSetControl.IsOpen = true;
        }

        /// <summary>
        /// Same rule as CanUnmuteAudio, using IsCanUnmuteVideo.
        /// </summary>
        private bool CanUnmuteVideo(int confid)
        {
            RoleType role = GlobalControl.Instance.GetMyRole(m_appinfo, confid);
            if (m_confinfo.isRalvozoMeeting && role != RoleType.RoleAdmin && role != RoleType.RoleJoinhost && !IsCanUnmuteVideo)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same flow as mic_Click, without the speaking-request steps.
        /// </summary>
        public void video_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(InfomationCollector.CurrentVideoStatus == BtnStatus.Status_Disable)
                {
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("CameraDeviceError"), this);
                    return;
                }
                else if (InfomationCollector.CurrentVideoStatus == BtnStatus.Status_Open)
                {
                    NemoManager.Instance.SetVideoMute(BtnStatus.Status_Close,StateChangeLevel.LowLevel);
                }
                else
                {
                    if(CanUnmuteVideo(m_confinfo.conferenceid))
                    {
                        LogHelper.Info("current member video status : " + InfomationCollector.CurrentMemberVideoStatus.ToString());
                        if(InfomationCollector.CurrentMemberVideoStatus == MemberVideoStatus.VideoOff)
                        {
                            LogHelper.Info("current member video status is off");
                            GlobalControl.Instance.SendBtnEvent(m_appinfo, m_confinfo.mode, BtnType.videoBtn, BtnStatus.Status_ForceClose, "");
                        }
                        else
                        {
                            NemoManager.Instance.SetVideoMute(BtnStatus.Status_Open,StateChangeLevel.LowLevel);
                        }
                    }
                    else
                    {
                        showApplyVideoTips();
                    }
                }
            }
            catch(Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        bool isVideoSetOpen = false;
        /// <summary>
        /// Unlike the mic and speaker lists, the camera list has no default entry; the configured
        /// camera is checked by id.
        /// </summary>
        private void videoSet_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (isVideoSetOpen)
            {
                isVideoSetOpen = false;
                return;
            }
            devSetControl.PlacementTarget = video;
            devSetControl.DataContext = SDKMediaDevType.ecameraDev;
            devList.Children.Clear();
            devList.RowDefinitions.Clear();
            devSetTitle.Text = CommonFunc.GetLanguageText("BaseWinSelectCamera");
            if (InfomationCollector.CurrentVideoStatus == BtnStatus.Status_Disable)
            {
                AddDisableItem(CommonFunc.GetLanguageText("NoCameraTips"));
            }
            else
            {
                SDKMediaDevInfo[] devices = NemoManager.Instance.GetDevList(SDKMediaDevType.ecameraDev);
                String selectedId = "";
                bool isDefaultDev = false;
                CommonFunc.GetDefaultDeviceIdFromConfig(m_appinfo, SDKMediaDevType.ecameraDev, ref selectedId, ref isDefaultDev);
                foreach (SDKMediaDevInfo dev in devices)
                {
                    AddDevItem(dev.devName, dev.devId, SDKMediaDevType.ecameraDev, dev.devId == selectedId, "video_dev_list");
                }
            }
            devImg.Child = Resources["video_dev_set"] as DpiImage;
            devName.Text = CommonFunc.GetLanguageText("BaseWinCameraSet");
            devSet.DataContext = SettingTab.Setting_Video;
            devSetControl.IsOpen = true;
        }

        /// <summary>
        /// Toggles speaker mute with no permission check. A disabled device only shows a toast.
        /// </summary>
        public void speaker_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (InfomationCollector.CurrentSpeakerStatus != BtnStatus.Status_Disable)
                {
                    NemoManager.Instance.SetSpeakerMute((InfomationCollector.CurrentSpeakerStatus == BtnStatus.Status_Open ? BtnStatus.Status_Close : BtnStatus.Status_Open), false);
                }
                else
                {
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("SpeakerDeviceError"), this);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        bool isSpeakerSetOpen = false;
        private void speakerSet_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (isSpeakerSetOpen)
            {
                isSpeakerSetOpen = false;
                return;
            }
            devSetControl.PlacementTarget = speaker;
            devSetControl.DataContext = SDKMediaDevType.eplayout;
            devList.Children.Clear();
            devList.RowDefinitions.Clear();
            devSetTitle.Text = CommonFunc.GetLanguageText("BaseWinSelectSpeaker");
            if (InfomationCollector.CurrentSpeakerStatus == BtnStatus.Status_Disable)
            {
                AddDisableItem(CommonFunc.GetLanguageText("NoSpeakerTips"));
            }
            else
            {
                SDKMediaDevInfo[] devices = NemoManager.Instance.GetDevList(SDKMediaDevType.eplayout);
                String selectedId = "";
                bool isDefaultDev = false;
                CommonFunc.GetDefaultDeviceIdFromConfig(m_appinfo, SDKMediaDevType.eplayout, ref selectedId, ref isDefaultDev);
                AddDevItem(CommonFunc.GetLanguageText("DefaultDevice"), selectedId, SDKMediaDevType.eplayout, isDefaultDev, "speaker_dev_list");
                foreach (SDKMediaDevInfo dev in devices)
                {
                    AddDevItem(dev.devName, dev.devId, SDKMediaDevType.eplayout, (dev.devId == selectedId) && !isDefaultDev, "speaker_dev_list");
                }
            }
            devImg.Child = Resources["speaker_dev_set"] as DpiImage;
            devName.Text = CommonFunc.GetLanguageText("BaseWinSpeakerSet");
            devSet.DataContext = SettingTab.Setting_Audio;
            devSetControl.IsOpen = true;
        }

        /// <summary>
        /// The popup's DataContext holds the settings tab chosen for the device kind, so the mic
        /// and speaker popups open the audio tab.
        /// </summary>
        private void devSet_Click(object sender, RoutedEventArgs e)
        {
            SettingTab tab = (SettingTab)devSet.DataContext;
            devSetControl.IsOpen = false;
            GlobalControl.Instance.showMeetingSetting(tab, true, true);

        }

        /// <summary>
        /// Clears the flag and checkbox for the popup's device kind unless the pointer is over that
        /// checkbox. In that case the click that closed the popup reaches the set handler, which
        /// sees the flag still set and stops there.
        /// </summary>
        private void devSet_Closed(object sender, EventArgs e)
        {
            SDKMediaDevType type = (SDKMediaDevType)devSetControl.DataContext;
            if (!micSet.IsMouseOver && type == SDKMediaDevType.ecaptureDev)
            {
                micSet.IsChecked = false;
                isMicSetOpen = false;
            }
            if (!videoSet.IsMouseOver && type == SDKMediaDevType.ecameraDev)
            {
                videoSet.IsChecked = false;
                isVideoSetOpen = false;
            }
            if (!speakerSet.IsMouseOver && type == SDKMediaDevType.eplayout)
            {
                speakerSet.IsChecked = false;
                isSpeakerSetOpen = false;
            }
            GlobalControl.Instance.RemoveWatermarkItem(devSetWatermark);
        }

        /// <summary>
        /// Exactly one flag ends up true, for the device kind being shown. The watermark overlay is
        /// registered while the popup is open.
        /// </summary>
        private void devSet_Opened(object sender, EventArgs e)
        {
            SDKMediaDevType type = (SDKMediaDevType)devSetControl.DataContext; 
            isMicSetOpen = type == SDKMediaDevType.ecaptureDev;
            isVideoSetOpen = type == SDKMediaDevType.ecameraDev;
            isSpeakerSetOpen = type == SDKMediaDevType.eplayout;
            devSetWatermark.AInfo = m_appinfo;
            GlobalControl.Instance.AddWatermarkItem(devSetWatermark);

        }
        #endregion
        /// <summary>
        /// Asks the host process for contact selection, passing m_confinfo.bmLevel and the
        /// 1v1inviteperson tag.
        /// </summary>
        private void invite_Click(object sender, RoutedEventArgs e)
        {
            //发送获取通讯录请求
            GlobalControl.Instance.WriteToPipe(m_appinfo, (int)m_confinfo.mode, EmVideoConfPipeMsgType.type_onChooseContacts, m_confinfo.bmLevel, "1v1inviteperson");
        }

        private void part_Click(object sender, RoutedEventArgs e)
        {
            //会控
            GlobalControl.Instance.SendBtnEvent(m_appinfo, m_confinfo.mode, BtnType.meetingControlBtn, BtnStatus.Status_Open, "");
        }

        private void chat_Click(object sender, RoutedEventArgs e)
        {
            GlobalControl.Instance.WriteToPipe(m_appinfo, (int)m_confinfo.mode, EmVideoConfPipeMsgType.type_onOpenGroupChat, "", "");
        }

        /// <summary>
        /// An open share is stopped whatever the sender. The picker opens only for a real click, so
        /// a call with a null sender can only stop sharing.
        /// </summary>
        private void share_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(share.Status == BtnStatus.Status_Open)
                {
                    GlobalControl.Instance.stopShare();
                }
                else if(null != sender)
                {
                    GlobalControl.Instance.showShareSelectWindow();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// isRecordSetClicked lets a record_Click that follows a recordSet click return once.
        /// recordControlIsOpen does the same for the click that closed the record menu.
        /// </summary>
        bool isRecordSetClicked = false;
        bool recordControlIsOpen = false;
        private void record_Click(object sender, RoutedEventArgs e)
        {
            if(isRecordSetClicked)
            {
                isRecordSetClicked = false;
                return;
            }
            ConfigInfo config = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
            RoleType role = GlobalControl.Instance.GetMyRole(m_appinfo, m_confinfo.conferenceid);

            // Branches follow updateRecordBtn's order: combined rights open the cloud/local menu,
            // cloud-only rights open the cloud prompt, and the local switch alone checks local
            // permission.
            if (config.allowrecord && (role == RoleType.RoleAdmin || role == RoleType.RoleJoinhost) && ConferenceDetailRecordFlag.ConferenceDetailRecordOpen == m_confinfo.cLocalRecordFlag) //如果有云端录制权限且是主持人，则显示录制菜单
            {
                if(recordControlIsOpen)
                {
                    recordControlIsOpen = false;
                    return;
                }
                cloudRecord.IsChecked = InfomationCollector.G_IsInCloudRecord;
                localRecord.IsChecked = InfomationCollector.G_IsInLocalRecord;
                recordControl.IsOpen = true;
            }
            else if (config.allowrecord && (role == RoleType.RoleAdmin || role == RoleType.RoleJoinhost))
            {
                // Forced recording applies to every meeting type except Changeless.
                GlobalControl.Instance.showCloudRecordTips(config.forceRecord && m_confinfo.type != ConferenceType.Changeless);
            }
            else if (ConferenceDetailRecordFlag.ConferenceDetailRecordOpen == m_confinfo.cLocalRecordFlag)
            {
                if (1 == m_haveLocalRecordLimit)
                {
                    GlobalControl.Instance.showLocalRecordTips();
                }
                else
                {
                    GlobalControl.Instance.ShowMsg(CommonFunc.GetLanguageText("HaveNoLocalRecordLimitTips"), this, CommonFunc.GetLanguageText("HaveNoLocalRecordLimit"));
                }
            }
        }

        private void cloudRecord_Click(object sender, RoutedEventArgs e)
        {
            recordControl.IsOpen = false;
            ConfigInfo config = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
            GlobalControl.Instance.showCloudRecordTips(config.forceRecord && m_confinfo.type != ConferenceType.Changeless);
        }

        private void localRecord_Click(object sender, RoutedEventArgs e)
        {
            recordControl.IsOpen = false;
            if (1 == m_haveLocalRecordLimit)
            {
                GlobalControl.Instance.showLocalRecordTips();
            }
            else
            {
                GlobalControl.Instance.ShowMsg(CommonFunc.GetLanguageText("HaveNoLocalRecordLimitTips"), this, CommonFunc.GetLanguageText("HaveNoLocalRecordLimit"));
            }
        }

        /// <summary>
        /// The local indicator opens the recording prompt without the permission check that
        /// record_Click uses.
        /// </summary>
        private void localRecordingBtn_Click(object sender, RoutedEventArgs e)
        {
            GlobalControl.Instance.showLocalRecordTips();
        }

        private void cloudRecordingBtn_Click(object sender, RoutedEventArgs e)
        {
            recordControl.IsOpen = false;
            ConfigInfo config = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
            GlobalControl.Instance.showCloudRecordTips(config.forceRecord && m_confinfo.type != ConferenceType.Changeless);
        }

        private void recordControl_Closed(object sender, EventArgs e)
        {
            if(!this.record.IsMouseOver)
            {
                recordControlIsOpen = false;
            }
            GlobalControl.Instance.RemoveWatermarkItem(recordControlWatermark);
        }

        private void recordControl_Opened(object sender, EventArgs e)
        {
            recordControlIsOpen = true;
            recordControlWatermark.AInfo = m_appinfo;
            GlobalControl.Instance.AddWatermarkItem(recordControlWatermark);
        }

        /// <summary>
        /// Checks the radio for the current limit, falling back to the partial option for any other
        /// value. The limit popup opens only while the checkbox is checked.
        /// </summary>
        private void recordSet_Click(object sender, RoutedEventArgs e)
        {
            isRecordSetClicked = true;
            ConferenceDetailRecordLimit limit = m_confinfo.cLocalRecordLimit;
            if(ConferenceDetailRecordLimit.HostLocalRecordLimit == limit)
            {
                justHostCan.IsChecked = true;
            }
            else if(ConferenceDetailRecordLimit.AllLocalRecordLimit == limit)
            {
                allCan.IsChecked = true;
            }
            else
            {
                justSomeCan.IsChecked = true;
            }
            localrecordLimitControl.PlacementTarget = this.recordSet;
            localrecordLimitControl.IsOpen = (true == this.recordSet.IsChecked);
        }

        /// <summary>
        /// Moving to host-only, or from all to partial, asks the host process for the member list
        /// first. Partial coming from host-only, and choosing "all", are sent straight as a limit
        /// change. Choosing "all" is sent even when it is already the current limit.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender.Equals(this.justSomeCan) && m_confinfo.cLocalRecordLimit != ConferenceDetailRecordLimit.PartLocalRecordLimit)//确定选择部分时 
            {
                if (m_confinfo.cLocalRecordLimit == ConferenceDetailRecordLimit.AllLocalRecordLimit)
                {
                    GlobalControl.Instance.WriteToPipe(m_appinfo, (int)m_confinfo.mode, EmVideoConfPipeMsgType.type_onGetLocalRecordMembers, (int)ConferenceDetailRecordLimit.PartLocalRecordLimit, "");
                }
                else
                {
                    GlobalControl.Instance.WriteToPipe(m_appinfo, (int)m_confinfo.mode, EmVideoConfPipeMsgType.type_onLocalRecordLimitChange, "", ((int)ConferenceDetailRecordLimit.PartLocalRecordLimit).ToString());
                }
            }
            else if (sender.Equals(this.justHostCan) && m_confinfo.cLocalRecordLimit != ConferenceDetailRecordLimit.HostLocalRecordLimit)//确定选择主持人录制时
            {
                GlobalControl.Instance.WriteToPipe(m_appinfo, (int)m_confinfo.mode, EmVideoConfPipeMsgType.type_onGetLocalRecordMembers, (int)ConferenceDetailRecordLimit.HostLocalRecordLimit, "");
            }
            else if (sender.Equals(this.allCan))
            {
                GlobalControl.Instance.WriteToPipe(m_appinfo, (int)m_confinfo.mode, EmVideoConfPipeMsgType.type_onLocalRecordLimitChange, "", ((int)ConferenceDetailRecordLimit.AllLocalRecordLimit).ToString());
            }
        }

        private void localrecordLimitControl_Opened(object sender, EventArgs e)
        {
            this.localRecordControlWatermark.AInfo = m_appinfo;
            GlobalControl.Instance.AddWatermarkItem(this.localRecordControlWatermark);
        }

        /// <summary>
        /// Unchecks on close unless the pointer is over the checkbox, so the checkbox's own click
        /// does the toggling.
        /// </summary>
        private void localrecordLimitControl_Closed(object sender, EventArgs e)
        {
            if (!this.recordSet.IsMouseOver)
            {
                this.recordSet.IsChecked = false;
            }
            GlobalControl.Instance.RemoveWatermarkItem(this.localRecordControlWatermark);
        }

        /// <summary>
        /// The layout menu opens only when the SDK allows switching the main view. The custom
        /// layout option exists only for isRalvozoMeeting meetings.
        /// </summary>
        private void layout_Click(object sender, RoutedEventArgs e)
        {
            if (NemoManager.Instance.IsAllowedSwitchMainPreview())
            {
                layoutControl.IsOpen = true;
                // The menu's checkmarks are set from the current layout and the voice-activation
                // flag each time it opens.
                voiceMode.IsChecked = InfomationCollector.EnableVoiceActive;
                lLayout.IsChecked = (InfomationCollector.CurLayoutMode == LayoutMode.CustomLShape_8);
                mxnLayout.IsChecked = (InfomationCollector.CurLayoutMode == LayoutMode.MxNMode);
                standardLayout.IsChecked = (InfomationCollector.CurLayoutMode == LayoutMode.NplusOneMode);
                if (m_confinfo.isRalvozoMeeting)
                {
                    customLayout.Visibility = Visibility.Visible;
                    customLayout.IsChecked = (InfomationCollector.CurLayoutMode == LayoutMode.SpecifyPreview);
                }
                else
                {
                    customLayout.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("CantChangeLayout"), this);
            }
        }
        private void layoutControl_Opened(object sender, EventArgs e)
        {
            layoutControlWatermark.AInfo = m_appinfo;
            GlobalControl.Instance.AddWatermarkItem(layoutControlWatermark);
        }

        private void layoutControl_Closed(object sender, EventArgs e)
        {
            GlobalControl.Instance.RemoveWatermarkItem(layoutControlWatermark);
        }

        private void lLayout_Click(object sender, RoutedEventArgs e)
        {
            layoutControl.IsOpen = false;
            SwitchLayoutMode(LayoutMode.CustomLShape_8);
        }

        private void mxnLayout_Click(object sender, RoutedEventArgs e)
        {
            layoutControl.IsOpen = false;
            SwitchLayoutMode(LayoutMode.MxNMode);
        }

        private void standardLayout_Click(object sender, RoutedEventArgs e)
        {
            layoutControl.IsOpen = false;
            SwitchLayoutMode(LayoutMode.NplusOneMode);
        }

        /// <summary>
        /// The custom layout is not switched here; a button event is sent to the host process
        /// instead.
        /// </summary>
        private void customLayout_Click(object sender, RoutedEventArgs e)
        {
            layoutControl.IsOpen = false;
            GlobalControl.Instance.SendBtnEvent(m_appinfo, m_confinfo.mode, BtnType.customLayoutBtn, BtnStatus.Status_Open, "");
        }

        /// <summary>
        /// Only flips the shared voice-activation flag and shows a toast; the layout is not changed
        /// here.
        /// </summary>
        private void voiceMode_Click(object sender, RoutedEventArgs e)
        {
            InfomationCollector.EnableVoiceActive = (voiceMode.IsChecked == true);
            GlobalControl.Instance.showToast(CommonFunc.GetLanguageText(InfomationCollector.EnableVoiceActive ? "ActiveModeOpen" : "ActiveModeClose"), this);
        }

        private void setting_Click(object sender, RoutedEventArgs e)
        {
            GlobalControl.Instance.showMeetingSetting(SettingTab.Setting_Normal, true, true);
        }

        /// <summary>
        /// Same as closeBtn_Click, but the popup is placed above the end button.
        /// </summary>
        private void end_Click(object sender, RoutedEventArgs e)
        {
            if (m_confinfo.type == ConferenceType.One2One)
            {
                CloseWindow();
                return;
            }
            endMeetingControl.PlacementTarget = end;
            endMeetingControl.VerticalOffset = -94;
            endMeetingControl.HorizontalOffset = -33;
            RoleType role = GlobalControl.Instance.GetMyRole(m_appinfo, m_confinfo.conferenceid);
            if (role != RoleType.RoleAdmin && role != RoleType.RoleJoinhost)
            {
                endMeeting.Visibility = Visibility.Hidden;
            }
            else
            {
                endMeeting.Visibility = Visibility.Visible;
            }
            endMeetingControl.IsOpen = true;
        }

        private void endMeetingControl_Opened(object sender, EventArgs e)
        {
            endMeetingWatermark.AInfo = m_appinfo;
            GlobalControl.Instance.AddWatermarkItem(endMeetingWatermark);
        }

        private void endMeetingControl_Closed(object sender, EventArgs e)
        {
            GlobalControl.Instance.RemoveWatermarkItem(endMeetingWatermark);
        }

        /// <summary>
        /// Runs the full leave flow, which branches on meeting type and role, even though this
        /// button is shown only to hosts.
        /// </summary>
        private void endMeeting_Click(object sender, RoutedEventArgs e)
        {
            endMeetingControl.IsOpen = false;
            CloseWindow();
        }

        private void quitMeeting_Click(object sender, RoutedEventArgs e)
        {
            endMeetingControl.IsOpen = false;
            // Meetings that are not isRalvozoMeeting need the H.323 confirmation before exiting.
            // Others exit at once.
            if(m_confinfo.isRalvozoMeeting)
            {
                GlobalControl.Instance.SendBtnEvent(m_appinfo, m_confinfo.mode, BtnType.exitMeetingBtn, BtnStatus.Status_Open, "");
            }
            else
            {
                showExitH323Tips();
            }
        }

        private void cancle_Click(object sender, RoutedEventArgs e)
        {
            endMeetingControl.IsOpen = false;
        }
    }
}
