/*
 * A user control with no logic of its own beyond loading its XAML layout.
 */
using log4net.Core;
using System.Windows;
using System.Windows.Controls;

namespace NemoVideoWindow
{
    /// <summary>
    /// DevItem.xaml 的交互逻辑
    /// </summary>
    public partial class DevItem : UserControl
    {
        public DevItem()
        {
            InitializeComponent();
        }
    }
}
