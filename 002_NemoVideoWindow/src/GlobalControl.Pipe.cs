/*
 * Reads newline-delimited JSON messages from the pipe and turns each into a NemoSDKJsonDefine.
 * Each message is posted to the UI dispatcher, where OnPipeDataComingImp switches on its function
 * type and pushes the string parameters into open windows, NemoManager and InfomationCollector.
 * Member-list changes go through ChangeMembers, which runs the change under MemberLock. It then
 * compares this user's role before and after the change to refresh the meeting and floating
 * windows. Handlers reach every open window of a type through Windows<T>, so duplicates of a
 * window all receive the same update.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace NemoVideoWindow
{
    /// <summary>
    /// The parent's side of the pipe: its lines (one NemoSDKJsonDefine each, README lists them) are read on a
    /// background thread and handed to the UI thread, where each code goes to the windows and state that wait
    /// for it.
    /// </summary>
    internal partial class GlobalControl : PipeActionDealer
    {
        /// <summary>
        /// Reading stops when ReadLine returns null at the end of the stream. The try surrounds the
        /// whole loop, so any exception, including a line that is not valid JSON, is logged and
        /// ends all further reading.
        /// </summary>
        private void ReadPipe()
        {
            try
            {
                StreamReader reader = new StreamReader(OpenPipe(), Encoding.UTF8);
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    LogHelper.Info("ReadPipe : " + line);
                    NemoSDKJsonDefine msg = JsonConvert.DeserializeObject<NemoSDKJsonDefine>(line);
                    // msg is declared inside the loop, so each posted action keeps its own
                    // message. G_MeetingWindow is read when the action runs on the UI thread, not
                    // when the line is read.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => OnPipeDataComingImp(msg, G_MeetingWindow)));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("ReadPipe failed : " + ex.ToString());
            }
        }

        private static List<T> Windows<T>()
        {
            return Application.Current.Windows.OfType<T>().ToList();
        }

        /// <summary>
        /// Each case indexes p directly, so a missing parameter or an unparsable bool or int
        /// throws. The catch below logs it and drops only that message. Codes without a case are
        /// ignored.
        /// </summary>
        public void OnPipeDataComingImp(NemoSDKJsonDefine stuNemoSDKJsonDefine, MeetingWindow stuVideoWindow)
        {
            List<string> p = stuNemoSDKJsonDefine.m_arrayParams;
            try
            {
                switch (stuNemoSDKJsonDefine.m_emSDKFuncType)
                {
                    case EmNemoSDKJsonDefine.EmCustom_ChooseContacts:
                        foreach (BackgroundWindow background in Windows<BackgroundWindow>())
                        {
                            background.UpdateContactsCount(p[0], p[1]);
                        }
                        break;
                    case EmNemoSDKJsonDefine.EmCustom_ModifyConferenceNickName:
                        // The dialog shows the nickname in force from the config, the new one or the old one.
                        GetConfigInfoByAppinfo(NemoManager.Instance.GetNemoAppinfo()).displayNickname = p[1];
                        // The nickname is stored before p[0] is parsed, so a malformed flag still
                        // leaves the new nickname in the config. A null config throws here, and
                        // the exception is caught.
                        m_meetingSettingDlg.settingConferenceNameBtnEnd(bool.Parse(p[0]));
                        break;
                    case EmNemoSDKJsonDefine.EmCustom_GetLocalRecordMembers:
                        // The list for conference id p[0] is replaced by the remaining parameters.
                        // For example, ["7","a","b"] sets m_localRecordMembers[7] to ["a","b"].
                        ChangeMembers(stuVideoWindow, () => m_localRecordMembers[int.Parse(p[0])] = p.Skip(1).ToList());
                        break;
                    case EmNemoSDKJsonDefine.EmNemoSDK_SetupMemberInfo:
                        ChangeMembers(stuVideoWindow, () =>
                        {
                            // Parameters are the conference id and then one MemberInfo JSON per
                            // member. For example, ["12", A, B] stores A and B under
                            // G_AllMembers[12] keyed by uniqid, so a repeated uniqid overwrites
                            // the earlier entry.
                            int confid = int.Parse(p[0]);
                            if (!InfomationCollector.G_AllMembers.ContainsKey(confid))
                            {
                                InfomationCollector.G_AllMembers[confid] = new Dictionary<string, MemberInfo>();
                            }
                            string myUniqid = GetConfigInfoByAppinfo(NemoManager.Instance.GetNemoAppinfo())?.extUserId;
                            foreach (MemberInfo member in p.Skip(1).Select(JsonConvert.DeserializeObject<MemberInfo>))
                            {
                                InfomationCollector.G_AllMembers[confid][member.uniqid] = member;
                                // The user's own mic and camera as the host set them.
                                if (member.uniqid == myUniqid)
                                {
                                    InfomationCollector.CurrentMemberMicStatus = member.m_emAudioStatus;
                                    InfomationCollector.CurrentMemberVideoStatus = member.m_emVideoStatus;
                                }
                            }
                        });
                        // This runs after ChangeMembers has released the lock, so waiting rooms
                        // read the updated lists.
                        UpdateWaitingRoomHosts();
                        break;
                    case EmNemoSDKJsonDefine.EmNemoSDK_DeleteMemberInfo:
                        ChangeMembers(stuVideoWindow, () =>
                        {
                            foreach (string uniqid in p.Skip(1))
                            {
                                // This throws KeyNotFoundException if the conference was never set
                                // up. The exception leaves the lock, skips the window updates in
                                // ChangeMembers and is logged. Removing an absent uniqid does
                                // nothing.
                                InfomationCollector.G_AllMembers[int.Parse(p[0])].Remove(uniqid);
                            }
                        });
                        UpdateWaitingRoomHosts();
                        break;
                    case EmNemoSDKJsonDefine.EmNemoSDK_ConferenceDetailChanged:
                        // The same ConferenceInfo goes first to NemoManager, then to the meeting
                        // window if present, then to every background and waiting-room window.
                        ConferenceInfo info = JsonConvert.DeserializeObject<ConferenceInfo>(p[0]);
                        NemoManager.Instance.UpdateCallConferenceInfo(info);
                        stuVideoWindow?.UpdateConference(info);
                        foreach (BackgroundWindow background in Windows<BackgroundWindow>())
                        {
                            background.UpdateConferenceInfo(info);
                        }
                        // The waiting room's host is the conference's creator, named as the member list names it.
                        foreach (WaitForMeetingStartWindow wait in Windows<WaitForMeetingStartWindow>())
                        {
                            wait.updateInfo(info, GetMemberName(info.conferenceid, info.creatorUniqid));
                        }
                        break;
                    case EmNemoSDKJsonDefine.EmCustom_InviteResponse:
                        foreach (BackgroundWindow background in Windows<BackgroundWindow>())
                        {
                            // "0" refused, "3" the caller's own call cancelled: the invitation goes for good.
                            if (p[0] == "0" || p[0] == "3")
                            {
                                background.HideWindow();
                                background.DoClose();
                            }
                            else
                            {
                                background.UpdateCallState(bool.Parse(p[1]), bool.Parse(p[2]));
                            }
                        }
                        break;
                    case EmNemoSDKJsonDefine.EmNemoSDK_AcceptCall:
                        // The callee of this user's one-to-one call has answered: the call is placed.
                        foreach (BackgroundWindow background in Windows<BackgroundWindow>().Where(b => b.ContentWin is Meeting1v1ActiveInvite))
                        {
                            NemoManager.Instance.MakeCall(background.AInfo, background.CInfo);
                        }
                        break;
                    case EmNemoSDKJsonDefine.EmCustom_MeetingStart:
                        WaitForMeetingStartInfo start = JsonConvert.DeserializeObject<WaitForMeetingStartInfo>(p[0]);
                        foreach (WaitForMeetingStartWindow wait in Windows<WaitForMeetingStartWindow>())
                        {
                            wait.StartMeeting(start);
                        }
                        break;
                    case EmNemoSDKJsonDefine.EmCustom_ApplyAudio:
                        // p[0] and p[1] are each a JSON array of strings.
                        stuVideoWindow?.ShowApplyAudioControl(JsonConvert.DeserializeObject<List<string>>(p[0]), JsonConvert.DeserializeObject<List<string>>(p[1]));
                        break;
                    case EmNemoSDKJsonDefine.EmCustom_CloudRecordState:
                        // The parent started or stopped the cloud recording on the server.
                        InfomationCollector.G_IsInCloudRecord = bool.Parse(p[0]);
                        stuVideoWindow?.showCloudRecordStatus(InfomationCollector.G_IsInCloudRecord);
                        break;
                    case EmNemoSDKJsonDefine.EmCustom_AllowUnmute:
                        // The host allows this participant to unmute the mic and open the camera, or takes it back.
                        if (stuVideoWindow != null)
                        {
                            stuVideoWindow.IsCanUnmuteAudio = bool.Parse(p[0]);
                            stuVideoWindow.IsCanUnmuteVideo = bool.Parse(p[1]);
                        }
                        break;
                    case EmNemoSDKJsonDefine.EmCustom_MemberHeader:
                        // Entries are merged rather than replaced: headers for other uniqids stay.
                        // The event fires once, after all entries are stored.
                        foreach (KeyValuePair<string, string> header in JsonConvert.DeserializeObject<Dictionary<string, string>>(p[0]))
                        {
                            InfomationCollector.G_Uniqid2Header[header.Key] = header.Value;
                        }
                        HeaderChangedEvent?.Invoke();
                        break;
                    case EmNemoSDKJsonDefine.EmCustom_Exit:
                        foreach (BackgroundWindow background in Windows<BackgroundWindow>())
                        {
                            // Background windows are closed before the conference is exited.
                            background.DoClose();
                        }
                        exitConference(NemoManager.Instance.GetNemoAppinfo(), NemoManager.Instance.LoginMode, "parent exit");
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

        private void UpdateWaitingRoomHosts()
        {
            foreach (WaitForMeetingStartWindow wait in Windows<WaitForMeetingStartWindow>())
            {
                wait.UpdateHostName();
            }
        }

        /// <summary>
        /// Changes the member lists under MemberLock; the meeting window then follows this user's role (a host
        /// who lost the role is told who has it), the local-record right and the member count, and so does the
        /// floating window's role.
        /// </summary>
        private void ChangeMembers(MeetingWindow window, Action change)
        {
            // The old role is taken before the lock and the change, so the comparison below sees
            // the role from before this message. With no meeting window, the change still runs but
            // no UI is touched.
            RoleType oldRole = window == null ? RoleType.RoleUnkwon : GetMyRole(window.AInfo, window.CInfo.conferenceid);
            lock (MemberLock)
            {
                change();
            }
            if (window == null)
            {
                return;
            }
            RoleType role = GetMyRole(window.AInfo, window.CInfo.conferenceid);
            if (role != oldRole)
            {
                // The host role counts as lost only when the old role was Admin or Joinhost and
                // the new one is neither. Switching between those two roles updates the role
                // without a tip.
                if ((oldRole == RoleType.RoleAdmin || oldRole == RoleType.RoleJoinhost) && role != RoleType.RoleAdmin && role != RoleType.RoleJoinhost)
                {
                    // The first member now holding either host role is named. If none is found,
                    // the tip gets null.
                    MemberInfo host = InfomationCollector.G_AllMembers[window.CInfo.conferenceid].Values
                        .FirstOrDefault(m => m.role == RoleType.RoleAdmin || m.role == RoleType.RoleJoinhost);
                    window.LostHostRoleTips(host?.name);
                }
                window.UpdateRole(role);
            }
            // These run on every change, even when the role is unchanged; the record limit gets
            // both roles to compare.
            window.UpdateLocalRecordLimit(role, oldRole);
            window.UpdateMemberCount();
            if (m_floatingWindow != null)
            {
                // The floating window's role is refreshed on every member change, not only when
                // the role differs.
                m_floatingWindow.UpdateRoleInfo();
            }
        }
    }
}
