/*
 * A WPF Button whose Content image and BtnText label follow a Status value. Each image and text
 * property has a change callback that copies the new value onto the button only when the current
 * Status would show it. OnStatusChanged, raised whenever Status changes, picks the image and text
 * for the new Status and sets visibility. Together they let images, texts and Status be set in any
 * order: whichever arrives last, the button ends up showing the pair for its current Status.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NemoVideoWindow
{
    public class MeetingControlBtn : Button
    {
        /// <summary>
        /// Label text kept apart from Content, which holds the image. The Open/Close text callbacks
        /// and OnStatusChanged write into it, and it has no callback of its own.
        /// </summary>
        public static readonly DependencyProperty BtnTextProperty =
           DependencyProperty.Register("BtnText", typeof(string), typeof(MeetingControlBtn));

        public String BtnText
        {
            get { return (string)GetValue(BtnTextProperty); }
            set { SetValue(BtnTextProperty, value); }
        }

        public static readonly DependencyProperty OpenTextProperty =
           DependencyProperty.Register("OpenText", typeof(string), typeof(MeetingControlBtn), new PropertyMetadata("", new PropertyChangedCallback(OnOpenTextChanged)));

        public String OpenText
        {
            get { return (string)GetValue(OpenTextProperty); }
            set { SetValue(OpenTextProperty, value); }
        }

        /// <summary>
        /// Replaces the label only while the button is open. An empty OpenText is never copied, so
        /// clearing it leaves the previous label in place.
        /// </summary>
        private static void OnOpenTextChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            MeetingControlBtn btn = (MeetingControlBtn)target;
            if (btn.Status == BtnStatus.Status_Open && !String.IsNullOrEmpty(btn.OpenText))
            {
                btn.BtnText = btn.OpenText;
            }
        }

        public static readonly DependencyProperty CloseTextProperty =
           DependencyProperty.Register("CloseText", typeof(string), typeof(MeetingControlBtn), new PropertyMetadata("", new PropertyChangedCallback(OnCloseTextChanged)));

        public String CloseText
        {
            get { return (string)GetValue(CloseTextProperty); }
            set { SetValue(CloseTextProperty, value); }
        }

        /// <summary>
        /// Applies for every status other than Open, including Disable, Warning, Hidden and
        /// ForceClose, because OnStatusChanged also shows CloseText for Disable and Warning. Empty
        /// text is skipped, as with OpenText.
        /// </summary>
        private static void OnCloseTextChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            MeetingControlBtn btn = (MeetingControlBtn)target;
            if (btn.Status != BtnStatus.Status_Open && !String.IsNullOrEmpty(btn.CloseText))
            {
                btn.BtnText = btn.CloseText;
            }
        }

        public static readonly DependencyProperty OpenImgProperty =
           DependencyProperty.Register("OpenImg", typeof(DpiImage), typeof(MeetingControlBtn), new PropertyMetadata(null, OnOpenImageChanged));

        public DpiImage OpenImg
        {
            get { return (DpiImage)GetValue(OpenImgProperty); }
            set { SetValue(OpenImgProperty, value); }
        }

        private static void OnOpenImageChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            MeetingControlBtn btn = (MeetingControlBtn)target;
            if (btn.Status == BtnStatus.Status_Open)
            {
                btn.Content = btn.OpenImg;
            }
        }

        public static readonly DependencyProperty CloseImgProperty =
          DependencyProperty.Register("CloseImg", typeof(DpiImage), typeof(MeetingControlBtn), new PropertyMetadata(null, OnCloseImageChanged));

        public DpiImage CloseImg
        {
            get { return (DpiImage)GetValue(CloseImgProperty); }
            set { SetValue(CloseImgProperty, value); }
        }

        /// <summary>
        /// Unlike CloseText, the close image is pushed only in Status_Close; Disable and Warning
        /// show WarningImg instead.
        /// </summary>
        private static void OnCloseImageChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            MeetingControlBtn btn = (MeetingControlBtn)target;
            if (btn.Status == BtnStatus.Status_Close)
            {
                btn.Content = btn.CloseImg;
            }
        }

        public static readonly DependencyProperty WarningImgProperty =
          DependencyProperty.Register("WarningImg", typeof(DpiImage), typeof(MeetingControlBtn), new PropertyMetadata(null, OnWarningImageChanged));

        public DpiImage WarningImg
        {
            get { return (DpiImage)GetValue(WarningImgProperty); }
            set { SetValue(WarningImgProperty, value); }
        }

        /// <summary>
        /// Covers both states that OnStatusChanged maps to the warning image, so a WarningImg set
        /// after Status is already Disable or Warning still appears.
        /// </summary>
        private static void OnWarningImageChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            MeetingControlBtn btn = (MeetingControlBtn)target;
            if (btn.Status == BtnStatus.Status_Warning || btn.Status == BtnStatus.Status_Disable)
            {
                btn.Content = btn.WarningImg;
            }
        }

        /// <summary>
        /// Defaults to Status_Disable. WPF does not raise the change callback for a default value,
        /// so until Status is set explicitly, the image and text callbacks above are what put
        /// WarningImg and CloseText on the button.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
              DependencyProperty.Register("Status", typeof(BtnStatus), typeof(MeetingControlBtn),
          new PropertyMetadata(BtnStatus.Status_Disable, new PropertyChangedCallback(OnStatusChanged)));

        public BtnStatus Status
        {
            get { return (BtnStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        private static void OnStatusChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            MeetingControlBtn btn = (MeetingControlBtn)target;
            // Example: switching to Status_Open sets Content to OpenImg, even if it is null. If
            // OpenText is non-empty, BtnText becomes OpenText; an empty OpenText keeps whatever
            // label was there.
            switch (btn.Status)
            {
                case BtnStatus.Status_Open:
                    {
                        btn.Visibility = Visibility.Visible;
                        btn.Content = btn.OpenImg;
                        if (!String.IsNullOrEmpty(btn.OpenText))
                        {
                            btn.BtnText = btn.OpenText;
                        }
                    }
                    break;
                case BtnStatus.Status_Close:
                    {
                        btn.Visibility = Visibility.Visible;
                        btn.Content = btn.CloseImg;
                        if (!String.IsNullOrEmpty(btn.CloseText))
                        {
                            btn.BtnText = btn.CloseText;
                        }
                    }
                    break;
                case BtnStatus.Status_Disable:
                case BtnStatus.Status_Warning:
                    {
                        btn.Visibility = Visibility.Visible;
                        btn.Content = btn.WarningImg;
                        if (!String.IsNullOrEmpty(btn.CloseText))
                        {
                            btn.BtnText = btn.CloseText;
                        }
                    }
                    break;
                // Hidden only changes visibility and keeps the last image and text, so returning
                // to a visible status restores them through the cases above. ForceClose changes
                // nothing at all.
                case BtnStatus.Status_Hidden:
                    {
                        btn.Visibility = Visibility.Hidden;
                    }
                    break;
                case BtnStatus.Status_ForceClose:
                    break;
            }
        }

    }
}
