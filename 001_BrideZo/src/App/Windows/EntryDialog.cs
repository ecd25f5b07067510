/*
 * Shows a modal dialog backed by a WatchFolderViewModel2, either new or built around an existing
 * FolderWatchJob, and reports whether it closed without being cancelled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace App.Windows
{
    public sealed partial class EntryDialog : Window
    {
        /// <summary>
        /// Starts true, so closing the window any way that leaves it unchanged counts as cancelled
        /// and makes both run methods return false.
        /// </summary>
        public bool Cancelled = true;

        public EntryDialog()
        {
            InitializeComponent();
            base.DataContext = new WatchFolderViewModel2(this);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Cancelled = true;
            Close();
        }

        public bool RunModal()
        {
            ShowDialog();
            if (Cancelled)
            {
                return false;
            }
            return true;
        }

        public bool RunModalWithEntry(FolderWatchJob job)
        {
            // Replaces the constructor's context so that the view model works with the given job.
            base.DataContext = new WatchFolderViewModel2(this, job);
            ShowDialog();
            if (Cancelled)
            {
                return false;
            }
            return true;
        }
    }
}
