using System.Windows.Controls;

namespace NemoVideoWindow
{
    /// <summary>
    /// Image used for icons in XAML and in resources (button content, border child, status marks).
    /// It adds nothing to Image: WPF already draws the Source at the window's DPI.
    /// </summary>
    public class DpiImage : Image
    {
    }
}
