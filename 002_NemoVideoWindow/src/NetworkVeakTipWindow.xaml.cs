using System.Windows;
using System.Windows.Controls;



namespace NemoVideoWindow
{
    /// <summary>
    /// NetworkVeakTipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkVeakTipWindow : Window
    {      
        /// <summary>
        /// Set by "do not remind": no more weak-network tips while the program runs.
        /// </summary>
        public static bool DoNotTip { get; private set; }

        public NetworkVeakTipWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dismisses the warning by closing the window.
        /// </summary>
        private void close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void doNotTip_Click(object sender, RoutedEventArgs e)
        {
            DoNotTip = true;
            Close();
        }

        /// <summary>
        /// Opens the network tab of the settings dialog, where the line test runs.
        /// </summary>
        private void goToTest_Click(object sender, RoutedEventArgs e)
        {
            Close();
            GlobalControl.Instance.showMeetingSetting(SettingTab.Setting_Network, true, true);
        }
    }
}
