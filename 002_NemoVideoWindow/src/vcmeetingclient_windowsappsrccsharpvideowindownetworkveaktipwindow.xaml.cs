using System.Windows;
using System.Windows.Controls;



namespace NemoVideoWindow
{
    /// <summary>
    /// NetworkVeakTipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkVeakTipWindow : Window
    {      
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
    }
}
