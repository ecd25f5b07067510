/*
 * Code-behind for a window bound to a new PdfSettingsViewModel, plus a click handler that launches
 * a resource-supplied target through the shell.
 */
using System.Diagnostics;
using System.Windows;

namespace App.Windows
{
    public sealed partial class AccountWindow
    {
        public AccountWindow()
        {
            InitializeComponent();


            DataContext = new PdfSettingsViewModel();
        }

        private void OpenLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any launch failure is swallowed, so the click then does nothing.
                Process.Start(StringResources.Get(276917554));
            }
            catch
            {
                // ignored
            }
        }
    }
}
