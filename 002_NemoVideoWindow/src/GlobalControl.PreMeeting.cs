using System;
using System.Windows;
using NemoSDK;

namespace NemoVideoWindow
{
    /// <summary>
    /// The pre-meeting part of GlobalControl: invitations, join and start, reached from the content
    /// windows of BackgroundWindow.
    /// </summary>
    internal partial class GlobalControl
    {
        /// <summary>
        /// Raised when a member's header url arrives in InfomationCollector.G_Uniqid2Header.
        /// </summary>
        public event MemberHeaderChanged HeaderChangedEvent;

        /// <summary>
        /// The background window of this app; there is one per app, shown again for each new mode.
        /// </summary>
        private BackgroundWindow GetBackgroundWindow(AppInfo appinfo)
        {
            foreach (Window window in Application.Current.Windows)
            {
                BackgroundWindow background = window as BackgroundWindow;
                if (background != null && background.AInfo != null && appinfo != null && AppInfoKey(background.AInfo) == AppInfoKey(appinfo))
                {
                    return background;
                }
            }
            return null;
        }

        public void GetInviteMicAndVideoStatus(AppInfo appinfo, int confid, ref BtnStatus micStatus, ref BtnStatus videoStatus)
        {
            BackgroundWindow background = GetBackgroundWindow(appinfo);
            if (background != null && background.CInfo != null && background.CInfo.conferenceid == confid)
            {
                background.GetInviteMicAndVideoStatus(ref micStatus, ref videoStatus);
            }
        }

        public bool IsInviteAlive(AppInfo appinfo, int confid)
        {
            BackgroundWindow background = GetBackgroundWindow(appinfo);
            return background != null && background.IsShowing() && background.CInfo != null && background.CInfo.conferenceid == confid;
        }

        /// <summary>
        /// Ends an invite that was not answered: the parent gets err as the invite response and the
        /// window is hidden.
        /// </summary>
        public void CloseInvite(AppInfo appinfo, int confid, ConfErr err)
        {
            if (!IsInviteAlive(appinfo, confid))
            {
                return;
            }
            BackgroundWindow background = GetBackgroundWindow(appinfo);
            LogHelper.Info(string.Format("close invite {0} : {1}", confid, err));
            WriteToPipe(appinfo, (int)background.CInfo.mode, EmVideoConfPipeMsgType.type_onInviteResponse, confid, ((int)err).ToString());
            background.HideWindow();
        }

        /// <summary>
        /// The user dragged the invite away from its place; where it was dropped becomes its place.
        /// </summary>
        public void MoveInvite(BackgroundWindow parent)
        {
            if (parent.ContentWin != null)
            {
                parent.UpdateLocation(parent.ContentWin.Top, parent.ContentWin.Left);
            }
        }

        public void PlayInviteMusic(BackgroundWindow parent)
        {
            if (parent.IsShowing())
            {
                NemoManager.Instance.PlayRing(true);
            }
        }

        /// <summary>
        /// ext "1" accepts with the chosen mic and camera, "2" with audio only. The parent gets the
        /// answer and the call is made.
        /// </summary>
        public bool SendAcceptInviteEvent(BackgroundWindow parent, string ext)
        {
            ConferenceInfo info = parent.CInfo;
            LogHelper.Info(string.Format("accept invite {0} : {1}", info.conferenceid, ext));
            WriteToPipe(parent.AInfo, (int)info.mode, EmVideoConfPipeMsgType.type_onInviteResponse, info.conferenceid, ext);

            BtnStatus micStatus = InfomationCollector.CurrentMicStatus;
            BtnStatus videoStatus = InfomationCollector.CurrentVideoStatus;
            parent.GetInviteMicAndVideoStatus(ref micStatus, ref videoStatus);
            if (ext == "2")
            {
                videoStatus = BtnStatus.Status_Close;
            }
            // Disable means no device (or no choice made): the device state is left as it is.
            if (micStatus != BtnStatus.Status_Disable)
            {
                NemoManager.Instance.SetMicMute(micStatus, StateChangeLevel.LowLevel);
            }
            if (videoStatus != BtnStatus.Status_Disable)
            {
                NemoManager.Instance.SetVideoMute(videoStatus, StateChangeLevel.LowLevel);
            }
            NemoManager.Instance.MakeCall(parent.AInfo, info);
            return true;
        }

        /// <summary>
        /// The nickname typed in the pre-meeting window is the one the call is made with.
        /// </summary>
        private void SetCallNickName(AppInfo appinfo, string nick)
        {
            ConfigInfo config = GetConfigInfoByAppinfo(appinfo);
            if (config != null && !string.IsNullOrEmpty(nick))
            {
                config.displayNickname = nick;
            }
        }

        public void JoinMeeting(string confNum, string pwd, AppInfo appinfo, string nick)
        {
            BackgroundWindow background = GetBackgroundWindow(appinfo);
            if (background == null || background.CInfo == null)
            {
                LogHelper.Error("join meeting without conference info");
                return;
            }
            ConferenceInfo info = background.CInfo;
            LogHelper.Info(string.Format("join meeting {0}", confNum));
            info.conferenceNum = confNum;
            info.conferencePwd = pwd;
            WriteToPipe(appinfo, (int)info.mode, EmVideoConfPipeMsgType.type_onJoinMeeting, confNum, nick);
            SetCallNickName(appinfo, nick);
            background.showMask();
            NemoManager.Instance.MakeCall(appinfo, info);
        }

        /// <summary>
        /// Joins the meeting whose number came with the window.
        /// </summary>
        public void JoinMeeting(AppInfo appinfo, string nick)
        {
            BackgroundWindow background = GetBackgroundWindow(appinfo);
            if (background == null || background.CInfo == null)
            {
                LogHelper.Error("join meeting without conference info");
                return;
            }
            JoinMeeting(background.CInfo.conferenceNum, background.CInfo.conferencePwd, appinfo, nick);
        }

        /// <summary>
        /// The parent gets the meeting settings; the call is made to the number that came with the
        /// window, with the chosen title, password and type.
        /// </summary>
        public void StartMeeting(AppInfo appinfo, StartConferenceParam param)
        {
            BackgroundWindow background = GetBackgroundWindow(appinfo);
            if (background == null || background.CInfo == null)
            {
                LogHelper.Error("start meeting without conference info");
                return;
            }
            ConferenceInfo info = background.CInfo;
            LogHelper.Info(string.Format("start meeting {0}", info.conferenceNum));
            WriteToPipe(appinfo, (int)info.mode, EmVideoConfPipeMsgType.type_onStartMeeting, param);
            info.conferenceTitle = param.conferenceSubject;
            info.conferencePwd = param.meetingPwd;
            info.masktype = param.type;
            info.bmLevel = param.bmLevel;
            SetCallNickName(appinfo, param.conferencenickName);
            background.showMask();
            NemoManager.Instance.MakeCall(appinfo, info);
        }

        /// <summary>
        /// The engine ended the call for its meeting password: the start window sets one and starts again; otherwise the
        /// password is asked for (as wrong when one was given) and the call made again with it.
        /// </summary>
        private void AskMeetingPassword(AppInfo appinfo, ConferenceInfo conf)
        {
            StartMeetingWindowContent start = GetBackgroundWindow(appinfo)?.ContentWin as StartMeetingWindowContent;
            if (start != null)
            {
                start.ForcePassword();
                return;
            }
            InputPasswordDlg dlg = new InputPasswordDlg(!string.IsNullOrEmpty(conf.conferencePwd), false);
            dlg.Owner = ActiveWindow();
            if (dlg.ShowDialog() == true)
            {
                NemoManager.Instance.MakeCall(dlg.pwd.Password);
            }
        }

        /// <summary>
        /// Called when a window of mode is hidden or closed: the ring stops when no invite shows, and
        /// the parent is told when nothing of this app is open any more.
        /// </summary>
        public void CheckSomeVideoWindowAlive(AppInfo appinfo, StartUpMode mode)
        {
            bool inviteShowing = false;
            bool alive = G_MeetingWindow != null;
            foreach (Window window in Application.Current.Windows)
            {
                BackgroundWindow background = window as BackgroundWindow;
                if (background != null)
                {
                    if (background.IsShowing())
                    {
                        alive = true;
                        inviteShowing |= background.ContentWin is InviteWindowContent || background.ContentWin is Meeting1v1ActiveInvite
                            || background.ContentWin is Meeting1v1UnactiveInvite;
                    }
                }
                else if ((window is MeetingSettingDlg || window is WaitForMeetingStartWindow) && window.IsVisible)
                {
                    alive = true;
                }
            }
            if (!inviteShowing)
            {
                NemoManager.Instance.PlayRing(false);
            }
            LogHelper.Info(string.Format("check video window alive {0} : {1}", mode, alive));
            if (!alive)
            {
                BackgroundWindow background = GetBackgroundWindow(appinfo);
                WriteToPipe(appinfo, (int)mode, EmVideoConfPipeMsgType.type_onWindowClosed, background != null ? background.CInfo : null, "");
            }
        }
    }
}
