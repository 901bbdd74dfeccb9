/*
 * Plain data holders describe preview requests: a layout type plus a list of entries, each with a
 * preview type, two string parameters, device info and a source rectangle. ContentInfo keeps the
 * current and previous content sender pid, so callers can tell whether sharing began or changed
 * with the latest assignment.
 */
using System;
using System.Collections.Generic;
using NemoSDK;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Threading;
using log4net;
using System.Windows.Media.Animation;

namespace NemoVideoWindow
{
    public class SpecifyPreviewInfo
    {
        public SpecifyPreviewType   emPreviewType;

        public string               strPreviewParam1;

        public string               strPreviewParam2;

        public SDKConfDevInfo       deviceInfo;

        public ImgRect              rcSource;
    }

    /// <summary>
    /// 指定预览列表信息
    /// </summary>
    public class SpecifyPreviewListInfo
    {
        public SpecifyPreviewLayoutType             emSpecifyPreviewLayoutType;

        public List<SpecifyPreviewInfo> lstSpecifyPreviewInfo;

        /// <summary>
        /// constructor
        /// </summary>
        public SpecifyPreviewListInfo()
        {
            // The list starts empty rather than null, so entries can be added right away.
            lstSpecifyPreviewInfo = new List<SpecifyPreviewInfo>();
        }
    }

    public class ImgRect
    {
        public int top;

        public int left;

        public int width;

        public int height;
    }

    public class ContentInfo
    {
        /// <summary>
        /// UInt32.MaxValue marks no sender, and the last pid starts with the same value, so a new
        /// instance reports no change.
        /// </summary>
        private uint m_nContentSenderPid = UInt32.MaxValue;

        public uint ContentSenderPid
        {
            // Each assignment first shifts the old current pid into the last pid, and zero is
            // stored as UInt32.MaxValue; setting 5 then 0 leaves last 5 and current MaxValue.
            set
            {
                //change the value of m_nLastContentSenderPid
                m_nLastContentSenderPid = m_nContentSenderPid;
                //if the new Pid is valid, assign it to m_nContentSenderPid.
                if (value > 0)
                    m_nContentSenderPid = value;
                else
                    m_nContentSenderPid = UInt32.MaxValue;
            }
            get { return m_nContentSenderPid; }
        }

        private uint m_nLastContentSenderPid = UInt32.MaxValue;

        public uint LastContentSenderPid
        {
            get { return m_nLastContentSenderPid; }
        }

        /// <summary>
        /// 如果当前状态和最后状态不同，则返回true。
        /// </summary>
        public bool IsCurrentMemberShareStatusChanged
        {
            
            // Assigning the same pid twice makes this false after the second assignment, since
            // last then equals current.
            get { return !(m_nContentSenderPid == m_nLastContentSenderPid); }
        }

        /// <summary>
        /// 判断是否有人在共享。
        /// </summary>
        public bool IsMemberBeginShare
        {
            get { return (m_nContentSenderPid > 0 && m_nContentSenderPid < InfomationCollector.MIN_INVALID_PID); }
        }
    }
}
