// Stand-in for NemoSDK, the maker's managed wrapper of its native video engine, which cannot be had.
// The factory, the engine interface with the members the program calls, and the callback interface the engine raises
// (on the dispatcher handed to Startup). No media: the stand-in raises on that callback what a real engine reports.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace NemoSDK
{
    public static class NemoSDKFactory
    {
        private static INemoSDK s_instance;

        public static INemoSDK GetSDKInstance()
        {
            if (s_instance == null)
            {
                s_instance = new NemoSDKEngine();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// What the engine raises; the program's callback object implements it.
    /// </summary>
    public interface INemoSDKCallback
    {
        void OnLoginState(SDKLoginState state, SDKError error, SDKLoginInfo info);
        void OnCallState(SDKCallStateInfo info);
        void OnRosterInfo(SDKRosterInfo rosterInfo);
        void OnVideoStreams(SDKVideoStreamInfo[] streams, int participantNumber);
        void OnLocalVideoFrameReady();
        void OnContentState(SDKShareState state);
        void OnConfManagmentState(SDKConfAudioMuteState audioState);
        void OnNetworkIndicatorLevel(int level);
        void OnAnnotationLineRecved(SDKNotifyRecvedCommandMetaData data);
        void OnAnnotationLineDrawed(SDKDrawLineResponseData data);
        void OnAnnotationLineCleared();
        void OnMediaFileEvent(SDKMediaFileEvent fileEvent);
        void OnGetRouteOptions(SDKRouteOptionsResponse routeOptions);
        void OnSetRouteOption(string sitePath, SDKError result);
        void OnBwTestResult(SDKBwTestResult result);
        void OnBwTestException(SDKBwTestException exception);
        void OnBwTestCompleted();
    }

    public partial interface INemoSDK
    {
        // lifecycle
        bool Startup(Dispatcher dispatcher, INemoSDKCallback callback, string logPath, int logFileCount, bool debugMode, bool enableHardwareAccel);
        void Shutdown();
        void SetConfig(SDKConfig config);
        void SetSOCKS5ProxyParm(string host, int port, string user, string pwd);
        void SetupCrashHandler(string path);
        void SetVideoBkColor(int r, int g, int b);

        // login and call
        void LoginExternalAccount(string extId, string extUserId, string displayName);
        void Logout();
        void MakeCall(string number, string pwd, SDKCallMode mode, string displayName, bool videoOpen, bool micOpen, string extData);
        void Hangup(int reason);
        void SendSpeakingRequest();
        void SendSpeakingEnd();
        SDKStatistics GetStatistics();
        void SubscribeRoster(List<string> uriList);
        void EnableNeedSpeakers(bool enable);

        // camera
        void StartCamera(SDKCameraOrdinal ordinal, bool a, bool b, int c);
        void StopCamera(SDKCameraOrdinal ordinal, bool a);
        void SetVideoMute(bool mute);
        void SetLocalPreviewFlipping(SDKCameraOrdinal ordinal, bool flipping);

        // audio
        void SetMicMute(bool mute);
        void SetSpeakerMute(bool mute);
        float GetCapturePeakMeter(SDKAudioEndPointOrdinal ordinal);
        float GetRenderPeakMeter();
        int GetMicEndPointVolume();
        void SetMicEndPointVolume(int volume);
        int GetSpeakerEndPointVolume();
        void SetSpeakerEndPointVolume(int volume);
        void EnableListenTest(SDKAudioEndPointOrdinal ordinal, bool enable);
        void StartAudioCapture();
        void StopAudioCapture();
        void StartAudioRenderer();
        void StopAudioRenderer();
        void StartPlayRing(string path, int loop);
        void StopPlayRing();

        // devices
        SDKMediaDevInfo[] GetDevList(SDKMediaDevType type);
        void ChooseDev(SDKMediaDevType type, SDKCameraOrdinal ordinal, string devId);
        SDKMonitorInfo[] GetMonitorList();
        void SelectMonitorToShare(string monitorName);
        SDKAppInfoManaged[] GetTopLevelAppList();
        bool SelectAppWindowToShare(IntPtr hwnd);

        // video elements
        FrameworkElement GetVideoElement(string videoSourceId);
        FrameworkElement GetVideoElement4Camera(SDKCameraOrdinal ordinal);
        FrameworkElement GetVideoElement4LocalDuplicate();
        FrameworkElement GetVideoElement4LocalDuplicatePreview();
        FrameworkElement GetVideoElement4MediaFile();
        void SetDuplicateRenderAlwaysShow(bool show);
        void EnableCustomLayout(bool enable);
        void SetCustomLayout(SDKCustomLayoutInfo info);

        // virtual background
        void SetVirtualBgMode(SDKVirtualBackgroundMode mode);
        void SetVirtualBgImg(string path);
        string GetUserVirBgBeautyFilterInfo(string userid);
        bool UpdateOrAddUserVirBgBeautyFilterInfo(string userid, string info);
        List<SDKUserUploadImgInfo> GetUserUploadVirBgImgs(string userid);
        bool AddVirBgImgInfo(string userid, string path, string guid);
        bool DelUserVirBgImgInfo(string userid, string guid);
        void SetVideoEffect(string effectType, int effectLevel);

        // sharing
        void EnableRegionalCapture(bool enable);
        void EnableFluentMode(bool enable);
        void StartContentSharing(bool containVoice, bool enableAnnotation);
        void StopContentSharing();
        void StartScreenCapture();
        void StopScreenCapture();
        void PauseScreenCapture();
        void UpdateRegionalCaptureArea(System.Drawing.Rectangle rect);
        void AppSharingIgnoreCoveredWindow(IntPtr hwnd, bool ignore);
        void SetNotIgnoreCaptureWnd(IntPtr hwnd);
        IntPtr GetAppTopmostWindow(IntPtr hwnd);

        // media file
        void MediaFilePrepare(string path, float volume);
        void MediaFileStart();
        void MediaFilePause();
        void MediaFileStop();
        void MediaFileRelease();
        void MediaFileSeek(long position);
        void MediaFileAdjustVolume(float volume);
        SDKMediaFileInfo GetMediaFileInfo(string path);
        void StartMediaFileSharing(string path, bool canAnnotation);
        void StopMediaFileSharing();

        // annotation
        void SetStartAnnotationWithClear(bool clear);
        void StartAnnotation(int callIndex);
        void StopAnnotation(int callIndex);
        void UpdateAnnotation(SDKAnnotationStateInfo info, bool isOpenBySelf);
        void ClearAnnotation();
        void NotifyAnnotationRecved(string cid);
        void StartAnnotationDrawing(string color, int width, List<Point> points, string cid);
        void ContinueAnnotationDrawing(List<Point> points, bool isComplete, string cid);

        // whiteboard
        void StartWhiteboard(int callIndex);
        void StopWhiteboard(int callIndex);
        void StartDrawing(string color, int width, List<Point> points);
        void ContinueDrawing(List<Point> points, bool isComplete);
        void ClearWhiteboard();

        // network test and route
        void GetRouteOptions();
        void NetTestStart(SDKClientParam param);
        void NetTestAllStart();
        void NetTestStop();
        void SetDefaultRouteOption();
        void SetRouteSelectedOption(string sitePath);

        // local recording
        void SetRecordingsFilePath(string path, string resPath);
        void StartLocalRecord(string biz, SDKLocalRecordType type, SDKLocalRecordMode mode, SDKVideoResolution resolution, bool a, SDKLocalRecordBusinessInfo info);
        void StopLocalRecord(string biz);
        void UpdateLocalRecordLayout(SDKRecordLayout layout);
    }
}
