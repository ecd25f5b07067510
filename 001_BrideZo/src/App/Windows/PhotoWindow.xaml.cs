/*
 * Window code-behind that binds its XAML to a new PdfRotationViewModel.
 */
namespace App.Windows
{
    public sealed partial class PhotoWindow
    {
        public PhotoWindow()
        {
            InitializeComponent();
            DataContext = new PdfRotationViewModel();
        }
    }
}
