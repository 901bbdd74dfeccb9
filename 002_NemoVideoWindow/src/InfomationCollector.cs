using System;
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
}
