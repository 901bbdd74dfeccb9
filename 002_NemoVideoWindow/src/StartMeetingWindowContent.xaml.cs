/*
 * Sets up a meeting before it starts: title, nickname, audio or video mode, security level,
 * passwords and member count, then asks GlobalControl to start it. The constructor reads the app
 * config to decide which media controls show and what the default nickname is, then calls
 * type_Click to apply the chosen mode. OnStartupSucess fills a default title and enables the
 * controls, and Show opens the security-level dialog. Choices live in InfomationCollector's static
 * fields and in m_SelectLevel until enterBtn_Click gathers them into a StartConferenceParam.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using Newtonsoft.Json;
namespace NemoVideoWindow
{
    /// <summary>
    /// StartMeetingWindowContent.xaml 的交互逻辑
    /// </summary>
    //会议操作界面
    public partial class StartMeetingWindowContent : WindowContentBase
    {
        /// <summary>
        /// Upper limit for the meeting title, enforced in titleBox_TextChanged; the nickname has
        /// its own limit of 64 in nickNameBox_TextChanged.
        /// </summary>
        private const int MaxLength = 200;
        /// <summary>
        /// Camera state to restore when the user switches back to video mode; Status_Disable is
        /// stored as Status_Close, so a restore never asks for the disabled state.
        /// </summary>
        private BtnStatus m_oldVideoStatus;
        //用来保存选择的会议级别
        private int m_SelectLevel;
        //当前选择的名称 确定时赋值给m_SelectLevel
        private string m_SelcetName;
        //用一个info结构体保存原始的会议信息
        private ConferenceInfo m_info;
        /// <summary>
        /// ConferenceInfo is held by reference, so when UpdateBmSeletLevel replaces its vBmMeta
        /// list, the object passed in by the caller changes too.
        /// </summary>
        public StartMeetingWindowContent(BackgroundWindow parent, ConferenceInfo info) : base(parent)
        {
            InitializeComponent();
            m_info = info;
            LogHelper.Info(string.Format("start meeting window guid is {0}", m_guid));
            // Takes the camera state at open time, so the first type_Click in video mode reapplies
            // the state the camera already had.
            m_oldVideoStatus = InfomationCollector.CurrentVideoStatus;
            if (m_oldVideoStatus == BtnStatus.Status_Disable)
            {
                m_oldVideoStatus = BtnStatus.Status_Close;
            }
            //设置水印
            watermark.AInfo = m_parent.AInfo;
            // The watermark is registered here and removed in the Closed handler below, so each
            // registration has a matching removal when the window goes away.
            GlobalControl.Instance.AddWatermarkItem(watermark);
            this.Closed += delegate (object a, EventArgs b)
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };

            // With no config, the default record flag is left unset, which reads as not recording.
            ConfigInfo tmpConfig = GlobalControl.Instance.GetConfigInfoByAppinfo(m_parent.AInfo);
            //在切换成视频模式时需要这些信息
            InfomationCollector.G_DefaultRecord = tmpConfig?.defaultRecord;

            // With no config, media mode and nickname setup are skipped; the nickname box and
            // placeholder stay as the XAML defines them.
            if (tmpConfig != null)
            {
                // The video element is hidden only for an audio-only config; the audio/video
                // selector shows only when the config allows both types.
                m_parent.SetVideoElementVisible(VideoElementShowFlag.ShouldShow, !(tmpConfig.meetingtype == MeetingType.Audio));
                meetingTypeGrid.Visibility = tmpConfig.meetingtype == MeetingType.VideoAndAudio ? Visibility.Visible : Visibility.Collapsed;
                if (tmpConfig.meetingtype == MeetingType.Audio)
                {
                    // An audio-only config checks the voice radio and closes the camera, so the
                    // later type_Click call takes its audio branch.
                    voiceType.IsChecked = true;
                    NemoManager.Instance.SetVideoMute(BtnStatus.Status_Close, StateChangeLevel.LowLevel);
                    video.Visibility = Visibility.Collapsed;
                    virtualSet.Visibility = Visibility.Collapsed;
                }
                //ini显示的昵称
                var strNick = tmpConfig.displayNickname;
                if (string.IsNullOrEmpty(strNick))
                {
                    strNick = tmpConfig.displayName;
                }
                nickNameBox.Text = strNick;
                nickNameBox.CaretIndex = strNick.Length;
                // The placeholder keeps the config nickname, which enterBtn_Click uses as a
                // fallback when the box is left blank; it is hidden because the box already holds
                // that text.
                this.NameTbxPlaceHolder.Text = strNick;
                this.NameTbxPlaceHolder.Visibility = System.Windows.Visibility.Collapsed;
                //兼容低版本
                if (tmpConfig.versionsequence < 4)
                {
                    this.nicknameBorder.Visibility = System.Windows.Visibility.Collapsed;
                    this.nicknameText.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            //判断是否有保密级别传入
            if (m_info.bmLevel > 0)
            {
                // The security-level display shows only when a level is passed in (bmLevel > 0);
                // Show then opens the level dialog under the same condition.
                baomi.Visibility = Visibility.Visible;
                baomiLine.Visibility = Visibility.Visible;
            }
            else
            {
                baomi.Visibility = Visibility.Collapsed;
                baomiLine.Visibility = Visibility.Collapsed;
            }


            // Applies the current radio state once at startup: video mode reapplies
            // m_oldVideoStatus, and audio mode closes the camera.
            type_Click(null, null);
        }

        /// <summary>
        /// Called once loading succeeds; until then enterBtn, mic, video, member and moreSet stay
        /// disabled, and titleBox_TextChanged keeps enterBtn off while moreSet is disabled.
        /// </summary>
        public void OnStartupSucess()
        {
            //加载成功时设置默认会议名称
            if (string.IsNullOrEmpty(titleBox.Text))
            {
                ConfigInfo tmpConfig = GlobalControl.Instance.GetConfigInfoByAppinfo(m_parent.AInfo);
                if (tmpConfig != null)
                {
                    var tmpNick = tmpConfig.displayNickname;
                    if (string.IsNullOrEmpty(tmpNick))
                    {
                        tmpNick = tmpConfig.displayName;
                    }
                    // Fills the title only when it is empty, so a title typed earlier is kept; the
                    // localized text gets the nickname in place of its {0}, or the display name
                    // when no nickname is set.
                    titleBox.Text = string.Format(CommonFunc.GetLanguageText("MeetingCreateBy"), tmpNick);
                }
                titleBox.CaretIndex = titleBox.Text.Length;
            }
            //加载成功后，设置界面元素
            moreSet.IsEnabled = true;
            mic.IsEnabled = true;
            video.IsEnabled = true;
            member.IsEnabled = true;
            // Setting titleBox.Text above ran TextChanged while moreSet was still disabled, so
            // enterBtn is enabled here explicitly.
            enterBtn.IsEnabled = true;
            //加载成功后,设置控件焦点
            if (IsActive)
            {
                // Focus moves to the title box only while this window is active.
                SetFocus();
            }
        }
        private void SetFocus()
        {
            System.Windows.Input.Keyboard.Focus(this.titleBox);
            titleBox.CaretIndex = titleBox.Text.Length;
        }

        public void Show()
        {
            // Opens the security-level dialog after showing; bmbtn_Click posts its work to the
            // dispatcher, so the dialog opens after the window has been shown.
            base.Show();
            bmbtn_Click(null, null);
        }
        //改变麦克风状态
        protected override void micStateChanged(BtnStatus status)
        {
            // The mic shows as muted for every state but Open, Disable included; the warning mark
            // shows only for Disable.
            mic.IsMute = status == BtnStatus.Status_Open ? false : true;
            mic.warning.Visibility = status == BtnStatus.Status_Disable ? Visibility.Visible : Visibility.Collapsed;
            base.micStateChanged(status);
        }
        public override void videoStateChanged(BtnStatus status)
        {
            // The base class gets Status_Close whenever the config is audio-only or voice mode is
            // chosen, while the video button below still reflects the real status.
            ConfigInfo tmpConfig = GlobalControl.Instance.GetConfigInfoByAppinfo(m_parent.AInfo);
            if (tmpConfig!=null&&tmpConfig.meetingtype == MeetingType.Audio)
            {
                base.videoStateChanged(BtnStatus.Status_Close);
            }
            else if (voiceType.IsChecked == true)
            {
                base.videoStateChanged(BtnStatus.Status_Close);
            }
            else
            {
                base.videoStateChanged(status);
            }
          
            video.IsMute = status == BtnStatus.Status_Open ? false : true;
            video.warning.Visibility = status == BtnStatus.Status_Disable ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Asks for a meeting password; on OK it is stored and the start is retried through
        /// enterBtn_Click, and on cancel the parent's mask is closed.
        /// </summary>
        public void ForcePassword()
        {
            InputPasswordDlg dlg = new InputPasswordDlg(false, true);
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (dlg.ShowDialog() == true)
            {
                //强制输入会议密码
                InfomationCollector.G_MeetingPwd = dlg.pwd.Password;
                enterBtn_Click(null, null);
            }
            else
            {
                m_parent.closeMask();
            }
        }
        #region 控制菜单内鼠标按下事件
        /// <summary>
        /// 更多设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void moreSet_Click(object sender, RoutedEventArgs e)
        {
            //显示
            MeetingMoreSet dlg = new MeetingMoreSet(m_parent.AInfo);
            dlg.Owner = this;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Values change only when the dialog is confirmed, and an unchecked password box
            // leaves the earlier global password as it was.
            if (dlg.ShowDialog() == true)
            {
                //修改群控密码
                if (dlg.chkContrlPwd.IsChecked == true)
                {
                    InfomationCollector.G_ControlPwd = dlg.controlPassword.Password;
                }
                //修改会议密码
                if (dlg.chkMeetingPwd.IsChecked == true)
                {
                    InfomationCollector.G_MeetingPwd = dlg.meetingPassword.Password;
                }
                //会议默认录制
                InfomationCollector.G_DefaultRecord = dlg.chkRecord.IsChecked;
                // G_DefaultRecord keeps the nullable checkbox value, and enterBtn_Click turns it
                // into a plain bool by comparing with true.
                InfomationCollector.G_JoinMicMute = (dlg.chkMicMute.IsChecked == true);
            }
        }

        private void enterBtn_Click(object sender, RoutedEventArgs e)
        {
            //先获取昵称
            var nicktmp = nickNameBox.Text.Trim();
            if (string.IsNullOrEmpty(nicktmp))
            {
                nicktmp = this.NameTbxPlaceHolder.Text;
            }
            InfomationCollector.G_MySetTempNickName = nicktmp;
            //判断是否需要显示保密级别。
            if (m_info.bmLevel > 0)
            {
                //需要显示保密级别，如果没有选择，则提示选择
                if (m_SelectLevel == 0)
                {
                    // When a security level is required but none has been chosen, starting is
                    // refused and a toast asks for one.
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("SelectMeetLevel"), this);
                    return;
                }
            }
            ConfigInfo tmpConfig = GlobalControl.Instance.GetConfigInfoByAppinfo(m_parent.AInfo);
            if (tmpConfig == null)
            {
                LogHelper.Error("conference config is null");
                return;
            }
            int count = 1;
            // TryParse writes 0 when the text is not a number, overwriting the initial 1. For
            // example, "12" with maxmembernumber 10 shows the limit message with 10 and returns.
            Int32.TryParse(memberCount.Text, out count);
            if (count > tmpConfig.maxmembernumber)
            {
                GlobalControl.Instance.ShowMsg(string.Format(CommonFunc.GetLanguageText("ExceedingNumberLimit"), tmpConfig.maxmembernumber), this, "");
                return;
            }
            //申请创建会议
            StartConferenceParam param = new StartConferenceParam
            {
                videoMute = (InfomationCollector.CurrentVideoStatus == BtnStatus.Status_Close),
                micMute = (InfomationCollector.CurrentMicStatus == BtnStatus.Status_Close),
                autoRecord = (InfomationCollector.G_DefaultRecord == true),
                micJoinMute = (InfomationCollector.G_JoinMicMute),
                meetingPwd = InfomationCollector.G_MeetingPwd,
                controlPwd = InfomationCollector.G_ControlPwd,
                conferenceSubject = titleBox.Text,
                bmLevel = m_SelectLevel,
                type = videoType.IsChecked == true ? ConfMaskType.VideoAndAudio : ConfMaskType.Audio,
                conferencenickName = nicktmp

            };
            // videoMute is true only for Status_Close, and the type is Audio unless the video
            // radio is checked.
            GlobalControl.Instance.StartMeeting(m_parent.AInfo, param);
        }
        /// <summary>
        /// 名称编辑框改变时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void titleBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty title, or a startup not yet done (moreSet is enabled only by
            // OnStartupSucess), disables starting. Titles longer than 200 characters are cut back;
            // assigning Text raises this handler again, and the second pass sees exactly 200.
            enterBtn.IsEnabled = (titleBox.Text.Length > 0) && moreSet.IsEnabled;
            if (titleBox.Text.Length > MaxLength)
            {
                titleBox.Text = titleBox.Text.Substring(0, MaxLength);
                titleBox.CaretIndex = MaxLength;
                // Text is assigned before the toast, so the handler has already run again on the
                // 200-character title.
                GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("MeetingTitleTooLenth"), this);
            }
        }

        /// <summary>
        /// 音频视频模式改变时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void type_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Info(string.Format("meeting type changed : {0}", videoType.IsChecked));
            // Leaving video mode first saves the camera state, with Disable stored as Close, and
            // then closes the camera. Returning to video mode reopens the camera only if it was
            // open before.
            if (videoType.IsChecked == true)
            {
                m_parent.SetVideoElementVisible(VideoElementShowFlag.ShouldShow, true);
                NemoManager.Instance.SetVideoMute(m_oldVideoStatus, StateChangeLevel.LowLevel);
                video.Visibility = Visibility.Visible;
                virtualSet.Visibility = Visibility.Visible;
            }
            else
            {
                m_parent.SetVideoElementVisible(VideoElementShowFlag.ShouldShow, false);
                m_oldVideoStatus = InfomationCollector.CurrentVideoStatus;
                if (m_oldVideoStatus == BtnStatus.Status_Disable)
                {
                    m_oldVideoStatus = BtnStatus.Status_Close;
                }
                NemoManager.Instance.SetVideoMute(BtnStatus.Status_Close, StateChangeLevel.LowLevel);
                video.Visibility = Visibility.Collapsed;
                virtualSet.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 添加到会议
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void member_Click(object sender, RoutedEventArgs e)
        {
            //判断是否显示保密级别
            if (m_info.bmLevel > 0)
            {
                //需要显示保密级别，如果没有选择，则提示选择
                if (m_SelectLevel == 0)
                {
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("SelectMeetLevel"), this);
                    return;
                }
            }
            // With deviceManager on, a popup offers a person or device choice; otherwise the
            // person picker request goes straight over the pipe with the current security level.
            ConfigInfo tmpConfig = GlobalControl.Instance.GetConfigInfoByAppinfo(m_parent.AInfo);
            if (tmpConfig.deviceManager)
            {
                addControl.IsOpen = true;
            }
            else
            {
                GlobalControl.Instance.WriteToPipe(m_parent.AInfo, (int)m_parent.CInfo.mode, EmVideoConfPipeMsgType.type_onChooseContacts, m_SelectLevel, "person");
            }
        }

        private void addPerson_Click(object sender, RoutedEventArgs e)
        {
            GlobalControl.Instance.WriteToPipe(m_parent.AInfo, (int)m_parent.CInfo.mode, EmVideoConfPipeMsgType.type_onChooseContacts, m_SelectLevel, "person");
            addControl.IsOpen = false;
        }

        private void addDevice_Click(object sender, RoutedEventArgs e)
        {
            // The device request sends null where the person request sends the security level.
            GlobalControl.Instance.WriteToPipe(m_parent.AInfo, (int)m_parent.CInfo.mode, EmVideoConfPipeMsgType.type_onChooseContacts, null, "device");
            addControl.IsOpen = false;
        }

        private void addControl_Closed(object sender, EventArgs e)
        {
            // Pairs with addControl_Opened, which registers the popup watermark each time it
            // opens.
            GlobalControl.Instance.RemoveWatermarkItem(addControlWatermark);
        }

        private void addControl_Opened(object sender, EventArgs e)
        {
            addControlWatermark.AInfo = m_parent.AInfo;
            GlobalControl.Instance.AddWatermarkItem(addControlWatermark);
        }

        #endregion
        //选择保密级别
        public void UpdateBmSeletLevel(int SelectLevel)
        {
            // Keeps only levels at or below the chosen one. For example, levels 1, 2 and 3 with 2
            // chosen leave 1 and 2, and bmtxt shows level 2's name. If no level matches, bmtxt
            // keeps its old text, and the new level is still sent over the pipe.
            m_SelectLevel = SelectLevel;
            //去除高于选择级别的级别
            List<BmMeta> tmpMeta = new List<BmMeta>();
            foreach (BmMeta tmp in m_info.vBmMeta)
            {
                if (tmp.levelid == SelectLevel)
                {
                    bmtxt.Text = tmp.name;
                }
                if (tmp.levelid <= SelectLevel)
                {
                    tmpMeta.Add(tmp);
                }
            }
            // Clear empties the old list object itself, so anything else still holding that list
            // sees it empty.
            m_info.vBmMeta.Clear();
            m_info.vBmMeta = tmpMeta;
            LogHelper.Info("m_SelectLevel:" + m_SelectLevel);
            GlobalControl.Instance.WriteToPipe(m_parent.AInfo, (int)m_parent.CInfo.mode, EmVideoConfPipeMsgType.type_updateBmLevel, m_SelectLevel, "");
        }
        private void bmbtn_Click(object sender, RoutedEventArgs e)
        {
            // Posted with BeginInvoke, so the dialog runs after the current dispatcher work, such
            // as the Show call.
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                LogHelper.Info("bmLevel:" + m_info.bmLevel);
                if (m_info.bmLevel > 0)
                {
                    LogHelper.Info("BmMeta:" + JsonConvert.SerializeObject(m_info.vBmMeta));
                    List<BmMeta> bmMetaList = m_info.vBmMeta;
                    if (bmMetaList != null)
                    {
                        bmMetaList.Sort(delegate (BmMeta p1, BmMeta p2)
                        {
                            // The list is sorted in place by levelid, highest first, so levels 1,
                            // 2, 3 are listed as 3, 2, 1.
                            return -p1.levelid.CompareTo(p2.levelid);
                        });
                        var bmDlg = new BmDlg(m_parent.AInfo);
                        bmDlg.Owner = this;
                        bmDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        var items = new List<DevInfo>();
                        foreach (var bmMeta in bmMetaList)
                        {
                            var item = new DevInfo();
                            item.Name = bmMeta.name;
                            item.Value = bmMeta.levelid.ToString();
                            items.Add(item);
                        }
                        // Holds the key picked in the dropdown callback; on confirm, m_SelectLevel
                        // and the pipe are updated only when this differs from the current level.
                        var tmpSelectLevel = 0;
                        // The current level is passed as the preselected key; at 0 the button
                        // instead shows the localized "select" prompt.
                        bmDlg.BmBox.Init(items, m_SelectLevel.ToString(), false, delegate (string key, string value)
                        {
                            if (!string.IsNullOrEmpty(key))
                            {
                                bmDlg.BmBox.btn.Content = value;
                                tmpSelectLevel = Int32.Parse(key);
                                m_SelcetName = value;
                            }
                        });
                        if (m_SelectLevel == 0)
                        {
                            bmDlg.BmBox.btn.Content = CommonFunc.GetLanguageText("select");
                        }
                        if (bmDlg.ShowDialog() == true)
                        {
                            if (m_SelectLevel != tmpSelectLevel)
                            {
                                bmtxt.Text = m_SelcetName;
                                m_SelectLevel = tmpSelectLevel;
                                LogHelper.Info("m_SelectLevel:" + m_SelectLevel);
                                GlobalControl.Instance.WriteToPipe(m_parent.AInfo, (int)m_parent.CInfo.mode, EmVideoConfPipeMsgType.type_updateBmLevel, m_SelectLevel, "");
                            }
                        }
                        else
                        {
                            if (m_SelectLevel == 0)
                            {
                                //没有选择保密级别，则撤回
                                closeBtn_Click(null, null);
                            }
                        }
                    }
                }
            }));
        }

        private void nickNameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Posted to the dispatcher so Text is rewritten outside the current TextChanged event;
            // each rewrite raises the handler again, and that pass finds nothing left to strip.
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                var text = nickNameBox.Text.TrimStart();
                // Keeps word characters, whitespace, CJK ideographs in U+4E00 to U+9FA5,
                // backslash, slash and hyphen, and drops everything else. Only leading spaces are
                // trimmed while the user is typing, so a space can be typed between words; the
                // trailing ones are trimmed when the meeting starts.
                if (System.Text.RegularExpressions.Regex.IsMatch(text, @"[^\w\s\u4e00-\u9fa5\\\/\-]"))
                {
                    text = System.Text.RegularExpressions.Regex.Replace(text, @"[^\w\s\u4e00-\u9fa5\\\/\-]", "");
                    nickNameBox.Text = text;
                    nickNameBox.CaretIndex = nickNameBox.Text.Length;
                }
                else
                {
                    // Text is written back even when nothing was removed, so leading spaces
                    // disappear as they are typed.
                    nickNameBox.Text = text;
                }
                // Nicknames are cut to 64 characters. For example, a 70-character entry keeps its
                // first 64, the caret moves to the end and a toast is shown.
                if (nickNameBox.Text.Length > 64)
                {
                    nickNameBox.Text = nickNameBox.Text.Substring(0, 64);
                    nickNameBox.CaretIndex = 64;
                    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("MeetingNickNameTooLenth"), this);
                }
                //如果昵称为空，则显示名称
                if (string.IsNullOrEmpty(nickNameBox.Text))
                {
                    this.NameTbxPlaceHolder.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.NameTbxPlaceHolder.Visibility = System.Windows.Visibility.Collapsed;
                }
            }));
        }


    }
}
