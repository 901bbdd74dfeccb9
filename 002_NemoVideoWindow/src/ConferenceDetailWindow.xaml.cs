/*
 * Shows a conference's title, number, password and share link, hiding each part the role or
 * configuration does not allow, and copies them to the clipboard on request. InitUI runs once from
 * the constructor, after InitializeComponent so the named controls exist. The copy handlers
 * re-read confNum.Text, so they depend on the spacing InitUI put into it. The window closes itself
 * as soon as it loses activation, behaving like a popup.
 */
using System;
using System.Windows;

namespace NemoVideoWindow
{
    /// <summary>
    /// ConferenceDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConferenceDetailWindow : Window
    {
        private ConferenceInfo m_confInfo;
        private AppInfo m_appinfo;
        public ConferenceDetailWindow(ConferenceInfo confinfo, AppInfo appinfo)
        {
            m_confInfo = confinfo;
            m_appinfo = appinfo;
            InitializeComponent();
            this.watermark.AInfo = appinfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            this.Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };
            InitUI();
        }

        private void InitUI()
        {
            this.confTitle.Text = m_confInfo.conferenceTitle;

            //***********会议号格式问题
            string formatConfNum = "";
            // Twelve-digit numbers are grouped 4+4+4, e.g. "123456789012" becomes "1234 5678
            // 9012"; any length other than 12 or 10 is shown unchanged.
            if (m_confInfo.conferenceNum.Length == 12)
            {
                formatConfNum = string.Format("{0} {1} {2}",
                    m_confInfo.conferenceNum.Substring(0, 4),
                    m_confInfo.conferenceNum.Substring(4, 4),
                    m_confInfo.conferenceNum.Substring(8, 4));
            }
            else if (m_confInfo.conferenceNum.Length == 10)
            {
                // 10位会议号，3+3+4
                formatConfNum = string.Format("{0} {1} {2}",
                    m_confInfo.conferenceNum.Substring(0, 3),
                    m_confInfo.conferenceNum.Substring(3, 3),
                    m_confInfo.conferenceNum.Substring(6, 4));
            }
            else
            {
                formatConfNum = m_confInfo.conferenceNum;
            }

            this.confNum.Text = formatConfNum;

            //会议密码 ************************************************************
            RoleType role = GlobalControl.Instance.GetMyRole(m_appinfo, m_confInfo.conferenceid);
            // The password is shown only when it is non-empty and the user is admin or join-host;
            // in every other case the field is collapsed and its text left unset.
            if (string.IsNullOrEmpty(m_confInfo.conferencePwd) || (role != RoleType.RoleAdmin && role != RoleType.RoleJoinhost))
            {
                this.confPwd.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.confPwd.Text = m_confInfo.conferencePwd;
            }

            //会议链接 *********************************
            ConfigInfo configInfo = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
            // With share links on, the link row shows only if shareUrl is set; with them off, both
            // the link row and the button row are collapsed.
            if (configInfo.enableShareLink == EnableShareLinkFlag.ShareLinkOpen)
            {
                if (!string.IsNullOrEmpty(m_confInfo.shareUrl))
                {
                    this.confLink.Text = m_confInfo.shareUrl;
                }
                else
                {
                    this.linkGrid.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                this.optGrid.Visibility = Visibility.Collapsed;
                this.linkGrid.Visibility = Visibility.Collapsed;
            }

            //立即分享按钮
            if (m_confInfo.type == ConferenceType.Changeless)
                this.shareBtn.Visibility = Visibility.Collapsed;
            // A non-Ralvozo meeting hides the buttons row even when share links are on.
            if (!m_confInfo.isRalvozoMeeting)
                this.optGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Closing on deactivation makes any click outside the window dismiss it.
        /// </summary>
        protected override void OnDeactivated(EventArgs e)
        {
            this.Close();
            base.OnDeactivated(e);
        }

        /// <summary>
        /// Builds a multi-line invitation: inviter line, title, start time with UTC label, end time
        /// for ordered conferences, number, password under the same role rule as InitUI, share link
        /// with appName, optional extra join lines, then a closing tip, and puts it on the
        /// clipboard.
        /// </summary>
        private void copyBtn_Click(object sender, RoutedEventArgs e)
        {
            ConfigInfo configInfo = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
            string contentStr = "";
            contentStr += string.Format(CommonFunc.GetLanguageText("InviteJoinMeeting"), configInfo.displayName);
            contentStr += "\n";

            contentStr += CommonFunc.GetLanguageText("ConferenceTitle");
            contentStr += m_confInfo.conferenceTitle;
            contentStr += "\n";

            contentStr += CommonFunc.GetLanguageText("ConferenceTime");
            // Uses only whole hours of the offset in force at the start time, so a +5:30 zone is
            // labelled "(UTC +5)".
            int tmOffset = TimeZoneInfo.Local.GetUtcOffset(DateTimeOffset.FromUnixTimeSeconds(m_confInfo.startTime)).Hours;
            string gmtStr = "";
            // Negative offsets already carry their minus sign, so -8 gives "(UTC -8)" while 8
            // gives "(UTC +8)".
            if (tmOffset >= 0)
            {
                gmtStr = string.Format("(UTC +{0})", tmOffset);
            }
            else
            {
                gmtStr = string.Format("(UTC {0})", tmOffset);

            }

            // Start and end times are Unix seconds; they are added to the UTC epoch and then
            // moved to local time with the offset of that date, e.g. 3600 becomes 01:00 UTC.
            DateTime dtStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime timeStart = dtStart.AddSeconds(m_confInfo.startTime).ToLocalTime();//会议开始时间 加上时区
            string starttimeFormat = CommonFunc.GetLanguageText("ConferenceTimeFormat");
            contentStr += timeStart.ToString(starttimeFormat);
            contentStr += gmtStr;
            if (m_confInfo.type == ConferenceType.Ordered)
            {
                contentStr += "-";
                DateTime timeEnd = dtStart.AddSeconds(m_confInfo.endTime).ToLocalTime();//会议结束时间 加上时区
                // If start and end share a day of the year, only the end clock time is added, e.g.
                // 10:00 to 11:30 reads "...(UTC +8)-11:30"; otherwise the end gets the full format
                // and the zone label again.
                if (timeStart.DayOfYear == timeEnd.DayOfYear)
                {
                    contentStr += timeEnd.ToString("HH:mm");
                }
                else
                {
                    contentStr += timeEnd.ToString(starttimeFormat);
                    contentStr += gmtStr;
                }
            }
            contentStr += "\n";
            contentStr += CommonFunc.GetLanguageText("ConferenceNum");
            // Uses the displayed, space-grouped number rather than the raw conferenceNum.
            contentStr += this.confNum.Text;
            RoleType role = GlobalControl.Instance.GetMyRole(m_appinfo, m_confInfo.conferenceid);
            if (!string.IsNullOrEmpty(m_confInfo.conferencePwd) && (role == RoleType.RoleAdmin || role == RoleType.RoleJoinhost))
            {
                contentStr += "\n";
                contentStr += CommonFunc.GetLanguageText("ConferencePwd");
                contentStr += m_confInfo.conferencePwd;
            }

            // The link is included whenever shareUrl is set, regardless of the enableShareLink
            // setting that InitUI checks.
            if (!string.IsNullOrEmpty(m_confInfo.shareUrl))
            {
                contentStr += "\n";
                contentStr += "\n";
                contentStr += CommonFunc.GetLanguageText("ConferenceLinkTitle");
                contentStr += "\n";
                contentStr += m_confInfo.shareUrl;
                // EscapeDataString percent-encodes the name so it survives as a query value, e.g.
                // a space becomes %20.
                String appName = System.Uri.EscapeDataString(configInfo.appName);
                contentStr += string.Format("&appName={0}", appName);
            }

            contentStr += "\n";
            contentStr += "\n";

            // Each extra block is added only when the collector holds a link object with the
            // relevant field filled; the app-name tip also needs the config's flag.
            if (InfomationCollector.WeChatLink != null && !string.IsNullOrEmpty(InfomationCollector.WeChatLink.wechatLink))
            {
                contentStr += CommonFunc.GetLanguageText("ClickAndWeiXinJoinMeeting");
                contentStr += "\n";
                contentStr += InfomationCollector.WeChatLink.wechatLink;
                contentStr += "\n";
                contentStr += "\n";
            }                 

            if (configInfo.wechatflag && InfomationCollector.WeChatLink != null && !string.IsNullOrEmpty(InfomationCollector.WeChatLink.wechatAppName))
            {
                contentStr += string.Format(CommonFunc.GetLanguageText("WeiXinJoinMeetingTips"), InfomationCollector.WeChatLink.wechatAppName);
                contentStr += "\n";
                contentStr += "\n";
            }                

            contentStr += string.Format(CommonFunc.GetLanguageText("RalvozoJoinMeetingTips"), 
                configInfo.appName, CommonFunc.GetLanguageText("VideoMeeting"));              
            
            Clipboard.SetDataObject(contentStr);
            GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("CopyConferenceInfoToast"));
        }

        private void shareBtn_Click(object sender, RoutedEventArgs e)
        {
            // Hands the conference to the pipe as a share request, with its mode cast to int for
            // the pipe's mode argument.
            GlobalControl.Instance.WriteToPipe(
                m_appinfo,
                (int)m_confInfo.mode,
                EmVideoConfPipeMsgType.type_shareConference,
                m_confInfo,
                "");
        }

        private void copyConfNum_Click(object sender, RoutedEventArgs e)
        {
            // Removes the grouping spaces InitUI inserted, so "1234 5678 9012" is copied as
            // "123456789012".
            Clipboard.SetDataObject(this.confNum.Text.Replace(" ", string.Empty));
            GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("ConferneceNumCoped") );//已复制会议号
        }

        private void copyConfLick_Click(object sender, RoutedEventArgs e)
        {
            ConfigInfo configInfo = GlobalControl.Instance.GetConfigInfoByAppinfo(m_appinfo);
            // Copies whatever link text is displayed, with the URL-encoded appName appended in the
            // same form as the full invitation.
            string contentStr = this.confLink.Text;
            String appName = System.Uri.EscapeDataString(configInfo.appName);
            contentStr += string.Format("&appName={0}", appName);
            Clipboard.SetDataObject(contentStr);
            GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("ConferenceLinkCoped") );//会议链接已复制
        }
    }
}
