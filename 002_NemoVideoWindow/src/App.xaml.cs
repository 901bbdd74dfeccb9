/*
 * Reads the four startup arguments into an AppInfo, a ConfigInfo and a ConferenceInfo, hands the
 * pipe name and configuration to GlobalControl, and maps the startup mode to a run mode. Live
 * modes stop the program at once. For every other mode it starts the application monitor, brings
 * up the engine in a fixed order (init, conference info, startup, login) and then opens the first
 * window that mode calls for, or waits for login to place the call.
 */
using Newtonsoft.Json;
using NemoSDK;
using System;
using System.Windows;

namespace NemoVideoWindow
{
    /// <summary>
    /// The parent client starts the program with four arguments:
    ///   NemoVideoWindow.exe &lt;pipe name&gt; &lt;StartUpMode number&gt; &lt;AppInfo JSON&gt; &lt;StartupParam JSON&gt;
    /// Messages go back to the parent over the named pipe; the program ends when the parent does.
    /// </summary>
    public partial class App : Application
    {
        public NemoVideoWindowAppRunMode m_emAppRunMode = NemoVideoWindowAppRunMode.VideoConfMode;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            LogHelper.Info("startup : " + string.Join(" ", e.Args));

            // All four arguments are required: a missing one throws on indexing, and a non-numeric
            // mode throws in int.Parse.
            string pipeName = e.Args[0];
            StartUpMode mode = (StartUpMode)int.Parse(e.Args[1]);
            AppInfo appinfo = JsonConvert.DeserializeObject<AppInfo>(e.Args[2]);
            StartupParam param = JsonConvert.DeserializeObject<StartupParam>(e.Args[3]);

            // The justaudio flag picks both media settings: true gives MeetingType.Audio here and
            // ConfMaskType.Audio below, false gives VideoAndAudio for both.
            ConfigInfo config = new ConfigInfo
            {
                defaultRecord = param.defaultRecord,
                forceRecord = param.forceRecord,
                allowrecord = param.allowrecord,
                hash323flag = param.hash323flag,
                maxmembernumber = param.maxmembernumber,
                domain = param.domain,
                extUserId = param.extUserId,
                displayName = param.displayName,
                meetingtype = param.justaudio ? MeetingType.Audio : MeetingType.VideoAndAudio
            };
            ConferenceInfo info = new ConferenceInfo
            {
                mode = mode,
                conferenceNum = param.meetingnum,
                conferenceTitle = param.subject,
                creatorDepartments = param.departments ?? "",
                masktype = param.justaudio ? ConfMaskType.Audio : ConfMaskType.VideoAndAudio
            };
            // The rest of the meeting's and the account's settings come under the objects' own field names.
            JsonConvert.PopulateObject(e.Args[3], config);
            // PopulateObject runs after the initializers, so any key in Args[3] that matches a
            // field name overwrites the value set above; conferenceid and creatorUniqid, used by
            // the wait window, can only come from here.
            JsonConvert.PopulateObject(e.Args[3], info);
            GlobalControl.Instance.SetPipeName(pipeName);
            GlobalControl.Instance.SetConfigInfo(appinfo, config);

            // LiveOutMode maps to LiveOutMode; director and sub-director both map to LiveInMode;
            // every other StartUpMode maps to VideoConfMode.
            switch (mode)
            {
                case StartUpMode.LiveOutMode:
                    m_emAppRunMode = NemoVideoWindowAppRunMode.LiveOutMode;
                    break;
                case StartUpMode.LiveDirectorMode:
                case StartUpMode.LiveSubDirectorMode:
                    m_emAppRunMode = NemoVideoWindowAppRunMode.LiveInMode;
                    break;
                default:
                    m_emAppRunMode = NemoVideoWindowAppRunMode.VideoConfMode;
                    break;
            }
            // The live modes' window is not part of this version.
            if (m_emAppRunMode != NemoVideoWindowAppRunMode.VideoConfMode)
            {
                LogHelper.Info("no window for live mode : " + mode);
                Shutdown();
                return;
            }

            new ApplicationMonitor().StartMonit();

            // The conference info is handed over before Startup and Login, so it is already in
            // place when the call is placed after login.
            NemoManager.Instance.InitNemo();
            NemoManager.Instance.UpdateCallConferenceInfo(info);
            NemoManager.Instance.Startup(appinfo, mode);
            // The engine's external account is the app (appId) and the user in it.
            NemoManager.Instance.Login(appinfo, new loginParam { extID = appinfo.appId, extUserId = param.extUserId, displayName = param.displayName }, mode);

            // The second switch picks the first window. WaitForStart and MeetingSet open their own
            // windows, the five external-start modes open none, and the rest get a
            // BackgroundWindow.
            switch (mode)
            {
                case StartUpMode.WaitForStartMode:
                    WaitForMeetingStartWindow waitWindow = new WaitForMeetingStartWindow(appinfo);
                    // The creator's display name is looked up from the conference id and creator
                    // uniqid that PopulateObject filled in.
                    waitWindow.updateInfo(info, GlobalControl.Instance.GetMemberName(info.conferenceid, info.creatorUniqid));
                    waitWindow.Show();
                    break;
                case StartUpMode.MeetingSetMode:
                    GlobalControl.Instance.showMeetingSetting(SettingTab.Setting_Normal, true, false);
                    break;
                case StartUpMode.JssdkStartMode:
                case StartUpMode.JssdkJoinMode:
                case StartUpMode.StartUpByPlugin:
                case StartUpMode.StartUpByChat:
                case StartUpMode.StartUpByUrlStart:
                    // Calls started elsewhere have no pre-meeting window: the call is placed once logged in.
                    NemoManager.Instance.Callback.LoginStateEvent += (state, error) => { if (state == SDKLoginState.SDKLoginStateLogined) NemoManager.Instance.MakeCall(appinfo, info); };
                    break;
                default:
                    // The BackgroundWindow builds its content from the conference info's mode.
                    BackgroundWindow background = new BackgroundWindow(appinfo);
                    background.CreateContentByMode(appinfo, info);
                    background.Show();
                    break;
            }
        }
    }
}
