/*
 * Codes for the m_emSDKFuncType field of NemoSDKJsonDefine, naming SDK operations from startup and
 * login through calls, sharing, devices, audio and video, layout and roster. A second group from
 * 300 holds custom codes for exiting, window resizing and the parent's answers and pushes. The
 * values are implicit except at three points, so their order fixes the numbers.
 */
namespace NemoVideoWindow
{
    public enum EmNemoSDKJsonDefine
    {
        EmNemoSDK_Error,
        EmNemoSDK_Startup,
        EmNemoSDK_Shutdown,
        EmNemoSDK_SetConfig,
        EmNemoSDK_LoginExternalAccount,
        EmNemoSDK_LoginTorreRaAccount,
        EmNemoSDK_Logout,
        EmNemoSDK_MakeCall,
        EmNemoSDK_AddCallee,
        EmNemoSDK_Hangup,
        EmNemoSDK_AcceptCall,
        EmNemoSDK_SendSpeakingRequest,
        EmNemoSDK_SendSpeakingEnd,
        EmNemoSDK_CancelSpeakingRequest,
        EmNemoSDK_StartContentSharing,
        EmNemoSDK_StopContentSharing,
        EmNemoSDK_SelectMonitorToShare,
        EmNemoSDK_StartScreenCapture,
        EmNemoSDK_StopScreenCapture,
        EmNemoSDK_GetRemoteAudioPeakMeter,
        EmNemoSDK_GetMonitorList,
        EmNemoSDK_GetDevList,
        EmNemoSDK_ChooseDev,
        EmNemoSDK_SendFECCCommand,
        EmNemoSDK_SetLocalPreviewFlipping,
        EmNemoSDK_SetVideoMute,
        EmNemoSDK_StartCamera,
        EmNemoSDK_StopCamera,
        EmNemoSDK_SetSpeakerVolume,
        EmNemoSDK_SetSpeakerMute,
        EmNemoSDK_SetMicMute,
        EmNemoSDK_GetSpeakerVolume,
        EmNemoSDK_SetVideoBkColor,
        EmNemoSDK_GetVideoElement,
        EmNemoSDK_GetVideoElement4Camera,
        EmNemoSDK_FocusVideoStream,
        EmNemoSDK_EnableCustomLayout,
        EmNemoSDK_SetCustomLayout,
        EmNemoSDK_SubscribeRoster,

        EmNemoSDK_EnableExternalMedia,
        EmNemoSDK_InputExternalVideoData,
        EmNemoSDK_InputExternalAudioData,
        EmNemoSDK_GetStatistics,
        EmNemoSDK_SetupCrashHandler,
        EmNemoSDK_EnableAEDumper,
        EmNemoSDK_DisableAEDumper,
        EmNemoSDK_MarkAEDumper,
        EmNemoSDK_SetupMemberInfo,

        EmNemoSDK_ShowSideBarWnd,
        EmNemoSDK_ConferenceDetailChanged,
        /// <summary>
        /// Setting 51 skips 50, since ConferenceDetailChanged is 49; the per-device codes then run
        /// from 51 for the camera list to 56 for choosing the speaker.
        /// </summary>
        EmNemoSDK_GetDevList_Camera = 51,
        EmNemoSDK_GetDevList_Microphone,
        EmNemoSDK_GetDevList_Speaker,
        EmNemoSDK_ChooseDev_Camera,
        EmNemoSDK_ChooseDev_Microphone,
        EmNemoSDK_ChooseDev_Speaker,
        EmNemoSDK_SwitchToMainPreview,

        EmNemoSDK_OnWindowRestored,
        EmNemoSDK_OpenNetStatusPage,
        EmNemoSDK_EnableVoiceActive,
        EmNemoSDK_DeleteMemberInfo,

        /// <summary>
        /// With the gap at 50, SwitchToMainPreview is 57, DeleteMemberInfo is 61, and this end
        /// marker is 62.
        /// </summary>
        EmNemoSDK_End,
        /// <summary>
        /// Custom codes restart at 300, so Exit is 301 and WindowResize is 302.
        /// </summary>
        EmCustom_Begin = 300,
        EmCustom_Exit,
        EmCustom_WindowResize,
        /// <summary>
        /// The parent's answers to the program's own requests (named after the EmVideoConfPipeMsgType they
        /// answer) and its pushes that have no code above; README lists the parameters of each.
        /// </summary>
        EmCustom_ChooseContacts,
        /// <summary>
        /// ChooseContacts above is 303, so this is 304 and the group runs on by one to MemberHeader
        /// at 311; inserting a member anywhere in it shifts all that follow.
        /// </summary>
        EmCustom_ModifyConferenceNickName,
        EmCustom_GetLocalRecordMembers,
        EmCustom_InviteResponse,
        EmCustom_MeetingStart,
        EmCustom_ApplyAudio,
        EmCustom_CloudRecordState,
        EmCustom_AllowUnmute,
        EmCustom_MemberHeader,
    }
}
