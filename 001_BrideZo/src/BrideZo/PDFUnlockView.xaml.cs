/*
 * Code-behind for the unlock window: it gives the window a new PDFUnlockViewModel as its data
 * context and copies the password box text into it.
 */
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using MaterialDesignColors.WpfExample.Domain;
using System.Windows;
using System.Windows.Controls;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for PDFUnlockView.xaml
    /// </summary>
    public partial class PDFUnlockView : Window
    {
        public PDFUnlockView()
        {
            InitializeComponent();
            this.DataContext = new PDFUnlockViewModel();
        }

        /// <summary>
        /// PasswordBox.Password cannot be bound, so each change is pushed into ownerPassword by
        /// hand; the cast relies on the DataContext set in the constructor.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((PDFUnlockViewModel)this.DataContext).ownerPassword = PasswordBox.Password;
        }
    }
}
