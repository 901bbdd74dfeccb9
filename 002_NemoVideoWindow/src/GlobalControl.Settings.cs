namespace NemoVideoWindow
{
    /// <summary>
    /// Settings part of GlobalControl: opens the meeting settings dialog.
    /// </summary>
    internal partial class GlobalControl
    {
        private MeetingSettingDlg m_meetingSettingDlg;

        /// <summary>
        /// One settings dialog at a time: an open one is switched to the tab and brought to the
        /// front. With bShadow the dialog gets a ShadowWin owner, which the dialog itself places
        /// around it on render and closes with it.
        /// </summary>
        public void showMeetingSetting(SettingTab tab, bool bNativeOpen, bool bShadow)
        {
            LogHelper.Info(string.Format("show meeting setting tab : {0}", tab));
            if (m_meetingSettingDlg != null)
            {
                m_meetingSettingDlg.UpdateSelected(tab);
                CommonFunc.activeWnd(m_meetingSettingDlg);
                return;
            }

            m_meetingSettingDlg = new MeetingSettingDlg(tab, bNativeOpen);
            m_meetingSettingDlg.Closed += (s, e) =>
            {
                m_meetingSettingDlg = null;
            };
            if (bShadow)
            {
                ShadowWin shadow = new ShadowWin();
                shadow.Show();
                m_meetingSettingDlg.Owner = shadow;
            }
            // The tab is filled once the dialog has rendered: the dialog hooks the engine's route and
            // test answers on render, and the Network tab asks for routes as it is filled.
            m_meetingSettingDlg.ContentRendered += (s, e) =>
            {
                (s as MeetingSettingDlg).UpdateUI();
            };
            m_meetingSettingDlg.Show();
        }
    }
}
