using System.ComponentModel;

// Types the first commit names in App/Windows but lacks, with only the members their windows use.
namespace App.Windows
{
    /// <summary>
    /// Icon choice of MessageDialog.ShowMessage.
    /// </summary>
    public enum IconKind { Error, Warning, Success }

    /// <summary>
    /// Model of LoginWindow (the email settings window): the password box's text and the flag that
    /// shows its snackbar.
    /// </summary>
    internal sealed class LoginModel : INotifyPropertyChanged
    {
        private bool snackbarShown;
        public string password { get; set; } = string.Empty;
        public bool showSnackbar
        {
            get => snackbarShown;
            set
            {
                if (snackbarShown == value) return;
                snackbarShown = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(showSnackbar)));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// DataContext of OptionsWindow, whose markup binds nothing.
    /// </summary>
    internal sealed class MainViewModel { }

    /// <summary>
    /// DataContext of LoginWindow2, whose markup binds nothing.
    /// </summary>
    internal sealed class LoginViewModel { }
}
