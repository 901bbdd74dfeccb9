using System;
using System.Collections.Generic;
using System.Windows;
using NemoSDK;

namespace NemoVideoWindow
{
    /// <summary>
    /// 登陆时候的回调
    /// </summary>
    public class CallbackLoginInfo
    {
        public SDKLoginState state;
        public SDKError error;
        public SDKLoginInfo info;
    }

    /// <summary>
    /// 会议详情
    /// </summary>
    public class ConferenceDetail
    {
        /// <summary>
        /// 主成员的唯一ID
        /// </summary>
        public int mainMemberUniqMeetingId = 0;

        /// <summary>
        /// 会议号
        /// </summary>
        public string meetingNumber = "";

        /// <summary>
        /// 会议拥有者的ID
        /// </summary>
        public int createrOID = 0;

        /// <summary>
        /// “全见一人”成员的uniqId
        /// </summary>
        public string mainMemberUniqId = "";

        /// <summary>
        /// 是否有全见一人布局
        /// </summary>
        public bool HasAllSeeOneMember()
        {
            // Null and empty are both treated as "no all-see-one layout".
            if ((GetAllSeeOneMemberId() != null) && (GetAllSeeOneMemberId().Length > 0))
                return true;
            return false;
        }

        /// <summary>
        /// 获取当前“全见一人”的成员唯一ID
        /// </summary>
        public string GetAllSeeOneMemberId()
        {
            return mainMemberUniqId;
        }

        /// <summary>
        /// 检测指定成员是否是“全见一人”的成员
        /// </summary>
        /// <param name="memberInfo"></param>
        /// <returns></returns>
        public bool IsAllSeeOneMember(MemberInfo memberInfo)
        {
            try
            {
                // A member whose m_strUniqId is empty never matches, even when mainMemberUniqId is
                // empty too; a null m_strUniqId throws, is logged and yields false.
                if ((memberInfo == null) || (memberInfo.m_strUniqId.Length < 1))
                {
                    return false;
                }

                if (memberInfo.m_strUniqId == mainMemberUniqId)
                    return true;
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance().WriteError(ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// 获取当前“会控员”的成员唯一ID
        /// </summary>
        public string GetConferenceAdminMemberId()
        {
            return AdminMemberUniqId;
        }


        /// <summary>
        /// 会控员的uniqId
        /// </summary>
        public string AdminMemberUniqId = "";

        public bool IsConferenceAdminMember(MemberInfo memberInfo)
        {
            // There is no null or empty check here: a null memberInfo throws, and with
            // AdminMemberUniqId empty a member whose id is empty counts as admin.
            if (memberInfo.m_strUniqId == AdminMemberUniqId)
                return true;

            return false;
        }
        
    }

    /// <summary>
    /// The state of the running meeting window, shared by every window (static form), and the member
    /// bookkeeping from the roster (Instance() form).
    /// </summary>
    public class InfomationCollector
    {
        /// <summary>
        /// Participant ids at and above this value are not members (content "none" is UInt32.MaxValue).
        /// </summary>
        public const uint MIN_INVALID_PID = 0xFFFFFF00;

        // call and login
        /// <summary>
        /// The engine's SDKCallState as a number: 0 (SDKCallAcked) is "in a call", so it starts as
        /// SDKCallDisconnected, "no call".
        /// </summary>
        public static int CallState = (int)SDKCallState.SDKCallDisconnected;
        public static int CallIndex = 0;
        public static SDKLoginInfo LoginInfo = new SDKLoginInfo { id = "", confDevInfo = new SDKConfDevInfo { deviceId = "" } };
        public static bool IsNetworkOk = true;

        // participants
        public static uint MainPid = MIN_INVALID_PID;
        public static uint ActiveSpeakerPid = MIN_INVALID_PID;
        public static ContentInfo Content = new ContentInfo();
        public static AllSeeOneInfo G_AllSeeOneInfo = new AllSeeOneInfo();

        // layout
        public static LayoutMode CurLayoutMode = LayoutMode.NplusOneMode;
        public static LayoutMode LastLayoutMode = LayoutMode.NplusOneMode;
        public static SpecifyPreviewListInfo LastSpecifyListInfo = null;
        public static Dictionary<uint, SpecifyPreviewInfo> Pid2PicPreviewInfo = new Dictionary<uint, SpecifyPreviewInfo>();

        // local media status
        /// <summary>
        /// Open until the device checks and saved settings at start say otherwise.
        /// </summary>
        public static BtnStatus CurrentMicStatus = BtnStatus.Status_Open;
        public static BtnStatus CurrentVideoStatus = BtnStatus.Status_Open;
        public static BtnStatus CurrentSpeakerStatus = BtnStatus.Status_Open;
        public static MemberAudioStatus CurrentMemberMicStatus = MemberAudioStatus.AudioOpen;
        public static MemberVideoStatus CurrentMemberVideoStatus = MemberVideoStatus.VideoOpen;
        public static SDKConfAudioMuteState CurrentAudioState = SDKConfAudioMuteState.eSDKConfAudioUnmuted;

        // flags
        public static bool EnableVoiceActive = false;
        public static bool ShowFloatingWindow = true;
        public static bool G_BeginAnnotation = false;
        public static bool G_InAnnotation = false;
        public static bool G_AnnotationEnable = true;
        public static bool G_DoExitConference = false;
        public static bool G_IsGroupAdmin = false;
        public static bool G_IsInCloudRecord = false;
        public static bool G_IsInLocalRecord = false;
        public static bool G_JoinMicMute = false;
        public static bool G_ShouldRestartMediaShare = false;
        public static bool IsInWhiteboardSharing = false;
        public static bool? G_DefaultRecord = false;

        // texts
        public static string G_MeetingPwd = "";
        public static string G_ControlPwd = "";
        public static string G_MySetTempNickName = "";
        public static string G_LocalRecordBiz = "";

        // members, keyed by conference id and then by unique id
        public static Dictionary<int, Dictionary<string, MemberInfo>> G_AllMembers = new Dictionary<int, Dictionary<string, MemberInfo>>();
        public static Dictionary<uint, string> G_Pid2Uniqid = new Dictionary<uint, string>();
        public static Dictionary<string, uint> G_Uniqid2Pid = new Dictionary<string, uint>();
        public static Dictionary<string, string> G_Uniqid2Header = new Dictionary<string, string>();
        public static Dictionary<string, ConferenceLocalRecordInfo> G_LocalRecordInfos = new Dictionary<string, ConferenceLocalRecordInfo>();

        // sharing and annotation
        public static uint G_AnnotationWidth = 0;
        public static uint G_AnnotationHeight = 0;
        public static SDKShareState G_ContentState = SDKShareState.SDKShareStateIdle;
        public static ShareType G_ShareType = ShareType.Share_Desktop;
        public static IntPtr G_SharingAppHwnd = IntPtr.Zero;
        public static MultiMediaSharingItem G_CurrentMediaSharingItem = null;
        public static List<MultiMediaSharingItem> G_MultiMediaSharingList = new List<MultiMediaSharingItem>();
        public static SDKMediaFileType G_CurrentMediaType = SDKMediaFileType.SDKMediaFileTypeUnKnow;

        // other
        /// <summary>
        /// Server time minus local time, in milliseconds.
        /// </summary>
        public static long G_TimeDiff = 0;
        public static double AbsoluteFloatWindowTop = 0;
        public static double AbsoluteFloatWindowLeft = 0;
        public static WeChatLink WeChatLink = null;

        private static InfomationCollector s_instance = new InfomationCollector();

        public static InfomationCollector Instance()
        {
            return s_instance;
        }

        /// <summary>
        /// The local user is pid 0 in the id maps.
        /// </summary>
        public bool IsCurrentMember(MemberInfo memberInfo)
        {
            return memberInfo != null && G_Pid2Uniqid.ContainsKey(0) && memberInfo.m_strUniqId == G_Pid2Uniqid[0];
        }

        public void OnNemoRosterInfoChanged(SDKRosterInfo rosterInfo)
        {
        }

        /// <summary>
        /// Members of the running conference that are in the roster are online; the others that were online have left.
        /// </summary>
        public void OnRosterInfoUpdateMemberListForVideoConf(SDKRosterInfo rosterInfo)
        {
            ConferenceInfo conf = NemoManager.Instance.GetCallConferenceInfo();
            if (rosterInfo == null || rosterInfo.elementsMap == null || conf == null || !G_AllMembers.ContainsKey(conf.conferenceid))
            {
                return;
            }
            HashSet<string> inRoster = new HashSet<string>();
            foreach (var element in rosterInfo.elementsMap.Values)
            {
                inRoster.Add(string.IsNullOrEmpty(element.extUserId) ? element.deviceAlias : element.extUserId);
            }
            foreach (var member in G_AllMembers[conf.conferenceid].Values)
            {
                if (inRoster.Contains(member.m_strUniqId))
                {
                    member.m_emStatus = MemberStatus.MemberStatusOnline;
                }
                else if (member.m_emStatus == MemberStatus.MemberStatusOnline && !IsCurrentMember(member))
                {
                    member.m_emStatus = MemberStatus.MemberStatusLeaved;
                }
            }
        }
    }
}
