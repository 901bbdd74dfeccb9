/*
 * Shows a window whose constructor flag picks which of two angle-of-view elements is visible, and
 * sets the matching localized flipping status text.
 */
using System.Windows;
using System.Windows.Controls;
using NemoSDK;

namespace NemoVideoWindow
{
    /// <summary>
    /// FlippingPicExampleWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FlippingPicExampleWindow : Window
    {
        public FlippingPicExampleWindow(bool bOpen)
        {
            InitializeComponent();

            if (bOpen)
            {
                selfAngleOfView1.Visibility = Visibility.Hidden;
                selfAngleOfView2.Visibility = Visibility.Visible;
                flippingStatus.Text = CommonFunc.GetLanguageText("VideoFlippingOpened");

                // Returning here keeps the closed-state settings below from overwriting the opened
                // state.
                return;
            }

            selfAngleOfView1.Visibility = Visibility.Visible;
            selfAngleOfView2.Visibility = Visibility.Hidden;
            flippingStatus.Text = CommonFunc.GetLanguageText("VideoFlippingClosed");
        }
    }
};
