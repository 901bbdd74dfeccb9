/*
 * Shows a short message centered over the parent window near its top, and closes it after two
 * seconds with a thread-pool timer that hands the Close call to the UI dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

namespace NemoVideoWindow
{
    /// <summary>
    /// V8Toast.xaml 的交互逻辑
    /// </summary>
    /// 提示信息，2s后消失，放置在窗口中央偏上
    public partial class V8Toast : Window
    {
        private Timer m_timer;
        public V8Toast(Window parent, int topMargin)
        {
            this.InitializeComponent();
            this.Loaded += delegate (object s, RoutedEventArgs e)
            {
                // For example, a parent Top of 100 and a topMargin of 50 give Top 140.
                this.Top = parent.Top + topMargin - 10;
                this.Left = parent.Left + (parent.Width - this.Width) / 2;
            };
            // First tick after 2000 ms, then every 2000 ms until OnClosing disposes the timer.
            m_timer = new Timer(timeTick, this, 2000, 2000);
        }

        private void timeTick(object sender)
        {
            try
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                   {
                       Close();
                   }));
            }
            catch (Exception ex)
            {
                // Failures while dispatching Close are logged, so they stay on the timer thread.
                LogHelper.Error("timeTick exception : " + ex.ToString());
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (m_timer != null)
            {
                m_timer.Dispose();
                // Clearing the field stops a later OnClosing call from disposing the timer a
                // second time.
                m_timer = null;
            }
            base.OnClosing(e);
        }
    }
}
