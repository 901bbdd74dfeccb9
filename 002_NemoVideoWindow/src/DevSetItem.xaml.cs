/*
 * A settings entry that shows an image and a text from its resources and reports clicks through
 * DevSetEvent. The payload is the SettingTab held in its DataContext.
 */
using log4net.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace NemoVideoWindow
{
    /// <summary>
    /// DevSetItem.xaml 的交互逻辑
    /// </summary>
    public partial class DevSetItem : UserControl
    {
        public event EventHandler<SettingTab> DevSetEvent;

        public DevSetItem()
        {
            InitializeComponent();
        }

        public void SetDevImg(string img)
        {

            this.Resources["imgSource"] = new BitmapImage(new Uri("pack://application:,,,/" + img));
        }

        public void SetDevText(string text)
        {
            // Replaces the string stored under the "devText" resource key.
            this.Resources["devText"] = text;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The event is raised only if at least one handler is subscribed.
            if (DevSetEvent != null)
            {
                // DataContext is cast to SettingTab, so the data bound to this item decides which
                // tab the event carries.
                DevSetEvent(this, (SettingTab)this.DataContext);
            }
        }
    }
}
