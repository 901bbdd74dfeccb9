using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace NemoVideoWindow
{
    /// <summary>
    /// 视频画面控件工厂：每个 pid 一个 VideoControl，布局刷新时复用，不再显示的控件在刷新结束后移除
    /// </summary>
    public partial class VideoControlFactory
    {
        private Dictionary<uint, VideoControl> m_controls = new Dictionary<uint, VideoControl>();

        public VideoControlFactory(StartUpMode mode)
        {
        }

        /// <summary>
        /// The control is made on first request. When a parent is given and the control sits in
        /// another one, it is taken out of the old parent so the caller can place it.
        /// </summary>
        public VideoControl GetVideoControl(uint pid, FrameworkElement parent = null)
        {
            VideoControl control = null;
            if (!m_controls.TryGetValue(pid, out control))
            {
                control = new VideoControl(pid);
                m_controls[pid] = control;
            }
            if (parent != null && control.Parent != null && control.Parent != parent)
            {
                CommonFunc.SetParentNull(control, null);
            }
            return control;
        }

        public void ResetAllVideoControl()
        {
            foreach (VideoControl control in m_controls.Values)
            {
                control.Index = -1;
            }
        }

        /// <summary>
        /// Controls that got no index in the last refresh are taken off the screen and dropped,
        /// together with their video element.
        /// </summary>
        public void RemoveInvalidControl()
        {
            foreach (KeyValuePair<uint, VideoControl> kv in m_controls.ToList())
            {
                if (kv.Value.Index < 0)
                {
                    kv.Value.SetElement(null);
                    CommonFunc.SetParentNull(kv.Value, null);
                    m_controls.Remove(kv.Key);
                }
            }
        }

        public void UpdateAllVideoControl()
        {
            foreach (VideoControl control in m_controls.Values)
            {
                control.UpdateVideoStatus();
                control.UpdateAudioStatus();
                control.UpdateHeader(false);
            }
        }
    }
}
