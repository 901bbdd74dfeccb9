/*
 * A button that toggles between a muted and an unmuted look and forwards clicks from its inner
 * controls as its own routed events. The IsMute dependency property drives the look: its change
 * callback and the constructor both go through setState, which swaps three color brushes in the
 * control's resources and shows one of two images, mute or unmute. MuteImg and UnmuteImg set the
 * source of each image. A click on the inner button raises BtnClick, and a click on the inner
 * check box raises SelectClick. Both events bubble up from this control.
 */
using log4net.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NemoVideoWindow
{
    /// <summary>
    /// AVBtn.xaml 的交互逻辑
    /// </summary>
    public partial class AVBtn : UserControl
    {
        public AVBtn()
        {
            // InitializeComponent must run first, because setState touches the mute and unmute
            // elements that it creates.
            InitializeComponent();
            // WPF does not run the change callback for a property's default value, so this call
            // applies the initial look for the default of true.
            setState(IsMute);
        }

        //mute
        #region mutes
        public static readonly DependencyProperty IsMuteProperty =
            DependencyProperty.Register("IsMute",
                typeof(Boolean),
                typeof(AVBtn),
                new PropertyMetadata(true, OnIsMuteChanged));

        /// <summary>
        /// Defaults to true, so a new button starts in the muted look.
        /// </summary>
        public bool IsMute
        {
            get { return (bool)GetValue(IsMuteProperty); }
            set { SetValue(IsMuteProperty, value); }
        }

        private static void OnIsMuteChanged(
            DependencyObject target,
            DependencyPropertyChangedEventArgs e)
        {
            AVBtn btn = (AVBtn)target;
            // The new value comes from the event args rather than btn.IsMute, but at this point
            // both hold the same value.
            btn.setState((Boolean)e.NewValue);
        }

        private void setState(Boolean bMute)
        {
            // Every brush uses alpha 204, which is 204/255, or 80% opacity. Only the RGB values
            // differ between the two states. The hover and press brushes are stored under fixed
            // keys in this control's own resources.
            if(bMute)
            {
                
                this.Resources["normal_color"] = new SolidColorBrush(Color.FromArgb(204, 211, 58, 90));
                this.Resources["hover_color"] = new SolidColorBrush(Color.FromArgb(204, 235, 112, 112));
                this.Resources["press_color"] = new SolidColorBrush(Color.FromArgb(204, 199, 83, 83));
                // Hidden rather than Collapsed keeps the hidden image's layout space, so the
                // button does not resize between states.
                unmute.Visibility = Visibility.Hidden;
                mute.Visibility = Visibility.Visible;
            }
            else
            {
                this.Resources["normal_color"] = new SolidColorBrush(Color.FromArgb(204, 71, 71, 71));
                this.Resources["hover_color"] = new SolidColorBrush(Color.FromArgb(204, 85, 85, 85));
                this.Resources["press_color"] = new SolidColorBrush(Color.FromArgb(204, 62, 60, 60));
                mute.Visibility = Visibility.Hidden;
                unmute.Visibility = Visibility.Visible;
            }
        }

        public static readonly DependencyProperty UnmuteImgProperty =
            DependencyProperty.Register("UnmuteImg",
                typeof(String),
                typeof(AVBtn),
                new PropertyMetadata("", OnUnmuteImgChanged));

        public String UnmuteImg
        {
            get { return (String)GetValue(UnmuteImgProperty); }
            set { SetValue(UnmuteImgProperty, value); }
        }

        private static void OnUnmuteImgChanged(
            DependencyObject target,
            DependencyPropertyChangedEventArgs e)
        {
            AVBtn btn = (AVBtn)target;
            var uri = new Uri("pack://application:,,,/" + e.NewValue);
            btn.unmute.Source = new BitmapImage(uri);
        }


        public static readonly DependencyProperty MuteImgProperty =
            DependencyProperty.Register("MuteImg",
                typeof(String),
                typeof(AVBtn),
                new PropertyMetadata("", OnMuteImgChanged));

        public String MuteImg
        {
            get { return (String)GetValue(MuteImgProperty); }
            set { SetValue(MuteImgProperty, value); }
        }

        private static void OnMuteImgChanged(
            DependencyObject target,
            DependencyPropertyChangedEventArgs e)
        {
            AVBtn btn = (AVBtn)target;
            // Mirrors OnUnmuteImgChanged, but sets the image shown in the muted state.
            var uri = new Uri("pack://application:,,,/" + e.NewValue);
            btn.mute.Source = new BitmapImage(uri);
        }
        #endregion

        //Btn Click
        #region Btn Click

        public static readonly RoutedEvent BtnClickEvent =
        EventManager.RegisterRoutedEvent("BtnClick",
                    RoutingStrategy.Bubble,
                    typeof(RoutedEventHandler),
                    typeof(AVBtn));

        // 提供公共的事件
        public event RoutedEventHandler BtnClick
        {
            // Handlers attach to the routed event, so a parent element can also listen for
            // BtnClick as it bubbles up from this control.
            add { this.AddHandler(BtnClickEvent, value); }
            remove { this.RemoveHandler(BtnClickEvent, value); }
        }

        // 触发自定义事件
        void Button_Click(object sender, RoutedEventArgs e)
        {
            // No source is passed, so RaiseEvent sets the source to this control and not to the
            // inner button.
            RoutedEventArgs routedEventArgs =
                new RoutedEventArgs(AVBtn.BtnClickEvent);
            this.RaiseEvent(routedEventArgs);
        }
        #endregion

        #region check box

        public static readonly RoutedEvent SelectClickEvent =
        EventManager.RegisterRoutedEvent("SelectClick",
                    RoutingStrategy.Bubble,
                    typeof(RoutedEventHandler),
                    typeof(AVBtn));

        // 提供公共的事件
        public event RoutedEventHandler SelectClick
        {
            add { this.AddHandler(SelectClickEvent, value); }
            remove { this.RemoveHandler(SelectClickEvent, value); }
        }

        // 触发自定义事件
        void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Marks the check box's own Click as handled, so only SelectClick goes on bubbling up
            // to ancestors.
            e.Handled = true;
            // The check box is passed as the source, so handlers can read its state from the
            // event's Source.
            RoutedEventArgs routedEventArgs =
                new RoutedEventArgs(AVBtn.SelectClickEvent, sender);
            this.RaiseEvent(routedEventArgs);
        }
        #endregion
    }
}
