// Stand-in for the engine behind NemoSDK, the maker's managed wrapper of its native video engine, which cannot be had.
// No media and no server: it gives back the volumes, route and background settings it is told, and raises through
// the callback handed to Startup, on that dispatcher, what a real engine reports for login, call, hangup, roster,
// network level and media-file play; meeting-passwords.json beside the program stands in for the server's passwords.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json;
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
        private SDKLoginInfo m_loginInfo;
        private SDKCallState m_callState = SDKCallState.SDKCallDisconnected;
        private bool m_cameraStarted;
        private int m_micVolume = 100;
        private int m_speakerVolume = 100;
        private string m_routePath = "";
        private string m_mediaFile;
        private long m_mediaPosition;
        private DispatcherTimer m_mediaTimer;
        private bool m_contentSharing;
        private readonly Dictionary<string, FrameworkElement> m_elements = new Dictionary<string, FrameworkElement>();
        private readonly Dictionary<string, string> m_beautyFilterInfo = new Dictionary<string, string>();
        private readonly Dictionary<string, List<SDKUserUploadImgInfo>> m_uploadImgs = new Dictionary<string, List<SDKUserUploadImgInfo>>();

        private void Raise(Action<INemoSDKCallback> action)
        {
            INemoSDKCallback callback = m_callback;
            if (callback == null || m_dispatcher == null)
            {
                return;
            }
            // Nothing is reported once the engine is shut down.
            m_dispatcher.BeginInvoke(new Action(() => { if (m_callback == callback) action(callback); }));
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
            m_mediaTimer = new DispatcherTimer(DispatcherPriority.Normal, dispatcher) { Interval = TimeSpan.FromSeconds(1) };
            m_mediaTimer.Tick += MediaFileTick;
            return dispatcher != null && callback != null;
        }

        public void Shutdown()
        {
            m_callback = null;
            m_elements.Clear();
        }

        public void SetConfig(SDKConfig config) { }
        public void SetSOCKS5ProxyParm(string host, int port, string user, string pwd) { }
        public void SetupCrashHandler(string path) { }
        public void SetVideoBkColor(int r, int g, int b) { }

        // login and call
        public void LoginExternalAccount(string extId, string extUserId, string displayName)
        {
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
            if (m_loginInfo == null || string.IsNullOrEmpty(number) || !PasswordMatches(number, pwd))
            {
                m_callState = SDKCallState.SDKCallDisconnected;
                string reason = m_loginInfo == null ? "not logged in" : string.IsNullOrEmpty(number) ? "invalid number" : "INVALID_PASSWORD";
                Raise(cb => cb.OnCallState(new SDKCallStateInfo { callState = SDKCallState.SDKCallDisconnected, disconnectReason = reason }));
                return;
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
                cb.OnConfManagmentState(SDKConfAudioMuteState.eSDKConfAudioUnmuted);
                cb.OnNetworkIndicatorLevel(6 - (int)LinkQuality());
                cb.OnRosterInfo(CurrentRoster());
                cb.OnVideoStreams(new SDKVideoStreamInfo[0], 1);
            });
        }

        /// <summary>
        /// The server's password check: meeting-passwords.json beside the program maps meeting numbers to their
        /// passwords; a number not in it needs none.
        /// </summary>
        private static bool PasswordMatches(string number, string pwd)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "meeting-passwords.json");
            Dictionary<string, string> passwords = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
            return !passwords.ContainsKey(number) || passwords[number] == pwd;
        }

        /// <summary>
        /// With no server there is nobody else in the meeting: the roster holds no other member and the local user
        /// (pid 0) as speaker; while the user shares, the content, whose pid is one above its sender's.
        /// </summary>
        private SDKRosterInfo CurrentRoster()
        {
            return new SDKRosterInfo { elementsMap = new Dictionary<uint, SDKRosterElement>(), contentSenderPid = m_contentSharing ? 1u : 0, activeSpeakerPid = 0 };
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
        public void SetVideoMute(bool mute) { }
        public void SetLocalPreviewFlipping(SDKCameraOrdinal ordinal, bool flipping) { }

        // audio
        public void SetMicMute(bool mute) { }
        public void SetSpeakerMute(bool mute) { }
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

        public void ChooseDev(SDKMediaDevType type, SDKCameraOrdinal ordinal, string devId) { }

        public SDKMonitorInfo[] GetMonitorList()
        {
            return System.Windows.Forms.Screen.AllScreens.Select(screen => new SDKMonitorInfo { monitorName = screen.DeviceName }).ToArray();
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
        public void SetVirtualBgMode(SDKVirtualBackgroundMode mode) { }
        public void SetVirtualBgImg(string path) { }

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

        public void SetVideoEffect(string effectType, int effectLevel) { }

        // sharing
        public void EnableRegionalCapture(bool enable) { }
        public void EnableFluentMode(bool enable) { }
        public void StartContentSharing(bool containVoice, bool enableAnnotation) { ContentSharing(true); }
        public void StopContentSharing() { ContentSharing(false); }

        private void ContentSharing(bool sharing)
        {
            m_contentSharing = sharing;
            Raise(cb => cb.OnContentState(sharing ? SDKShareState.CONTENT_SHARING : SDKShareState.SDKShareStateIdle));
            // in a call, the roster changes with it
            SubscribeRoster(null);
        }
        public void StartScreenCapture() { }
        public void StopScreenCapture() { }
        public void PauseScreenCapture() { }
        public void UpdateRegionalCaptureArea(System.Drawing.Rectangle rect) { }
        public void AppSharingIgnoreCoveredWindow(IntPtr hwnd, bool ignore) { }
        public void SetNotIgnoreCaptureWnd(IntPtr hwnd) { }
        public IntPtr GetAppTopmostWindow(IntPtr hwnd) { return hwnd; }

        // media file: no picture or sound is decoded; a file "plays" for MediaPlayTime ms, then completes
        private const long MediaPlayTime = 10000;

        public void MediaFilePrepare(string path, float volume)
        {
            MediaFileStop();
            m_mediaFile = path;
            SDKMediaFileType type = MediaFileType(path);
            if (!File.Exists(path) || type == SDKMediaFileType.SDKMediaFileTypeUnKnow)
            {
                Raise(cb => cb.OnMediaFileEvent(new SDKMediaFileEvent { eventType = SDKMediaFileEventType.SDKMediaFileEventTypeError, errorCode = SDKMediaFileErrorCode.SDKMediaFileErrorCodeOpenFailed }));
                return;
            }
            Raise(cb => cb.OnMediaFileEvent(new SDKMediaFileEvent { eventType = SDKMediaFileEventType.SDKMediaFileEventTypePrepared, errorCode = SDKMediaFileErrorCode.SDKMediaFileErrorCodeNone, duration = MediaPlayTime, hasAudio = type != SDKMediaFileType.SDKMediaFileTypeImage, hasVideo = type != SDKMediaFileType.SDKMediaFileTypeAudio }));
        }

        public void MediaFileStart()
        {
            if (m_mediaFile != null)
            {
                Raise(cb => cb.OnMediaFileEvent(new SDKMediaFileEvent { eventType = SDKMediaFileEventType.SDKMediaFileEventTypeStarted, errorCode = SDKMediaFileErrorCode.SDKMediaFileErrorCodeNone }));
                m_mediaTimer.Start();
            }
        }

        private void MediaFileTick(object sender, EventArgs e)
        {
            m_mediaPosition += (long)m_mediaTimer.Interval.TotalMilliseconds;
            long position = m_mediaPosition;
            Raise(cb => cb.OnMediaFileEvent(new SDKMediaFileEvent { eventType = SDKMediaFileEventType.SDKMediaFileEventTypePosition, position = position }));
            if (position >= MediaPlayTime)
            {
                MediaFileStop();
                Raise(cb => cb.OnMediaFileEvent(new SDKMediaFileEvent { eventType = SDKMediaFileEventType.SDKMediaFileEventTypeCompletion, errorCode = SDKMediaFileErrorCode.SDKMediaFileErrorCodeNone }));
            }
        }

        public void MediaFilePause() { m_mediaTimer.Stop(); }

        public void MediaFileStop()
        {
            m_mediaTimer.Stop();
            m_mediaPosition = 0;
        }

        public void MediaFileRelease()
        {
            MediaFileStop();
            m_mediaFile = null;
        }

        public void MediaFileSeek(long position)
        {
            m_mediaPosition = position;
            Raise(cb => cb.OnMediaFileEvent(new SDKMediaFileEvent { eventType = SDKMediaFileEventType.SDKMediaFileEventTypePosition, position = position }));
        }

        public void MediaFileAdjustVolume(float volume) { }

        /// <summary>
        /// A media file's type, by its extension as the program's file dialog lists them.
        /// </summary>
        private static SDKMediaFileType MediaFileType(string path)
        {
            string extension = Path.GetExtension(path).ToLowerInvariant();
            if (new[] { ".jpg", ".jpeg", ".png", ".bmp" }.Contains(extension))
            {
                return SDKMediaFileType.SDKMediaFileTypeImage;
            }
            if (new[] { ".mp3", ".wav", ".aac", ".wma" }.Contains(extension))
            {
                return SDKMediaFileType.SDKMediaFileTypeAudio;
            }
            return new[] { ".mp4", ".avi", ".mkv", ".mov", ".wmv", ".flv" }.Contains(extension) ? SDKMediaFileType.SDKMediaFileTypeVideo : SDKMediaFileType.SDKMediaFileTypeUnKnow;
        }

        /// <summary>
        /// The type by the extension; a picture's size from the picture itself (0 x 0 when it cannot be read).
        /// </summary>
        public SDKMediaFileInfo GetMediaFileInfo(string path)
        {
            SDKMediaFileInfo info = new SDKMediaFileInfo { type = MediaFileType(path) };
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    BitmapDecoder decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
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

        public void StartMediaFileSharing(string path, bool canAnnotation) { ContentSharing(true); }
        public void StopMediaFileSharing() { ContentSharing(false); }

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

        // network test and route: no route server, so only the system default route, whose quality (1 best .. 5 worst,
        // 6 failed) is whether this machine has a network up; the call's network level (5 best .. 1 weak, 0 none) follows it
        private static uint LinkQuality()
        {
            return NetworkInterface.GetIsNetworkAvailable() ? 1u : 6u;
        }

        private void NetTest()
        {
            uint quality = LinkQuality();
            SDKBwTestResult result = new SDKBwTestResult { detectResult = new SDKBwDetectResult { sendQualityLevel = quality, recvQualityLevel = quality, serverIp = "", serverPort = 0 } };
            Raise(cb => cb.OnBwTestResult(result));
            Raise(cb => cb.OnBwTestCompleted());
            Raise(cb => cb.OnNetworkIndicatorLevel(6 - (int)quality));
        }

        public void GetRouteOptions()
        {
            SDKRouteOptionsResponse response = new SDKRouteOptionsResponse { currentSitePathId = m_routePath, siteList = new List<SDKRouteSite>() };
            Raise(cb => cb.OnGetRouteOptions(response));
        }

        public void NetTestStart(SDKClientParam param) { NetTest(); }
        public void NetTestAllStart() { NetTest(); }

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
        public void SetRecordingsFilePath(string path, string resPath) { }
        public void StartLocalRecord(string biz, SDKLocalRecordType type, SDKLocalRecordMode mode, SDKVideoResolution resolution, bool a, SDKLocalRecordBusinessInfo info) { }
        public void StopLocalRecord(string biz) { }
        public void UpdateLocalRecordLayout(SDKRecordLayout layout) { }
    }
}
