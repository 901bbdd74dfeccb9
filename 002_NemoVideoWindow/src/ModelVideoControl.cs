using NemoSDK;
using System.Windows;

namespace NemoVideoWindow
{
    /// <summary>
    /// Model of one video cell (ModelUIWindow): what the real VideoControl at the same place
    /// should show.
    /// </summary>
    partial class ModelVideoControl
    {
        public UIElement m_element = null;
        public SDKVideoStreamInfo m_streamInfo = null;
        public MemberInfo m_memberInfo = null;
        public bool m_bSelected = false;

        public void ClearView()
        {
            m_element = null;
            m_streamInfo = null;
        }

        public void SetElement(UIElement element, SDKVideoStreamInfo streamInfo)
        {
            m_element = element;
            m_streamInfo = streamInfo;
        }

        public void SetMemberInfo(MemberInfo memberInfo)
        {
            m_memberInfo = memberInfo;
        }
    }
}
