/*
 * Defines the integer-backed enumerations for meeting, member, layout, startup, button, watermark
 * and pipe-message state. Because several are sent or compared by number, the explicit values
 * matter more than the names. Some sets have gaps or negative members, and two carry alias names
 * that share a value. Where the zero member is not the unset choice, default(T) lands on a real
 * state.
 */
namespace NemoVideoWindow
{
    public enum EnableShareLinkFlag
    {
        ShareLinkNotUse = 0,
        ShareLinkOpen = 1,
        ShareLinkNotOpen = 2
    }

    /// <summary>
    /// CustomLShape_8 is 3 here, while SpecifyPreviewLayoutType.EmTypeLShape_8 is 5, so a value of
    /// one enum cannot be cast straight to the other.
    /// </summary>
    public enum LayoutMode
    {
        NplusOneMode = 0,
        MxNMode = 1,
        AllSeeOneMode = 2,
        CustomLShape_8 = 3,
        SpecifyPreview = 4
    }

    /// <summary>
    /// Values jump from 1 to 8 and 9, so casting 2 through 7 gives unnamed values, which
    /// Enum.IsDefined rejects.
    /// </summary>
    public enum LiveRoleType
    {
        Unknow_Role = 0,
        RoomAdmin_Role = 1,
        Normal_Role = 8,
        Owner_Role = 9
    }

    public enum LocalRecordLimit
    {
        NotHaveLimit = 0,
        HaveLimit = 1
    }

    public enum LocalRecordStatus
    {
        NotUse = 0,
        Recording = 1,
        NotRecorded = 2
    }

    /// <summary>
    /// VideoAndAudio equals Video | Audio (1 | 2 = 3), though the type is not marked with Flags.
    /// </summary>
    public enum MeetingType
    {
        NotUse = 0,
        Video = 1,
        Audio = 2,
        VideoAndAudio = 3
    }

    public enum MemberAudioStatus
    {
        AudioOpen = 0,
        AudioOff = 1,
        AudioApplyOpen = 2,
        AudioMuted = 3
    }

    /// <summary>
    /// default(MemberStatus) is MemberStatusCalling (0), not MemberStatusNotJoined. Declaration
    /// order is not numeric order: NotJoined (-1) sorts below Calling.
    /// </summary>
    public enum MemberStatus
    {
        MemberStatusCalling = 0,
        MemberStatusNotJoined = -1,
        MemberStatusConnecting = 1,
        MemberStatusNotResponse = 2,
        MemberStatusRejected = 3,
        MemberStatusRingOff = 4,
        MemberStatusOnline = 5,
        MemberStatusLeaved = 6,
        MemberStatusRemove = 7,
        MemberStatusEnded = 8
    }

    public enum MemberVideoStatus
    {
        VideoOpen = 0,
        VideoOff = 1,
        VideoApplyOpen = 2,
        VideoMuted = 3
    }

    public enum NetworkStatus
    {
        Status_None = 0,
        Status_Checking = 1,
        Status_Selected = 2
    }

    internal enum Normal_Set
    {
        Type_Mic = 0,
        Type_Video = 1,
        Type_Float = 2
    }

    public enum PipeRole
    {
        Undefined = 0,
        Server = 1,
        Client = 2
    }

    internal enum PlayRepeatType
    {
        PlayRepeatTypeList = 0,
        PlayRepeatTypeSingle = 1,
        PlayRepeatTypeRandom = 2,
        PlayRepeatTypeLoop = 3
    }

    internal enum RecordLimit
    {
        NoneLimit = 0,
        LocalRecord = 1,
        CloudRecord = 2,
        LocalAndCloudRecord = 3
    }

    internal enum ResolutionType
    {
        Type_720P = 0,
        Type_1080P = 1
    }

    /// <summary>
    /// An uninitialised RoleType holds RoleUnkwon (0); RoleUnSet (-1) appears only when it is
    /// assigned explicitly.
    /// </summary>
    public enum RoleType
    {
        RoleUnSet = -1,
        RoleUnkwon = 0,
        RoleJoinhost = 1,
        OffsiteHost = 2,
        RoleAdmin = 3
    }

    public enum SettingTab
    {
        Setting_Normal = 0,
        Setting_Audio = 1,
        Setting_Video = 2,
        Setting_Record = 3,
        Setting_Virtual = 4,
        Setting_Network = 5
    }

    /// <summary>
    /// The suffix is not the value: EmType3x3 is 6 and EmTypeLShape_12 is 11.
    /// </summary>
    public enum SpecifyPreviewLayoutType
    {
        EmType1x1 = 0,
        EmType1x2 = 1,
        EmType1x3 = 2,
        EmType2x2 = 3,
        EmType3x2 = 4,
        EmTypeLShape_8 = 5,
        EmType3x3 = 6,
        EmType4x3 = 7,
        EmType4x4 = 8,
        EmType5x4 = 9,
        EmTypeLShape_10 = 10,
        EmTypeLShape_12 = 11
    }

    public enum SpecifyPreviewType
    {
        PreviewTypeEmpty = 0,
        PreviewTypeImage = 1,
        PreviewTypeMember = 2
    }

    /// <summary>
    /// default(StartUpMode) is InviteMode (0), not UnknownMode (-1). The live modes start at 10000,
    /// so a numeric test for values above StartUpByUrlStart (13) also matches LiveDirectorMode,
    /// LiveOutMode and LiveSubDirectorMode.
    /// </summary>
    public enum StartUpMode
    {
        UnknownMode = -1,
        InviteMode = 0,
        MeetingSetMode = 1,
        StartMeetingMode = 2,
        StartWithNumMode = 3,
        JoinMeetingMode = 4,
        JoinWithNumMode = 5,
        Meeting1v1ActiveMode = 6,
        Meeting1v1UnactiveMode = 7,
        WaitForStartMode = 8,
        JssdkStartMode = 9,
        JssdkJoinMode = 10,
        /// <summary>
        /// Modes from StartUpByPlugin on do not restore the saved media settings; modes above
        /// StartUpByUrlStart are not taken over by a new conference.
        /// </summary>
        StartUpByPlugin = 11,
        StartUpByChat = 12,
        StartUpByUrlStart = 13,
        LiveDirectorMode = 10000,
        LiveOutMode = 10001,
        LiveSubDirectorMode = 10002
    }

    internal enum StateChangeLevel
    {
        LowLevel = 0,
        NormalLevel = 1,
        HighLevel = 2
    }

    /// <summary>
    /// The names count 1 to 4, but the values are 2, 6, 10 and 15; casting Thickness3 to int gives
    /// 10. No member is 0, so default(ThicknessType) is an unnamed value.
    /// </summary>
    public enum ThicknessType
    {
        Thickness1 = 2,
        Thickness2 = 6,
        Thickness3 = 10,
        Thickness4 = 15
    }

    public enum VideoElementShowFlag
    {
        NeverShow = 0,
        ShouldShow = 1,
        AllwaysShow = 2
    }

    public enum WaterMarkColor
    {
        NORMAL = 0,
        LIGHT = 1,
        DARK = 2
    }

    public enum WaterMarkDensity
    {
        NORMAL = 0,
        SPARSE = 1,
        DENSE = 2
    }

    public enum WaterMarkFontSize
    {
        NORMAL = 0,
        SMALL = 1,
        LARGE = 2
    }

    public enum AllowTalkFlag
    {
        NotUse = 0,
        AllowAll = 1,
        AllowPart = 2
    }

    public enum AnimationStep
    {
        Step_None = 0,
        Step_Showing = 1,
        Step_Hiding = 2
    }

    public enum BtnStatus
    {
        /// <summary>
        /// Sent to the parent by number. Status_Forbid is the older spelling of Status_Forbidden.
        /// </summary>
        Status_Open = 0,
        Status_Close = 1,
        Status_Disable = 2,
        Status_Hidden = 3,
        Status_ForceClose = 4,
        Status_Warning = 5,
        Status_Forbidden = 6,
        /// <summary>
        /// Enum.ToString on 6 may return either name, because both names share the value, so
        /// compare by value rather than by name.
        /// </summary>
        Status_Forbid = Status_Forbidden
    }

    public enum BtnType
    {
        micBtn = 0,
        videoBtn = 1,
        meetingControlBtn = 2,
        exitMeetingBtn = 3,
        endMeetingBtn = 4,
        recordingBtn = 5,
        customLayoutBtn = 6
    }

    public enum ConfErr
    {
        ConfErrNotUse = 0
    }

    public enum ConferenceDetailRecordFlag
    {
        ConferenceDetailRecordClose = 0,
        ConferenceDetailRecordOpen = 1
    }

    /// <summary>
    /// The zero member, PartLocalRecordLimit, is what an unset field of this type holds.
    /// </summary>
    public enum ConferenceDetailRecordLimit
    {
        PartLocalRecordLimit = 0,
        HostLocalRecordLimit = 1,
        AllLocalRecordLimit = 2
    }

    public enum ConferenceType
    {
        Changeless = 0,
        Instant = 1,
        One2One = 2,
        Ordered = 3
    }

    public enum ConfMaskType
    {
        /// <summary>
        /// Same numbers as MeetingType; ConfMaskType_Audio is the older spelling of Audio.
        /// </summary>
        NotUse = 0,
        Video = 1,
        Audio = 2,
        VideoAndAudio = 3,
        /// <summary>
        /// As with BtnStatus, ToString on 2 may yield Audio or ConfMaskType_Audio.
        /// </summary>
        ConfMaskType_Audio = Audio
    }

    public enum ConverMeetingFlag
    {
        Allow = 0,
        NotAllow = 1
    }

    /// <summary>
    /// Its only member is the default 0, so any other code cast to this type is an unnamed value.
    /// </summary>
    public enum EmGlobalErrorCode
    {
        none = 0
    }

    /// <summary>
    /// Messages to the parent client; sent by number.
    /// </summary>
    public enum EmVideoConfPipeMsgType
    {
        /// <summary>
        /// Values run 0 through 19 without gaps, so inserting or reordering a member changes the
        /// number of every later message.
        /// </summary>
        type_onGetBtnStatus = 0,
        type_onLayoutModeChanged = 1,
        type_onHangup = 2,
        type_onWindowClosed = 3,
        type_onInviteResponse = 4,
        type_onChooseContacts = 5,
        type_onOpenGroupChat = 6,
        type_onAgreeApplyAudio = 7,
        type_onFetchGroupDisbandment = 8,
        type_onGetLocalRecordMembers = 9,
        type_onLocalRecordLimitChange = 10,
        type_shareConference = 11,
        type_updateBmLevel = 12,
        type_ModifyConferenceNickName = 13,
        type_callAllPart = 14,
        type_onBtnEvent = 15,
        type_onExitConference = 16,
        type_onJoinMeeting = 17,
        type_onStartMeeting = 18,
        type_onDeviceInfo = 19
    }

    public enum MemberExopectVideo
    {
        MEEV_DoNotWatchVideo = 0,
        MEEV_WatchVideo = 1
    }

    public enum MirrorModeType
    {
        MIRROR_MODE_NONE = 0,
        MIRROR_MODE_FLIPPING = 1
    }

    /// <summary>
    /// LiveOutMode is 1 here but 10001 in StartUpMode, so matching the two by name or casting
    /// between them gives different numbers.
    /// </summary>
    public enum NemoVideoWindowAppRunMode
    {
        VideoConfMode = 0,
        LiveOutMode = 1,
        LiveInMode = 2
    }

    public enum ShareType
    {
        Share_Desktop = 0,
        Share_App = 1,
        Share_Regional = 2
    }
}
