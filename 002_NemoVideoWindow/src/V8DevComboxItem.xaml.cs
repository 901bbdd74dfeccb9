/*
 * A single clickable entry in the device popup: it shows the device name and, when clicked, passes
 * its stored key and name to ItemSelectedEvent if one is attached.
 */
using System.Windows;
using System.Windows.Controls;

namespace NemoVideoWindow
{
    /// <summary>
    /// V8DevComboxItem.xaml 的交互逻辑
    /// </summary>
    public partial class V8DevComboxItem : UserControl
    {
        private string m_key;
        private string m_value;

        public ItemSelectedHandler ItemSelectedEvent = null;

        public V8DevComboxItem(string key, string value)
        {
            InitializeComponent();
            m_key = key;
            m_value = value;

            item.Content = value;
        }

        private void item_Click(object sender, RoutedEventArgs e)
        {
            if (ItemSelectedEvent != null)
            {
                ItemSelectedEvent(m_key, m_value);
            }
        }
    }
}
