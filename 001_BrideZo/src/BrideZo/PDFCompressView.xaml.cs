/*
 * Code-behind that loads the compress window's XAML and binds it to a new PDFCompressViewModel,
 * which carries the window's behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for PDFCompressView.xaml
    /// </summary>
    public partial class PDFCompressView : Window
    {
        public PDFCompressView()
        {
            InitializeComponent();

            this.DataContext = new PDFCompressViewModel();
        }




    }
}
