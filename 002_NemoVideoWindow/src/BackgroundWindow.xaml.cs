/*
 * Hosts one mode-specific content window on top of a backdrop that shows a video element and an
 * avatar header behind it. CreateContentByMode builds the content for ConferenceInfo.mode, sizes
 * this window to match it, and subscribes the content's refresh handler to startupSucess, which
 * UpdateUI later fires. The content is given this window as owner and shown only after
 * OnContentRendered has set m_bRendered, either there or from Show. The video element follows
 * m_pid and the showFlag/videoShow pair through SetVideoElement, which also refreshes the header.
 * A normal close is turned into HideWindow unless DoClose was called first.
 */
using System;
using NemoSDK;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;


namespace NemoVideoWindow
{
    public partial class BackgroundWindow : Window
    {
	    /// <summary>
	    /// Set once by OnContentRendered; until then new content is not given an owner here and
	    /// Show does not show the content.
	    /// </summary>
	    private bool m_bRendered;
	    private Window m_content;
	    private MaskWindow m_mask;
	    private ConferenceInfo m_info;
	    public ConferenceInfo CInfo
	    {
		    get
		    { return m_info;}
	    }

	    private AppInfo m_appinfo;
	    public AppInfo AInfo
	    {
		    get
		    { return m_appinfo;}
	    }
	    public Window ContentWin
	    {
		    get
		    { return m_content;}
	    }
	    public bool IsRendered
	    {
		    get
		    { return m_bRendered;}
	    }
        /// <summary>
        /// UInt32.MaxValue means no pid has been chosen yet, so SetVideoElementVisible only records
        /// flags and builds no element until SetPid runs.
        /// </summary>
        uint m_pid = UInt32.MaxValue;
        bool m_hasMask = true;
	    bool m_isShowing;
	    /// <summary>
	    /// Only DoClose sets this, and it is what lets OnClosing really close instead of hiding.
	    /// </summary>
	    bool m_doClose;
	    /// <summary>
	    /// Each content adds its refresh handler when created and removes it in its Closed handler,
	    /// so UpdateUI reaches only contents still open.
	    /// </summary>
	    StartupSucess startupSucess;

	    /// <summary>
	    /// Once NeverShow is set it stays until AllwaysShow arrives; see SetVideoElementVisible.
	    /// </summary>
	    VideoElementShowFlag showFlag = VideoElementShowFlag.ShouldShow;
	    bool videoShow = true;

        public BackgroundWindow(AppInfo appinfo)
        {
		    UpdateAppinfo(appinfo);
		    InitializeComponent();
		}

	    public void UpdateAppinfo(AppInfo appinfo)
	    {
		    this.m_appinfo = appinfo;
	    }

	    public void UpdateConferenceInfo(ConferenceInfo info)
	    {
		    this.m_info = info;
	    }

	    public bool IsShowing()
	    {
		    return m_isShowing;
	    }

	    /// <summary>
	    /// Marks the window showing before base.Show so HideWindow will act on it; the content is
	    /// shown here only if rendering already happened, otherwise OnContentRendered shows it.
	    /// </summary>
	    public new void Show()
	    {
		    m_isShowing = true;
		    base.Show();
		    if (m_bRendered && m_content != null)
		    {
                // For the two start modes the call goes through the StartMeetingWindowContent
                // type, so it binds to a Show that type declares rather than Window.Show.
                if ((m_info.mode == StartUpMode.StartMeetingMode) || (m_info.mode == StartUpMode.StartWithNumMode))
                {
                    (m_content as StartMeetingWindowContent).Show();
                }
                else
                {
                    m_content.Show();
                }
            }
	    }

        public void SetMaskFlag(bool hasMask)
        {
            m_hasMask = hasMask;
        }

        public void SetShowHeaderImgFlag(bool hasHeaderImg)
        {
            background.Visibility = hasHeaderImg ? Visibility.Visible : Visibility.Collapsed;
        }

	    /// <summary>
	    /// Calling this again with the same mode, or switching between StartMeetingMode and
	    /// StartWithNumMode, keeps the current content and returns before m_info and m_appinfo are
	    /// updated; any other mode closes the old content and builds a new one.
	    /// </summary>
	    public  void CreateContentByMode(AppInfo appinfo, ConferenceInfo info)
        {
		    if (m_content != null)
            {
			    if (info.mode == m_info.mode ||
				    (m_info.mode == StartUpMode.StartMeetingMode && info.mode == StartUpMode.StartWithNumMode) ||
				        (m_info.mode == StartUpMode.StartWithNumMode && info.mode == StartUpMode.StartMeetingMode))
                {
				    return;
			    }
			    m_content.Close();
            }
		    UpdateConferenceInfo(info);
            UpdateAppinfo(appinfo);
            // Invite-style contents set this so that the centering below is skipped.
            bool keepLocation = false;
		    switch(m_info.mode)
            {
			    case StartUpMode.InviteMode:{
				    InviteWindowContent content = new InviteWindowContent(this);
				    m_content = content;
				    startupSucess += content.UpdateUI;
				    // When a call is already acked, the content shows its warning strip and grows
				    // by that strip's height, for example 300 plus 40 gives 340.
				    if (InfomationCollector.CallState == (int)SDKCallState.SDKCallAcked) {
					    content.warning.Visibility = System.Windows.Visibility.Visible;
					    content.Height += content.warning.Height;
				    }
				    m_content.Closed += (sender, args) =>
                    {
					    startupSucess -= content.UpdateUI;
				    };
				    // Invite-style contents set keepLocation, which skips centering on the primary
				    // screen below; their position comes from UpdateLocation instead.
				    keepLocation = true;
			    }
			    break;
			    case StartUpMode.Meeting1v1ActiveMode:{
				    Meeting1v1ActiveInvite content = new Meeting1v1ActiveInvite(this);
				    m_content = content;
				    startupSucess += content.UpdateUI;
				    m_content.Closed += (sender, args) =>
                    {
					    startupSucess -= content.UpdateUI;
				    };
			    }
			    break;
			    case StartUpMode.Meeting1v1UnactiveMode:{
				    Meeting1v1UnactiveInvite content = new Meeting1v1UnactiveInvite(this);
				    m_content = content;
				    startupSucess += content.UpdateUI;
				    if (InfomationCollector.CallState == (int)SDKCallState.SDKCallAcked) 
                    {
					    content.warning.Visibility = System.Windows.Visibility.Visible;
					    content.Height += content.warning.Height;
				    }
				    m_content.Closed += (sender, args) => {
					    startupSucess -= content.UpdateUI;
				    };
				    keepLocation = true;
			    }
			    break;
                case StartUpMode.JoinMeetingMode:{
				    JoinMeetingWindowContent content = new JoinMeetingWindowContent(this);
				    m_content = content;
				    startupSucess += content.OnStartupSucess;
				    m_content.Closed += (sender, args) =>
                    {
					    startupSucess -= content.OnStartupSucess;
				    };
			    }
			    break;
			    case StartUpMode.JoinWithNumMode:{
				    JoinWithMeetingNumWindowContent content = new JoinWithMeetingNumWindowContent(this);
				    m_content = content;
				    // The number and title came with the mode, so the content shows them at once.
				    content.UpdateContent(info);
				    startupSucess += content.OnStartupSucess;
				    m_content.Closed += (sender, args) => {
					    startupSucess -= content.OnStartupSucess;
				    };
			    }
			    break;
			    case StartUpMode.StartMeetingMode:
			    case StartUpMode.StartWithNumMode:{
				    StartMeetingWindowContent content = new StartMeetingWindowContent(this, info);
				    m_content = content;
				    startupSucess += content.OnStartupSucess;
				    m_content.Closed += (sender, args) => {
					    startupSucess -= content.OnStartupSucess;
				    };
			    }
			    break;
		    }
		    // The backdrop shows its own warning too; its size is then copied from the content,
		    // which may already include the warning height added above.
		    if (InfomationCollector.CallState == (int)SDKCallState.SDKCallAcked) {
			    warning.Visibility = System.Windows.Visibility.Visible;
		    }
		    this.Width = m_content.Width;
		    this.Height = m_content.Height;

		    // OnContentRendered runs only once, so content created after rendering gets its owner
		    // and centering here; it is still not shown until Show is called.
		    if (m_bRendered) {
			    m_content.Owner = this;
			    m_content.WindowStartupLocation = WindowStartupLocation.CenterOwner;
		    }
		    Title = m_content.Title;
		    if (!keepLocation) {
			    // Centers on the primary screen, for example a 1080-high screen and a 400-high
			    // window give Top = 340.
			    Top = (SystemParameters.PrimaryScreenHeight - Height)/2;
			    Left = (SystemParameters.PrimaryScreenWidth - Width)/2;
		    }
		    // The local user (pid 0) shows behind the content.
		    SetPid(0);
	    }

	    /// <summary>
	    /// Shows the warning when a call is acked or another conference or active meeting exists,
	    /// then picks the tip text from a mode: the acked call's mode, else Meeting1v1ActiveMode
	    /// when only a meeting is active. A site conference alone leaves UnknownMode, which falls
	    /// through to the general meeting tip. Only invite-style contents receive the text, and the
	    /// window height is then copied from the content, which may have resized.
	    /// </summary>
	    public void UpdateCallState(bool haveSiteConference, bool haveMeetingActive)
        {
		    bool showWarning = (InfomationCollector.CallState == (int)SDKCallState.SDKCallAcked) || haveSiteConference || haveMeetingActive;
            StartUpMode mode = StartUpMode.UnknownMode;
            if (showWarning)
            {
                if (InfomationCollector.CallState == (int)SDKCallState.SDKCallAcked)
                {
                    mode = NemoManager.Instance.GetCallConferenceInfo().mode;
                }
                else if (haveMeetingActive)
                {
                    mode = StartUpMode.Meeting1v1ActiveMode;
                }
                warning.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                warning.Visibility = System.Windows.Visibility.Hidden;
            }
		    string acceptString = "";
            if (showWarning)
            {
                if ((mode == StartUpMode.LiveDirectorMode) || (mode == StartUpMode.LiveOutMode))
                {
                    acceptString = CommonFunc.GetLanguageText("AcceptAndEndLiveTips");
                }
                else if(mode == StartUpMode.LiveSubDirectorMode)
                {
                    acceptString = CommonFunc.GetLanguageText("AcceptAndLeveLiveTips");
                }
                else if ((mode == StartUpMode.Meeting1v1ActiveMode) || (mode == StartUpMode.Meeting1v1UnactiveMode))
                {
                    acceptString = CommonFunc.GetLanguageText("AcceptAndLeve1v1Tips");
                }
                else
                {
                    acceptString = CommonFunc.GetLanguageText("AcceptAndLeveMeetingTips");
                }
            }
		    InviteWindowContent content = m_content as InviteWindowContent;
		    if (content != null) {
			    content.UpdateCallState(showWarning, acceptString);
		    }
		    Meeting1v1UnactiveInvite content2 = m_content as Meeting1v1UnactiveInvite;
		    if (content2 != null) {
			    content2.UpdateCallState(showWarning, acceptString);
		    }
		    this.Height = m_content.Height;
	    }

	    /// <summary>
	    /// Moves this window and passes the position to invite-style contents only once they are
	    /// loaded.
	    /// </summary>
	    public void UpdateLocation(double top, double left)
        {
		    Top = top;
		    Left = left;
		    InviteWindowContent content = m_content as InviteWindowContent;
		    if (content != null && content.IsLoaded) {
			    content.UpdateLocation(top, left);
		    }
		    Meeting1v1UnactiveInvite content2 = m_content as Meeting1v1UnactiveInvite;
		    if (content2 != null && content2.IsLoaded) {
			    content2.UpdateLocation(top, left);
		    }
	    }

	    public void UpdateMeeting1v1Otherdepartment(string department)
        {
		    Meeting1v1ActiveInvite content = m_content as Meeting1v1ActiveInvite;
		    if (content != null) {
			    string departmentString = department;
			    int len = departmentString.Length;
			    // Keeps the last 27 characters, for example a 30-character name becomes "..." plus
			    // its last 27 characters.
			    if (len > 27) {
				    departmentString = "..." + departmentString.Substring(len-27, 27);
			    }
			    LogHelper.Info(string.Format("UpdateMeeting1v1Otherdepartment {0}",  departmentString));
			    content.department.Text = departmentString;
		    }
	    }

	    public void UpdateContactsCount(string count, string extStr)
        {
		    StartMeetingWindowContent content = m_content as StartMeetingWindowContent;
		    if (content != null) {
			    content.memberCount.Text = count;
                // A count of four or more characters, such as "1000", drops to font size 10 so it
                // fits.
                if (count.Length > 3)
                {
                    content.memberCount.FontSize = 10;
                }
			    content.enterBtn.Content = string.Format(CommonFunc.GetLanguageText("EntryMeetingBtnText"), count);
                // The toast appears only for this exact marker string.
                if (extStr == "ModidfyBmLevel")
                {
				    GlobalControl.Instance.showToast(CommonFunc.GetLanguageText("ModifyBmLevel"), content);
			    }
		    }
	    }

        /// <summary>
        /// Changes the flag while keeping the current videoShow value.
        /// </summary>
        public void SetVideoElementVisible(VideoElementShowFlag flag)
        {
            SetVideoElementVisible(flag, this.videoShow);
        }

        public void SetVideoElementVisible(VideoElementShowFlag flag, bool bShow)
        {
            LogHelper.Info(string.Format("set video element visible flag : {0}, show : {1}, current flag : {2}, current show : {3}",
                flag, bShow, showFlag, videoShow));
            // videoShow is stored even when the NeverShow check below returns early, so a later
            // AllwaysShow uses the newest value.
            this.videoShow = bShow;
            if (this.showFlag == VideoElementShowFlag.NeverShow && flag != VideoElementShowFlag.AllwaysShow)
            {
                return;
            }
            this.showFlag = flag;
            // Without a pid there is nothing to bind yet; SetPid builds the element when one
            // arrives.
            if (m_pid != UInt32.MaxValue)
            {
                SetVideoElement();
            }
        }

        public void SetPid(uint pid)
        {
            // Rebuilds only on a real change, so the SetPid(0) in CreateContentByMode rebuilds the
            // element only when the pid was not already 0.
            if (m_pid != pid)
            {
                m_pid = pid;
                SetVideoElement(); 
            }
        }

        private void SetVideoElement()
        {
            FrameworkElement element = null;
            if ((this.showFlag != VideoElementShowFlag.NeverShow) && this.videoShow)
            {
                // Invite mode and one-to-one conferences show the local duplicate video; other
                // modes show the member for m_pid.
                if ((m_info.mode == StartUpMode.InviteMode) || (m_info.type == ConferenceType.One2One))
                {
                    element = NemoManager.Instance.GetVideoElement4LocalDuplicate(control);
                    LogHelper.Info(string.Format("background set invite video element {0}", element));
                }
                else
                {
                    element = NemoManager.Instance.GetVideoElement(m_pid, control);
                    LogHelper.Info(string.Format("background set video element, pid : {0}, element : {1}", m_pid, element));
                }

            }

            // A null element, such as when hidden by flag or videoShow, collapses the video area
            // so the header stays visible.
            control.Child = element;
            control.Visibility = element != null ? Visibility.Visible : Visibility.Collapsed;
            UpdateVideoHeader();
        }

        /// <summary>
        /// Uses the member's own header image when pid maps to a uniqid that has a header entry,
        /// with header.png as fallback; otherwise picks an icon by device type. Any exception is
        /// only logged.
        /// </summary>
        public void UpdateVideoHeader()
        {
            try
            {
                String uniqId = "";
                if (InfomationCollector.G_Pid2Uniqid.ContainsKey(this.m_pid))
                {
                    uniqId = InfomationCollector.G_Pid2Uniqid[m_pid];
                }

                if (!string.IsNullOrEmpty(uniqId) &&
                    InfomationCollector.G_Uniqid2Header.ContainsKey(uniqId))
                {
                    CommonFunc.GetNetworkImage(InfomationCollector.G_Uniqid2Header[uniqId],
                        header, @"pack://application:,,,/../../image/header/header.png");
                }
                else
                {
                    var devType = NemoManager.Instance.GetMemberType(m_pid);
                    switch (devType)
                    {
                        case SDKDeviceType.XTDE_MOBILE:
                            header.Source = new BitmapImage(new Uri(@"pack://application:,,,/../../image/header/phone_headerr.png"));
                            break;
                        case SDKDeviceType.XTDE_HARDWARE:
                        case SDKDeviceType.XTDE_MCM:
                            header.Source = new BitmapImage(new Uri(@"pack://application:,,,/../../image/header/xy_header.png"));
                            break;
                        default:
                            header.Source = new BitmapImage(new Uri(@"pack://application:,,,/../../image/header/header.png"));
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
        }

	    /// <summary>
	    /// Lets every subscribed content refresh, then removes the mask shown while waiting.
	    /// </summary>
	    public void UpdateUI()
        {
		    if (startupSucess != null)
            {
			    startupSucess();
		    }
		    closeMask();
	    }

	    /// <summary>
	    /// Does nothing when not showing. The content is closed and cleared, so the next
	    /// CreateContentByMode builds a fresh one, and the video child is dropped before hiding.
	    /// GlobalControl is told afterwards so it can check the remaining video windows.
	    /// </summary>
	    public void HideWindow()
        {
            try
            {
                if (!m_isShowing)
                {
                    return;
                }
                LogHelper.Info("hide background window");
                if (m_content != null)
                {
                    LogHelper.Info("background window content closing");
                    m_content.Hide();
                    m_content.Close();
                    m_content = null;
                    LogHelper.Info("background window content closed");
                }
                closeMask();
                control.Child = null;
                m_isShowing = false;
                Hide();
                GlobalControl.Instance.CheckSomeVideoWindowAlive(m_appinfo, m_info.mode);
                LogHelper.Info("hide background window over");
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ToString());
            }
	    }
        public void DoClose()
        {
            LogHelper.Info("background do close");
            m_doClose = true;
            this.Close();
        }

	    /// <summary>
	    /// Does nothing when masks are disabled or one already exists; the mask matches the
	    /// content's size and position and is owned by it, so m_content must be set.
	    /// </summary>
	    public void showMask()
        {
		    if (!m_hasMask)
            {
			    return;
		    }
		    if (m_mask == null)
            {
			    m_mask = new MaskWindow(m_appinfo, this.m_info.mode, true);
			    m_mask.Height = m_content.Height;
			    m_mask.Width = m_content.Width;
			    m_mask.Owner = m_content;
			    m_mask.Top = m_content.Top;
			    m_mask.Left = m_content.Left;
			    m_mask.Show();
		    }
	    }

	    public  void closeMask() 
        {
		    if (m_mask != null)
            {
                LogHelper.Info("close mask window");
			    m_mask.Close();
			    m_mask = null; 
		    }
	    }

        /// <summary>
        /// The ref values are left as the caller passed them unless the content is an
        /// InviteWindowContent.
        /// </summary>
        public void GetInviteMicAndVideoStatus(ref BtnStatus micStatus, ref BtnStatus videoStatus)
        {
            InviteWindowContent content = m_content as InviteWindowContent;
            if (content != null)
            {
                micStatus = content.InviteMicStatus;
                videoStatus = content.InviteVideoStatus;
            }
        }

	    public void StopMask() 
        {
		    InviteWindowContent content = m_content as InviteWindowContent;
		    if (content != null) {
			    content.StopMask();
		    }
            Meeting1v1UnactiveInvite content1 = m_content as Meeting1v1UnactiveInvite;
            if (content1 != null)
            {
                content1.StopMask();
            }
	    }

	    /// <summary>
	    /// Rebuilds the video only while this window is visible and not minimized.
	    /// </summary>
	    public void OnVideoStateChanged(BtnStatus status)
        {
		    if ((this.WindowState != WindowState.Minimized) && (this.Visibility == System.Windows.Visibility.Visible))
            {
			    SetVideoElement();
		    }
	    }

	    /// <summary>
	    /// A call made from the showing content that ends before it connects takes the masks away,
	    /// so the user can try again.
	    /// </summary>
	    private void OnCallStateChanged(SDKCallStateInfo info)
        {
		    if (m_isShowing && info.callState == SDKCallState.SDKCallDisconnected)
            {
			    closeMask();
			    StopMask();
		    }
	    }

	    protected override void OnContentRendered(EventArgs e)
        {
		    base.OnContentRendered(e);

		    // Subscribes to SDK events only now, and OnClosed removes the same handlers.
		    m_bRendered = true;
		    try
            {
			    NemoManager.Instance.VideoStateChangedEvent += this.OnVideoStateChanged;
			    NemoManager.Instance.Callback.CallStateEvent += this.OnCallStateChanged;
			    if (m_content != null)
                {
				    m_content.Owner = this;
				    m_content.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				    if ((m_info.mode == StartUpMode.StartMeetingMode) || (m_info.mode == StartUpMode.StartWithNumMode))
                    {
					    (m_content as StartMeetingWindowContent).Show();
				    }
                    else
                    {
				        m_content.Show();
				    }
			    }
			    if (m_info != null) 
                {
				    LogHelper.Info(string.Format("meeting background window rendered : {0}", m_info.mode));
			    }
		    }
            catch(Exception ex)
            {
				LogHelper.Error(ex.ToString());
			}
	    }

	    /// <summary>
	    /// Unless DoClose was called, the close is cancelled and the window is only hidden, so it
	    /// can be shown again.
	    /// </summary>
	    protected override void OnClosing(CancelEventArgs e)
        {
		    LogHelper.Info(string.Format("background closing : {0}", m_doClose));
            if (m_doClose)
            {
                base.OnClosing(e);
                return;
            }
            e.Cancel = true;
            HideWindow();
	    }

	    /// <summary>
	    /// Closes the content and mask as well, since they are separate windows.
	    /// </summary>
	    protected override void OnClosed(EventArgs e)
        {
		    LogHelper.Info("background window closed");
		    NemoManager.Instance.VideoStateChangedEvent -= this.OnVideoStateChanged;
		    NemoManager.Instance.Callback.CallStateEvent -= this.OnCallStateChanged;
		    if (m_content != null)
            {
			    m_content.Close();
			    m_content = null; 
		    }
		    if (m_mask != null)
            {
			    m_mask.Close();
			    m_mask = null;
		    }
		    base.OnClosed(e);
	    }
    }
}
