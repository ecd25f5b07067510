/*
 * Window whose constructor loads its XAML and sets a new PDFAttributesViewModel as the DataContext
 * for its bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for PDFAttributesView.xaml
    /// </summary>
    public partial class PDFAttributesView : Window
    {
        public PDFAttributesView()
        {
            InitializeComponent();
            this.DataContext = new PDFAttributesViewModel();
        }
    }
}
