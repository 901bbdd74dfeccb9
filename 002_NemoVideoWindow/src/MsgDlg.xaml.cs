/*
 * A message dialog closed by its accept button, which records that it has closed and brings its
 * owner back to the front both when closing and once closed.
 */
using System;
using System.ComponentModel;
using System.Windows;


namespace NemoVideoWindow
{
    public partial class MsgDlg : Window
    {
        /// <summary>
        /// Set in OnClosing, after Closing has been raised, so code holding this dialog can tell it
        /// has gone.
        /// </summary>
        public bool isClosed;

        public MsgDlg()
        {
            InitializeComponent();
            isClosed = false;
        }

        private void acceptBtn_Click(object sender, RoutedEventArgs e)
        {
            // Disabled first so a second click cannot call Close again.
            acceptBtn.IsEnabled = false;
            this.Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            isClosed = true;
            if (this.Owner != null)
            {
                this.Owner.Activate();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (this.Owner != null)
            {
                this.Owner.Activate();
            }
        }
    }
}
