/*
 * Popup window that lists device entries in a grid, one auto-height row per AddItem call in the
 * order added; it closes after an entry is clicked or when it loses activation.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NemoVideoWindow
{
    /// <summary>
    /// V8DevComboxItemList.xaml 的交互逻辑
    /// </summary>
    public partial class V8DevComboxItemList : Window
    {
        private bool m_isClosing = false;

        public V8DevComboxItemList()
        {
            InitializeComponent();
        }

        public void AddItem(string key, string value, string curKey, bool isDefault, ItemSelectedHandler handler)
        {
            V8DevComboxItem item = new V8DevComboxItem(key, value);
            item.ItemSelectedEvent += handler;
            item.item.Content = value;
            item.item.Click += (s, e) =>
            {
                // Marks the close as selection-driven so Window_Deactivated does not call Close
                // again.
                m_isClosing = true;
                this.Close();
            };


            // Checked only for the current key, and only when the default flag agrees with whether
            // this is the default-device entry; with isDefault true, the default-device entry is
            // checked and a named entry with that key is not.
            if (key == curKey)
            {
                item.item.IsChecked = (isDefault == (value == CommonFunc.GetLanguageText("DefaultDevice")));
            }

            RowDefinition rowDefinition = new RowDefinition();
            rowDefinition.Height = new GridLength(1, GridUnitType.Auto);
            itemList.RowDefinitions.Add(rowDefinition);

            Grid.SetRow(item, itemList.RowDefinitions.Count - 1);

            itemList.Children.Add(item);
        }
        
        //失去焦点自动关闭窗口
        private void Window_Deactivated(object sender, EventArgs e)
        {
            try
            {
                //如果不是直接选择选项关闭，则检测弹出。
                if (!m_isClosing)
                {
                    this.Close();
                }
            }
            catch
            {
            }
        }
    }
}
