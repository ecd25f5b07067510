/*
 * Login window whose XAML bindings resolve against a newly created LoginViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Windows {
    public sealed partial class LoginWindow2 : Window {
        public LoginWindow2() {
            InitializeComponent();
            DataContext = new LoginViewModel();
        }
    }
}
