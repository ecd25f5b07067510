/*
 * Backs an error-report view. It holds the exception text and summary, raises PropertyChanged when
 * any of its four bindable properties actually changes, and exposes two commands. The report
 * command sends the exception text and the machine's identity by SMTP asynchronously.
 * isEmailSending stays set until the completion handler clears it, and errorNotReported turns
 * false only on success. The copy command puts the exception text on the clipboard, and both
 * commands confirm through the dialog host named RootDialog, falling back to a message box if that
 * throws.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Mail;
using System.Windows.Forms;
using System.Windows.Input;
using App.Windows;
using MaterialDesignThemes.Wpf;
using Prism.Commands;

internal sealed class ErrorReportModel : INotifyPropertyChanged
{
    private string _exceptionString;
    private string _errorSummary;
    private bool _isEmailSending;

    /// <summary>
    /// Starts true and is set to false only after a send completes without error or cancellation.
    /// </summary>
    private bool _errorNotReported = true;

    public bool errorNotReported
    {
        get { return _errorNotReported; }
        set
        {
            if (_errorNotReported == value)
                return;
            _errorNotReported = value;
            RaisePropertyChanged(nameof(errorNotReported));
        }
    }

    public bool isEmailSending
    {
        get { return _isEmailSending; }
        set
        {
            if (_isEmailSending == value)
                return;
            _isEmailSending = value;
            RaisePropertyChanged(nameof(isEmailSending));
        }
    }

    public string exceptionString
    {
        get { return _exceptionString; }
        set
        {
            if (_exceptionString == value)
                return;
            _exceptionString = value;
            RaisePropertyChanged(nameof(exceptionString));
        }
    }

    public string errorSummary
    {
        get { return _errorSummary; }
        set
        {
            if (_errorSummary == value)
                return;
            _errorSummary = value;
            RaisePropertyChanged(nameof(errorSummary));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The handler is copied to a local first, so a subscriber removed between the null check and
    /// the call cannot cause a null reference.
    /// </summary>
    protected void RaisePropertyChanged(string props)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(props));
    }

    /// <summary>
    /// Each read of the property builds a new command, and its CanExecute always returns true.
    /// </summary>
    public ICommand copyButtonClicked => new DelegateCommand<object>(CopyClipboard, _ => true);

    public ICommand reportButtonClicked => new DelegateCommand<object>(SendReport, _ => true);

    /// <summary>
    /// isEmailSending is set before the send starts and is cleared only in smtp_SendCompleted. An
    /// exception thrown while building or starting the send is swallowed here, and in that case the
    /// completion handler never runs.
    /// </summary>
    private void SendReport(object s)
    {
        try
        {

            isEmailSending = true;
            SmtpClient smtp = new SmtpClient("smtp.gmail.com", 25)
            {
                EnableSsl = true,
                Credentials = new NetworkCredential("SMTP_USERNAME", "SMTP_PASSWORD")
            };

            // The body carries the user's domain and machine name, followed by the full exception
            // text.
            string desc = "Computer Name: " + System.Environment.UserDomainName + "\\" + System.Environment.MachineName +
                          System.Environment.NewLine + "ERROR: " + exceptionString;

            MailMessage mail = new MailMessage("error.sender@mail.example", "support.desk@mail.example")
            {
                IsBodyHtml = false,
                Subject = "[BrideZo]" + errorSummary,
                Body = desc
            };
            // The handler is attached before SendAsync starts, so the completion cannot be missed;
            // the empty string is only the user token.
            smtp.SendCompleted += smtp_SendCompleted;
            smtp.SendAsync(mail, string.Empty);

        }
        catch (Exception )
        {
            // ignored
        }
    }

    /// <summary>
    /// This is an async void handler, so every exception must be caught inside it. It clears
    /// isEmailSending and, only when the send succeeded, sets errorNotReported to false.
    /// </summary>
    private async void smtp_SendCompleted(object sender, AsyncCompletedEventArgs e)
    {
        try
        {
            isEmailSending = false;
            if (e.Error != null || e.Cancelled)
                return;
            errorNotReported = false;
            await DialogHost.Show(new MessageControl { MessageText = { Text = "Error report sent successfully." } }, "RootDialog");
        }
        catch (Exception )
        {
            // Any exception inside the try lands here, and the same success text is then shown in
            // a Windows Forms message box.
            MessageBox.Show(@"Error report sent successfully.");
        }
    }

    /// <summary>
    /// This is an async void method, so the catch keeps any failure from escaping to the caller. If
    /// anything in the try throws, the confirmation text is shown in a message box instead.
    /// </summary>
    private async void CopyClipboard(object s)
    {
        try
        {
            Clipboard.SetText(exceptionString);
            await DialogHost.Show(new MessageControl { MessageText = { Text = "Error details copied to Clipboard." } }, "RootDialog");
        }
        catch (Exception )
        {
            MessageBox.Show(@"Error details copied to Clipboard.");
        }
    }
}
