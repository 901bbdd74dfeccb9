/*
 * Shows the current device on a button and opens a popup device list under it when clicked. Init
 * must run first, since the click reads the list, key, default flag and callback that it stores.
 * Choosing an item calls the callback, then updates the stored key and default flag.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace NemoVideoWindow
{
    /// <summary>
    /// V8DevCombox.xaml 的交互逻辑
    /// </summary>
    public partial class V8DevCombox : UserControl
    {
        /// <summary>
        /// Device count set by Init; zero, including a null list, makes clicks do nothing.
        /// </summary>
        private int m_count;
        private List<DevInfo> m_devs;
        public string m_curKey;
        private bool m_isDefault;
        private ItemSelectedHandler m_handler;

        public V8DevCombox()
        {
            InitializeComponent();
        }

        public void Init(List<DevInfo> devs, string curKey, bool isDefault, ItemSelectedHandler handler)
        {
            m_count = (devs == null) ? 0 : devs.Count;
            m_devs = devs;
            m_curKey = curKey;
            m_isDefault = isDefault;
            m_handler = handler;
            // An empty or null list shows the 'none' text, and a default selection shows the
            // default-device text without searching the list.
            if ((devs == null) || (m_count == 0))
            {
                btn.Content = CommonFunc.GetLanguageText("NotHave");
                return;
            }
            else if (isDefault)
            {
                btn.Content = CommonFunc.GetLanguageText("DefaultDevice");
                return;
            }
            // Takes the name of an entry whose key matches and that is not the default-device
            // entry; the last match wins, and no match leaves the button text unchanged.
            foreach (DevInfo dev in devs)
            {
                if ((curKey == dev.Value) && (dev.Name != CommonFunc.GetLanguageText("DefaultDevice")))
                {
                    btn.Content = dev.Name;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (m_count > 0)
            {
                //创建设备列表
                V8DevComboxItemList itemList = new V8DevComboxItemList();

                //计算当前DPI
                double dpi = CommonFunc.GetDpiFromVisual(this);

                //设置下拉框属性
                foreach (DevInfo dev in m_devs)
                {
                    itemList.AddItem(dev.Value, dev.Name, m_curKey, m_isDefault, (key, value) =>
                    {
                        //进行设置
                        if (m_handler != null)
                        {
                            m_handler(key, value);
                        }

                        m_curKey = key;
                        m_isDefault = (value == CommonFunc.GetLanguageText("DefaultDevice"));
                    });
                }
                // Width grows by 20/dpi and Left moves back by 10/dpi, so the popup overhangs each
                // side by 10/dpi. With dpi 1.5, a 200-wide control gives a width of 213.33. Top
                // places the popup 3/dpi below the control.
                itemList.Width = this.ActualWidth + (20.0 / dpi);

                //计算起止点
                System.Windows.Point p = new System.Windows.Point(0, 0);
                p = this.PointToScreen(p);
                itemList.Top = ((p.Y / dpi) + this.Height + (3.0 / dpi));
                itemList.Left = ((p.X / dpi) - (10.0 / dpi));

                //显示设备菜单
                itemList.Show();
            }
        }
    }
}
