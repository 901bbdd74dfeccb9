using NemoSDK;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

namespace NemoVideoWindow
{
    /// <summary>
    /// The hub every window calls: the settings of each AppInfo, roles, the channel back to the parent client, the
    /// engine's login and call state, and the windows that follow them. Other parts of the class are in
    /// GlobalControl.*.cs. Its constructor must not touch NemoManager.Instance (NemoManager's constructor creates it).
    /// </summary>
    internal partial class GlobalControl
    {
        public static GlobalControl Instance { get; } = new GlobalControl();

        public static MeetingWindow G_MeetingWindow = null;
        public static object MemberLock = new object();

        /// <summary>
        /// What this user asked of the video of the other side (MemberExopectVideo as a number).
        /// </summary>
        public int MyExpectVideo { get; set; } = (int)MemberExopectVideo.MEEV_WatchVideo;

        private Dictionary<string, ConfigInfo> m_configInfos = new Dictionary<string, ConfigInfo>();
        private string m_pipeName;
        private NamedPipeClientStream m_pipe;
        private readonly object m_pipeLock = new object();

        private GlobalControl()
        {
        }

        private static string AppInfoKey(AppInfo appinfo)
        {
            return string.Format("{0}|{1}|{2}|{3}", appinfo.oid, appinfo.appOid, appinfo.appId, appinfo.serverurl);
        }

        /// <summary>
        /// Keeps the settings the parent handed over for an AppInfo.
        /// </summary>
        public void SetConfigInfo(AppInfo appinfo, ConfigInfo config)
        {
            if (appinfo != null)
            {
                m_configInfos[AppInfoKey(appinfo)] = config;
            }
        }

        public ConfigInfo GetConfigInfoByAppinfo(AppInfo appinfo)
        {
            if (appinfo == null)
            {
                return null;
            }
            ConfigInfo config;
            return m_configInfos.TryGetValue(AppInfoKey(appinfo), out config) ? config : null;
        }

        /// <summary>
        /// A member's role as the member list holds it; the creator of the conference is its host.
        /// </summary>
        public RoleType GetRoleType(int confid, string uniqid)
        {
            if (string.IsNullOrEmpty(uniqid))
            {
                return RoleType.RoleUnkwon;
            }
            MemberInfo member = FindMember(confid, uniqid);
            if (member != null)
            {
                return member.role;
            }
            ConferenceInfo conf = NemoManager.Instance.GetCallConferenceInfo();
            if (conf != null && conf.conferenceid == confid && conf.creatorUniqid == uniqid)
            {
                return RoleType.RoleJoinhost;
            }
            return RoleType.RoleUnkwon;
        }

        /// <summary>
        /// A member's name as the member list holds it, or "" while it holds none.
        /// </summary>
        public string GetMemberName(int confid, string uniqid)
        {
            MemberInfo member = uniqid == null ? null : FindMember(confid, uniqid);
            return member == null ? "" : member.name;
        }

        private MemberInfo FindMember(int confid, string uniqid)
        {
            lock (MemberLock)
            {
                Dictionary<string, MemberInfo> members;
                return InfomationCollector.G_AllMembers.TryGetValue(confid, out members) && members.ContainsKey(uniqid) ? members[uniqid] : null;
            }
        }

        public RoleType GetMyRole(AppInfo appinfo, int confid)
        {
            ConfigInfo config = GetConfigInfoByAppinfo(appinfo);
            return config == null ? RoleType.RoleUnkwon : GetRoleType(confid, config.extUserId);
        }

        /// <summary>
        /// The pipe the parent named on the command line: WriteToPipe sends on it, and a background thread reads
        /// the parent's lines from it (GlobalControl.Pipe.cs).
        /// </summary>
        public void SetPipeName(string pipeName)
        {
            m_pipeName = pipeName;
            new Thread(ReadPipe) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The pipe to the parent, opened both ways on first use. Asynchronous, so that a write does not wait
        /// for the read that the reading thread has pending on the same handle.
        /// </summary>
        private NamedPipeClientStream OpenPipe()
        {
            lock (m_pipeLock)
            {
                if (m_pipe == null || !m_pipe.IsConnected)
                {
                    m_pipe?.Dispose();
                    m_pipe = new NamedPipeClientStream(".", m_pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                    m_pipe.Connect(1000);
                }
                return m_pipe;
            }
        }

        /// <summary>
        /// Sends one message to the parent: a JSON line {appinfo, mode, type, data, ext}.
        /// </summary>
        public void WriteToPipe(AppInfo appinfo, int mode, EmVideoConfPipeMsgType type, object data, string ext = "")
        {
            string msg = JsonConvert.SerializeObject(new { appinfo = appinfo, mode = mode, type = type, data = data, ext = ext });
            LogHelper.Info("WriteToPipe : " + msg);
            lock (m_pipeLock)
            {
                try
                {
                    if (string.IsNullOrEmpty(m_pipeName))
                    {
                        LogHelper.Error("no pipe to the parent");
                        return;
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(msg + "\n");
                    OpenPipe().Write(bytes, 0, bytes.Length);
                    m_pipe.Flush();
                }
                catch (Exception ex)
                {
                    LogHelper.Error("WriteToPipe failed : " + ex.ToString());
                    m_pipe?.Dispose();
                    m_pipe = null;
                }
            }
        }

        /// <summary>
        /// A control-bar button was used: the parent is told. Leaving or ending the meeting also ends the call here.
        /// </summary>
        public void SendBtnEvent(AppInfo appinfo, StartUpMode mode, BtnType btn, BtnStatus status, string ext)
        {
            WriteToPipe(appinfo, (int)mode, EmVideoConfPipeMsgType.type_onBtnEvent, new BtnCommandParam { btn = btn, btnStatus = status }, ext);
            if (btn == BtnType.exitMeetingBtn || btn == BtnType.endMeetingBtn)
            {
                NemoManager.Instance.Hangup();
            }
        }

        /// <summary>
        /// Leaves for good: ends a running call, closes the meeting window, tells the parent, stops the engine and ends
        /// the program.
        /// </summary>
        public void exitConference(AppInfo appinfo, StartUpMode mode, string reason)
        {
            LogHelper.Info(string.Format("exit conference mode : {0}, reason : {1}", mode, reason));
            InfomationCollector.G_DoExitConference = true;
            if (InfomationCollector.CallState != (int)SDKCallState.SDKCallDisconnected)
            {
                NemoManager.Instance.Hangup();
            }
            MeetingWindow window = G_MeetingWindow;
            G_MeetingWindow = null;
            window?.Close();
            WriteToPipe(appinfo, (int)mode, EmVideoConfPipeMsgType.type_onExitConference, null, reason);
            NemoManager.Instance.Shutdown();
            lock (m_pipeLock)
            {
                m_pipe?.Dispose();
                m_pipe = null;
            }
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Tells the parent which device of a kind is in use now.
        /// </summary>
        public void UploadDeviceInfo(SDKMediaDevType devType)
        {
            AppInfo appinfo = NemoManager.Instance.GetNemoAppinfo();
            string devId = "";
            bool isDefault = false;
            CommonFunc.GetDefaultDeviceIdFromConfig(appinfo, devType, ref devId, ref isDefault);
            ConferenceInfo conf = NemoManager.Instance.GetCallConferenceInfo();
            WriteToPipe(appinfo, conf == null ? (int)StartUpMode.UnknownMode : (int)conf.mode, EmVideoConfPipeMsgType.type_onDeviceInfo,
                new { devType = devType, devId = devId, isDefault = isDefault });
        }

        /// <summary>
        /// A short message over the given window, else over the meeting window or the active one.
        /// </summary>
        public void showToast(string msg, Window owner = null)
        {
            try
            {
                Window parent = owner ?? G_MeetingWindow ?? ActiveWindow();
                if (parent == null)
                {
                    LogHelper.Info("toast without window : " + msg);
                    return;
                }
                V8Toast toast = new V8Toast(parent, 80);
                toast.toastTxt.Text = msg;
                toast.Owner = parent.IsVisible ? parent : null;
                toast.Show();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        /// <summary>
        /// A message the user has to confirm.
        /// </summary>
        public void ShowMsg(string msg, Window owner = null, string title = "")
        {
            try
            {
                MsgDlg dlg = new MsgDlg();
                dlg.errorTitle.Text = title;
                dlg.errorMsgBlock.Text = msg;
                Window parent = owner ?? ActiveWindow();
                if (parent != null && parent != dlg && parent.IsVisible)
                {
                    dlg.Owner = parent;
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                dlg.ShowDialog();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        private static Window ActiveWindow()
        {
            IEnumerable<Window> windows = Application.Current.Windows.OfType<Window>().Where(w => w.IsVisible);
            return windows.FirstOrDefault(w => w.IsActive) ?? windows.FirstOrDefault();
        }

        /// <summary>
        /// The DPI scale of the screen the program shows on (1.0 at 96 dpi).
        /// </summary>
        public double GetWindowDpi()
        {
            Window window = G_MeetingWindow ?? ActiveWindow();
            return window == null ? 1.0 : CommonFunc.GetDpiFromVisual(window);
        }

        /// <summary>
        /// From the engine (NemoSDKCallbackDealer): a login lets the pre-meeting windows go on, a failed one ends the
        /// program, as a failed start does.
        /// </summary>
        public void LoginState(SDKLoginState state, SDKError error)
        {
            LogHelper.Info(string.Format("login state : {0}, error : {1}", state, error));
            if (state == SDKLoginState.SDKLoginStateLogined && error == SDKError.SDKErr_OK)
            {
                // The pre-meeting windows wait for the login before they let the user go on.
                foreach (BackgroundWindow background in Application.Current.Windows.OfType<BackgroundWindow>().ToList())
                {
                    background.UpdateUI();
                }
            }
            else if (state == SDKLoginState.SDKLoginStateFailed || error != SDKError.SDKErr_OK)
            {
                AppInfo appinfo = NemoManager.Instance.GetNemoAppinfo();
                ShowMsg(CommonFunc.GetLanguageText("LoginError"));
                exitConference(appinfo, NemoManager.Instance.LoginMode, "login error");
            }
        }

        /// <summary>
        /// From the engine (NemoSDKCallbackDealer): a connected call opens the meeting window, its end closes it and
        /// ends the program; a call that ends before it connects leaves the pre-meeting window to try again, or asks for
        /// the meeting password the engine wants.
        /// </summary>
        public void CallState(SDKCallStateInfo info)
        {
            LogHelper.Info(string.Format("call state : {0}, reason : {1}", info.callState, info.disconnectReason));
            InfomationCollector.CallState = (int)info.callState;
            AppInfo appinfo = NemoManager.Instance.GetNemoAppinfo();
            ConferenceInfo conf = NemoManager.Instance.GetCallConferenceInfo();
            // An H.323 (non-Ralvozo) call shows CallH323Window while it connects
            ShowCallH323Window(appinfo, conf == null ? "" : conf.conferenceNum,
                info.callState == SDKCallState.SDKCallConnecting && conf != null && !conf.isRalvozoMeeting);
            switch (info.callState)
            {
                case SDKCallState.SDKCallAcked:
                    InfomationCollector.CallIndex++;
                    if (G_MeetingWindow == null && conf != null)
                    {
                        InfomationCollector.G_DoExitConference = false;
                        G_MeetingWindow = new MeetingWindow(appinfo, conf);
                        G_MeetingWindow.Show();
                    }
                    foreach (BackgroundWindow background in Application.Current.Windows.OfType<BackgroundWindow>().ToList())
                    {
                        background.HideWindow();
                    }
                    break;
                case SDKCallState.SDKCallDisconnected:
                    if (G_MeetingWindow != null)
                    {
                        exitConference(appinfo, conf == null ? NemoManager.Instance.LoginMode : conf.mode, info.disconnectReason);
                    }
                    else if (info.disconnectReason == "INVALID_PASSWORD")
                    {
                        // After the other listeners of this call state (the pre-meeting window takes its mask away)
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => AskMeetingPassword(appinfo, conf)));
                    }
                    else if (!string.IsNullOrEmpty(info.disconnectReason))
                    {
                        showToast(string.Format(CommonFunc.GetLanguageText("CallFailed"), info.disconnectReason));
                    }
                    break;
            }
        }
    }
}
