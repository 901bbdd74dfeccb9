/*
 * A small popup window holding a named effect slider, a press-and-hold button to view the original
 * picture, and a reset button. Owners subscribe to the three Action fields: slider moves report
 * the integer value, and each button reports true on mouse press and false on release.
 * UpdatePosition centres the popup horizontally over a given element of the owner window, shifted
 * down by the offset passed to the constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using WinForms = System.Windows.Forms;

namespace NemoVideoWindow
{
    /// <summary>
    /// SetBeautyFilterEffectValuewin.xaml 的交互逻辑
    /// </summary>
    public partial class SetBeautyFilterEffectValuewin : Window
    {
        /// <summary>
        /// Vertical distance in DIPs added below the target element's top when positioning.
        /// </summary>
        private readonly int mOffsetY;
        public Action<int> OnSelectValueChanged;
        public Action<bool> OnShowOriViewValueChanged;
        public Action<bool> OnResetValue;
        private log4net.ILog log = log4net.LogManager.GetLogger("SetBeautyFilterEffectValuewin");
        public SetBeautyFilterEffectValuewin(int offsetY,int width=470,int height=36)
        {
            InitializeComponent();
            mOffsetY = offsetY;
            this.Width = width;
            this.Height = height;
            // Passing true as handledEventsToo is needed because Button marks left mouse down as
            // handled for its click logic. Without it, these press/release handlers would not run.
            ViewImgBtn.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(ViewImgBtn_OnMouseLeftButtonDown), true);
            ViewImgBtn.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(ViewImgBtn_OnMouseLeftButtonUp), true);
            ResetBtn.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(ResetBtn_OnMouseLeftButtonDown), true);
            ResetBtn.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(ResetBtn_OnMouseLeftButtonUp), true);
        }
        public void SetEffectValue(string Name,uint value)
        {
            SetName.Text = Name;
            // When the value differs from the slider's current one, this raises ValueChanged, so
            // OnSelectValueChanged fires during setup too.
            EffectValueSlider.Value = value;
            effectValue.Text = value.ToString();
        }

        public void UpdatePosition(Window owner, FrameworkElement locationEle,bool isParentFullScreen=false)
        {
            if (owner != null)
            {
                System.Drawing.Rectangle windowPosition = new System.Drawing.Rectangle((int)owner.Left, (int)owner.Top, (int)owner.Width, (int)owner.Height);

                // For a maximized owner, Left, Top, Width and Height do not describe the visible
                // area. The screen's working area is used instead, or its full bounds when the
                // owner is full screen; both are in device pixels.
                if (owner.WindowState == WindowState.Maximized)
                {
                    IntPtr handle = new System.Windows.Interop.WindowInteropHelper(owner).Handle;
                    WinForms.Screen screens = WinForms.Screen.FromHandle(handle);
                    if (!isParentFullScreen)
                    {
                        windowPosition = screens.WorkingArea;
                    }
                    else
                    {
                        windowPosition = screens.Bounds;
                    }
                    PresentationSource ps = PresentationSource.FromVisual(owner);
                    if (ps != null)
                    {
                        // Converts device pixels to DIPs. Example at 150% scaling: a working area
                        // of 1920 by 1040 pixels becomes 1280 by 693, as the int casts truncate
                        // 693.33.
                        Matrix transformFromDevice = ps.CompositionTarget.TransformFromDevice;
                        Point WPFTopLeft = new Point(windowPosition.Left, windowPosition.Top);
                        Point WPFBottomRight = new Point(windowPosition.Right, windowPosition.Bottom);
                        Point topLeft = transformFromDevice.Transform(WPFTopLeft);
                        Point bottomRight = transformFromDevice.Transform(WPFBottomRight);
                        windowPosition.X = (int)topLeft.X;
                        windowPosition.Y = (int)topLeft.Y;
                        windowPosition.Width = (int)(bottomRight.X - topLeft.X);
                        windowPosition.Height = (int)(bottomRight.Y - topLeft.Y);
                    }

                }

                Point elementPosition=new Point(0,0);
                locationEle?.TransformToVisual(owner).TryTransform(new Point(0, 0), out elementPosition);

                // Centres the popup on the element. Example: an element at X 100 with ActualWidth
                // 40 and a popup Width of 470 gives x = 100 + 20 - 235 = -115, so the popup
                // extends left of the element.
                int y = (int)elementPosition.Y + mOffsetY;
                double x = (int)elementPosition.X + locationEle.ActualWidth / 2 - this.Width / 2;
                Left = windowPosition.Left + x;
                Top = windowPosition.Top + y;
            }
        }

        private void EffectValueSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var slider = sender as Slider;
            if (slider != null)
            {
                log.Info($"EffectValueSlider_OnValueChanged,value:{slider.Value}");
                // At 0 there is no effect to compare against, so the view-original button is
                // disabled.
                ViewImgBtn.IsEnabled = slider.Value > 0d;

                // Fractional slider values are truncated, so 12.7 is reported and shown as 12.
                OnSelectValueChanged?.Invoke((int)slider.Value);
                effectValue.Text = ((int)slider.Value).ToString();
            }
        }
        private void ViewImgBtn_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnShowOriViewValueChanged?.Invoke(true);
        }
        private void ViewImgBtn_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnShowOriViewValueChanged?.Invoke(false);
        }
        private void ResetBtn_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnResetValue?.Invoke(true);
        }
        private void ResetBtn_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnResetValue?.Invoke(false);
        }

    }
}
