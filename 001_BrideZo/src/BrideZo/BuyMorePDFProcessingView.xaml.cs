using System.Diagnostics;
using BuyMorePDFProcessingViewModel = PurchaseViewModel;
using System.Windows;
using System.Windows.Navigation;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for BuyMorePDFProcessingView.xaml
    /// </summary>
    public partial class BuyMorePDFProcessingView : Window
    {
        public BuyMorePDFProcessingView()
        {
            InitializeComponent();
            DataContext = new BuyMorePDFProcessingViewModel(this);
        }

        /// <summary>
        /// Opening the billing address section collapses the credit card section.
        /// </summary>
        private void exBillingAddress_Expanded(object sender, RoutedEventArgs e)
        {
            ((BuyMorePDFProcessingViewModel)DataContext).IsCreditCardExpanded = false;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link with the system's default handler.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops further routing of this navigation request.
            e.Handled = true;
        }
    }
}
