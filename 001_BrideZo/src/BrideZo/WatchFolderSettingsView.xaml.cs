/*
 * Modal dialog for adding or editing a watch-folder job. Add and Edit block in ShowDialog and
 * return true only when UserCancel was cleared by the OK button or by the view model's save.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for WatchFolderSettingsView.xaml
    /// </summary>
    public partial class WatchFolderSettingsView : Window
    {
        /// <summary>
        /// Starts true, so closing the window any other way, such as with the title-bar button,
        /// counts as a cancel.
        /// </summary>
        public bool UserCancel = true;
        public WatchFolderSettingsView()
        {
            InitializeComponent();            
            this.DataContext = new WatchFolderSettingsViewModel(this);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            UserCancel = true;
            this.Close();
        }

        public bool Add()
        {
            ShowDialog();
            if (UserCancel)
                return false;
            return true;
        }

        public bool Edit(WatchFolderSettingsModel model)
        {
            // Replaces the blank view model set in the constructor with one filled from the
            // existing job.
            this.DataContext = new WatchFolderSettingsViewModel(this, model);
            this.ShowDialog();
            if (UserCancel)
                return false;
            return true;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            UserCancel = false;
            this.Close();
        }
    }
}
