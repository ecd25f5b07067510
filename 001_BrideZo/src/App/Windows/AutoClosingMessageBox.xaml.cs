/*
 * Code-behind for three WPF views: an empty user control, a modal message dialog and a login
 * window. The dialog sets an icon by kind, shows an uppercased title with the body text, blocks
 * until it is closed, then returns its stored result. The login window uses a new LoginModel as
 * its data context and copies the password between the PasswordBox and that model by hand. Its
 * action click clears the model's showSnackbar flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace App.Windows
{
    /// <summary>
    /// Interaction logic for AutoClosingMessageBox.xaml
    /// </summary>
    public sealed partial class MessageControl : System.Windows.Controls.UserControl
    {
        public MessageControl()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Interaction logic for MessageBox.xaml
    /// </summary>
    public sealed partial class MessageDialog : Window
    {
        #region code behind
        /// <summary>
        /// ShowMessage returns this value once the dialog closes, and it starts as Yes.
        /// </summary>
        private DialogResult result = System.Windows.Forms.DialogResult.Yes;
        public MessageDialog()
        {
            InitializeComponent();
        }

        public DialogResult ShowMessage(string titleText, string messageText, IconKind msgType)
        {
            titleText = titleText.ToUpper();

            // Any other IconKind leaves IconImage.Source unchanged.
            switch (msgType)
            {
                case IconKind.Error:
                    IconImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/errorbig.png", UriKind.Relative));
                    break;

                case IconKind.Warning:
                    IconImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/warn64.png", UriKind.Relative));
                    break;

                case IconKind.Success:
                    IconImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Images/Success.png", UriKind.Relative));
                    break;
            }

            TitleText.Text = titleText;
            BodyText.Text = messageText;
            // ShowDialog blocks until the window closes, for example through Button_Click, so
            // result is read only after the user dismisses the dialog.
            ShowDialog();
            return result;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public sealed partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            this.DataContext = new LoginModel();
            // WPF does not let PasswordBox.Password be data-bound, so the model's starting
            // password is copied in here. passwordBox_PasswordChanged copies each edit back to the
            // model.
            PasswordBox.Password = ((LoginModel)(this.DataContext)).password;

        }

        private void passwordBox_PasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // The guard skips the copy whenever DataContext is null.
            if (this.DataContext!=null)
                ((LoginModel)(this.DataContext)).password = (((System.Windows.Controls.PasswordBox)sender).Password);
        }

        private void ActionClick(object sender, System.Windows.RoutedEventArgs e)
        {
           
                // The action click only clears the model's showSnackbar flag, and does nothing
                // when DataContext is null.
                if (this.DataContext != null)
                    ((LoginModel)(this.DataContext)).showSnackbar = (false);
            
        }
    }
}
