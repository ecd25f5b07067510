/*
 * Window for the about screen: once its XAML components load, a new AboutScreenViewModel becomes
 * the DataContext that its bindings read from.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for AboutScreenView.xaml
    /// </summary>
    public partial class AboutScreenView : Window
    {
        public AboutScreenView()
        {
            InitializeComponent();
            this.DataContext = new AboutScreenViewModel();
        }
    }
}
