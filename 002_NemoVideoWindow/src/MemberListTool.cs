/*
 * Helpers for building member lists incrementally: one fills a list up to a limit without
 * repeating a member, another reorders a new list so members keep the slots they held in the old
 * one. Two entries count as the same tile when IsSameMember holds and both agree on m_bIsContent,
 * so a person and their shared content are separate entries. Every method catches exceptions, logs
 * them through LogHelper and falls back to false, -1 or leaving the list as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NemoVideoWindow
{
    /// <summary>
    /// 实现列表增量更新的一些较为重要的算法
    /// </summary>
    class MemberListTool
    {
        public static string GetDefaultImgStr()
        {
            return ":defaultimg";
        }

        /// <summary>
        /// An exception while comparing, such as from a null argument, is logged and counts as a
        /// mismatch.
        /// </summary>
        private static bool IsSameUIElementMember(MemberInfo memberInfoLeft, MemberInfo memberInfoRight)
        {
            try
            {
                if (memberInfoLeft.IsSameMember(memberInfoRight) &&
                    memberInfoLeft.m_bIsContent == memberInfoRight.m_bIsContent)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Instance().WriteError(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Linear scan that returns the first index holding the same tile as member, or -1 when
        /// there is none or the scan throws.
        /// </summary>
        private static int FindUIMemberIndexInMemberList(List<MemberInfo> lstMemberInfo, MemberInfo member)
        {
            try
            {
                for (int m = 0; m < lstMemberInfo.Count; m++)
                {
                    if (IsSameUIElementMember(lstMemberInfo[m], member))
                    {
                        return m;
                    }
                }

                return -1;
            }
            catch (Exception ex)
            {
                LogHelper.Instance().WriteError(ex.ToString());
                return -1;
            }
        }

        // 如查询发现列表中不存在指定的成员，则添加到列表中
        // 如果成功添加，或者已有足够数量的成员则返回true，表示增量更新结束
        public static bool AddMemberToListNoDuplicate(ref List<MemberInfo> lstMemberInfo, MemberInfo newMember, int nCount)
        {
            try
            {
                // Only adds while the list is short of nCount; once it is full, newMember is
                // dropped without checking it.
                if (lstMemberInfo.Count < nCount)
                {
                    bool bMemberInList = false;
                    foreach (MemberInfo member in lstMemberInfo)
                    {
                        if(IsSameUIElementMember(member, newMember))
                        {
                            bMemberInList = true;
                            break;
                        }
                    }

                    if (!bMemberInList)
                    {
                        lstMemberInfo.Add(newMember);
                    }
                }

                // Same as Count >= nCount. With nCount 4, a list of 3 that takes a new member
                // reaches 4 and returns true; with nCount 0 or less it returns true even for an
                // empty list, and nothing is added.
                if (lstMemberInfo.Count > (nCount - 1))
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Instance().WriteError(ex.ToString());
                return false;
            }
        }

        // 如果前后两个列表大小都大于2（大于两个表示有共享内容元素），按照老列表顺序调用方面构造新列表
        public static void UpdateNewListWithOriListKeepIndexAsPosible(ref List<MemberInfo> lstNewMemberInfo, ref List<MemberInfo> lstOriMemberInfo)
        {
            try
            {
                // Lists of two or fewer entries, old or new, are left untouched.
                if(lstNewMemberInfo.Count > 2 && lstOriMemberInfo.Count > 2)
                {
                    Dictionary<int, MemberInfo> dicIndex2Member = new Dictionary<int, MemberInfo>();
                    // Snapshots old entries from index 1 up to the shorter list's length, so slot
                    // 0 of the new list is never a swap target.
                    for (int m = 1; m < lstOriMemberInfo.Count && m < lstNewMemberInfo.Count; m++)
                    {
                        dicIndex2Member.Add(m, lstOriMemberInfo[m]);
                    }

                    foreach (KeyValuePair<int, MemberInfo> kvp in dicIndex2Member)
                    {
                        int nNewPos = FindUIMemberIndexInMemberList(lstNewMemberInfo, kvp.Value);
                        // Greater than 0 skips both not found (-1) and a member already at index
                        // 0. Example: old [A,B,C], new [A,C,B]; B from old slot 1 is found at new
                        // slot 2, so slots 1 and 2 swap to give [A,B,C], then C from slot 2 is
                        // found at 2 and swaps with itself.
                        if (nNewPos > 0)
                        {
                            SwapMemberInMemberList(ref lstNewMemberInfo, kvp.Key, nNewPos);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance().WriteError(ex.ToString());
            }
        }

        /// <summary>
        /// Moves data through Update on the objects already in each slot, with a fresh MemberInfo
        /// holding the left entry's data meanwhile, so the list keeps the same object references
        /// and only their contents trade places.
        /// </summary>
        private static void SwapMemberInMemberList(ref List<MemberInfo> lstMemberInfo, int nLeft, int nRight)
        {
            try
            {
                MemberInfo member = new MemberInfo();
                member.Update(lstMemberInfo[nLeft]);
                lstMemberInfo[nLeft].Update(lstMemberInfo[nRight]);
                lstMemberInfo[nRight].Update(member);
            }
            catch (Exception ex)
            {
                LogHelper.Instance().WriteError(ex.ToString());
            }
        }
    }
}
