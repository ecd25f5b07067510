/*
 * Trial prompt window with three exits: continuing closes it, quitting kills the process, and
 * signing in closes it only when activation succeeds, otherwise killing the process.
 */
using System.Windows;
using Process = System.Diagnostics.Process;

namespace App.Windows
{
    public sealed partial class UpdateWindow
    {
        public UpdateWindow()
        {
            InitializeComponent();
            DataContext = new TrialViewModel();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The license singleton is told to continue the trial before the window closes.
            LicenseManager.Instance.ContinueTrial();
            Close();
        }

        private void Kill_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Kill ends the process at once, skipping normal application shutdown; failures
                // are ignored.
                Process.GetCurrentProcess().Kill();
            }
            catch
            {
                // ignored
            }
        }

        private void SighIn_Click(object sender, RoutedEventArgs e)
        {
            ActivationWindow l = new ActivationWindow();
            if (l.TryActivate())
            {
                Close();
            }
            else
            {
                try
                {
                    Process.GetCurrentProcess().Kill();
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
