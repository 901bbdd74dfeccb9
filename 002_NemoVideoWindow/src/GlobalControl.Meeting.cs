using NemoSDK;
using System;
using System.Collections.Generic;
using System.Windows;

namespace NemoVideoWindow
{
    /// <summary>
    /// The in-meeting part of GlobalControl: watermarks, layout and recording reported to the SDK,
    /// record prompts, the floating window shown while the meeting window is minimized and the
    /// weak-network tip.
    /// </summary>
    internal partial class GlobalControl
    {
        private List<WatermarkItem> m_watermarkItems = new List<WatermarkItem>();
        private VideoFloatingBackgroundWindow m_floatingWindow = null;
        private VideoFloatingFoldWindow m_floatingFoldWindow = null;
        private NetworkVeakTipWindow m_networkVeakTipWindow = null;
        private CallH323Window m_callH323Window = null;

        public ResolutionType CurrentResolution { get; set; }

        public bool IsShowFloatingWindow
        {
            get { return m_floatingWindow != null || m_floatingFoldWindow != null; }
        }

        /// <summary>
        /// Fills the watermark with the user's name and id; AInfo must be set before.
        /// </summary>
        public void AddWatermarkItem(WatermarkItem item)
        {
            // watermarkConfig has to be set before the texts, which build their fonts from it.
            item.watermarkConfig = new WatermarkConfig();
            ConfigInfo config = (item.AInfo != null) ? GetConfigInfoByAppinfo(item.AInfo) : null;
            if (config != null)
            {
                item.FirstLineText = config.displayName;
                item.SecondLineText = config.extUserId;
            }
            item.InvalidateVisual();
            if (!m_watermarkItems.Contains(item))
            {
                m_watermarkItems.Add(item);
            }
        }

        public void RemoveWatermarkItem(WatermarkItem item)
        {
            m_watermarkItems.Remove(item);
        }

        public void initResolution(Window window)
        {
            CurrentResolution = System.Windows.Forms.Screen.FromHandle(CommonFunc.getWndHandle(window)).Bounds.Height < 1080 ? ResolutionType.Type_720P : ResolutionType.Type_1080P;
            LogHelper.Info("init resolution : " + CurrentResolution.ToString());
        }

        /// <summary>
        /// The pids on screen, main first; in all-see-one the main pid sits in the content window
        /// and is not in the meeting window's list.
        /// </summary>
        private List<uint> GetShownPids()
        {
            List<uint> pids = new List<uint>(G_MeetingWindow.getPids());
            if (InfomationCollector.CurLayoutMode == LayoutMode.AllSeeOneMode && !pids.Contains(InfomationCollector.MainPid))
            {
                pids.Insert(0, InfomationCollector.MainPid);
            }
            return pids;
        }

        /// <summary>
        /// Tells the SDK which remote videos are on screen and at which size to receive them: each
        /// tile asks for the size its width needs, the main video for 1080p on a 1080p screen.
        /// </summary>
        public void UpdateLayoutInfo()
        {
            try
            {
                // The tiles placed by the refresh get their sizes here.
                G_MeetingWindow.UpdateLayout();

                SDKCustomLayoutInfo info = new SDKCustomLayoutInfo();
                info.layoutElements = new List<SDKCustomLayoutElement>();
                foreach (uint pid in GetShownPids())
                {
                    // The local video is not received, and empty or picture slots have no video.
                    if (pid == 0 || pid >= InfomationCollector.MIN_INVALID_PID || NemoManager.Instance.IsPictureMode(pid))
                    {
                        continue;
                    }
                    VideoControl control = G_MeetingWindow.GetVideoControl(pid);
                    RequestVideoSize size = WndSizeToRequestSize.Calc(control.ActualWidth, control.ActualHeight);
                    if (pid == InfomationCollector.MainPid && CurrentResolution == ResolutionType.Type_1080P && size.m_nWidth >= 1280)
                    {
                        size = new RequestVideoSize(1920, 1080);
                    }
                    SDKCustomLayoutElement element = new SDKCustomLayoutElement();
                    element.participantId = pid;
                    element.isContent = (pid == InfomationCollector.Content.ContentSenderPid);
                    element.width = size.m_nWidth;
                    element.height = size.m_nHeight;
                    info.layoutElements.Add(element);
                }
                NemoManager.Instance.SetCustomLayout();
                NemoManager.Instance.SetCustomLayout(info);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// While recording locally, the recording follows the screen: the layout, the pids shown and
        /// whether the local microphone and camera are on.
        /// </summary>
        public void UpdateLocalRecordLayout(LayoutMode mode)
        {
            try
            {
                if (!InfomationCollector.G_IsInLocalRecord)
                {
                    return;
                }
                SDKRecordLayout layout = new SDKRecordLayout();
                layout.layoutMode = (int)mode;
                layout.participantIds = GetShownPids();
                layout.localAudioMute = InfomationCollector.CurrentMicStatus != BtnStatus.Status_Open;
                layout.localVideoMute = InfomationCollector.CurrentVideoStatus != BtnStatus.Status_Open;
                NemoManager.Instance.UpdateLocalRecordLayout(layout);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Cloud recording runs on the server: the parent is asked to start or stop it. A forced
        /// recording starts without asking and cannot be stopped.
        /// </summary>
        public void showCloudRecordTips(bool force)
        {
            MeetingWindow window = G_MeetingWindow;
            bool start = !InfomationCollector.G_IsInCloudRecord;
            if (force)
            {
                if (start)
                {
                    SendBtnEvent(window.AInfo, window.CInfo.mode, BtnType.recordingBtn, BtnStatus.Status_Open, "");
                }
                else
                {
                    showToast(CommonFunc.GetLanguageText("ForceRecordCantStop"), window);
                }
                return;
            }
            TipsDlg dlg = new TipsDlg(window, window.AInfo);
            dlg.tipsBlock.Text = start ? CommonFunc.GetLanguageText("StartCloudRecordTips") : CommonFunc.GetLanguageText("StopCloudRecordTips");
            dlg.BtnOK.Content = start ? CommonFunc.GetLanguageText("CloudRecordBtnText") : CommonFunc.GetLanguageText("StopRecordBtnText");
            dlg.BtnCancle.Content = CommonFunc.GetLanguageText("Cancle");
            dlg.BtnOK.Click += (sender, e) =>
            {
                SendBtnEvent(window.AInfo, window.CInfo.mode, BtnType.recordingBtn, start ? BtnStatus.Status_Open : BtnStatus.Status_Close, "");
            };
            dlg.ShowDialog();
        }

        /// <summary>
        /// Local recording runs in the SDK. The recording counts as started once NemoManager has
        /// registered it under G_LocalRecordBiz.
        /// </summary>
        public void showLocalRecordTips()
        {
            MeetingWindow window = G_MeetingWindow;
            bool start = !InfomationCollector.G_IsInLocalRecord;
            TipsDlg dlg = new TipsDlg(window, window.AInfo);
            dlg.tipsBlock.Text = start ? CommonFunc.GetLanguageText("StartLocalRecordTips") : CommonFunc.GetLanguageText("StopLocalRecordTips");
            dlg.BtnOK.Content = start ? CommonFunc.GetLanguageText("LocalRecordBtnText") : CommonFunc.GetLanguageText("StopRecordBtnText");
            dlg.BtnCancle.Content = CommonFunc.GetLanguageText("Cancle");
            dlg.BtnOK.Click += (sender, e) =>
            {
                if (start)
                {
                    NemoManager.Instance.StartLocalRecord();
                    string biz = InfomationCollector.G_LocalRecordBiz;
                    if (!string.IsNullOrEmpty(biz) && InfomationCollector.G_LocalRecordInfos.ContainsKey(biz))
                    {
                        InfomationCollector.G_LocalRecordInfos[biz].isInRecord = true;
                        InfomationCollector.G_IsInLocalRecord = true;
                        window.showLocalRecordStatus(true);
                        UpdateLocalRecordLayout(InfomationCollector.CurLayoutMode);
                    }
                }
                else
                {
                    NemoManager.Instance.StopLocalRecord();
                    window.showLocalRecordStatus(false);
                }
            };
            dlg.ShowDialog();
        }

        /// <summary>
        /// The uniqids of each conference's members allowed to record locally, as the parent last sent them
        /// (its answer to type_onGetLocalRecordMembers, GlobalControl.Pipe.cs).
        /// </summary>
        private Dictionary<int, List<string>> m_localRecordMembers = new Dictionary<int, List<string>>();

        /// <summary>
        /// Whether this user is in the conference's list of members allowed to record locally
        /// (the limit PartLocalRecordLimit); hosts and the "all members" limit do not need it.
        /// </summary>
        public LocalRecordLimit GetLocalRecordLimit(AppInfo appinfo, int confid)
        {
            List<string> members;
            return m_localRecordMembers.TryGetValue(confid, out members) && members.Contains(GetConfigInfoByAppinfo(appinfo).extUserId)
                ? LocalRecordLimit.HaveLimit : LocalRecordLimit.NotHaveLimit;
        }

        /// <summary>
        /// The box shown while an H.323 device is being called; its buttons leave the call.
        /// </summary>
        public void ShowCallH323Window(AppInfo appinfo, string device, bool show)
        {
            if (m_callH323Window != null)
            {
                m_callH323Window.Close();
                m_callH323Window = null;
            }
            if (!show)
            {
                return;
            }
            m_callH323Window = new CallH323Window(appinfo);
            m_callH323Window.device.Text = device;
            m_callH323Window.Closed += (a, b) =>
            {
                m_callH323Window = null;
            };
            m_callH323Window.Show();
        }

        /// <summary>
        /// Shows (or closes) the small video window used while the meeting window is minimized,
        /// unfolded (main video) or folded (a bar with the speaker's name).
        /// </summary>
        public void ShowVideoFloatingWindow(bool show, bool fold = false)
        {
            try
            {
                if (m_floatingWindow != null)
                {
                    m_floatingWindow.Close();
                    m_floatingWindow = null;
                }
                if (m_floatingFoldWindow != null)
                {
                    m_floatingFoldWindow.Close();
                    m_floatingFoldWindow = null;
                }
                if (!show || !InfomationCollector.ShowFloatingWindow || G_MeetingWindow == null)
                {
                    return;
                }
                ConferenceInfo conf = G_MeetingWindow.CInfo;
                bool isVoice = conf.IsVoice();
                if (fold)
                {
                    m_floatingFoldWindow = new VideoFloatingFoldWindow(conf.mode, G_MeetingWindow.AInfo, isVoice);
                    m_floatingFoldWindow.Show();
                }
                else
                {
                    m_floatingWindow = new VideoFloatingBackgroundWindow(G_MeetingWindow.AInfo, isVoice);
                    m_floatingWindow.Show();
                }
                SetFloatingWindowVideo();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        public void FoldFloatingWindow(bool fold)
        {
            ShowVideoFloatingWindow(true, fold);
        }

        public void SetFloatingWindowVideo()
        {
            if (m_floatingWindow != null)
            {
                m_floatingWindow.SetVideoElement();
            }
            if (m_floatingFoldWindow != null)
            {
                m_floatingFoldWindow.UpdateVideoState();
                m_floatingFoldWindow.UpdateTalkingNames(NemoManager.Instance.GetMemberName(InfomationCollector.ActiveSpeakerPid, true));
            }
        }

        /// <summary>
        /// One tip window at a time, none after the user chose "do not remind".
        /// </summary>
        public void showNetworkVeakTips()
        {
            if (NetworkVeakTipWindow.DoNotTip)
            {
                return;
            }
            if (m_networkVeakTipWindow != null)
            {
                m_networkVeakTipWindow.Activate();
                return;
            }
            m_networkVeakTipWindow = new NetworkVeakTipWindow();
            m_networkVeakTipWindow.Closed += (a, b) =>
            {
                m_networkVeakTipWindow = null;
            };
            m_networkVeakTipWindow.Show();
        }

        public void updateMeetingTime(string time)
        {
        }
    }
}
