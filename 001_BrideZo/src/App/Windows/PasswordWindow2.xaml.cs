/*
 * Window code-behind that binds its XAML to a new EncryptionViewModel.
 */
namespace App.Windows
{
    public sealed partial class PasswordWindow2
    {
        public PasswordWindow2()
        {
            InitializeComponent();
            DataContext = new EncryptionViewModel();
        }
    }
}
