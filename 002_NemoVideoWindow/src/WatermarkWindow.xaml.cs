/*
 * A same-size window owned by a parent that carries a registered watermark. It follows the
 * parent's moves and resizes through handlers added to the parent, shows itself from the
 * constructor, and unregisters the watermark when closed.
 */
using System.Windows;



namespace NemoVideoWindow
{
    /// <summary>
    /// Interaction logic for WatermarkWindow.xaml
    /// </summary>
    public partial class WatermarkWindow : Window
    {
        public WatermarkWindow(Window parent, AppInfo appinfo)
        {
            InitializeComponent();
            this.Owner = parent;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ActualWidth and ActualHeight are used, so the parent must already be laid out for
            // the size to be right.
            this.Width = parent.ActualWidth;
            this.Height = parent.ActualHeight;

            watermark.AInfo = appinfo;
            GlobalControl.Instance.AddWatermarkItem(watermark);
            Closed += (a, b) =>
            {
                GlobalControl.Instance.RemoveWatermarkItem(watermark);
            };

            parent.LocationChanged += (a, b) =>
            {
                // Each parent move copies its Top and Left, keeping the overlay on top of the
                // parent.
                this.Top = parent.Top;
                this.Left = parent.Left;
            };
            parent.SizeChanged += (a, b) =>
            {
                this.Width = parent.ActualWidth;
                this.Height = parent.ActualHeight;
            };

            this.Show();
        }
    }
}
