/*
 * Fills a list with one item per monitor and then one per application window; each item's Tag
 * holds the engine's info object. Share reads the selected Tag to choose a monitor or a window,
 * records the share type, starts content sharing and closes. Region records its share type and
 * opens the region picker after closing, and Media closes and hands off to multimedia sharing.
 */
using System.Windows;
using System.Windows.Controls;
using NemoSDK;

namespace NemoVideoWindow
{
    /// <summary>
    /// ShareSelectWindow.xaml 的交互逻辑
    /// Picks what to share: a screen or an application window from the list, a screen region or
    /// media files.
    /// </summary>
    public partial class ShareSelectWindow : Window
    {
        public ShareSelectWindow()
        {
            InitializeComponent();

            foreach (SDKMonitorInfo monitor in NemoManager.Instance.GetMonitorList())
            {
                sourceList.Items.Add(new ListBoxItem() { Content = CommonFunc.GetLanguageText("ScreenDevice") + " " + monitor.monitorName, Tag = monitor });
            }
            foreach (SDKAppInfoManaged app in NemoManager.Instance.GetAppList())
            {
                sourceList.Items.Add(new ListBoxItem() { Content = app.appName, Tag = app });
            }
            // Monitors are added first, so the preselected entry is a monitor whenever one exists.
            sourceList.SelectedIndex = 0;
        }

        private void share_Click(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = sourceList.SelectedItem as ListBoxItem;
            // With nothing selected the click does nothing and the window stays open.
            if (item == null)
            {
                return;
            }
            // Only monitor items carry SDKMonitorInfo; any other item is taken to carry
            // SDKAppInfoManaged.
            SDKMonitorInfo monitor = item.Tag as SDKMonitorInfo;
            if (monitor != null)
            {
                NemoManager.Instance.SelectMonitorToShare(monitor.monitorName);
                InfomationCollector.G_ShareType = ShareType.Share_Desktop;
            }
            else
            {
                // If the window cannot be selected, no share type is recorded, sharing does not
                // start and the dialog stays open.
                if (!NemoManager.Instance.SelectAppWindowToShare(((SDKAppInfoManaged)item.Tag).hwnd))
                {
                    return;
                }
                InfomationCollector.G_ShareType = ShareType.Share_App;
            }
            NemoManager.Instance.startShareContent(withVoice.IsChecked == true, false, InfomationCollector.G_AnnotationEnable);
            Close();
        }

        private void region_Click(object sender, RoutedEventArgs e)
        {
            InfomationCollector.G_ShareType = ShareType.Share_Regional;
            Close();
            GlobalControl.Instance.showRegionSeleceWindow(true, withVoice.IsChecked == true);
        }

        private void media_Click(object sender, RoutedEventArgs e)
        {
            Close();
            GlobalControl.Instance.startShareMultiMedia();
        }
    }
}
