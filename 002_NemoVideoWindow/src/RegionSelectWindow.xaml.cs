/*
 * Provides a movable, resizable frame whose inner `region` element marks the part of the screen to
 * share. Whenever the window moves or changes size, it recomputes the screen rectangle in pixels
 * and passes it to NemoManager for capture and to GlobalControl for annotation. While a drag is in
 * progress, capture is paused, and it restarts with the new area once the button is up. Resizing
 * is handed to Windows by sending a message built from ResizeDirection to the window's handle,
 * which is picked up on SourceInitialized. Start and cancel buttons either begin sharing after a
 * confirmation dialog or go back to the share-selection window.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;

namespace NemoVideoWindow
{
    /// <summary>
    /// RegionSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RegionSelectWindow : Window
    {
        /// <summary>
        /// Set when a drag begins and cleared on the first mouse move after the button is released;
        /// this keeps capture paused only once and resumed only once per drag.
        /// </summary>
        private bool isMoving = false;

        /// <summary>
        /// Each value is passed as the message parameter in ResizeWindow, so the numbers must stay
        /// as they are.
        /// </summary>
        public enum ResizeDirection
        {
            Left = 0xF001,
            Right = 0xF002,
            Top = 0xF003,
            TopLeft = 0xF004,
            TopRight = 0xF005,
            Bottom = 0xF006,
            BottomLeft = 0xF007,
            BottomRight = 0xF008
        }

        /// <summary>
        /// Set only in the SourceInitialized handler, so ResizeWindow needs the native window to
        /// exist first.
        /// </summary>
        private System.Windows.Interop.HwndSource hwndSource;

        /// <summary>
        /// Passed to startShareContent so the desktop audio choice made earlier travels with the
        /// share.
        /// </summary>
        private bool withDesktopVoice;
        AppInfo m_appinfo;
        public RegionSelectWindow(bool withVoice, AppInfo appinfo)
        {
            InitializeComponent();
            m_appinfo = appinfo;
            this.withDesktopVoice = withVoice;

            this.SourceInitialized += (a, b) =>
            {
                hwndSource = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
            };
        }

        /// <summary>
        /// Returns early before Loaded, because size events can arrive before the layout is ready.
        /// </summary>
        public void updateCaptureRegion()
        {
            if (!this.IsLoaded)
            {
                return;
            }
            NemoManager.Instance.UpdateRegionalCaptureArea(CaptureRegion());
        }

        /// <summary>
        /// The width and height are the element's layout size multiplied by the value from
        /// GetDpiFromVisual, with fractions cut off. For example, a 401×300 region with a value of
        /// 1.5 becomes 601×450. The position comes from PointToScreen and is used without scaling.
        /// </summary>
        public System.Drawing.Rectangle CaptureRegion()
        {
            double dpi = CommonFunc.GetDpiFromVisual(this);
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle();
            rect.Width = (int)(region.ActualWidth * dpi);
            rect.Height = (int)(region.ActualHeight * dpi);
            System.Windows.Point p = region.PointToScreen(new System.Windows.Point(0, 0));
            rect.X = (int)p.X;
            rect.Y = (int)p.Y;

            return rect;
        }

        private void ResizeWindow(ResizeDirection direction)
        {
            // Sends message 0x112 to the window handle, with the direction's numeric value as the
            // first parameter and zero as the second.
            Win32Api.SendMessage(hwndSource.Handle, 0x112, (IntPtr)(int)direction, IntPtr.Zero);
        }

        /// <summary>
        /// Maps the Name of the pressed Border to a direction. The "Center" handle variants resize
        /// the same edge as the plain ones, "top" has no center variant, and any other name does
        /// nothing.
        /// </summary>
        private void Resize(object sender)
        {
            string borderName = (sender as Border).Name;
            
            switch(borderName)
            {
                case "top":
                    {
                        ResizeWindow(ResizeDirection.Top);
                        break;
                    }
                case "bottom":
                case "bottomCenter":
                    {
                        ResizeWindow(ResizeDirection.Bottom);
                        break;
                    }
                case "left":
                case "leftCenter":
                    {
                        ResizeWindow(ResizeDirection.Left);
                        break;
                    }
                case "right":
                case "rightCenter":
                    {
                        ResizeWindow(ResizeDirection.Right);
                        break;
                    }
                case "topLeft":
                    {
                        ResizeWindow(ResizeDirection.TopLeft);
                        break;
                    }
                case "topRight":
                    {
                        ResizeWindow(ResizeDirection.TopRight);
                        break;
                    }
                case "bottomLeft":
                    {
                        ResizeWindow(ResizeDirection.BottomLeft);
                        break;
                    }
                case "bottomRight":
                    {
                        ResizeWindow(ResizeDirection.BottomRight);
                        break;
                    }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centers the window on the primary screen. For example, a 1080-high screen and a
            // 600-high window give Top = 240.
            this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
            this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
        }

        /// <summary>
        /// Keeps both the capture area and the annotation size matched to the new frame.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.updateCaptureRegion();
            GlobalControl.Instance.AnnotationSetWindowSize(CaptureRegion());
            if (shareControl.IsOpen)
            {
                // Raising the offset and then restoring it leaves shareControl where it was, but
                // makes it redo its placement so it follows the resized window.
                shareControl.VerticalOffset += 1;
                shareControl.VerticalOffset -= 1;
            }
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            if(shareControl.IsOpen)
            {
                shareControl.VerticalOffset += 1;
                shareControl.VerticalOffset -= 1;
            }
            // Moving the window updates only the annotation size here; the capture area itself is
            // updated when the drag ends, in Border_MouseMove.
            GlobalControl.Instance.AnnotationSetWindowSize(CaptureRegion());
            base.OnLocationChanged(e);
        }
        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if(!this.isMoving)
                {
                    this.isMoving = true;
                    // Capture is paused at the start of the drag so that frames of a moving area
                    // are not sent.
                    NemoManager.Instance.PauseScreenCapture();
                }
                DragMove();
            }
            else
            {
                // DragMove blocks until the button is released, so the restart happens on the next
                // mouse move without the button held. Only then is the new area pushed and capture
                // started again.
                if(this.isMoving)
                {
                    this.isMoving = false;
                    this.updateCaptureRegion();
                    NemoManager.Instance.StartScreenCapture(true);
                }
            }
        }

        private void Border_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Runs on mouse down so the system resize begins right away for the border that was
            // pressed.
            Resize(sender);
        }

        private void cancleShare_Click(object sender, RoutedEventArgs e)
        {
            // Hides this window and reopens the share-selection window, returning the user to the
            // choice of what to share.
            GlobalControl.Instance.showRegionSeleceWindow(false, false);
            GlobalControl.Instance.showShareSelectWindow();
        }

        private void startShare_Click(object sender, RoutedEventArgs e)
        {
            // The dialog text depends on state: someone else sharing content comes first, then
            // whiteboard sharing, then the plain start message.
            TipsDlg tipsDlg = new TipsDlg(this, m_appinfo);
            if (NemoManager.Instance.HasContentPreview())
            {
                uint content_pid = NemoManager.Instance.GetContentPid();
                // The member lookup takes the content pid minus one.
                string strName = NemoManager.Instance.GetMemberName(content_pid - 1, true);
                tipsDlg.tipsBlock.Text = String.Format(CommonFunc.GetLanguageText("InSharingTips"), strName);
            }
            else if(InfomationCollector.IsInWhiteboardSharing)
            {
                tipsDlg.tipsBlock.Text = CommonFunc.GetLanguageText("InWhiteboardSharing");
            }
            else
            {
                tipsDlg.tipsBlock.Text = CommonFunc.GetLanguageText("StartShareTips");
            }
            tipsDlg.BtnOK.Content = CommonFunc.GetLanguageText("BeginShare");
            tipsDlg.BtnCancle.Content = CommonFunc.GetLanguageText("Cancle");
            // Sharing starts only when OK is pressed; the capture area is then refreshed and
            // shareControl is closed.
            tipsDlg.BtnOK.Click += (s, a) =>
            {
                NemoManager.Instance.startShareContent(withDesktopVoice, true, InfomationCollector.G_AnnotationEnable);
                updateCaptureRegion();
                shareControl.IsOpen = false;
            };
            tipsDlg.ShowDialog();
            // Switching Topmost off and then on again after the modal dialog closes raises this
            // frame back above other windows.
            this.Topmost = false;
            this.Topmost = true;
        }
    }
}
