/*
 * A window that only adds a log entry when it closes, then lets the base Window handle the close.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NemoVideoWindow
{
    /// <summary>
    /// ShadowWin.xaml 的交互逻辑
    /// </summary>
    public partial class ShadowWin : Window
    {
        public ShadowWin()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            LogHelper.Info("shadow window closed");
            base.OnClosed(e);
        }
    }
}
