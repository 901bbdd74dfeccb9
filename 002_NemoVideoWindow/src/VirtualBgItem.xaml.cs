/*
 * Code-behind for a background thumbnail that shows its picture through the "_img" resource and
 * offers a radio button in a named group, plus an optional remove button.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace NemoVideoWindow
{
    public partial class VirtualBgItem
    {
        string _image_path;
        public string ImagePath
        {
            get
            {
                return _image_path;
            }
            set
            {
                _image_path = value;
                // Only paths starting with "../../" are loaded as application pack resources; any
                // other path is stored without changing the shown image.
                if (_image_path.StartsWith("../../"))
                {
                    this.Resources["_img"] = new BitmapImage(new Uri("pack://application:,,,/" + _image_path));
                }
            }
        }

        public BitmapImage VirtualImage
        {
            set
            {
                this.Resources["_img"] = value;
            }
        }

        private bool m_canChecked = true;

        public VirtualBgItem(string groupName, bool ischecked, bool canRemove = true)
        {
            InitializeComponent();
            radioBtn.GroupName = groupName;
            radioBtn.IsChecked = ischecked;
            removeBtn.Visibility = canRemove ? Visibility.Visible : Visibility.Collapsed;
            // An empty group name marks the item as not selectable.
            m_canChecked = groupName != string.Empty;
        }

        private void radioBtn_Checked(object sender, RoutedEventArgs e)
        {
            // For non-selectable items any check is undone at once, so the button never stays
            // selected.
            if (!m_canChecked && radioBtn.IsChecked == true) //选中状态时点击 改为非选中
                radioBtn.IsChecked = false;
        }
    }
}
