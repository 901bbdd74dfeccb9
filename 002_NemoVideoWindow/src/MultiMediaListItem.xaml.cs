/*
 * A list entry for a shared media item whose code-behind only handles hover: entering shows the
 * remove button and tints the background, and leaving hides the button and clears the tint.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NemoVideoWindow
{
    /// <summary>
    /// MultiMediaListItem.xaml 的交互逻辑
    /// </summary>
    public partial class MultiMediaListItem : UserControl
    {
        public MultiMediaListItem()
        {
            InitializeComponent();
        }

        public MultiMediaSharingItem SharingItemInfo
        {
            get;
            set;
        }
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            removeBtn.Visibility = Visibility.Visible;
            // Alpha 12 of 255 gives a faint white wash; MouseLeave sets alpha 0 rather than
            // removing the brush.
            _bg.Background = new SolidColorBrush(Color.FromArgb(12, 255, 255, 255));
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            removeBtn.Visibility = Visibility.Hidden;
            _bg.Background = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
        }
    }
}
