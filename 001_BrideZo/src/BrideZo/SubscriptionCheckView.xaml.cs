/*
 * Window shown while a subscription check runs: GetSubscriptionStatus displays it, calls
 * licenseController.IsSubscriptionValid on the caller's thread, closes it and returns that result.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for SubscriptionCheckView.xaml
    /// </summary>
    public partial class SubscriptionCheckView : Window
    {
        public SubscriptionCheckView()
        {
            InitializeComponent();
        }

        public bool GetSubscriptionStatus(licenseModel model)
        {
            Show();
            bool result = licenseController.IsSubscriptionValid(model);
            Close();
            return result;
        }
    }
}
