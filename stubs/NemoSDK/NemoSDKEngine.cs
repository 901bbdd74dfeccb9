// Stand-in for the engine behind NemoSDK, the maker's managed wrapper of its native video engine, which cannot be had.
// No media and no server: it keeps what it is told (config, mute flags, devices, volumes, settings) and raises through
// the callback handed to Startup, on that dispatcher, what a real engine reports for login, call, hangup and roster.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace NemoSDK
{
    internal partial class NemoSDKEngine : INemoSDK
    {
        private Dispatcher m_dispatcher;
        private INemoSDKCallback m_callback;
        private SDKConfig m_config;
        private SDKLoginInfo m_loginInfo;
        private SDKCallState m_callState = SDKCallState.SDKCallDisconnected;
        private string m_displayName;
        private bool m_videoMute;
        private bool m_micMute;
        private bool m_speakerMute;
        private bool m_cameraStarted;
        private bool m_flipping;
        private int m_micVolume = 100;
        private int m_speakerVolume = 100;
        private SDKVirtualBackgroundMode m_virtualMode;
        private string m_virtualImg;
        private string m_routePath = "";
        private string m_mediaFile;
        private long m_mediaPosition;
        private readonly Dictionary<SDKMediaDevType, string> m_chosenDev = new Dictionary<SDKMediaDevType, string>();
        private readonly Dictionary<string, FrameworkElement> m_elements = new Dictionary<string, FrameworkElement>();
        private readonly Dictionary<string, int> m_videoEffects = new Dictionary<string, int>();
        private readonly Dictionary<string, string> m_beautyFilterInfo = new Dictionary<string, string>();
        private readonly Dictionary<string, List<SDKUserUploadImgInfo>> m_uploadImgs = new Dictionary<string, List<SDKUserUploadImgInfo>>();
        private readonly Dictionary<string, string> m_recordPaths = new Dictionary<string, string>();
        private readonly HashSet<string> m_records = new HashSet<string>();

        private void Raise(Action<INemoSDKCallback> action)
        {
            INemoSDKCallback callback = m_callback;
            if (callback == null || m_dispatcher == null)
            {
                return;
            }
            m_dispatcher.BeginInvoke(new Action(() => action(callback)));
        }

        private FrameworkElement Element(string key)
        {
            if (!m_elements.ContainsKey(key))
            {
                m_elements[key] = new Border { Background = Brushes.Black };
            }
            return m_elements[key];
        }

        // lifecycle
        public bool Startup(Dispatcher dispatcher, INemoSDKCallback callback, string logPath, int logFileCount, bool debugMode, bool enableHardwareAccel)
        {
            m_dispatcher = dispatcher;
            m_callback = callback;
            return dispatcher != null && callback != null;
        }

        public void Shutdown()
        {
            m_callback = null;
            m_elements.Clear();
        }

        public void SetConfig(SDKConfig config) { m_config = config; }
        public void SetSOCKS5ProxyParm(string host, int port, string user, string pwd) { }
        public void SetupCrashHandler(string path) { }
        public void SetVideoBkColor(int r, int g, int b) { }

        // login and call
        public void LoginExternalAccount(string extId, string extUserId, string displayName)
        {
            m_displayName = displayName;
            m_loginInfo = new SDKLoginInfo
            {
                id = extUserId,
                confDevInfo = new SDKConfDevInfo { deviceId = extId, devType = SDKDeviceType.SDKDeviceType_PCWin }
            };
            SDKLoginInfo info = m_loginInfo;
            Raise(cb => cb.OnLoginState(SDKLoginState.SDKLoginStateLogined, SDKError.SDKErr_OK, info));
        }

        public void Logout()
        {
            m_loginInfo = null;
            Raise(cb => cb.OnLoginState(SDKLoginState.SDKLoginStateLogout, SDKError.SDKErr_OK, null));
        }

        public void MakeCall(string number, string pwd, SDKCallMode mode, string displayName, bool videoOpen, bool micOpen, string extData)
        {
            if (m_loginInfo == null || string.IsNullOrEmpty(number))
            {
                m_callState = SDKCallState.SDKCallDisconnected;
                string reason = m_loginInfo == null ? "not logged in" : "invalid number";
                Raise(cb => cb.OnCallState(new SDKCallStateInfo { callState = SDKCallState.SDKCallDisconnected, disconnectReason = reason }));
                return;
            }
            m_videoMute = !videoOpen;
            m_micMute = !micOpen;
            if (!string.IsNullOrEmpty(displayName))
            {
                m_displayName = displayName;
            }
            m_callState = SDKCallState.SDKCallConnecting;
            Raise(cb => cb.OnCallState(new SDKCallStateInfo { callState = SDKCallState.SDKCallConnecting, disconnectReason = "" }));
            Raise(cb =>
            {
                if (m_callState != SDKCallState.SDKCallConnecting)
                {
                    return;
                }
                m_callState = SDKCallState.SDKCallAcked;
                cb.OnCallState(new SDKCallStateInfo { callState = SDKCallState.SDKCallAcked, disconnectReason = "" });
                cb.OnRosterInfo(CurrentRoster());
                cb.OnVideoStreams(new SDKVideoStreamInfo[0], 1);
            });
        }

        /// <summary>
        /// With no server there is nobody else in the meeting: the roster holds no other member, no content and the
        /// local user (pid 0) as speaker.
        /// </summary>
        private SDKRosterInfo CurrentRoster()
        {
            return new SDKRosterInfo { elementsMap = new Dictionary<uint, SDKRosterElement>(), contentSenderPid = 0, activeSpeakerPid = 0 };
        }

        public void Hangup(int reason)
        {
            if (m_callState == SDKCallState.SDKCallDisconnected)
            {
                return;
            }
            m_callState = SDKCallState.SDKCallDisconnected;
            Raise(cb => cb.OnCallState(new SDKCallStateInfo { callState = SDKCallState.SDKCallDisconnected, disconnectReason = reason.ToString() }));
        }

        public void SendSpeakingRequest() { }
        public void SendSpeakingEnd() { }

        public SDKStatistics GetStatistics()
        {
            SDKStatistics.MediaInfo empty = new SDKStatistics.MediaInfo
            {
                videoTxInfo = new SDKStatistics.VideoTxInfo[0],
                videoRxInfo = new SDKStatistics.VideoRxInfo[0],
                audioTxInfo = new SDKStatistics.AudioInfo[0],
                audioRxInfo = new SDKStatistics.AudioInfo[0]
            };
            return new SDKStatistics { networkInfo = new SDKStatistics.NetworkInfo(), people = empty, content = empty };
        }

        public void SubscribeRoster(List<string> uriList)
        {
            if (m_callState == SDKCallState.SDKCallAcked)
            {
                Raise(cb => cb.OnRosterInfo(CurrentRoster()));
            }
        }

        public void EnableNeedSpeakers(bool enable) { }

        // camera
        public void StartCamera(SDKCameraOrdinal ordinal, bool a, bool b, int c)
        {
            if (!m_cameraStarted)
            {
                m_cameraStarted = true;
                Raise(cb => cb.OnLocalVideoFrameReady());
            }
        }

        public void StopCamera(SDKCameraOrdinal ordinal, bool a) { m_cameraStarted = false; }
        public void SetVideoMute(bool mute) { m_videoMute = mute; }
        public void SetLocalPreviewFlipping(SDKCameraOrdinal ordinal, bool flipping) { m_flipping = flipping; }

        // audio
        public void SetMicMute(bool mute) { m_micMute = mute; }
        public void SetSpeakerMute(bool mute) { m_speakerMute = mute; }
        public float GetCapturePeakMeter(SDKAudioEndPointOrdinal ordinal) { return 0; }
        public float GetRenderPeakMeter() { return 0; }
        public int GetMicEndPointVolume() { return m_micVolume; }
        public void SetMicEndPointVolume(int volume) { m_micVolume = volume; }
        public int GetSpeakerEndPointVolume() { return m_speakerVolume; }
        public void SetSpeakerEndPointVolume(int volume) { m_speakerVolume = volume; }
        public void EnableListenTest(SDKAudioEndPointOrdinal ordinal, bool enable) { }
        public void StartAudioCapture() { }
        public void StopAudioCapture() { }
        public void StartAudioRenderer() { }
        public void StopAudioRenderer() { }
        public void StartPlayRing(string path, int loop) { }
        public void StopPlayRing() { }

        // devices: one system default device of each kind
        public SDKMediaDevInfo[] GetDevList(SDKMediaDevType type)
        {
            return new SDKMediaDevInfo[]
            {
                new SDKMediaDevInfo { devId = "default-" + (int)type, devName = "Default " + type, audioDevInfo = new SDKAudioDevInfo { isDefault = true } }
            };
        }

        public void ChooseDev(SDKMediaDevType type, SDKCameraOrdinal ordinal, string devId) { m_chosenDev[type] = devId; }

        public SDKMonitorInfo[] GetMonitorList()
        {
            return new SDKMonitorInfo[] { new SDKMonitorInfo { monitorName = "DISPLAY1" } };
        }

        public void SelectMonitorToShare(string monitorName) { }
        /// <summary>
        /// The programs that have a main window.
        /// </summary>
        public SDKAppInfoManaged[] GetTopLevelAppList()
        {
            List<SDKAppInfoManaged> apps = new List<SDKAppInfoManaged>();
            foreach (Process process in Process.GetProcesses())
            {
                try
                {
                    if (process.MainWindowHandle != IntPtr.Zero && !string.IsNullOrEmpty(process.MainWindowTitle))
                    {
                        apps.Add(new SDKAppInfoManaged { appName = process.MainWindowTitle, hwnd = process.MainWindowHandle });
                    }
                }
                catch (Exception)
                {
                    // the process ended or is not ours to read
                }
            }
            return apps.ToArray();
        }
        public bool SelectAppWindowToShare(IntPtr hwnd) { return hwnd != IntPtr.Zero; }

        // video elements: plain black views, one per source
        public FrameworkElement GetVideoElement(string videoSourceId) { return Element("stream:" + videoSourceId); }
        public FrameworkElement GetVideoElement4Camera(SDKCameraOrdinal ordinal) { return Element("camera"); }
        public FrameworkElement GetVideoElement4LocalDuplicate() { return Element("duplicate"); }
        public FrameworkElement GetVideoElement4LocalDuplicatePreview() { return Element("duplicatePreview"); }
        public FrameworkElement GetVideoElement4MediaFile() { return Element("mediaFile"); }
        public void SetDuplicateRenderAlwaysShow(bool show) { }
        public void EnableCustomLayout(bool enable) { }
        public void SetCustomLayout(SDKCustomLayoutInfo info) { }

        // virtual background
        public void SetVirtualBgMode(SDKVirtualBackgroundMode mode) { m_virtualMode = mode; }
        public void SetVirtualBgImg(string path) { m_virtualImg = path; }

        public string GetUserVirBgBeautyFilterInfo(string userid)
        {
            return userid != null && m_beautyFilterInfo.ContainsKey(userid) ? m_beautyFilterInfo[userid] : "";
        }

        public bool UpdateOrAddUserVirBgBeautyFilterInfo(string userid, string info)
        {
            if (userid == null)
            {
                return false;
            }
            m_beautyFilterInfo[userid] = info;
            return true;
        }

        public List<SDKUserUploadImgInfo> GetUserUploadVirBgImgs(string userid)
        {
            return userid != null && m_uploadImgs.ContainsKey(userid) ? new List<SDKUserUploadImgInfo>(m_uploadImgs[userid]) : new List<SDKUserUploadImgInfo>();
        }

        public bool AddVirBgImgInfo(string userid, string path, string guid)
        {
            if (userid == null)
            {
                return false;
            }
            if (!m_uploadImgs.ContainsKey(userid))
            {
                m_uploadImgs[userid] = new List<SDKUserUploadImgInfo>();
            }
            m_uploadImgs[userid].Add(new SDKUserUploadImgInfo { imgPath = path, imgGuid = guid });
            return true;
        }

        public bool DelUserVirBgImgInfo(string userid, string guid)
        {
            return userid != null && m_uploadImgs.ContainsKey(userid) && m_uploadImgs[userid].RemoveAll(i => i.imgGuid == guid) > 0;
        }

        public void SetVideoEffect(string effectType, int effectLevel)
        {
            if (effectType != null)
            {
                m_videoEffects[effectType] = effectLevel;
            }
        }

        // sharing
        public void EnableRegionalCapture(bool enable) { }
        public void EnableFluentMode(bool enable) { }
        public void StartContentSharing(bool containVoice, bool enableAnnotation)
        {
            Raise(cb => cb.OnContentState(SDKShareState.CONTENT_SHARING));
        }

        public void StopContentSharing()
        {
            Raise(cb => cb.OnContentState(SDKShareState.SDKShareStateIdle));
        }
        public void StartScreenCapture() { }
        public void StopScreenCapture() { }
        public void PauseScreenCapture() { }
        public void UpdateRegionalCaptureArea(System.Drawing.Rectangle rect) { }
        public void AppSharingIgnoreCoveredWindow(IntPtr hwnd, bool ignore) { }
        public void SetNotIgnoreCaptureWnd(IntPtr hwnd) { }
        public IntPtr GetAppTopmostWindow(IntPtr hwnd) { return hwnd; }

        // media file: the file is opened, not played
        public void MediaFilePrepare(string path, float volume)
        {
            m_mediaFile = path;
            m_mediaPosition = 0;
            if (!File.Exists(path))
            {
                Raise(cb => cb.OnMediaFileEvent(new SDKMediaFileEvent { eventType = SDKMediaFileEventType.SDKMediaFileEventTypeError, errorCode = SDKMediaFileErrorCode.SDKMediaFileErrorCodeOpenFailed }));
                return;
            }
            Raise(cb => cb.OnMediaFileEvent(new SDKMediaFileEvent { eventType = SDKMediaFileEventType.SDKMediaFileEventTypePrepared, errorCode = SDKMediaFileErrorCode.SDKMediaFileErrorCodeNone, duration = 0, hasAudio = true, hasVideo = false }));
        }

        public void MediaFileStart()
        {
            if (m_mediaFile != null)
            {
                Raise(cb => cb.OnMediaFileEvent(new SDKMediaFileEvent { eventType = SDKMediaFileEventType.SDKMediaFileEventTypeStarted, errorCode = SDKMediaFileErrorCode.SDKMediaFileErrorCodeNone }));
            }
        }

        public void MediaFilePause() { }

        public void MediaFileStop()
        {
            m_mediaPosition = 0;
        }

        public void MediaFileRelease()
        {
            m_mediaFile = null;
        }

        public void MediaFileSeek(long position)
        {
            m_mediaPosition = position;
            Raise(cb => cb.OnMediaFileEvent(new SDKMediaFileEvent { eventType = SDKMediaFileEventType.SDKMediaFileEventTypePosition, position = position }));
        }

        public void MediaFileAdjustVolume(float volume) { }

        public SDKMediaFileInfo GetMediaFileInfo(string path)
        {
            SDKMediaFileInfo info = new SDKMediaFileInfo { type = SDKMediaFileType.SDKMediaFileTypeUnKnow };
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    BitmapDecoder decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    info.type = SDKMediaFileType.SDKMediaFileTypeImage;
                    info.width = decoder.Frames[0].PixelWidth;
                    info.height = decoder.Frames[0].PixelHeight;
                }
            }
            catch (Exception)
            {
                // not a picture
            }
            return info;
        }

        public void StartMediaFileSharing(string path, bool canAnnotation)
        {
            Raise(cb => cb.OnContentState(SDKShareState.CONTENT_SHARING));
        }

        public void StopMediaFileSharing()
        {
            Raise(cb => cb.OnContentState(SDKShareState.SDKShareStateIdle));
        }

        // annotation
        public void SetStartAnnotationWithClear(bool clear) { }
        public void StartAnnotation(int callIndex) { }
        public void StopAnnotation(int callIndex) { }
        public void UpdateAnnotation(SDKAnnotationStateInfo info, bool isOpenBySelf) { }
        public void ClearAnnotation() { }
        public void NotifyAnnotationRecved(string cid) { }
        public void StartAnnotationDrawing(string color, int width, List<Point> points, string cid) { }
        public void ContinueAnnotationDrawing(List<Point> points, bool isComplete, string cid) { }

        // whiteboard
        public void StartWhiteboard(int callIndex) { }
        public void StopWhiteboard(int callIndex) { }
        public void StartDrawing(string color, int width, List<Point> points) { }
        public void ContinueDrawing(List<Point> points, bool isComplete) { }
        public void ClearWhiteboard() { }

        // network test and route: no route server, so only the system default route
        public void GetRouteOptions()
        {
            SDKRouteOptionsResponse response = new SDKRouteOptionsResponse { currentSitePathId = m_routePath, siteList = new List<SDKRouteSite>() };
            Raise(cb => cb.OnGetRouteOptions(response));
        }

        public void NetTestStart(SDKClientParam param)
        {
            Raise(cb => cb.OnBwTestCompleted());
        }

        public void NetTestAllStart()
        {
            Raise(cb => cb.OnBwTestCompleted());
        }

        public void NetTestStop() { }

        public void SetDefaultRouteOption()
        {
            m_routePath = "";
            Raise(cb => cb.OnSetRouteOption("", SDKError.SDKErr_OK));
        }

        public void SetRouteSelectedOption(string sitePath)
        {
            m_routePath = sitePath;
            Raise(cb => cb.OnSetRouteOption(sitePath, SDKError.SDKErr_OK));
        }

        // local recording: no media, so nothing is written
        public void SetRecordingsFilePath(string path, string resPath) { m_recordPaths[path] = resPath; }
        public void StartLocalRecord(string biz, SDKLocalRecordType type, SDKLocalRecordMode mode, SDKVideoResolution resolution, bool a, SDKLocalRecordBusinessInfo info) { m_records.Add(biz); }
        public void StopLocalRecord(string biz) { m_records.Remove(biz); }
        public void UpdateLocalRecordLayout(SDKRecordLayout layout) { }
    }
}
