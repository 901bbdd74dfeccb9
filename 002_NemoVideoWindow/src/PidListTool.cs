using System;
using System.Collections.Generic;

namespace NemoVideoWindow
{
    /// <summary>
    /// 实现显示列表（pid）增量更新的算法，与 MemberListTool 相同，只是列表元素是 pid
    /// </summary>
    partial class PidListTool
    {
        /// <summary>
        /// uint.MaxValue asks for an empty slot: it is replaced by a placeholder pid counted down
        /// from uint.MaxValue - 1 that is not in the list yet, so empty and image slots stay
        /// distinct.
        /// </summary>
        public static bool AddPidToListNoDuplicate(ref List<uint> lstPid, ref uint newPid, int nCount)
        {
            try
            {
                if (lstPid.Count < nCount)
                {
                    if (newPid == uint.MaxValue)
                    {
                        uint placeholder = uint.MaxValue - 1;
                        while (lstPid.Contains(placeholder))
                        {
                            placeholder--;
                        }
                        newPid = placeholder;
                    }

                    if (!lstPid.Contains(newPid))
                    {
                        lstPid.Add(newPid);
                    }
                }

                // 列表已满则返回true，表示增量更新结束
                if (lstPid.Count > (nCount - 1))
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
                return false;
            }
        }

        // 如果前后两个列表大小都大于2，按照老列表顺序调整新列表，使已在屏幕上的成员尽量保持位置
        public static void UpdateNewListWithOriListKeepIndexAsPosible(ref List<uint> lstNewPid, ref List<uint> lstOriPid)
        {
            try
            {
                if (lstNewPid.Count > 2 && lstOriPid.Count > 2)
                {
                    // Position 0 (the main view) is never moved.
                    for (int m = 1; m < lstOriPid.Count && m < lstNewPid.Count; m++)
                    {
                        int nNewPos = lstNewPid.IndexOf(lstOriPid[m]);
                        if (nNewPos > 0 && nNewPos != m)
                        {
                            uint pid = lstNewPid[m];
                            lstNewPid[m] = lstNewPid[nNewPos];
                            lstNewPid[nNewPos] = pid;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }
    }
}
