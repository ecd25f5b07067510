/*
 * Trial window code-behind: it binds a new TrialWindowModel, closes itself on proceed and ends the
 * whole process on exit.
 */
using System;
using System.Windows;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for TrialWindow.xaml
    /// </summary>
    public partial class TrialWindow : Window
    {
        public TrialWindow()
        {
            InitializeComponent();
            this.DataContext = new TrialWindowModel();
        }

        private void BtnProceed_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Kill ends the process at once without the normal application shutdown; any
                // exception it raises is ignored.
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            catch (Exception ex)
            {

            }
        }
    }
}
