/*
 * Keeps a model of the video layout, a list of sidebar cells plus one main cell, that is filled by
 * index and then copied onto the real sidebar and main video control.
 * ModelSliderArea.ResetCellCount replaces every sidebar cell with an empty ModelVideoControl, so
 * SetMemberInfo and SetElement must come after it. UpdateRealWindow then sizes the real sidebar to
 * the model and moves each cell's element, stream and member onto it. Out-of-range indexes do
 * nothing, and exceptions are logged rather than passed to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NemoSDK;
using System.Windows;
using System.Windows.Controls;

namespace NemoVideoWindow
{
    /// <summary>
    /// Holds the sidebar cells of the layout model; UpdateRealWindow reads each cell's element,
    /// stream, member and selection fields directly.
    /// </summary>
    class ModelSliderArea
    {
        /// <summary>
        /// 重置格子数目
        /// </summary>
        /// <param name="nCount"></param>
        public void ResetCellCount(int nCount, bool bForceClear = false)
        {
            try
            {
                // Old cells are dropped, not reused, so any element or member set earlier is gone
                // after a reset; a count of 0 or less leaves the list empty.
                m_bdrSmallCells.Clear();
                for (int i = 0; i < nCount; i++)
                {
                    ModelVideoControl stuControl = new ModelVideoControl();
                    m_bdrSmallCells.Add(stuControl);
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance().WriteError(ex.ToString());
            }
        }

        /// <summary>
        /// 设置成员信息
        /// </summary>
        public void SetMemberInfo(int nIndex, MemberInfo stuMemberInfo)
        {
            try
            {
                // An index outside 0..Count-1 is ignored without logging; for example, index 3
                // with three cells does nothing.
                if ((nIndex > -1) && (nIndex < m_bdrSmallCells.Count))
                {
                    m_bdrSmallCells[nIndex].SetMemberInfo(stuMemberInfo);
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance().WriteError(ex.ToString());
            }
        }

        /// <summary>
        /// 设置视图元素
        /// </summary>
        public void SetElement(int nIndex, UIElement element, SDKVideoStreamInfo streamInfo)
        {
            try
            {
                // The same bounds rule as SetMemberInfo applies, so elements for cells not created
                // by ResetCellCount are dropped.
                if ((nIndex > -1) && (nIndex < m_bdrSmallCells.Count))
                {
                    m_bdrSmallCells[nIndex].SetElement(element, streamInfo);
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance().WriteError(ex.ToString());
            }
        }

        /// <summary>
        /// 清除所有视图设置
        /// </summary>
        public void ClearAllView()
        {
            try
            {
                // Each cell is cleared but the cell count stays the same.
                foreach (ModelVideoControl modelVideoControl in m_bdrSmallCells)
                {
                    modelVideoControl.ClearView();
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Instance().WriteError(ex.ToString());
            }
        }

        /// <summary>
        /// 设置选中状态
        /// </summary>
        public void SetSelect(int nIndex)
        {
        }

        /// <summary>
        /// 获取格子数目
        /// </summary>
        public int GetCellCount()
        {
            return m_bdrSmallCells.Count;
        }

        /// <summary>
        /// 小格子数
        /// </summary>
        public List<ModelVideoControl> m_bdrSmallCells = new List<ModelVideoControl>();
    };

    /// <summary>
    /// Builds a layout in m_scrlSidebar and m_bdrMainCell first, then applies it to the real window
    /// in one pass through UpdateRealWindow.
    /// </summary>
    class ModelUIWindow
    {
        /// <summary>
        /// 清除指定元素
        /// </summary>
        void ClearSourceWnd(UIElement element, ref SlidebarArea slidebarArea, ref VideoControl mainCell)
        {
            // The element is detached from both real containers because it may currently be hosted
            // by either one.
            slidebarArea.ClearSourceView(element);
            mainCell.ClearSourceView(element);
        }

        /// <summary>
        /// 更新实际窗口上的视图
        /// </summary>
        /// <param name="slidebarArea"></param>
        /// <param name="mainCell"></param>
        public void UpdateRealWindow(ref SlidebarArea slidebarArea, ref VideoControl mainCell, INemoSDK nemoSdk)
        {
            try
            {
                //实际窗口的侧边栏上要保持的格子数目
                slidebarArea.ResetCellCount(m_scrlSidebar.GetCellCount(), false);

                //设置侧边栏
                for (int nIndex = 0; nIndex < m_scrlSidebar.m_bdrSmallCells.Count; ++nIndex)
                {
                    // A null here means the real sidebar has no control at this index, and that
                    // cell is skipped.
                    VideoControl realControl = slidebarArea.GetVideoControl(nIndex);
                    if (realControl != null)
                    {
                        UIElement element = m_scrlSidebar.m_bdrSmallCells[nIndex].m_element;
                        SDKVideoStreamInfo streamInfo = m_scrlSidebar.m_bdrSmallCells[nIndex].m_streamInfo;
                        MemberInfo memberInfo = m_scrlSidebar.m_bdrSmallCells[nIndex].m_memberInfo;
                        bool bSelected = m_scrlSidebar.m_bdrSmallCells[nIndex].m_bSelected;

                        // If the real cell already hosts this element, only the stream info,
                        // member and selection are refreshed, avoiding a detach and reattach.
                        if (realControl.IsSameElement(element))
                        {
                            realControl.UpdateElementInfo(streamInfo);
                            realControl.SetMemberInfo(memberInfo);
                            realControl.SetSelect(bSelected);
                        }
                        else
                        {
                            //修改UIElement的渲染目标（否则UIElement仍旧会绘制在原父元素上）
                            mainCell.ClearSourceView(element);
                            // A WPF element can have only one parent, so it is removed from
                            // wherever it sits, sidebar or main cell, before being attached here.
                            slidebarArea.ClearSourceView(element);

                            //本端显示优先显示关联设备
                            if (InfomationCollector.Instance().IsCurrentMember(memberInfo))
                            {
                                // The local user, whose unique id is mapped to pid 0, keeps the
                                // model's element as is, even when the stream has a source id.
                                realControl.SetElement(element, streamInfo);
                            }
                            else if ((streamInfo != null) && (streamInfo.videoSourceId != null) && (streamInfo.videoSourceId.Length > 0))
                            {
                                // For other members, a non-empty videoSourceId makes the SDK
                                // supply the element to show instead of the model's element.
                                realControl.SetElement(nemoSdk.GetVideoElement(streamInfo.videoSourceId), streamInfo);
                            }
                            else
                            {
                                // With no usable source id, the model's element is attached as it
                                // stands.
                                realControl.SetElement(element, streamInfo);
                            }

                            // Member and selection are set after the element so they apply to the
                            // newly attached view.
                            realControl.SetMemberInfo(memberInfo);
                            realControl.SetSelect(bSelected);

                            //绑定成员
                            InfomationCollector.Instance().UpdateMemberWndSizeAndRequstSize(memberInfo.m_strUniqId, memberInfo.m_strName, realControl.ActualWidth, realControl.ActualHeight);
                        }
                    }
                }

                //设置主视图
                if (mainCell.IsSameElement(m_bdrMainCell.m_element) == false)
                {
                    //修改UIElement的渲染目标（否则UIElement仍旧会绘制在原父元素上）
                    mainCell.ClearSourceView(m_bdrMainCell.m_element);
                    // The main element is removed from both containers first, for the same
                    // single-parent reason as in the sidebar loop.
                    slidebarArea.ClearSourceView(m_bdrMainCell.m_element);

                    //本端显示优先显示关联设备
                    if (InfomationCollector.Instance().IsCurrentMember(m_bdrMainCell.m_memberInfo))
                    {
                        mainCell.SetElement(m_bdrMainCell.m_element, m_bdrMainCell.m_streamInfo);
                    }
                    else if ((m_bdrMainCell.m_streamInfo != null) && (m_bdrMainCell.m_streamInfo.videoSourceId != null)
                        && (m_bdrMainCell.m_streamInfo.videoSourceId.Length > 0))
                    {
                        // Same choice as for sidebar cells: the local user keeps the model
                        // element, others use the SDK element for their videoSourceId when it is
                        // present.
                        mainCell.SetElement(nemoSdk.GetVideoElement(m_bdrMainCell.m_streamInfo.videoSourceId), m_bdrMainCell.m_streamInfo);
                    }
                    else
                    {
                        mainCell.SetElement(m_bdrMainCell.m_element, m_bdrMainCell.m_streamInfo);
                    }
                }

                // The member is set even when the element was unchanged, so a new member on the
                // same view is still shown; the main cell has no selection state.
                mainCell.SetMemberInfo(m_bdrMainCell.m_memberInfo);
            }
            catch (System.Exception ex)
            {
                // Any failure stops the update partway, leaving earlier cells applied and later
                // ones unchanged.
                LogHelper.Instance().WriteError(ex.ToString());
            }
        }

        /// <summary>
        /// 侧边栏
        /// </summary>
        public ModelSliderArea m_scrlSidebar = new ModelSliderArea();

        /// <summary>
        /// 主窗口
        /// </summary>
        public ModelVideoControl m_bdrMainCell = new ModelVideoControl();
    }
}
