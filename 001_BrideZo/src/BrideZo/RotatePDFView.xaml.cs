/*
 * Opens the rotate window and gives it a new RotatePDFViewModel as its data context, so its
 * bindings and commands resolve there.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MaterialDesignThemes.Wpf;
using MaterialDesignColors.WpfExample.Domain;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for RotatePDFView.xaml
    /// </summary>
    public partial class RotatePDFView : Window
    {
        public RotatePDFView()
        {
            InitializeComponent();
            DataContext = new RotatePDFViewModel();           
        }  
    }
}
