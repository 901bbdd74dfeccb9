/*
 * A selectable row describing one network line and its send/receive test results, owned by a
 * MeetingSettingDlg. SetNetworkStatus moves the row between none, checking and selected, restyling
 * it and starting or stopping a spinning indicator. SetVeak and ResetStatus fill in the two result
 * labels. Hover styling and clicks are suppressed while the parent dialog reports a network check
 * in progress, and a click only raises selectedEvent, leaving any status change to whoever handles
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace NemoVideoWindow
{
    /// <summary>
    /// NetworkLineInfoItem.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkLineInfoItem : UserControl
    {
        /// <summary>
        /// Starts as Status_None, so a first SetNetworkStatus(Status_None) returns early and the
        /// appearance defined in XAML stays untouched.
        /// </summary>
        private NetworkStatus m_status = NetworkStatus.Status_None;
        /// <summary>
        /// Delegate raised on a left click when no check is running; while it is null, clicks do
        /// nothing.
        /// </summary>
        public NetworkLineSelected selectedEvent;

        public string SitePath { get; set; } = "";
        public string Address { get; set; } = "";
        /// <summary>
        /// Queried on hover and on click to learn whether a network check is running.
        /// </summary>
        private MeetingSettingDlg m_parent;
        public NetworkLineInfoItem(MeetingSettingDlg parent)
        {
            m_parent = parent;
            InitializeComponent();
        }

        public bool IsSelected()
        {
            return (m_status == NetworkStatus.Status_Selected);

        }

        public void SetNetworkStatus(NetworkStatus status)
        {
            // Skipping an unchanged status keeps a running spin animation from being rebuilt and
            // restarted on repeated Checking calls.
            if (status == m_status)
            {
                return;
            }
            m_status = status;
            switch (status)
            {
                case NetworkStatus.Status_None:
                    _bkg.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                    _bkg.CornerRadius = new CornerRadius(4);
                    networkLineName.Foreground = new SolidColorBrush(Color.FromRgb(17, 17, 17));
                    selected.Visibility = Visibility.Hidden;
                    checking.Visibility = Visibility.Hidden;
                    startChecking(false);
                    break;
                case NetworkStatus.Status_Checking:
                    _bkg.Background = new SolidColorBrush(Color.FromRgb(241, 247, 255));
                    _bkg.CornerRadius = new CornerRadius(4);
                    networkLineName.Foreground = new SolidColorBrush(Color.FromRgb(52, 122, 252));
                    selected.Visibility = Visibility.Hidden;
                    checking.Visibility = Visibility.Visible;
                    startChecking(true);
                    break;
                case NetworkStatus.Status_Selected:
                    _bkg.Background = new SolidColorBrush(Color.FromRgb(241, 247, 255));
                    _bkg.CornerRadius = new CornerRadius(4);
                    networkLineName.Foreground = new SolidColorBrush(Color.FromRgb(52, 122, 252));
                    selected.Visibility = Visibility.Visible;
                    checking.Visibility = Visibility.Hidden;
                    startChecking(false);
                    break;
            }
        }

        public void SetVeak(uint sendLevel, uint recvLevel)
        {
            // Colour scale: level 1 is green, 2 to 4 is dark grey at alpha 222, and anything else,
            // including 0 and 5, is red. Example: sendLevel 3 gives the alpha-222 colour and the
            // NetTestResultNormal text.
            if (sendLevel == 1)
            {
                testSendStatus.Foreground = new SolidColorBrush(Color.FromArgb(255, 20, 171, 77));
            }
            else if (sendLevel > 1 && sendLevel < 5)
            {
                testSendStatus.Foreground = new SolidColorBrush(Color.FromArgb(222, 0, 0, 0));
            }
            else
            {
                testSendStatus.Foreground = new SolidColorBrush(Color.FromRgb(255, 73, 92));
            }

            if (recvLevel == 1)
            {
                testRecvStatus.Foreground = new SolidColorBrush(Color.FromArgb(255, 20, 171, 77));
            } else if (recvLevel > 1 && recvLevel < 5)
            {
                testRecvStatus.Foreground = new SolidColorBrush(Color.FromArgb(222, 0, 0, 0));
            }
            else
            {
                testRecvStatus.Foreground = new SolidColorBrush(Color.FromRgb(255, 73, 92));
            }

            // Texts map levels 1 to 5 to five grades; any other value, such as 0 or 6, shows
            // NetTestError. The same variable is reused, so the receive label is written before
            // the variable is overwritten for send.
            string text = "";
            if(recvLevel == 1)
            {
                text = CommonFunc.GetLanguageText("NetTestResultNice");
            }
            else if(recvLevel == 2)
            {
                text = CommonFunc.GetLanguageText("NetTestResultGood");
            }
            else if (recvLevel == 3)
            {
                text = CommonFunc.GetLanguageText("NetTestResultNormal");
            }
            else if (recvLevel == 4)
            {
                text = CommonFunc.GetLanguageText("NetTestResultPoor");
            }
            else if (recvLevel == 5)
            {
                text = CommonFunc.GetLanguageText("NetTestResultVeak");
            }
            else
            {
                text = CommonFunc.GetLanguageText("NetTestError");
            }
            testRecvStatus.Text = text;

            if (sendLevel == 1)
            {
                text = CommonFunc.GetLanguageText("NetTestResultNice");
            }
            else if (sendLevel == 2)
            {
                text = CommonFunc.GetLanguageText("NetTestResultGood");
            }
            else if (sendLevel == 3)
            {
                text = CommonFunc.GetLanguageText("NetTestResultNormal");
            }
            else if (sendLevel == 4)
            {
                text = CommonFunc.GetLanguageText("NetTestResultPoor");
            }
            else if (sendLevel == 5)
            {
                text = CommonFunc.GetLanguageText("NetTestResultVeak");
            }
            else
            {
                text = CommonFunc.GetLanguageText("NetTestError");
            }
            testSendStatus.Text = text;
        }

        public void ResetStatus()
        {
            // Restores both labels to the waiting text and the neutral alpha-222 colour used for
            // levels 2 to 4, ready for a new test.
            testRecvStatus.Text = CommonFunc.GetLanguageText("NetTestWaitStart");
            testSendStatus.Text = CommonFunc.GetLanguageText("NetTestWaitStart");
            testSendStatus.Foreground = new SolidColorBrush(Color.FromArgb(222, 0, 0, 0));
            testRecvStatus.Foreground = new SolidColorBrush(Color.FromArgb(222, 0, 0, 0));
        }

        private void startChecking(bool bStart)
        {
            if (bStart)
            {
                // A fresh RotateTransform is created on each start, so the 0 to 360 degree,
                // one-second, endlessly repeating spin begins from zero. The origin (0.5, 0.5)
                // makes it turn about its centre.
                RotateTransform rotateTransform = new RotateTransform();
                checking.RenderTransform = rotateTransform;
                checking.RenderTransformOrigin = new Point(0.5, 0.5);
                DoubleAnimation doubleAnima = new DoubleAnimation();
                doubleAnima.From = 0;
                doubleAnima.To = 360;
                doubleAnima.Duration = new Duration(TimeSpan.FromSeconds(1));
                doubleAnima.RepeatBehavior = RepeatBehavior.Forever;
                rotateTransform.BeginAnimation(RotateTransform.AngleProperty, doubleAnima);
            }
            else
            {
                // Stopping detaches the animated transform, so the indicator stops turning without
                // clearing the animation on it.
                checking.RenderTransform = null;
            }
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover tint applies only to an idle, unselected row while no check runs, so it
            // never overrides the checking or selected background.
            if (!m_parent.IsInNetworkChecking() && m_status == NetworkStatus.Status_None)
            {
                _bkg.Background = new SolidColorBrush(Color.FromArgb(15, 36, 46, 62));
                _bkg.CornerRadius = new CornerRadius(4);
            }
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // The parent is not consulted here: leaving always restores white for an idle row,
            // which also undoes a tint applied before a check began.
            if (m_status == NetworkStatus.Status_None)
            {
                _bkg.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                _bkg.CornerRadius = new CornerRadius(4);
            }
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicks are ignored during a network check, so the selection cannot change under a
            // running test.
            if (m_parent.IsInNetworkChecking())
            {
                return;
            }

            if (selectedEvent != null)
            {
                selectedEvent.Invoke();
            }
        }
    }
}
