/*
 * Wraps one INemoSDK instance behind a process-wide singleton and keeps the client-side state the
 * SDK calls depend on. That state includes mic, camera and speaker button states mirrored into
 * InfomationCollector, the device chosen per type, the latest roster and the video streams keyed
 * by participant id. Setup runs in a fixed order: InitNemo gets the SDK instance and starts it
 * with the callback dealer and a log folder, then Startup(appinfo, mode) applies config, picks
 * devices and restores saved video settings once. During a call, MakeCall, the roster and stream
 * updates and the layout helpers coordinate through MainPid, the content sender pid and the
 * all-see-one pid held in InfomationCollector. Many of the remaining members forward a single SDK
 * call and add a log line.
 */
using NemoSDK;
using log4net;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using Util = NemoVideoWindow.Util;
using System.IO;
using System.Windows.Input;
using System.Threading;
using System.Drawing;
using Newtonsoft.Json;

namespace NemoVideoWindow
{
    /// <summary>
    /// The constructor is private and the static Instance initializer creates the only object, so
    /// every caller shares one SDK handle and one copy of the mirrored device, roster and call
    /// state kept in the fields below.
    /// </summary>
    internal class NemoManager
    {

        /// <summary>
        /// Set to true at the end of the first Startup(appinfo, mode) call; while true, later
        /// Startup calls skip config, device selection and setting restore entirely.
        /// </summary>
        public bool DevHaveInited { get; set; }
        /// <summary>
        /// GetVideoElement returns the local camera element for pid 0 only while this flag is true
        /// and the video button is Open; it is not assigned anywhere in this class.
        /// </summary>
        public bool VideoFrameReady { get; set; }
        /// <summary>
        /// Raised by SetMicMute with the new status before the SDK null check and the call-state
        /// check, so listeners see the change even outside an acked call.
        /// </summary>
        public StateChangeHandler MicStateChangedEvent;
        public StateChangeHandler VideoStateChangedEvent;
        public StateChangeHandler SpeakerStateChangedEvent;
        
        /// <summary>
        /// Exposes the dealer created in the constructor; the same object is handed to the SDK in
        /// Startup(), so its events carry the SDK's login and call state callbacks.
        /// </summary>
        public NemoSDKCallbackDealer Callback
        {
            get
            {
                return m_NemoSDKCallbackDealer;
            }
        }
        
        /// <summary>
        /// Written by Login; ResetAllSeeOnePid only raises all-see-one toasts while this mode is
        /// below StartUpByPlugin, and the initial UnknownMode is compared the same way.
        /// </summary>
        public StartUpMode LoginMode { get; set; } = StartUpMode.UnknownMode;
        private NemoSDKCallbackDealer m_NemoSDKCallbackDealer;
        /// <summary>
        /// Null until InitNemo runs. Some methods check for null and log, while the simple
        /// pass-through methods call it directly and so require InitNemo first.
        /// </summary>
        private INemoSDK NemoSdk_inst;
        /// <summary>
        /// Replaced through UpdateCallConferenceInfo. SetVideoMute, SetMicMute and Hangup read its
        /// mode for the pipe message, so it must be set before those reach their pipe writes.
        /// </summary>
        private ConferenceInfo m_confinfo;
        private AppInfo m_appinfo;
        
        /// <summary>
        /// Latest roster stored by UpdateRosterInfo and cleared by ClearParam; name lookup, mute
        /// lookup, member type and all-see-one search all read it and fall back when it is null.
        /// </summary>
        private SDKRosterInfo m_curSDKRosterInfo;
        /// <summary>
        /// Keyed by participantId and rebuilt from scratch on every UpdateStreamInfo, so a pid
        /// missing from the latest stream list is no longer found here.
        /// </summary>
        private Dictionary<uint, SDKVideoStreamInfo> m_mapVideoStreamInfo = new Dictionary<uint, SDKVideoStreamInfo>();
        /// <summary>
        /// Last all-see-one pid reported by ResetAllSeeOnePid; it starts at MIN_INVALID_PID, which
        /// the class treats as no all-see-one member, and changes only when the resolved pid
        /// differs.
        /// </summary>
        private uint m_lastAllSeeOnePid = InfomationCollector.MIN_INVALID_PID;
        /// <summary>
        /// True after CheckAndSetVideoState has started the camera for at least one window;
        /// ChooseDev restarts the camera on a new device only while this is true.
        /// </summary>
        private bool isCameraStarted = false;
        /// <summary>
        /// Last mute value pushed to the SDK, or seeded by MakeCall; a LowLevel SetVideoMute
        /// returns early when the requested mute equals this value.
        /// </summary>
        private bool isVideoMute = false;
        /// <summary>
        /// Updated only by SelectMonitorToShare; initDev selects the first monitor through the SDK
        /// directly and leaves this value as it was.
        /// </summary>
        private string m_shareMonitorName = "";
        /// <summary>
        /// Whether audio capture was last requested on or off; StartMic compares against it so
        /// repeated requests with the same value do nothing.
        /// </summary>
        private bool currentMicStatus = false;
        private bool currentSpeakerStatus = false;
        private bool isMicMute = false;
        /// <summary>
        /// Background thread that logs device info once per Startup; a new one is created only when
        /// none exists or the previous one has finished.
        /// </summary>
        private Thread logDeviceInfoThread = null;
        /// <summary>
        /// Guids of windows that currently need the local camera. Adding an existing guid or
        /// removing an absent one has no effect, so the camera is started for the first window and
        /// stopped when the last one leaves.
        /// </summary>
        HashSet<string> m_currentUseVideoWindows = new HashSet<string>();
        /// <summary>
        /// Beauty and filter settings applied by initSetting; the default instance is replaced when
        /// a saved JSON record deserializes to a non-null object.
        /// </summary>
        private UserVirBgSettingInfo settingInfo = new UserVirBgSettingInfo();
        
        
        private NemoManager()
        {
            // The dealer is subscribed to GlobalControl handlers here, before the SDK exists;
            // MakeCall also invokes CallStateEvent directly to report synthetic disconnects
            // through the same handler.
            m_NemoSDKCallbackDealer = new VideoConfNemoSDKCallbackDealer();
            m_NemoSDKCallbackDealer.LoginStateEvent += GlobalControl.Instance.LoginState;
            m_NemoSDKCallbackDealer.CallStateEvent += GlobalControl.Instance.CallState;
        }
        
        public static NemoManager Instance { get; } = new NemoManager();
        
        public void InitNemo(bool debugMode = false)
        {
            // Only the first call creates and starts the SDK; later calls find NemoSdk_inst set
            // and return without logging.
            if (NemoSdk_inst == null)
            {
                LogHelper.Info("begin init nemo");
                NemoSdk_inst = NemoSDKFactory.GetSDKInstance();
                Startup();
                LogHelper.Info("end init nemo");
            }
        }

        /// <summary>
        /// After this, GetVideoElement, GetMemberName and IsLocalMicMute no longer find streams or
        /// roster entries and use their fallback paths until new roster and stream data arrive.
        /// </summary>
        public void ClearParam()
        {
            m_mapVideoStreamInfo.Clear();
            m_curSDKRosterInfo = null;
        }

        void SetupNemoSdkConfig()
        {
            try
            {
                // Without an instance there is nothing to configure, so the method returns before
                // reading the app config.
                if (NemoSdk_inst == null)
                {
                    return;
                }

                LogHelper.Info("begin setconfig");
                ConfigInfo cfg = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
                SDKConfig sdkConfig = new SDKConfig();
                // The Util enum values are cast straight to the SDK enum, so both enums must share
                // the same numeric values for the 720P caps to mean the same thing.
                sdkConfig.maxRecvVideoResolution = (SDKMaxVideoResolution)Util.SDKMaxVideoResolution.SDKMaxRecv720P;
                sdkConfig.maxSendVideoResolution = (SDKMaxVideoResolution)Util.SDKMaxVideoResolution.SDKMaxSend720P;
                sdkConfig.enableThumbVdieo360p = false;
                string domain = cfg == null ? "" : cfg.domain;
                // An empty domain or the literal "0" leaves loginServer unset, so the SDK keeps
                // its own server; any other value overrides it.
                if (!string.IsNullOrEmpty(domain) && "0" != domain)
                {
                    sdkConfig.loginServer = domain;
                    LogHelper.Info(string.Format("sdk server : {0}", sdkConfig.loginServer));
                }

                // The HTTP proxy is put into the same SDKConfig object, so it takes effect with
                // the single SetConfig call that follows.
                if (cfg != null && cfg.proxy != null)
                {
                    SDKProxy sdkProxy = new SDKProxy();
                    sdkProxy.hostAddress = cfg.proxy.httpProxy;
                    sdkProxy.port = cfg.proxy.httpPort;
                    sdkConfig.httpProxy = sdkProxy;
                    LogHelper.Info(string.Format("httpproxy address : {0}, port : {1}", sdkConfig.httpProxy.hostAddress, sdkConfig.httpProxy.port));
                }

                NemoSdk_inst.SetConfig(sdkConfig);

                // The SOCKS5 parameters are applied through a separate call after SetConfig,
                // taking the UDP host and port from the same proxy entry with empty user name and
                // password.
                if (cfg != null && cfg.proxy != null)
                {
                    LogHelper.Info(string.Format("socks proxy : {0}, {1}", cfg.proxy.udpProxy, cfg.proxy.udpPort));
                    NemoSdk_inst.SetSOCKS5ProxyParm(cfg.proxy.udpProxy, cfg.proxy.udpPort, "", "");
                }
                LogHelper.Info("end setconfig");
            }
            catch (Exception ex)
            {
                // Any failure while building or applying config is only logged, so
                // Startup(appinfo, mode) goes on to device setup regardless.
                LogHelper.Error(ex.ToString());
            }
        }

        public void CheckAndSetVideoState(string guid, bool open, bool focus = false)
        {
            LogHelper.Info(string.Format("current use video window open : {0}, opt win guid : {1}", open, guid));
            // Window guids are counted as a set. For example, opening windows A and B starts the
            // camera once, closing A keeps it running, and closing B stops it. Opening A twice
            // still needs only one close.
            if (open)
            {
                if (!m_currentUseVideoWindows.Contains(guid))
                {
                    m_currentUseVideoWindows.Add(guid);
                    if (!isCameraStarted)
                    {
                        NemoSdk_inst.StartCamera(SDKCameraOrdinal.SDKCameraOrdinalHD, false, false, 0);
                        LogHelper.Info("start camera");
                    }
                    // Set even when the camera was already running, so the flag follows the set
                    // becoming non-empty.
                    isCameraStarted = true;
                }
            }
            else
            {
                if (m_currentUseVideoWindows.Contains(guid))
                {
                    m_currentUseVideoWindows.Remove(guid);
                    // The camera stops only when no registered window still needs it; closing an
                    // unknown guid never stops it.
                    if (m_currentUseVideoWindows.Count <= 0)
                    {
                        isCameraStarted = false;
                        NemoSdk_inst.StopCamera(SDKCameraOrdinal.SDKCameraOrdinalHD, false);
                        LogHelper.Info("stop camera");
                    }
                }
            }
        }

        public void SetVideoMute(BtnStatus status, StateChangeLevel type = StateChangeLevel.LowLevel)
        {
            try
            {
                LogHelper.Info(string.Format("video status current:{0}, new:{1}, level:{2}", InfomationCollector.CurrentVideoStatus, status, type));
                // Once the button is Disabled (for example, no camera was found), only HighLevel
                // callers such as initDev, initSetting or ChooseDev can change it; LowLevel
                // requests are dropped here.
                if (InfomationCollector.CurrentVideoStatus == BtnStatus.Status_Disable && type != StateChangeLevel.HighLevel)
                {
                    return;
                }
                
                // The UI status and the event are updated before any SDK check, so the button
                // state follows the request even when no call is active or the SDK is absent.
                InfomationCollector.CurrentVideoStatus = status;
                
                if (VideoStateChangedEvent != null)
                {
                    VideoStateChangedEvent(status);
                }
                
                if (NemoSdk_inst == null)
                {
                    LogHelper.Error("m_NemoSdk null(uninitialized or destroyed)");
                    return;
                }

                // Both Close and Disable map to mute, so a disabled camera is sent as muted.
                bool mute = (status != BtnStatus.Status_Open);
                // Example: in an acked call with isVideoMute false, a LowLevel Close gives mute
                // true, which differs from isVideoMute, so the SDK is muted and the pipe is
                // notified. A second LowLevel Close finds mute equal to isVideoMute and returns.
                // HighLevel always reaches the SDK while acked.
                if (InfomationCollector.CallState != (int)SDKCallState.SDKCallAcked || (mute == isVideoMute && type == StateChangeLevel.LowLevel))
                {
                    return;
                }
                LogHelper.Info(string.Format("NemoSDK.SetVideoMute : {0}", mute));
                NemoSdk_inst.SetVideoMute(mute);
                isVideoMute = mute;

                BtnCommandParam param = new BtnCommandParam();
                param.btn = BtnType.videoBtn;
                param.btnStatus = status;
                // Reports the new video button status through the pipe, using the conference mode
                // from m_confinfo.
                GlobalControl.Instance.WriteToPipe(m_appinfo, (int)m_confinfo.mode, EmVideoConfPipeMsgType.type_onGetBtnStatus, param);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        public float GetCapturePeakMeter()
        {
            // Reads the capture peak from the communication endpoint, the same endpoint
            // EnableListenTest uses.
            return NemoSdk_inst.GetCapturePeakMeter(SDKAudioEndPointOrdinal.SDKAudioEndpointCommunication);
        }
        
        public int GetMicVolume()
        {
            return NemoSdk_inst.GetMicEndPointVolume();
        }

        public void SetMicVolume(int volume)
        {
            NemoSdk_inst.SetMicEndPointVolume(volume);
        }

        public void EnableListenTest(bool bEnable)
        {
            NemoSdk_inst.EnableListenTest(SDKAudioEndPointOrdinal.SDKAudioEndpointCommunication, bEnable);
        }
        
        public void StartMic(bool bStart)
        {
            // Repeated requests with the same value return here. The flag is updated before the
            // SDK null check, so a request made without an SDK instance is remembered and a later
            // identical request does nothing.
            if (currentMicStatus == bStart)
            {
                return;
            }
            LogHelper.Info(string.Format("StartAudioCapture : {0}", bStart));
            currentMicStatus = bStart;
            if (NemoSdk_inst != null)
            {
                if (bStart)
                {
                    NemoSdk_inst.StartAudioCapture();
                }
                else
                {
                    NemoSdk_inst.StopAudioCapture();
                }
            }
        }

        public void StartSpeaker(bool bStart)
        {
            // Same idempotent pattern as StartMic, applied to the audio renderer.
            if (currentSpeakerStatus == bStart)
            {
                return;
            }
            LogHelper.Info(string.Format("StartAudioRenderer : {0}", bStart));
            currentSpeakerStatus = bStart;
            if (NemoSdk_inst != null)
            {
                if (bStart)
                {
                    NemoSdk_inst.StartAudioRenderer();
                }
                else
                {
                    NemoSdk_inst.StopAudioRenderer();
                }
            }
        }

        public void SetMicMute(BtnStatus status, StateChangeLevel type = StateChangeLevel.LowLevel)
        {
            try
            {
                LogHelper.Info(string.Format("mic state current:{0}, new:{1}, level:{2}", InfomationCollector.CurrentMicStatus, status, type));
                // Mirrors SetVideoMute: Disabled sticks unless HighLevel, status and event are
                // updated first, and the SDK is reached only in an acked call when the mute value
                // changes or the level is HighLevel.
                if (InfomationCollector.CurrentMicStatus == BtnStatus.Status_Disable && type != StateChangeLevel.HighLevel)
                {
                    return;
                }

                InfomationCollector.CurrentMicStatus = status;
                
                if (MicStateChangedEvent != null)
                {
                    MicStateChangedEvent(status);
                }

                if (NemoSdk_inst == null)
                {
                    LogHelper.Error("m_NemoSdk null(uninitialized or destroyed)");
                    return;
                }

                bool mute = (status != BtnStatus.Status_Open);
                // Example: after MakeCall seeds isMicMute true, a LowLevel Open gives mute false,
                // which differs, so the SDK is unmuted and isMicMute becomes false.
                if (InfomationCollector.CallState != (int)SDKCallState.SDKCallAcked || (mute == isMicMute && type == StateChangeLevel.LowLevel))
                {
                    return;
                }
                LogHelper.Info(string.Format("NemoSDK.SetMicMute :{0}", mute));
                NemoSdk_inst.SetMicMute(mute);
                isMicMute = mute;

                BtnCommandParam param = new BtnCommandParam();
                param.btn = BtnType.micBtn;
                param.btnStatus = status;
                // Reports the new mic button status through the pipe with the current conference
                // mode, as SetVideoMute does for video.
                GlobalControl.Instance.WriteToPipe(m_appinfo, (int)m_confinfo.mode, EmVideoConfPipeMsgType.type_onGetBtnStatus, param);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        public float GetRenderPeakMeter()
        {
            return NemoSdk_inst.GetRenderPeakMeter();
        }
        
        public int GetSpeakerVolume()
        {
            return NemoSdk_inst.GetSpeakerEndPointVolume();
        }

        public void SetSpeakerVolume(int volume)
        {
            LogHelper.Info(string.Format("NemoSDK.SetSpeakerVolume volume:{0}", volume));
            NemoSdk_inst.SetSpeakerEndPointVolume(volume);
        }

        public void PlayRing(bool bPlay)
        {
            LogHelper.Info(string.Format("NemoSDK.PlayRing start:{0}", bPlay));
            if (bPlay)
            {
                // The ring file is looked up under the application base directory; int.MaxValue is
                // passed as the SDK's second argument.
                string ringpath = System.AppDomain.CurrentDomain.BaseDirectory;
                NemoSdk_inst.StartPlayRing(ringpath + "\\ring\\ring.wav", int.MaxValue);
            }
            else
            {
                NemoSdk_inst.StopPlayRing();
            }
        }

        public void SetSpeakerMute(BtnStatus status, bool devChanged = false)
        {
            try
            {
                // There is no level parameter here: devChanged bypasses both guards. Without it, a
                // Disabled speaker or a request equal to the current status returns early, so
                // Startup's SetSpeakerMute(Open) does nothing when initDev found no speaker.
                if (!devChanged && (InfomationCollector.CurrentSpeakerStatus == BtnStatus.Status_Disable || InfomationCollector.CurrentSpeakerStatus == status))
                {
                    return;
                }
                
                LogHelper.Info("SetSpeakerMute : " + status);

                InfomationCollector.CurrentSpeakerStatus = status;
                // Unlike mic and video, the SDK mute is applied regardless of call state, and the
                // event fires after the SDK call.
                NemoSdk_inst.SetSpeakerMute(status != BtnStatus.Status_Open);

                if (SpeakerStateChangedEvent != null)
                {
                    SpeakerStateChangedEvent(status); 
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        public void Startup(AppInfo appinfo, StartUpMode mode)
        {
            if (!DevHaveInited)
            {
                // m_appinfo must be stored first because SetupNemoSdkConfig, checkDev and
                // initSetting all read the per-app config through it.
                m_appinfo = appinfo;
                SetupNemoSdkConfig();
                // Device selection runs before initSetting, so a missing mic or camera is already
                // Disabled when the saved mute settings are applied at HighLevel.
                initDev();
                initSetting(mode, appinfo);
                SetSpeakerMute(BtnStatus.Status_Open, false);
                // Marked only after every step has run; an exception escaping these calls would
                // leave the flag false so a later Startup repeats the setup.
                DevHaveInited = true;

                // Only one logging thread runs at a time; the thread catches its own exceptions so
                // a failed device query does not affect Startup.
                if (logDeviceInfoThread == null || !logDeviceInfoThread.IsAlive)
                {
                    logDeviceInfoThread = new Thread(delegate ()
                    {
                        try
                        {
                            NemoUserDeviceInfo deviceInfo = CommonFunc.GetDeviceInfo();
                            LogHelper.Info(string.Format("log dev info : {0}", JsonConvert.SerializeObject(deviceInfo)));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Error(ex.ToString());
                        }
                    }
                        );
                    logDeviceInfoThread.Start();
                }
            }
        }

        public void initDev()
        {
            LogHelper.Info("init dev");
            // checkDev both tests for a device and selects it through ChooseDev, so each present
            // device is chosen as a side effect of this check.
            bool haveCameraDev = checkDev(SDKMediaDevType.SDKCamera);
            if (!haveCameraDev)
            {
                LogHelper.Warning(string.Format("can't find camera device"));
                // HighLevel is needed so the Disabled status is applied even if the current status
                // is already Disabled or the call is not acked.
                SetVideoMute(BtnStatus.Status_Disable, StateChangeLevel.HighLevel);
            }

            bool haveMicDev = checkDev(SDKMediaDevType.SDKMicphone);
            if (!haveMicDev)
            {
                LogHelper.Warning(string.Format("can't find mic device"));
                SetMicMute(BtnStatus.Status_Disable, StateChangeLevel.HighLevel);
            }
            else
            {
                // Capture starts only when a mic exists; with no mic the button is Disabled and
                // capture stays off.
                StartMic(true);
            }

            bool haveSpeakerDev = checkDev(SDKMediaDevType.SDKSpeakers);
            if (!haveSpeakerDev)
            {
                LogHelper.Warning(string.Format("can't find speaker device"));
                // Passing devChanged false means this call returns early if the speaker is already
                // Disabled.
                SetSpeakerMute(BtnStatus.Status_Disable, false);
            }
            else
            {
                StartSpeaker(true);
            }

            SDKMonitorInfo[] monitorList = NemoSdk_inst.GetMonitorList();
            // With one or more monitors, the first listed one is preselected for sharing through
            // the SDK; m_shareMonitorName is not updated by this path.
            if (monitorList.Length >0)
            {
                NemoSdk_inst.SelectMonitorToShare(monitorList[0].monitorName);
            }
        }

        /// <summary>
        /// 设置美颜效果
        /// </summary>
        void SetBeautyEffect(UserVirBgSettingInfo settingInfo)
        {
            // With beauty turned off, only BeautyNone at level 0 is sent; otherwise the three
            // stored levels are sent one by one, each cast to int.
            if (settingInfo.IsNoBeautyEffect)
            {
                NemoManager.Instance.SetVideoEffect(Util.BeautyEffectType.BeautyNone.ToString(), 0);
            }
            else
            {
                NemoManager.Instance.SetVideoEffect(Util.BeautyEffectType.Blush.ToString(), (int)settingInfo.BeautyBlushEffectValue);
                NemoManager.Instance.SetVideoEffect(Util.BeautyEffectType.Whiten.ToString(), (int)settingInfo.BeautyWhitenEffectValue);
                NemoManager.Instance.SetVideoEffect(Util.BeautyEffectType.Smooth.ToString(), (int)settingInfo.BeautySmoothEffectValue);
            }
        }

        /// <summary>
        /// 设置滤镜效果
        /// </summary>
        void SetFilterEffect(UserVirBgSettingInfo settingInfo)
        {
            if (Enum.IsDefined(typeof(Util.FilterEffectType), settingInfo.FilterMode))//从美颜滤镜保存的信息中获取滤镜类型
            {
                Util.FilterEffectType curFilterMode = (Util.FilterEffectType)settingInfo.FilterMode;
                // The filter level is looked up in FilterEffectValues using FilterMode itself as
                // the index, so the array must hold an entry for every defined filter mode.
                NemoManager.Instance.SetVideoEffect(curFilterMode.ToString(), settingInfo.FilterEffectValues[settingInfo.FilterMode]);
            }
        }

        void initSetting(StartUpMode mode, AppInfo appinfo)
        {
            // Saved beauty and filter info is loaded for every mode; TransDbValuesToEffectValue
            // converts the stored values before the object replaces the current settings.
            string beautyFilterInfo = CommonFunc.GetBeautyFilterInfo(m_appinfo);
            if (!string.IsNullOrEmpty(beautyFilterInfo))
            {
                UserVirBgSettingInfo loadedSettingInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<UserVirBgSettingInfo>(beautyFilterInfo);
                if (loadedSettingInfo != null)
                {
                    loadedSettingInfo.TransDbValuesToEffectValue();
                    settingInfo = loadedSettingInfo;
                }
            }

            // Modes below StartUpByPlugin restore the user's saved preferences; plugin and later
            // modes get fixed defaults instead.
            if (mode < StartUpMode.StartUpByPlugin)
            {
                InfomationCollector.ShowFloatingWindow = CommonFunc.GetNormalSetting(appinfo, Normal_Set.Type_Float);
                // When the saved mic setting is on, the current status is kept; otherwise Close is
                // forced. HighLevel means a Close here overrides a Disabled status set by initDev,
                // while keeping the current status leaves Disabled in place.
                SetMicMute(CommonFunc.GetNormalSetting(appinfo, Normal_Set.Type_Mic) ? InfomationCollector.CurrentMicStatus : BtnStatus.Status_Close, StateChangeLevel.HighLevel);
                // Same rule for video: the current status is kept when the saved setting is on,
                // Close is forced otherwise, applied at HighLevel.
                SetVideoMute(CommonFunc.GetNormalSetting(appinfo, Normal_Set.Type_Video) ? InfomationCollector.CurrentVideoStatus : BtnStatus.Status_Close, StateChangeLevel.HighLevel);
                
                SetLocalPreviewFlipping(CommonFunc.GetVideoMirrorMode(appinfo) == (int)MirrorModeType.MIRROR_MODE_FLIPPING);
                int virmode = CommonFunc.GetVideoVirtualMode(appinfo);
                // A custom image background is restored only if the saved image file still exists;
                // otherwise the mode falls back to no background and that fallback is saved to
                // config.
                if (virmode == (uint)SDKVirtualBackgroundMode.SDKCustomImgVirtual)
                {
                    string virpath = CommonFunc.GetVideoVirtualImgPath(appinfo);
                    if (File.Exists(virpath))
                    {
                        SetVirtualBgMode(SDKVirtualBackgroundMode.SDKCustomImgVirtual, true);
                        SetVirtualBgImg(virpath);
                    }
                    else
                    {
                        SetVirtualBgMode(SDKVirtualBackgroundMode.SDKNoVirtual, true);
                    }
                }
                else
                {
                    // Every other saved mode value is cast directly to the SDK enum and saved
                    // again.
                    SetVirtualBgMode((SDKVirtualBackgroundMode)virmode, true);
                }
                SetBeautyEffect(settingInfo);
                SetFilterEffect(settingInfo);

                //美颜关闭时
                if (settingInfo.BeautySmoothEffectValue == 0)
                {
                    // Runs after SetBeautyEffect, so when the stored smooth level is 0, Smooth is
                    // sent as 1, overriding any Smooth level sent just before.
                    NemoManager.Instance.SetVideoEffect(Util.BeautyEffectType.Smooth.ToString(), 1);
                }
            }
            else
            {
                InfomationCollector.ShowFloatingWindow = false;
                // Plugin-style startups force mic and video open at HighLevel, so even a Disabled
                // status becomes Open here.
                SetMicMute(BtnStatus.Status_Open, StateChangeLevel.HighLevel);
                SetVideoMute(BtnStatus.Status_Open, StateChangeLevel.HighLevel);
                // SetLocalPreviewFlipping always writes the mirror mode to config, so this reset
                // is saved, while the background reset below passes saveConfig false.
                SetLocalPreviewFlipping(false);
                SetVirtualBgMode(SDKVirtualBackgroundMode.SDKNoVirtual, false);
                NemoManager.Instance.SetVideoEffect(Util.BeautyEffectType.Blush.ToString(), 0);
                NemoManager.Instance.SetVideoEffect(Util.BeautyEffectType.Whiten.ToString(), 0);
                NemoManager.Instance.SetVideoEffect(Util.BeautyEffectType.Smooth.ToString(), 0);
                Util.FilterEffectType curFilterMode = (Util.FilterEffectType)settingInfo.FilterMode;
                // The filter level is zeroed for the saved FilterMode; if that value is not a
                // defined FilterEffectType, ToString yields its number as text.
                NemoManager.Instance.SetVideoEffect(curFilterMode.ToString(), 0);
            }
        }
        
        /// <summary>
        /// Cache of the last device list fetched per device type, filled by GetDevList and reused
        /// by ChooseDev's default lookup.
        /// </summary>
        Dictionary<SDKMediaDevType, SDKMediaDevInfo[]> DevType2Devs = new Dictionary<SDKMediaDevType, SDKMediaDevInfo[]>();

        public SDKMediaDevInfo[] GetDevList(SDKMediaDevType emType, bool haveChanged = false)
        {
            // Returns the cached list unless haveChanged asks for a refresh; checkDev always
            // refreshes, while ChooseDev reuses the cache.
            if (!haveChanged && DevType2Devs.ContainsKey(emType))
            {
                return DevType2Devs[emType];
            }
            if (NemoSdk_inst != null)
            {
                SDKMediaDevInfo[] devs = NemoSdk_inst.GetDevList(emType);
                LogHelper.Info("GetDevList :" + JsonConvert.SerializeObject(devs));
                DevType2Devs[emType] = devs;
                return devs;
            }
            // Null only when nothing is cached for the type and no SDK instance exists; callers
            // that iterate the result need the SDK initialized.
            return null;
        }

        public bool DevIsValid(SDKMediaDevInfo[] devs, string devId)
        {
            // Rejects a device only when an entry with the given id has "stereo" in its
            // lower-cased name. An unknown id or an empty list yields true.
            foreach (var dev in devs)
            {
                if (dev.devId == devId && dev.devName.ToLower().Contains("stereo"))
                {
                    LogHelper.Info(string.Format("device name : {0} is invalid", dev.devName));
                    return false;
                }
            }
            return true;
        }

        public string GetDefaultDevId(SDKMediaDevInfo[] devs)
        {
            // Returns the first device flagged as system default, or an empty string when none is
            // flagged.
            foreach (SDKMediaDevInfo dev in devs)
            {
                if (dev.audioDevInfo.isDefault)
                {
                    return dev.devId;
                }
            }
            return string.Empty;
        }

        public string GetDevNameByDevId(SDKMediaDevInfo[] devs, string devId)
        {
            // Returns the name of the first device with a matching id, or an empty string if no
            // device matches.
            foreach (SDKMediaDevInfo dev in devs)
            {
                if (dev.devId == devId)
                {
                    return dev.devName;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Device id last applied per type, including an empty id that disabled the device;
        /// ChooseDev uses it to skip repeated selections.
        /// </summary>
        Dictionary<SDKMediaDevType, string> devType2Devid = new Dictionary<SDKMediaDevType, string>();
        public void ChooseDev(string strDevId, bool isDefault, SDKMediaDevType devType)
        {
            try
            {
                LogHelper.Info(string.Format("choosedev devid : {0}, type : {1}, isdefault : {2}", strDevId, devType.ToString(), isDefault));

                // With isDefault, the given id is replaced by the currently flagged default from
                // the cached list; if no device is flagged, the given id is kept.
                if (isDefault)
                {
                    SDKMediaDevInfo[] devs = GetDevList(devType);
                    foreach (SDKMediaDevInfo dev in devs)
                    {
                        if (dev.audioDevInfo.isDefault)
                        {
                            strDevId = dev.devId;
                            LogHelper.Info(string.Format("reset default devid : {0}", strDevId));
                            break;
                        }
                    }
                }
                // The choice is saved before the same-device check, so the config follows the
                // isDefault flag even when the device itself does not change.
                CommonFunc.SetDefaultDeviceIdByType(m_appinfo, devType, strDevId, isDefault);

                // Re-choosing the current device only re-uploads device info; button status and
                // the SDK are left untouched.
                if (devType2Devid.ContainsKey(devType) && devType2Devid[devType] == strDevId)
                {
                    LogHelper.Info(string.Format("choosedev id is same as current id : {0}", strDevId));
                    GlobalControl.Instance.UploadDeviceInfo(devType);
                    return;
                }

                if (NemoSdk_inst != null)
                {
                    // An empty id skips the SDK call but is still recorded and, in the switch
                    // below, turns the matching button to Disabled.
                    if (!string.IsNullOrEmpty(strDevId))
                    {
                        LogHelper.Info(string.Format("choosedev devid : {0}, type : {1} begin", strDevId, devType.ToString()));
                        NemoSdk_inst.ChooseDev(devType, SDKCameraOrdinal.SDKCameraOrdinalHD, strDevId);
                        LogHelper.Info(string.Format("choosedev devid : {0}, type : {1} end", strDevId, devType.ToString()));
                    }
                    devType2Devid[devType] = strDevId;
                    switch (devType)
                    {
                        case SDKMediaDevType.SDKCamera:
                            {
                                BtnStatus curstatus = InfomationCollector.CurrentVideoStatus;
                                // Example: with status Close and a non-empty id, the status stays
                                // Close. With status Disable it becomes Open. An empty id always
                                // gives Disable. The result is applied at HighLevel so Disabled
                                // can be lifted.
                                if (strDevId.Length > 0)
                                {
                                    if (curstatus == BtnStatus.Status_Disable)
                                    {
                                        curstatus = BtnStatus.Status_Open;
                                    }
                                }
                                else
                                {
                                    curstatus = BtnStatus.Status_Disable;
                                }
                                SetVideoMute(curstatus, StateChangeLevel.HighLevel);

                                // When windows are using the camera and video is Open, the camera
                                // is started again so capture moves to the newly chosen device.
                                if (isCameraStarted && curstatus == BtnStatus.Status_Open)
                                {
                                    NemoSdk_inst.StartCamera(SDKCameraOrdinal.SDKCameraOrdinalHD, false, false, 0);
                                }
                                break;
                            }
                        case SDKMediaDevType.SDKMicphone:
                            {
                                BtnStatus curstatus = InfomationCollector.CurrentMicStatus;
                                // Same status rule as the camera case: a new device lifts Disable
                                // to Open, and no device sets Disable.
                                if (strDevId.Length > 0)
                                {
                                    if (curstatus == BtnStatus.Status_Disable)
                                    {
                                        curstatus = BtnStatus.Status_Open;
                                    }
                                }
                                else
                                {
                                    curstatus = BtnStatus.Status_Disable;
                                }
                                SetMicMute(curstatus, StateChangeLevel.HighLevel);
                                break;
                            }
                        case SDKMediaDevType.SDKSpeakers:
                            {
                                BtnStatus curstatus = InfomationCollector.CurrentSpeakerStatus;
                                if (strDevId.Length > 0)
                                {
                                    if (curstatus == BtnStatus.Status_Disable)
                                    {
                                        curstatus = BtnStatus.Status_Open;
                                    }
                                }
                                else
                                {
                                    curstatus = BtnStatus.Status_Disable;
                                }
                                // devChanged true bypasses SetSpeakerMute's guards, so the current
                                // mute state is reapplied through the SDK for the new device.
                                SetSpeakerMute(curstatus, true);
                                break;
                            }
                        default:
                            break;
                    }
                    // Device info is uploaded for every applied choice, whether or not the type
                    // matched a switch case.
                    GlobalControl.Instance.UploadDeviceInfo(devType);
                }
            }
            catch (Exception e)
            {
                LogHelper.Error("NemoSDK.ChooseDev [catch Exception] strJson:" + e.ToString());
            }
        }

        public bool checkDev(SDKMediaDevType devType)
        {
            
            LogHelper.Info(string.Format("NemoSDK.checkDev type:{0}", devType));
            try
            {
                // Forces a fresh device list, then compares it with the id and isDefault flag
                // saved in config to decide which device to choose.
                SDKMediaDevInfo[] infos = GetDevList(devType, true);
                string devId = "";
                bool isDefault = false;
                CommonFunc.GetDefaultDeviceIdFromConfig(m_appinfo, devType, ref devId, ref isDefault);
                LogHelper.Info(string.Format("log dev type : {0}, list : {1}, current : {2}, isdefault : {3}", devType, JsonConvert.SerializeObject(infos), devId, isDefault));
                bool devOk = false;
                if (infos != null && infos.Length > 0)
                {
                    string defaultDevId = "";
                    for (int i = 0; i < infos.Length; i++)
                    {
                        // Tracks the flagged default seen so far; the loop may break before
                        // reaching it, but it is only used when no match was found, and in that
                        // case the loop ran to the end.
                        if (infos[i].audioDevInfo != null && infos[i].audioDevInfo.isDefault)
                        {
                            defaultDevId = infos[i].devId;
                        }
                        // When config says to follow the system default, non-default entries are
                        // skipped and the first flagged default is chosen.
                        if (isDefault)
                        {
                            if (!infos[i].audioDevInfo.isDefault)
                            {
                                continue;
                            }
                            devId = infos[i].devId;
                            devOk = true;
                            break;
                        }

                        // Speaker entries whose names contain "stereo" are never matched by id.
                        if (devType == SDKMediaDevType.SDKSpeakers && infos[i].devName.ToLower().Contains("stereo"))
                        {
                            continue;
                        }

                        // Example: mic list [A (default), B] with saved id B and isDefault false
                        // gives a match on B and ChooseDev(B, false). With a saved id C, nothing
                        // matches, so A is chosen with isDefault true.
                        if (infos[i].devId == devId)
                        {
                            devOk = true;
                            break;
                        }
                    }

                    if (!devOk)
                    {
                        // Mics and speakers fall back to the system default and switch to
                        // default-following mode; cameras, or lists without a flagged default,
                        // fall back to the first listed device.
                        if (!string.IsNullOrEmpty(defaultDevId) && devType != SDKMediaDevType.SDKCamera)
                        {
                            LogHelper.Info(string.Format("device not found and reset defult dev : {0}", defaultDevId));
                            devId = defaultDevId;
                            isDefault = true;
                        }
                        else
                        {
                            devId = infos[0].devId;
                        }
                    }
                    ChooseDev(devId, isDefault, devType);
                    // True means a non-empty list was found and a device was chosen; an empty
                    // list, a null list or an exception returns false, which initDev treats as no
                    // device.
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
            return false;
        }

        //设置本地预览镜像
        public void SetLocalPreviewFlipping(bool flipping)
        {
            // The mirror mode is saved to config before it is applied, so initSetting restores it
            // on the next non-plugin Startup.
            LogHelper.Info(string.Format("NemoSDK.SetLocalPreviewFlipping flipping:{0}", flipping));
            CommonFunc.SetVideoMirrorMode(m_appinfo, flipping ? (int)MirrorModeType.MIRROR_MODE_FLIPPING : (int)MirrorModeType.MIRROR_MODE_NONE);
            NemoSdk_inst.SetLocalPreviewFlipping(SDKCameraOrdinal.SDKCameraOrdinalHD, flipping);
        }

        public void SetVirtualBgMode(SDKVirtualBackgroundMode mode, bool saveConfig = true)
        {
            LogHelper.Info(string.Format("NemoSDK.SetVirtualBgMode mode:{0}", mode));
            
            NemoSdk_inst.SetVirtualBgMode(mode);
            // Callers choose whether the mode is saved; initSetting's plugin reset passes false so
            // the user's saved mode stays intact.
            if (saveConfig)
            {
                CommonFunc.SetVideoVirtualMode(m_appinfo, (int)mode);
            }
        }

        public void SetVirtualBgImg(string path)
        {
            LogHelper.Info(string.Format("NemoSDK.SetVirtualBgImg mode:{0}", path));
            // The image path is always saved after it is applied, unlike the mode, which is saved
            // only on request.
            NemoSdk_inst.SetVirtualBgImg(path);
            CommonFunc.SetVideoVirtualImgPath(m_appinfo, path);
        }

        public string GetUserVirBgBeautyFilterInfo(string userid)
        {
            // Returns the SDK's stored string for the user unchanged; initSetting reads its own
            // copy of this kind of data through CommonFunc rather than through this method.
            string info = NemoSdk_inst.GetUserVirBgBeautyFilterInfo(userid);
            LogHelper.Info(string.Format("NemoSDK.GetUserVirBgBeautyFilterInfo userid:{0}, info:{1}", userid, info));
            return info;
        }

        public bool UpdateOrAddUserVirBgBeautyFilterInfo(string userid, string info)
        {
            LogHelper.Info(string.Format("NemoSDK.UpdateOrAddUserVirBgBeautyFilterInfo userid:{0}, info:{1}", userid, info));
            return NemoSdk_inst.UpdateOrAddUserVirBgBeautyFilterInfo(userid, info);
        }

        public void SetVideoEffect(string effectType, int effectLevel)
        {
            LogHelper.Info(string.Format("NemoSDK.SetVideoEffect type:{0}, level:{1}", effectType, effectLevel));
            NemoSdk_inst.SetVideoEffect(effectType, effectLevel);
        }

        public List<NemoSDK.SDKUserUploadImgInfo> GetUserUploadVirBgImgs(string userid)
        {
            LogHelper.Info(string.Format("NemoSDK.GetUserUploadVirBgImgs userid:{0}", userid));
            // Lists and changes the user's uploaded background images through the SDK, keyed by
            // user id and image guid.
            return NemoSdk_inst.GetUserUploadVirBgImgs(userid);
        }

        public bool AddVirBgImgInfo(string userid, string imgPath, string imgGuid)
        {
            LogHelper.Info(string.Format("NemoSDK.AddVirBgImgInfo userid:{0}, imgpath:{1}, imgguid:{2}", userid, imgPath, imgGuid));
            return NemoSdk_inst.AddVirBgImgInfo(userid, imgPath, imgGuid);
        }

        public bool DelUserVirBgImgInfo(string userid, string imgGuid)
        {
            LogHelper.Info(string.Format("NemoSDK.DelUserVirBgImgInfo userid:{0}, imgguid:{1}", userid, imgGuid));
            return NemoSdk_inst.DelUserVirBgImgInfo(userid, imgGuid);
        }

        /// <summary>
        /// Cached local duplicate elements; they are created once and handed out again on later
        /// calls until a disabled or closed video status clears them.
        /// </summary>
        FrameworkElement _localPreviewElement = null;
        FrameworkElement _localDuplicateElement = null;
        
        public FrameworkElement GetVideoElement4LocalDuplicatePreview(Border parent)
        {
            // A Disabled camera clears the cached element, so the SDK is asked for a fresh one
            // once video is usable again; a Close status still returns the element.
            if (InfomationCollector.CurrentVideoStatus == BtnStatus.Status_Disable)
            {
                _localPreviewElement = null;
                return null;
            }

            if (_localPreviewElement == null)
            {
                // Always-show is enabled before the element is first requested; Shutdown turns it
                // off again.
                NemoSdk_inst.SetDuplicateRenderAlwaysShow(true);
                _localPreviewElement = NemoSdk_inst.GetVideoElement4LocalDuplicatePreview();
            }
            // The shared element is detached from its current parent and placed into the given
            // border, so only one border shows it at a time.
            CommonFunc.SetParentNull(_localPreviewElement, parent);

            return _localPreviewElement;
        }

        public FrameworkElement GetVideoElement4LocalDuplicate(Border parent)
        {
            // Unlike the preview variant, both Disable and Close drop the cached element and
            // return null.
            if (InfomationCollector.CurrentVideoStatus == BtnStatus.Status_Disable || InfomationCollector.CurrentVideoStatus == BtnStatus.Status_Close)
            {
                _localDuplicateElement = null;
                return null;
            }

            if (_localDuplicateElement == null)
            {
                NemoSdk_inst.SetDuplicateRenderAlwaysShow(true);
                _localDuplicateElement = NemoSdk_inst.GetVideoElement4LocalDuplicate();
            }
            CommonFunc.SetParentNull(_localDuplicateElement, parent);
            
            return _localDuplicateElement;
        }

        public void SetCustomLayout()
        {
            // This overload only switches custom layout on; the overload taking
            // SDKCustomLayoutInfo sends the layout itself.
            NemoSdk_inst.EnableCustomLayout(true);
        }

        public FrameworkElement GetVideoElement(uint pid, Border border)
        {
            FrameworkElement element = null;
            // Pid 0 is the local participant and gets the camera element only while frames are
            // ready and video is Open; other pids need a stream whose state is
            // SDKVideoMemberStart.
            if (pid == 0 && VideoFrameReady && InfomationCollector.CurrentVideoStatus == BtnStatus.Status_Open)
            {
                element = NemoSdk_inst.GetVideoElement4Camera(SDKCameraOrdinal.SDKCameraOrdinalHD);
                LogHelper.Info(string.Format("get local video {0}", element));
            }
            else if (m_mapVideoStreamInfo.ContainsKey(pid))
            {
                SDKVideoStreamInfo streaminfo = m_mapVideoStreamInfo[pid];
                if (streaminfo != null && streaminfo.videoState == SDKVideoState.SDKVideoMemberStart)
                {
                    element = NemoSdk_inst.GetVideoElement(streaminfo.videoSourceId);
                }
                LogHelper.Info(string.Format("get video {0}", element));
            }
            // The element may be null here when no branch produced one; it is still passed to
            // SetParentNull with the border.
            CommonFunc.SetParentNull(element, border);
            return element;
        }

        public SDKVideoStreamInfo GetVideoStreamByPid(uint pid)
        {
            // Returns null for pids absent from the latest stream list.
            if (m_mapVideoStreamInfo!= null && m_mapVideoStreamInfo.ContainsKey(pid))
            {
                return m_mapVideoStreamInfo[pid];
            }
            return null;
        }

        public SDKMonitorInfo[] GetMonitorList()
        {
            return NemoSdk_inst.GetMonitorList();
        }

        public SDKAppInfoManaged[] GetAppList()
        {
            return NemoSdk_inst.GetTopLevelAppList();
        }

        public void SelectMonitorToShare(string monitor)
        {
            LogHelper.Info(string.Format("select monitor to share : {0}", monitor));
            NemoSdk_inst.SelectMonitorToShare(monitor);
            // The name is stored after the SDK call so GetShareMonitorName reports the last
            // monitor chosen here.
            m_shareMonitorName = monitor;
        }

        public void UpdateRegionalCaptureArea(Rectangle rect)
        {
            LogHelper.Info(string.Format("UpdateRegionalCaptureArea x: {0}, y: {1}, width: {2}, height: {3}", rect.X, rect.Y, rect.Width, rect.Height));
            NemoSdk_inst.UpdateRegionalCaptureArea(rect);
        }

        public void PauseScreenCapture()
        {
            LogHelper.Info("PauseScreenCapture");
            NemoSdk_inst.PauseScreenCapture();
        }

        public string GetShareMonitorName()
        {
            return m_shareMonitorName;
        }

        public bool SelectAppWindowToShare(IntPtr hwnd)
        {
            // The window handle is stored globally before sharing is attempted, so it stays set
            // even when the SDK returns false.
            InfomationCollector.G_SharingAppHwnd = hwnd;
            bool result = NemoSdk_inst.SelectAppWindowToShare(hwnd);
            LogHelper.Info(string.Format("SelectAppWindowToShare : {0}, result : {1}", hwnd, result));
            return result;
        }

        public void MediaFileAdjustVolume(float volume)
        {
            LogHelper.Info(string.Format("MediaFileAdjustVolume volume : {0}", volume));
            NemoSdk_inst.MediaFileAdjustVolume(volume);
        }

        public void MediaFileRelease()
        {
            LogHelper.Info("MediaFileRelease");
            NemoSdk_inst.MediaFileRelease();
        }

        public void MediaFileStart()
        {
            LogHelper.Info("MediaFileStart");
            NemoSdk_inst.MediaFileStart();
        }

        public void MediaFilePause()
        {
            LogHelper.Info("MediaFilePause");
            NemoSdk_inst.MediaFilePause();
        }

        public void MediaFileStop()
        {
            LogHelper.Info("MediaFileStop");
            NemoSdk_inst.MediaFileStop();
        }

        public void MediaFileSeek(long seek)
        {
            LogHelper.Info(string.Format("MediaFileSeek seek : {0}", seek));
            NemoSdk_inst.MediaFileSeek(seek);
        }

        public SDKMediaFileInfo GetMediaFileInfo(string path)
        {
            LogHelper.Info(string.Format("GetMediaFileInfo path : {0}", path));
            SDKMediaFileInfo info = NemoSdk_inst.GetMediaFileInfo(path);
            // The returned info is serialized only for the log; the same object is returned to the
            // caller.
            LogHelper.Info(string.Format("GetMediaFileInfo info : {0}", JsonConvert.SerializeObject(info)));
            return info;
        }

        public void MediaFilePrepare(string path, float volume)
        {
            LogHelper.Info(string.Format("MediaFilePrepare path : {0}, volume : {1}", path, volume));
            NemoSdk_inst.MediaFilePrepare(path, volume);
        }

        public void StartMediaFileSharing(string path, bool canAnnotation = false)
        {
            LogHelper.Info(string.Format("StartMediaFileSharing path : {0}, anotation : {1}", path, canAnnotation));
            NemoSdk_inst.StartMediaFileSharing(path, canAnnotation);
        }

        public void StopMediaFileSharing()
        {
            LogHelper.Info("StopMediaFileSharing");
            NemoSdk_inst.StopMediaFileSharing();
        }

        public FrameworkElement GetVideoElement4MediaFile()
        {
            return NemoSdk_inst.GetVideoElement4MediaFile();
        }

        public void SetCustomLayout(SDKCustomLayoutInfo info)
        {
            NemoSdk_inst.SetCustomLayout(info);
        }

        public void SubscribeRoster(List<string> devList)
        {
            NemoSdk_inst.SubscribeRoster(devList);

        }

        public void SendSpeakingEnd()
        {
            NemoSdk_inst.SendSpeakingEnd();
        }

        public void SendSpeakingRequest()
        {
            NemoSdk_inst.SendSpeakingRequest();
        }

        public void startShareContent(bool containVoice, bool shareRegional, bool enableAnnotation)
        {
            try
            {
                LogHelper.Info(string.Format("start share content containVoice : {0}, share regional : {1}, enable annotation : {2}", containVoice, shareRegional, enableAnnotation));
                // Regional capture and fluent mode are configured before sharing starts, so they
                // apply from the first shared frame; failures are logged only.
                NemoSdk_inst.EnableRegionalCapture(shareRegional);
                NemoSdk_inst.EnableFluentMode(true);
                NemoSdk_inst.StartContentSharing(containVoice, enableAnnotation);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        public void StopShareContent()
        {
            LogHelper.Info("stop share content");
            // An active annotation is stopped before content sharing stops.
            if (InfomationCollector.G_InAnnotation)
            {
                StopAnnotation();
            }

            NemoSdk_inst.StopContentSharing();
        }

        public void StartScreenCapture(bool start)
        {
            LogHelper.Info(string.Format("NemoSDK.StartScreenCapture start:{0}", start));

            if (start)
            {
                NemoSdk_inst.StartScreenCapture();
            }
            else
            {
                NemoSdk_inst.StopScreenCapture();
            }
        }

        public void SetStartAnnotationWithClear(bool clear)
        {
            LogHelper.Info(string.Format("SetStartAnnotationWithClear {0}", clear));
            
            // The clear flag is handed to the SDK first, then StartAnnotation runs and still
            // honours its own once-only guard.
            NemoSdk_inst.SetStartAnnotationWithClear(clear);

            StartAnnotation();
        }

        public void StartAnnotation()
        {
            // G_BeginAnnotation makes repeated starts a no-op until StopAnnotation resets it; both
            // calls use the current CallIndex.
            if (!InfomationCollector.G_BeginAnnotation)
            {
                LogHelper.Info(string.Format("StartAnnotation {0}", InfomationCollector.CallIndex));
                InfomationCollector.G_BeginAnnotation = true;
                NemoSdk_inst.StartAnnotation(InfomationCollector.CallIndex);
            }
        }

        public void UpdateAnnotation(SDKAnnotationStateInfo annotationStateInfo, bool isOpenBySelf)
        {
            LogHelper.Info(string.Format("UpdateAnnotation"));
            NemoSdk_inst.UpdateAnnotation(annotationStateInfo, isOpenBySelf);
        }

        public void StopAnnotation()
        {
            LogHelper.Info(string.Format("StopAnnotation {0}", InfomationCollector.CallIndex));
            // The flag is reset unconditionally, even if no annotation had been started.
            InfomationCollector.G_BeginAnnotation = false;
            NemoSdk_inst.StopAnnotation(InfomationCollector.CallIndex);
        }

        public void ClearAnnotation()
        {
            LogHelper.Info(string.Format("ClearAnnotation"));
            NemoSdk_inst.ClearAnnotation();
        }

        public void NotifyAnnotationRecved(string cid)
        {
            LogHelper.Info(string.Format("NotifyAnnotationRecved {0}", cid));
            NemoSdk_inst.NotifyAnnotationRecved(cid);
        }

        public void StartAnnotationDrawing(string color, int width, List<System.Windows.Point> pointList, string cid)
        {
            LogHelper.Info(string.Format("StartAnnotationDrawing color : {0}, width : {1}, cid : {2}", color, width, cid));
            NemoSdk_inst.StartAnnotationDrawing(color, width, pointList, cid);
        }

        public void ContinueAnnotationDrawing(List<System.Windows.Point> pointList, bool isComplete, string cid)
        {
            LogHelper.Info(string.Format("ContinueAnnotationDrawing cid : {0}, isComplete : {1}", cid, isComplete));
            NemoSdk_inst.ContinueAnnotationDrawing(pointList, isComplete, cid);
        }

        public void AppSharingIgnoreCoveredWindow(IntPtr hCoverdWnd, bool bIgnore)
        {
            LogHelper.Info(string.Format("AppSharingIgnoreCoveredWindow {0}, {1}", hCoverdWnd, bIgnore));
            NemoSdk_inst.AppSharingIgnoreCoveredWindow(hCoverdWnd, bIgnore);
        }

        public void SetNotIgnoreCaptureWnd(IntPtr hwnd)
        {
            LogHelper.Info(string.Format("SetNotIgnoreCaptureWnd {0}", hwnd));
            NemoSdk_inst.SetNotIgnoreCaptureWnd(hwnd);
        }

        public IntPtr GetAppTopmostWindow(IntPtr hwnd)
        {
            IntPtr result = NemoSdk_inst.GetAppTopmostWindow(hwnd);
            LogHelper.Info(string.Format("GetAppTopmostWindow {0}, result : {1}", hwnd, result));
            return result;
        }

        public void startShareWhiteboard()
        {
            try
            {
                LogHelper.Info("start share whiteboard");
                // Whiteboard start and stop are both tied to the current CallIndex; start errors
                // are logged only.
                NemoSdk_inst.StartWhiteboard(InfomationCollector.CallIndex);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        public void ContinueDrawing(List<System.Windows.Point> pointList, bool isComplete)
        {
            NemoSdk_inst.ContinueDrawing(pointList, isComplete);
        }

        public void StartDrawing(string color, int width, List<System.Windows.Point> pointList)
        {
            NemoSdk_inst.StartDrawing(color, width, pointList);
        }

        public void ClearWhiteboard()
        {
            NemoSdk_inst.ClearWhiteboard();
        }

        public void StopShareWhiteboard()
        {
            NemoSdk_inst.StopWhiteboard(InfomationCollector.CallIndex);
        }
        
        public void Startup()
        {
            if (NemoSdk_inst != null)
            {
                // The log folder is built under ApplicationData plus the app's internal folder
                // name and "videoCrash". Any failure while building or creating it falls back to
                // the current directory ".".
                string logpath = ".";
                try
                {
                    string appdataInternalPathName = CommonFunc.GetAppdataInternalPathName();
                    logpath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    logpath += string.Format("\\{0}\\videoCrash\\", appdataInternalPathName);
                    if (!Directory.Exists(logpath))
                    {
                        Directory.CreateDirectory(logpath);
                    }
                }
                catch (Exception ex)
                {
                    logpath = ".";
                    LogHelper.Error(ex.ToString());
                }
                LogHelper.Info("begin nemo startup");
                // The SDK is started on the WPF application dispatcher with the shared callback
                // dealer, so the dealer's events are wired from this point on.
                bool result = NemoSdk_inst.Startup(Application.Current.Dispatcher, m_NemoSDKCallbackDealer, logpath, 20, false, false);
                LogHelper.Info(string.Format("end nemo startup retsult : {0}", result));

                // If startup fails, the crash handler and background colour are never set.
                if (!result)
                {
                    LogHelper.Error("Startup error");
                    return;
                }
                // The crash folder is built the same way as the log folder and resolves to the
                // same directory, again with "." as the fallback.
                string crashpath = ".";
                try
                {
                    string appdataInternalPathName = CommonFunc.GetAppdataInternalPathName();
                    crashpath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    crashpath += string.Format("\\{0}\\videoCrash\\", appdataInternalPathName);
                    if (!Directory.Exists(crashpath))
                    {
                        Directory.CreateDirectory(crashpath);
                    }
                }
                catch (Exception ex)
                {
                    crashpath = ".";
                    LogHelper.Error(ex.ToString());
                }
                NemoSdk_inst.SetupCrashHandler(crashpath);
                NemoSdk_inst.SetVideoBkColor(0, 0, 0);
            }
            else
            {
                LogHelper.Error("m_NemoSdk null(uninitialized or destroyed)");
            }
        }

        public void Shutdown()
        {
            LogHelper.Info("NemoSDK.Shutdown begin");
            try
            {
                if (NemoSdk_inst != null)
                {
                    // Always-show for duplicate rendering is turned off before the SDK shuts down.
                    // NemoSdk_inst stays assigned afterwards, so a later InitNemo call does
                    // nothing.
                    NemoSdk_inst.SetDuplicateRenderAlwaysShow(false);
                    NemoSdk_inst.Shutdown();
                }
                else
                {
                    LogHelper.Error("m_NemoSdk null(uninitialized or destroyed)");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
            LogHelper.Info("NemoSDK.Shutdown end");
        }

        public AppInfo GetNemoAppinfo()
        {
            return m_appinfo;
        }

        public void Login(AppInfo appinfo, loginParam param, StartUpMode mode)       
        {
            LogHelper.Info("NemoSDK.Login:" + JsonConvert.SerializeObject(param));
            if (NemoSdk_inst != null)
            {
                // The app info and mode are stored before validation, so they remain set even when
                // the parameters are rejected.
                m_appinfo = appinfo;
                LoginMode = mode;
                string extId = param.extID;
                string displayName = param.displayName;

                ConfigInfo cfg = GlobalControl.Instance.GetConfigInfoByAppinfo(appinfo);
                if (cfg != null)
                {
                    // Writing these values into the shared config lets GetMemberName, MakeCall's
                    // nickname fallback and StartLocalRecord read the login identity later.
                    cfg.displayName = displayName;
                    cfg.extUserId = param.extUserId;
                }

                // If any of the three identifiers is empty, an error is shown and the conference
                // is exited asynchronously on the UI dispatcher; no login is attempted.
                if (string.IsNullOrEmpty(extId) || string.IsNullOrEmpty(param.extUserId) || string.IsNullOrEmpty(displayName))
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        GlobalControl.Instance.ShowMsg(CommonFunc.GetLanguageText("ParamError"));
                        GlobalControl.Instance.exitConference(appinfo, mode, "login error");
                        return;
                    }));
                }
                else
                {
                    // Pid 0 always denotes the local participant, so it is mapped to the user's
                    // extUserId in both lookup tables before login.
                    InfomationCollector.G_Pid2Uniqid[0] = param.extUserId;
                    InfomationCollector.G_Uniqid2Pid[param.extUserId] = 0;
                    NemoSdk_inst.LoginExternalAccount(extId, param.extUserId, displayName);
                }
            }
            else
            {
                LogHelper.Error("m_NemoSdk null(uninitialized or destroyed)");
            }
        }

        public void Logout()
        {
            LogHelper.Info("NemoSDK.Logout");
            try
            {
                if (NemoSdk_inst != null)
                {
                    NemoSdk_inst.Logout();
                }
                else
                {
                    LogHelper.Error("m_NemoSdk null(uninitialized or destroyed)");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        public ConferenceInfo GetCallConferenceInfo()
        {
            return m_confinfo;
        }

        public void UpdateCallConferenceInfo(ConferenceInfo info)
        {
            // Both the stored and the new info must be non-null for mode carry-over. Example: with
            // stored mode StartUpByChat and a new info whose mode is UnknownMode or above
            // StartUpByUrlStart, the new object's mode is overwritten with StartUpByChat before it
            // replaces the stored one.
            if (m_confinfo != null && info != null)
            {
                if (info.mode == StartUpMode.UnknownMode || info.mode > StartUpMode.StartUpByUrlStart)
                {
                    info.mode = m_confinfo.mode;
                }
            }
            m_confinfo = info;
        }

        public void MakeCall(string pwd)
        {
            // Reuses the stored app and conference info with the new password; without stored
            // conference info nothing happens.
            if (m_confinfo != null)
            {
                m_confinfo.conferencePwd = pwd;
                MakeCall(null, null);
            }
        }
        
        public void MakeCall(AppInfo appinfo, ConferenceInfo info)
        {
            try
            {
                // A call that is connecting or already acked is not dialled again.
                if (InfomationCollector.CallState == (int)SDKCallState.SDKCallConnecting || InfomationCollector.CallState == (int)SDKCallState.SDKCallAcked)
                {
                    LogHelper.Info("Is in Calling do not call again : " + InfomationCollector.CallState);
                    return;
                }

                if (NemoSdk_inst != null)
                {
                    if (appinfo != null)
                    {
                        m_appinfo = appinfo;
                    }
                    if (info != null)
                    {
                        UpdateCallConferenceInfo(info);
                    }
                    // Without conference info, a disconnected state with reason "conference is
                    // null" is sent through the dealer's CallStateEvent, so the normal call-state
                    // handling runs.
                    if (m_confinfo == null)
                    {
                        SDKCallStateInfo sdkinfo = new SDKCallStateInfo();
                        sdkinfo.callState = SDKCallState.SDKCallDisconnected;
                        sdkinfo.disconnectReason = "conference is null";
                        m_NemoSDKCallbackDealer.CallStateEvent(sdkinfo);
                        return;
                    }
                    string num = m_confinfo.conferenceNum;
                    // For other meetings the number becomes the title, and startTime becomes Unix
                    // seconds: the epoch converted to local time is subtracted from the local now.
                    // StartLocalRecord later multiplies this by 1000.
                    if (!m_confinfo.isRalvozoMeeting)
                    {
                        m_confinfo.conferenceTitle = num;
                        DateTime dt = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
                        TimeSpan tempSpan = DateTime.Now - dt;
                        m_confinfo.startTime = Convert.ToInt64(tempSpan.TotalSeconds);
                    }


                    // Call start states come from the current buttons; chat-started meetings of
                    // the isRalvozoMeeting kind may replace both with the states from their
                    // invite.
                    BtnStatus micStatus = InfomationCollector.CurrentMicStatus;
                    BtnStatus videoStatus = InfomationCollector.CurrentVideoStatus;

                    if (m_confinfo.isRalvozoMeeting)
                    {
                        if (m_confinfo.mode == StartUpMode.StartUpByChat)
                        {
                            LogHelper.Info(string.Format("apply invite mic : {0} and video : {1} ", micStatus, videoStatus));
                            GlobalControl.Instance.GetInviteMicAndVideoStatus(m_appinfo, m_confinfo.conferenceid, ref micStatus, ref videoStatus);
                        }
                    }
                    // Voice conferences, and one-to-one calls where the user expects not to watch
                    // video, always start with video closed.
                    if (m_confinfo.IsVoice() || (GlobalControl.Instance.MyExpectVideo == (int)MemberExopectVideo.MEEV_DoNotWatchVideo
                            && m_confinfo.type == ConferenceType.One2One))
                    {
                        LogHelper.Info("just audio mode");
                        videoStatus = BtnStatus.Status_Close;
                    }

                    ConfigInfo cfg = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);

                    LogHelper.Info(string.Format("NemoSDK.MakeCall number : {0}, micstatus : {1}, videostatus : {2}", num, micStatus, videoStatus));

                    string nickname = "";
                    if (cfg != null)
                    {
                        // The nickname prefers displayNickname, falls back to displayName, and
                        // stays empty when there is no config.
                        nickname = cfg.displayNickname;
                        if (string.IsNullOrEmpty(nickname))
                        {//兼容之前版本显示名称
                            nickname = cfg.displayName;
                        }
                    }

                    // The call starts with these mute states: later SetMicMute/SetVideoMute compare with them.
                    isMicMute = micStatus != BtnStatus.Status_Open;
                    isVideoMute = videoStatus != BtnStatus.Status_Open;
                    // Mic and video are sent as open only when their status is Open, which matches
                    // the mute seeds set just above.
                    NemoSdk_inst.MakeCall(num, m_confinfo.conferencePwd
                        , SDKCallMode.SDKMakeCall
                        , nickname
                        , videoStatus == BtnStatus.Status_Open
                        , micStatus == BtnStatus.Status_Open
                        , "");
                }
                else
                {
                    LogHelper.Error("m_NemoSdk null(uninitialized or destroyed)");
                }
            }
            catch (Exception ex)
            {
                // Any exception while dialling is reported as a disconnect with reason "call
                // exception" through the same event path as the null-conference case.
                SDKCallStateInfo sdkinfo = new SDKCallStateInfo();
                sdkinfo.callState = SDKCallState.SDKCallDisconnected;
                sdkinfo.disconnectReason = "call exception";
                m_NemoSDKCallbackDealer.CallStateEvent(sdkinfo);
                LogHelper.Error(ex.ToString());
            }
        }

        public void Hangup()
        {
            try
            {
                LogHelper.Info("NemoSDK.Hangup");
                if (NemoSdk_inst != null)
                {
                    LogHelper.Info("NemoSDK.Hangup in");
                    // The SDK hangs up with a fixed bye code, and then the pipe is told about the
                    // hangup using the stored conference mode.
                    NemoSdk_inst.Hangup((int)Util.EmVideoConfByeCode.Referuscallclear);
                    LogHelper.Info("NemoSDK.Hangup out");
                    GlobalControl.Instance.WriteToPipe(m_appinfo, (int)m_confinfo.mode, EmVideoConfPipeMsgType.type_onHangup, null);
                }
                else
                {
                    LogHelper.Error("m_NemoSdk null(uninitialized or destroyed)");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        public SDKStatistics GetStatistics()
        {
            try
            {
                // Statistics are returned only while the network is reported OK, the SDK exists
                // and the call is acked; every other case, including an exception, gives null.
                if (!InfomationCollector.IsNetworkOk)
                {
                    return null;
                }
                if (NemoSdk_inst != null && InfomationCollector.CallState == (int)SDKCallState.SDKCallAcked)
                {
                    return NemoSdk_inst.GetStatistics();
                }
                return null;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
            return null;
        }
       
        public void GetRouteOptions()
        {
            LogHelper.Info("GetRouteOptions");
            NemoSdk_inst.GetRouteOptions();
        }

        public void NetTestStart(SDKClientParam clientParam)
        {
            LogHelper.Info("NetTestStart");
            NemoSdk_inst.NetTestStart(clientParam);
        }

        public void NetTestAllStart()
        {
            LogHelper.Info("NetTestAllStart");
            NemoSdk_inst.NetTestAllStart();
        }

        public void NetTestStop()
        {
            LogHelper.Info("NetTestStop");
            NemoSdk_inst.NetTestStop();
        }

        public void SetRouteOption(string sitePath)
        {
            LogHelper.Info(string.Format("SetRouteOption : {0}", sitePath));
            // An empty site path restores the default route instead of selecting a named one.
            if (string.IsNullOrEmpty(sitePath))
            {
                NemoSdk_inst.SetDefaultRouteOption();
                return;
            }

            NemoSdk_inst.SetRouteSelectedOption(sitePath);
        }

        public void UpdateRosterInfo(SDKRosterInfo sdkRosterInfo)
        {
            LogHelper.Info("OnRosterInfo:" + JsonConvert.SerializeObject(sdkRosterInfo));
            // The roster is stored first so that the name lookups and the all-see-one search below
            // already see the new members.
            m_curSDKRosterInfo = sdkRosterInfo;
            if (sdkRosterInfo.elementsMap != null)
            {
                foreach (var obj in sdkRosterInfo.elementsMap)
                {
                    // Each pid is mapped to its extUserId, or to its deviceAlias when no extUserId
                    // is present, in both directions; entries with neither keep their old
                    // mappings.
                    if (!string.IsNullOrEmpty( obj.Value.extUserId))
                    {
                        InfomationCollector.G_Pid2Uniqid[obj.Key] =obj.Value.extUserId;
                        InfomationCollector.G_Uniqid2Pid[obj.Value.extUserId] = obj.Key;
                    }
                    else if (!string.IsNullOrEmpty(obj.Value.deviceAlias))
                    {
                        InfomationCollector.G_Pid2Uniqid[obj.Key] = obj.Value.deviceAlias;
                        InfomationCollector.G_Uniqid2Pid[obj.Value.deviceAlias] = obj.Key;
                    }
                }
            }


            bool isContentSenderChanged = false;
            // The content sender pid is treated as one above the sharer's participant id, as the
            // pid - 1 name lookups here and in GetMemberName show.
            uint lastContentSenderPid = InfomationCollector.Content.ContentSenderPid;
            InfomationCollector.Content.ContentSenderPid = sdkRosterInfo.contentSenderPid;
            if (lastContentSenderPid != InfomationCollector.Content.ContentSenderPid)
            {
                // A sender of 0 or above MIN_INVALID_PID means nobody is sharing. A stop toast
                // appears only if the previous sender was valid and the call is acked, and only
                // the stop case sets isContentSenderChanged.
                if (InfomationCollector.Content.ContentSenderPid <= 0 || InfomationCollector.Content.ContentSenderPid > InfomationCollector.MIN_INVALID_PID)
                {
                    if (lastContentSenderPid > 0 && lastContentSenderPid < InfomationCollector.MIN_INVALID_PID && InfomationCollector.CallState == (int)SDKCallState.SDKCallAcked)
                    {
                        GlobalControl.Instance.showToast(string.Format(CommonFunc.GetLanguageText("StopScreenShare"), GetMemberName(lastContentSenderPid - 1)));
                    }
                    isContentSenderChanged = true;
                }
                else
                {
                    // A new valid sender shows a start toast naming the sharer, pid - 1, and
                    // leaves isContentSenderChanged false.
                    GlobalControl.Instance.showToast(string.Format(CommonFunc.GetLanguageText("StartScreenShare"), GetMemberName(InfomationCollector.Content.ContentSenderPid - 1)));
                }
            }
            // ResetAllSeeOnePid returns MIN_INVALID_PID unless the all-see-one info is flagged as
            // changed, so in most roster updates this is invalid.
            uint allSeePid = ResetAllSeeOnePid();


            if (isContentSenderChanged && !string.IsNullOrEmpty(InfomationCollector.G_AllSeeOneInfo.AllSeeOneDeviceId))
            {//重置共享时，半秒没收到全场一律会，因此补一下查询最新pid
                // Queries the all-see-one pid directly, without ResetAllSeeOnePid's changed check,
                // so the content switch below can move the main view to that member after sharing
                // stops.
                allSeePid = GetAllSeeOnePid();
            }
            
            // The loop stops at the first false. SwitchContentPreview returns false at once when
            // no share status change is pending, so in that case only the first roster entry is
            // visited.
            foreach (var obj in sdkRosterInfo.elementsMap)
            {
                if (!SwitchContentPreview(obj.Value.participantId, allSeePid))
                {
                    break;
                }
            }

            // A valid all-see-one pid forces the meeting window into all-see-one layout.
            if (allSeePid >= 0 && allSeePid < InfomationCollector.MIN_INVALID_PID)
            {
                if (GlobalControl.G_MeetingWindow != null)
                {
                    GlobalControl.G_MeetingWindow.SwitchLayoutMode(LayoutMode.AllSeeOneMode);
                }
            }
            // The active speaker is updated last, after MainPid may already have been moved by the
            // content and all-see-one steps above.
            UpdateActiveVoice(sdkRosterInfo.activeSpeakerPid);
        }

        public SDKRosterInfo GetCurrentSDKRosterInfo()
        {
            return m_curSDKRosterInfo;
        }

        public void UpdateStreamInfo(SDKVideoStreamInfo[] streams, int participantNumber)
        {
            // The map is cleared before refilling, so streams not in the new list disappear; if a
            // participant id appears twice, the later entry wins.
            m_mapVideoStreamInfo.Clear();
            foreach (var obj in streams)
            {
                m_mapVideoStreamInfo[obj.participantId] = obj;
                if (obj.isContent)
                {
                    // The content stream's resolution is copied into the annotation size whenever
                    // it differs from the stored width or height.
                    if (obj.videoWidth != InfomationCollector.G_AnnotationWidth || obj.videoHeight != InfomationCollector.G_AnnotationHeight)
                    {
                        InfomationCollector.G_AnnotationHeight = obj.videoHeight;
                        InfomationCollector.G_AnnotationWidth = obj.videoWidth;
                    }
                }
            }
        }

        public int IsLocalMicMute(uint pid)
        {
            // Return codes follow the code, not the name: 1 means unmuted or Open, 0 means muted,
            // 2 means unknown. For pid 0 only the local mic button matters.
            if (pid == 0)
            {//自己
                if (InfomationCollector.CurrentMicStatus == BtnStatus.Status_Open)
                {
                    return 1;
                }
                return 0;
            }
            else if (pid > 0)
            {
                bool bMicMute = false;
                // For a remote pid, both the stream's audioMute and the roster's isAudioMute must
                // be false to return 1.
                if (m_mapVideoStreamInfo != null && m_mapVideoStreamInfo.ContainsKey(pid))
                {
                    bMicMute = m_mapVideoStreamInfo[pid].audioMute;
                }
                
                bool bRosterMute = false;
                if (m_curSDKRosterInfo != null)
                {
                    if(m_curSDKRosterInfo.elementsMap!=null && m_curSDKRosterInfo.elementsMap.ContainsKey(pid))
                    {
                        bRosterMute = m_curSDKRosterInfo.elementsMap[pid].isAudioMute;
                    }
                    else
                    {
                        // With a roster loaded but the pid not in it, the stream flag is ignored
                        // and 2 is returned; with no roster at all, only the stream flag decides.
                        return 2;
                    }
                }

                if (!bMicMute && !bRosterMute)
                {//未静音
                    return 1;
                }
                return 0;
            }
            return 2;
        }

        public bool HasContentPreview()
        {
            // Zero and uint.MaxValue both mean no content; GetContentPid maps 0 to uint.MaxValue,
            // so either value fails this check.
            return InfomationCollector.Content.ContentSenderPid > 0 && InfomationCollector.Content.ContentSenderPid != uint.MaxValue;
        }

        public uint  GetContentPid()
        {
            if (InfomationCollector.Content.ContentSenderPid != 0)
            {
                return InfomationCollector.Content.ContentSenderPid;
            }
            return uint.MaxValue;
        }
        
        public string GetMemberName( uint pid, bool mustValid = true)
        {
            string displayName = "";
            // Names are resolved in a fixed order: self, content pid, stream map, roster, picture
            // previews, the pid-to-uniqid table, and finally "Unspecified" only when mustValid is
            // false. Any path can end with an empty string.
            if (pid == 0)
            {//自己
                ConfigInfo configInfo = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
                if (configInfo != null)
                {
                    string uniqid = configInfo.extUserId;
                    if (!string.IsNullOrEmpty(uniqid))
                    {
                        // The local user's name is searched across every conference's member
                        // dictionary, taking the first match, before the temporary nickname and
                        // the config names are tried.
                        foreach (KeyValuePair<int, Dictionary<string,MemberInfo>> member_kv in InfomationCollector.G_AllMembers)
                        {
                            if (member_kv.Value.ContainsKey(uniqid))
                            {
                                displayName = member_kv.Value[uniqid].name;
                                break;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(displayName))
                    {
                        displayName = InfomationCollector.G_MySetTempNickName;
                        if (string.IsNullOrEmpty(displayName))
                        {
                            displayName = configInfo.displayNickname;
                            if (string.IsNullOrEmpty(displayName))
                            {//兼容之前版本显示名称
                                displayName = configInfo.displayName;
                            }
                        }
                    }
                }
            }
            else if (pid == GetContentPid())
            {
                // A content pid is named after its sharer, one below it.
                displayName = GetMemberName(pid - 1, mustValid);
            }
            else if (m_mapVideoStreamInfo.ContainsKey(pid))
            { 
                string uniqid = m_mapVideoStreamInfo[pid].extUserId;
                if (!string.IsNullOrEmpty(uniqid))
                {
                    foreach (KeyValuePair<int, Dictionary<string, MemberInfo>> member_kv in InfomationCollector.G_AllMembers)
                    {
                        if (member_kv.Value.ContainsKey(uniqid))
                        {
                            displayName = member_kv.Value[uniqid].name;
                            break;
                        }
                    }
                }
                if (string.IsNullOrEmpty(displayName))
                {
                    // When the member lists do not know the stream's extUserId, the stream's own
                    // displayName is used.
                    displayName = m_mapVideoStreamInfo[pid].displayName;
                }
            }
            else if (m_curSDKRosterInfo != null && m_curSDKRosterInfo.elementsMap !=null && m_curSDKRosterInfo.elementsMap.ContainsKey(pid))//名单uniqid
            {
                string uniqid = m_curSDKRosterInfo.elementsMap[pid].extUserId;
                if (!string.IsNullOrEmpty(uniqid))
                {
                    foreach (KeyValuePair<int, Dictionary<string, MemberInfo>> member_kv in InfomationCollector.G_AllMembers)
                    {
                        if (member_kv.Value.ContainsKey(uniqid))
                        {
                            displayName = member_kv.Value[uniqid].name;
                            break;
                        }
                    }
                }
                if (string.IsNullOrEmpty(displayName))
                {
                    // When the member lists do not know the roster entry's extUserId, the roster's
                    // deviceName is used.
                    displayName = m_curSDKRosterInfo.elementsMap[pid].deviceName;
                }
            }
            else if (InfomationCollector.Pid2PicPreviewInfo.ContainsKey(pid))
            {
                // Picture previews created by GetFilterDispPidList are named by their second
                // preview parameter.
                displayName = InfomationCollector.Pid2PicPreviewInfo[pid].strPreviewParam2;
            }
            else if (InfomationCollector.G_Pid2Uniqid.ContainsKey(pid))
            {
                string uniqid = InfomationCollector.G_Pid2Uniqid[pid];

                // Only this branch takes MemberLock, and it searches only the current conference's
                // members, so m_confinfo must be set to reach it.
                lock (GlobalControl.MemberLock)
                {

                    if (InfomationCollector.G_AllMembers.ContainsKey(m_confinfo.conferenceid))
                    {
                        Dictionary<string, MemberInfo> dicTmp = InfomationCollector.G_AllMembers[m_confinfo.conferenceid];
                        if (dicTmp.ContainsKey(uniqid))
                        {
                            displayName = dicTmp[uniqid].name;
                        }

                    }
                }
            }
            else if(!InfomationCollector.Pid2PicPreviewInfo.ContainsKey(pid) && !mustValid)
            {
                // Callers that accept a placeholder get the localized "Unspecified" text; others
                // get an empty string.
                displayName = CommonFunc.GetLanguageText("Unspecified");
            }
            return displayName;
        }

         //过滤排除信息位置
        public List<uint> GetFilterDispPidList(LayoutMode emLayoutMode)
        {
            // Builds the ordered list of pids for the layout's windows. AddPidToListNoDuplicate
            // receives the pid by ref, and a true return is treated as the list being full; any
            // failure is logged and the partial list returned.
            List<uint> lsDispPid = new List<uint>();
            try
            {
                

                 if (LayoutMode.SpecifyPreview == emLayoutMode)
                {

                    ConfigInfo configInfo = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
                    // In specify-preview mode the window count comes from the last specified
                    // layout, and entries are taken in the order they were specified.
                    int winCount = LayoutTool.LayoutWindowCountLimit(InfomationCollector.LastSpecifyListInfo.emSpecifyPreviewLayoutType);
                    bool finish = false;
                    //先转换pid,没有的转换上
                    foreach (SpecifyPreviewInfo info in InfomationCollector.LastSpecifyListInfo.lstSpecifyPreviewInfo)
                    {
                        SpecifyPreviewType eType = info.emPreviewType;
                        switch (eType)
                        {
                            case SpecifyPreviewType.PreviewTypeEmpty:
                                {
                                    uint newpid = uint.MaxValue;
                                    // Empty slots are filled with uint.MaxValue placeholders.
                                    if (PidListTool.AddPidToListNoDuplicate(ref lsDispPid, ref newpid, winCount))
                                    {
                                        finish = true;
                                    }
                                }
                                break;
                            case SpecifyPreviewType.PreviewTypeImage:
                                {
                                    uint newpid = uint.MaxValue;
                                    if (PidListTool.AddPidToListNoDuplicate(ref lsDispPid, ref newpid, winCount))
                                    {
                                        finish = true;
                                    }
                                    // newpid is read back after the helper call because it is
                                    // passed by ref, and the image entry is registered under that
                                    // value so GetMemberName and IsPictureMode can find it.
                                    InfomationCollector.Pid2PicPreviewInfo[newpid] = info;
                                }
                                break;
                            case SpecifyPreviewType.PreviewTypeMember:
                                {
                                    uint curpid = uint.MaxValue;
                                    // A member entry is resolved through the uniqid table first,
                                    // then by parsing the parameter as a pid number; if both fail,
                                    // it becomes a uint.MaxValue placeholder.
                                    if (InfomationCollector.G_Uniqid2Pid.ContainsKey(info.strPreviewParam1))
                                    {
                                        curpid = InfomationCollector.G_Uniqid2Pid[info.strPreviewParam1];
                                    }
                                    else
                                    {
                                        uint temp =0;
                                       
                                        if (uint.TryParse(info.strPreviewParam1,out temp))
                                        {
                                            curpid = temp;
                                        }
                                    }
                                    if (PidListTool.AddPidToListNoDuplicate(ref lsDispPid, ref curpid, winCount))
                                    {
                                        finish = true;
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                        if (finish)
                        {
                            break;
                        }
                        
                    }
                    //继续补充,直到画布布满
                    while (!finish)
                    {
                        // After the specified entries run out, placeholder pids are added until
                        // the helper reports the list full.
                        uint pid = uint.MaxValue;
                        if (PidListTool.AddPidToListNoDuplicate(ref lsDispPid, ref pid, winCount))
                        {
                            finish = true;
                        }
                    }
                }
                else
                {
                    int winCount = LayoutTool.LayoutWindowCountLimit(emLayoutMode);
                    if (winCount > 0)
                    {
                        // If the main pid is neither in the roster nor tied to the content,
                        // switching to the first roster entry is attempted; SwitchToMainPreview
                        // applies it only when allowed.
                        if (m_curSDKRosterInfo != null && InfomationCollector.MainPid > 0 && !IsMainSameAsContent() && !m_curSDKRosterInfo.elementsMap.ContainsKey(InfomationCollector.MainPid))
                        {
                            var curpidOtr = m_curSDKRosterInfo.elementsMap.GetEnumerator();
                            curpidOtr.MoveNext();
                            SwitchToMainPreview(curpidOtr.Current.Key);
                        }
                        uint pidMain = InfomationCollector.MainPid;
                        // Fill order for normal layouts: main pid, content sender, active speaker,
                        // local pid 0, then roster members in map order, stopping as soon as the
                        // list is full.
                        if (PidListTool.AddPidToListNoDuplicate(ref lsDispPid, ref pidMain, winCount))
                        {
                            //已经全部添加
                        }
                        else
                        {
                            if (HasContentPreview())
                            {
                                uint contentPid = InfomationCollector.Content.ContentSenderPid;
                                if (PidListTool.AddPidToListNoDuplicate(ref lsDispPid, ref contentPid, winCount))
                                {
                                    // Once the content pid fills the list, it is returned
                                    // immediately.
                                    return lsDispPid;
                                }
                            }
                            uint curpidAcitve = InfomationCollector.ActiveSpeakerPid;
                            if (curpidAcitve > 0 && PidListTool.AddPidToListNoDuplicate(ref lsDispPid, ref curpidAcitve, winCount))
                            {
                                //已经全部添加
                            }
                            else
                            {
                                // Pid 0 adds the local participant before other roster members are
                                // tried.
                                uint curpid = 0;
                                if (!PidListTool.AddPidToListNoDuplicate(ref lsDispPid, ref curpid, winCount))
                                {
                                    //补充其他
                                    if (m_curSDKRosterInfo != null)
                                    {
                                        foreach (KeyValuePair<uint, SDKRosterElement> member in m_curSDKRosterInfo.elementsMap)
                                        {
                                            uint pidOther = member.Value.participantId;
                                            if (PidListTool.AddPidToListNoDuplicate(ref lsDispPid, ref pidOther, winCount))
                                            {

                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
            return lsDispPid;
        }


        public bool IsAllSeeOneMember(string deviceId)
        {
            // An empty device id never matches; otherwise the id is compared with the stored
            // all-see-one device through CommonFunc.IsDeviceSame.
            return deviceId.Length > 0 && CommonFunc.IsDeviceSame(deviceId, InfomationCollector.G_AllSeeOneInfo.AllSeeOneDeviceId);
          
        }

        public bool IsAllSeeOneMember(uint pid)
        {
            if (pid == 0)
            {
                // Pid 0 is checked with the local login's device id; other pids are looked up by
                // participantId in the roster, and unknown pids give false.
                return IsAllSeeOneMember(InfomationCollector.LoginInfo.confDevInfo.deviceId);
            }
            else if(m_curSDKRosterInfo != null)
            {
                foreach (var obj in m_curSDKRosterInfo.elementsMap)
                {
                    if (obj.Value.participantId == pid)
                    {
                        return IsAllSeeOneMember(obj.Value.deviceId);
                    }
                }
            }
            return false;
        }

        public uint ResetAllSeeOnePid()
        {
            // Without a pending all-see-one change, the invalid pid is returned and nothing else
            // is touched.
            if (!InfomationCollector.G_AllSeeOneInfo.AllSeeOneChanged)
            {
                return InfomationCollector.MIN_INVALID_PID;
            }

            uint curid = GetAllSeeOnePid();
            
            
            if (m_lastAllSeeOnePid != curid)
            {
                // Only a valid new pid moves the main view; an invalid one leaves MainPid where it
                // was.
                if (curid < InfomationCollector.MIN_INVALID_PID)
                {
                    InfomationCollector.MainPid = curid;
                }
                ConfigInfo cfg = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
                // The old name is read before m_lastAllSeeOnePid is overwritten. A non-empty new
                // name gives a start toast; otherwise a non-empty old name gives a stop toast.
                string strLastAllSeeOneNickName = GetMemberName(m_lastAllSeeOnePid);
                m_lastAllSeeOnePid = curid;
                string strNewAllSeeOneNickName = GetMemberName(curid);
                if (LoginMode < StartUpMode.StartUpByPlugin)
                {
                    if (strNewAllSeeOneNickName.Length > 0)
                    {
                        GlobalControl.Instance.showToast(string.Format(CommonFunc.GetLanguageText("StartAllSeeOneTips"), strNewAllSeeOneNickName));
                    }
                    else if (strLastAllSeeOneNickName.Length > 0)
                    {
                        GlobalControl.Instance.showToast(string.Format(CommonFunc.GetLanguageText("StopAllSeeOneTips"), strLastAllSeeOneNickName));
                    }
                }
            }
            return curid;
        }

        public bool IsPictureMode(uint pid)
        {
            return InfomationCollector.Pid2PicPreviewInfo.ContainsKey(pid);
        }

        void UpdateActiveVoice(uint newpid)
        {
            InfomationCollector.ActiveSpeakerPid = newpid;
            // The active speaker becomes the main view only with voice activation on, outside
            // all-see-one layout and with no content shown, and even then only if switching is
            // allowed.
            if (InfomationCollector.EnableVoiceActive && InfomationCollector.CurLayoutMode != LayoutMode.AllSeeOneMode && !HasContentPreview())
            {
                SwitchToMainPreview(InfomationCollector.ActiveSpeakerPid);
            }
        }

        public uint GetAllSeeOnePid()
        {
            // Returns 0 when the local device is the all-see-one device, the matching roster
            // participant's id otherwise, and MIN_INVALID_PID when no device is set or none
            // matches.
            if (InfomationCollector.G_AllSeeOneInfo.AllSeeOneDeviceId.Length > 0)
            {
                if (CommonFunc.IsDeviceSame(InfomationCollector.LoginInfo.confDevInfo.deviceId, InfomationCollector.G_AllSeeOneInfo.AllSeeOneDeviceId))
                {
                    return 0;
                }
                else if (m_curSDKRosterInfo !=null)
                {
                    foreach (var obj in m_curSDKRosterInfo.elementsMap)
                    {
                        if (CommonFunc.IsDeviceSame(obj.Value.deviceId, InfomationCollector.G_AllSeeOneInfo.AllSeeOneDeviceId))
                        {
                            return obj.Value.participantId;
                        }
                    }
                }
            }

            return InfomationCollector.MIN_INVALID_PID;
        }

        public void EnableNeedSpeakers(bool enable)
        {
            NemoSdk_inst.EnableNeedSpeakers(enable);
            LogHelper.Info("EnableNeedSpeakers : " + enable);
        }

        bool IsMainSameAsContent()
        {
            // True when content is shown and the main pid is either the content pid or the sharer
            // one below it.
            return HasContentPreview() && (InfomationCollector.MainPid == InfomationCollector.Content.ContentSenderPid || InfomationCollector.MainPid + 1 == InfomationCollector.Content.ContentSenderPid);
        }

        public void SwitchToMainPreview(uint pid)
        {
            if (IsAllowedSwitchMainPreview(pid))
            {
                InfomationCollector.MainPid = pid;
            }
        }

        public bool IsAllowedSwitchMainPreview()
        {
            // Switching is allowed when no all-see-one device is set, when this client is the
            // all-see-one member, or for join-host and admin roles; it reads m_confinfo for the
            // conference id.
            RoleType role = GlobalControl.Instance.GetMyRole(m_appinfo, m_confinfo.conferenceid);
            return InfomationCollector.G_AllSeeOneInfo.AllSeeOneDeviceId.Length <= 0 || IsAllSeeOneMember(InfomationCollector.LoginInfo.confDevInfo.deviceId) || role == RoleType.RoleJoinhost || role == RoleType.RoleAdmin;
        }

        public bool IsAllowedSwitchMainPreview(uint pid)
        {
            // Even when switching is otherwise blocked, the content pid and its sharer can always
            // become the main view while content is shown.
            return IsAllowedSwitchMainPreview() || (HasContentPreview() && (pid == GetContentPid() || pid == GetContentPid() - 1));
        }

        public bool SwitchContentPreview(uint pid, uint allSeeonePid )
        {           
            // A false return stops UpdateRosterInfo's loop. Example: with LastContentSenderPid 6
            // and roster pids 2 then 5, pid 2 gives 3, which is not 6, so the loop continues; pid
            // 5 gives 6, so MainPid becomes 5 and the loop stops.
            if (InfomationCollector.Content.IsCurrentMemberShareStatusChanged)
            {
                if (InfomationCollector.Content.IsMemberBeginShare)
                {
                    // A member who just started sharing puts the content pid in the main view,
                    // ahead of any all-see-one member.
                    InfomationCollector.MainPid = GetContentPid();
                    return false;
                }
                else if (allSeeonePid >= 0 && allSeeonePid < InfomationCollector.MIN_INVALID_PID)
                {
                    InfomationCollector.MainPid = allSeeonePid;
                    return false;
                }
                else if (pid + 1 == InfomationCollector.Content.LastContentSenderPid)
                {
                    InfomationCollector.MainPid = pid;
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
            
        }

        public SDKDeviceType GetMemberType(uint pid)
        {
            if (m_curSDKRosterInfo != null && m_curSDKRosterInfo.elementsMap != null && m_curSDKRosterInfo.elementsMap.ContainsKey(pid))
            {
                return m_curSDKRosterInfo.elementsMap[pid].deviceType;
            }
            // Pids not found in the roster are reported as SDKPhone.
            return SDKDeviceType.SDKPhone;
        }

        public void SetRecordingsFilePath(string path, string res)
        {
            LogHelper.Info(string.Format("SetRecordingsFilePath : {0}, {1}", path, res));
            NemoSdk_inst.SetRecordingsFilePath(path, res);
        }

        public void StartLocalRecord()
        {
            try
            {
                //biz增加guid避免重复
                InfomationCollector.G_LocalRecordBiz = Guid.NewGuid().ToString();
                
                // Requires the per-app config and the stored conference info; a failure while
                // reading them is caught below and reported with the generic start-failure toast.
                ConfigInfo cfg = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
                string recordPath = cfg.resourcePath;

                // startTime holds seconds when set by MakeCall, so it is multiplied by 1000 before
                // the CommonFunc.GetDateTime conversion.
                DateTime dt = CommonFunc.GetDateTime(m_confinfo.startTime*1000);
                string folder = string.Format("{0} {1} {2}", dt.ToString("yyyy-MM-dd HH.mm.ss"), m_confinfo.conferenceTitle, m_confinfo.conferenceNum);
                // Characters not allowed in Windows file names are replaced. For example, a title
                // "Q3: plan?" becomes "Q3_ plan_" inside the folder name.
                folder = System.Text.RegularExpressions.Regex.Replace(folder, @"[\\/:*?""<>|]", "_");
                recordPath = string.Format("{0}\\{1}", recordPath, folder);
                
                if (!Directory.Exists(recordPath))
                {
                    Directory.CreateDirectory(recordPath);
                }
                
                // Recordings go into the per-conference folder; the second path points at
                // LocalRecord under the application base directory.
                SetRecordingsFilePath(recordPath, System.AppDomain.CurrentDomain.BaseDirectory + "LocalRecord");
                LogHelper.Info(string.Format("StartLocalRecord {0}", InfomationCollector.G_LocalRecordBiz));

                ConferenceLocalRecordInfo info = new ConferenceLocalRecordInfo();
                info.appinfo = new AppInfo();
                info.appinfo.oid = m_appinfo.oid;
                info.appinfo.appOid = m_appinfo.appOid;
                info.appinfo.appId = m_appinfo.appId;
                info.appinfo.serverurl = m_appinfo.serverurl;
                info.confid = m_confinfo.conferenceid;
                info.uniqid = cfg.extUserId;
                info.displayname = cfg.displayName;
                info.conferenceTitle = m_confinfo.conferenceTitle;
                info.conferenceNum = m_confinfo.conferenceNum;
                info.mode = m_confinfo.mode;
                info.isInRecord = false;
                // The record info is stored under the new biz guid with isInRecord false before
                // the SDK starts recording.
                InfomationCollector.G_LocalRecordInfos.Add(InfomationCollector.G_LocalRecordBiz, info);

                SDKLocalRecordBusinessInfo busiInfo = new SDKLocalRecordBusinessInfo();
                busiInfo.confNum = m_confinfo.conferenceNum;
                busiInfo.speaker = m_confinfo.conferenceTitle;
                busiInfo.title = string.Format("{0} {1}", m_confinfo.conferenceTitle, m_confinfo.conferenceNum);
                LogHelper.Info(string.Format("local record file name : {0}", busiInfo.title));
                // Recording starts under the same biz guid, so StopLocalRecord and the stored info
                // refer to this session.
                NemoSdk_inst.StartLocalRecord(InfomationCollector.G_LocalRecordBiz, SDKLocalRecordType.SDKLocalRecordFile, SDKLocalRecordMode.SDKLocalRecord1080Only,
                        SDKVideoResolution.SDKVideoResolution720p, false, busiInfo);
            }
            catch(UnauthorizedAccessException ex)
            {
                // A folder that cannot be created or accessed shows an access message box; any
                // other failure only shows a toast.
                LogHelper.Warning(ex.ToString());
                GlobalControl.Instance.ShowMsg(CommonFunc.GetLanguageText("LocalRecordHaveNoAccess"), GlobalControl.G_MeetingWindow, CommonFunc.GetLanguageText("LocalRecordHaveNoAccessTitle"));
            }
            catch (Exception ex)
            {
                LogHelper.Warning(ex.ToString());
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("StartLocalRecordFail"));
            }
        }

        public void StopLocalRecord()
        {
            LogHelper.Info(string.Format("StopLocalRecord {0}", InfomationCollector.G_LocalRecordBiz));
            // The recording flag is cleared before the SDK stop, using the biz guid from the last
            // StartLocalRecord.
            InfomationCollector.G_IsInLocalRecord = false;
            NemoSdk_inst.StopLocalRecord(InfomationCollector.G_LocalRecordBiz);
        }

        public void UpdateLocalRecordLayout(SDKRecordLayout layout)
        {
            LogHelper.Info(string.Format("UpdateLocalRecordLayout : {0}", JsonConvert.SerializeObject(layout)));
            NemoSdk_inst.UpdateLocalRecordLayout(layout);
        }
    }
}
