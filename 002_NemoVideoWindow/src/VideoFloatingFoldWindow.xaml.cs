/*
 * A collapsed floating window that shows the names of those talking and shows its control bar only
 * while the mouse is over it. It refreshes the mic and video buttons when the local participant
 * (MainPid 0) changes state. Dragging it saves its position to the shared floating-window
 * coordinates, so the other floating windows open at the same spot. The constructor subscribes to
 * NemoManager's events, and OnClosing unsubscribes.
 */
using System;
using System.Windows;
using System.Windows.Input;



namespace NemoVideoWindow
{
    /// <summary>
    /// VideoFloatingFoldWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VideoFloatingFoldWindow : Window
    {
        public VideoFloatingFoldWindow(StartUpMode mode, AppInfo appinfo, bool isVoice)
        {
            InitializeComponent();

            this.Top = InfomationCollector.AbsoluteFloatWindowTop;
            this.Left = InfomationCollector.AbsoluteFloatWindowLeft;

            // InitState gets true here, while VideoFloatingWindow passes false for the same first
            // argument.
            floatingControl.InitState(true, isVoice);
            floatingControl.SetMode(mode);
            floatingControl.SetAppinfo(appinfo);
            floatingControl.UpdateMicAndVideo();

            // These handlers are removed in OnClosing, once base.OnClosing has run.
            NemoManager.Instance.VideoStateChangedEvent += OnVideoStateChanged;
            NemoManager.Instance.MicStateChangedEvent += OnMicStateChanged;
        }

        public void UpdateVideoState()
        {
            floatingControl.UpdateMicAndVideo();
        }

        public void UpdateTalkingNames(string _names)
        {
            this.names.Text = _names;
        }
        public void OnVideoStateChanged(BtnStatus status)
        {
            if (InfomationCollector.MainPid == 0)
            {
                UpdateVideoState();
            }
        }
        public void OnMicStateChanged(BtnStatus status)
        {
            if (InfomationCollector.MainPid == 0)
            {
                UpdateVideoState();
            }
        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            floatingControl.Visibility = Visibility.Visible;
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            floatingControl.Visibility = Visibility.Collapsed;
        }

        private void floatingControl_MouseMove(object sender, MouseEventArgs e)
        {
            // WPF's DragMove requires the left button to be held down, so it is called only during
            // a left-button drag.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Every move is written back so the next floating window opens where this one was
            // left.
            InfomationCollector.AbsoluteFloatWindowTop = this.Top;
            InfomationCollector.AbsoluteFloatWindowLeft = this.Left;

        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);             
            NemoManager.Instance.VideoStateChangedEvent -= OnVideoStateChanged;
            NemoManager.Instance.MicStateChangedEvent -= OnMicStateChanged;
        }
    }
}
