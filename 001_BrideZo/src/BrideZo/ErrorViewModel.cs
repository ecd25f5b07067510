/*
 * Backs the error window: holds the exception text and an upper-cased summary, and offers commands
 * to copy the details to the clipboard or mail them as a report. Reporting sets isEmailSending and
 * sends asynchronously over SMTP; the SendCompleted handler clears that flag and, only when the
 * send succeeded, sets errorNotReported false and shows a confirmation in the "ErrorDialog" host.
 * Copying and that confirmation each fall back to a Windows Forms message box when the call
 * throws.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Mail;
using System.Windows.Input;
using DevExpress.Mvvm.Native;
using MaterialDesignColors.WpfExample.Domain;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using AutoUpdaterDotNET;

namespace BrideZo
{
    class ErrorViewModel : INotifyPropertyChanged
    {
        private string _exceptionString;
        private string _errorSummary;
        private bool _isEmailSending;
        public bool errorNotReported
        {
            get { return _errorNotReported; }
            set
            {
                if (_errorNotReported == value) return;
                _errorNotReported = value;
                this.OnPropertyChanged("errorNotReported");
            }
        }

        public bool isEmailSending
        {
            get { return _isEmailSending; }
            set
            {
                if (_isEmailSending == value) return;
                _isEmailSending = value;
                OnPropertyChanged("isEmailSending");
            }
        }
        /// <summary>
        /// Starts true; only a successful send in SmtpClient_SendCompleted sets it false.
        /// </summary>
        private bool _errorNotReported = true;

        public string exceptionString
        {
            get { return _exceptionString; }
            set
            {
                if (_exceptionString == value) return;
                _exceptionString = value;
                this.OnPropertyChanged("exceptionString");
            }
        }
        public string errorSummary
        {
            get { return _errorSummary; }
            set
            {
                if (_errorSummary == value) return;
                // Stored upper-cased, so the equality check compares against the upper-cased copy:
                // setting "Bad file" stores "BAD FILE", and setting "Bad file" again still differs
                // and raises the event again. A null value throws from ToUpper unless the stored
                // value is also null.
                _errorSummary = value.ToUpper();
                this.OnPropertyChanged("errorSummary");
            }
        }

        public ErrorViewModel()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Each read builds a new command, and FuncToEvaluate keeps both commands always enabled.
        /// </summary>
        public ICommand copyButtonClicked => new DelegateCommand<object>(copyToClipboard, FuncToEvaluate);

        public ICommand reportButtonClicked => new DelegateCommand<object>(reportError, FuncToEvaluate);

        private void reportError(object context)
        {
            try
            {
                // Set before sending so bound UI can reflect the send in progress;
                // SmtpClient_SendCompleted resets it.
                isEmailSending = true;
                SmtpClient client = new SmtpClient("email-smtp.us-west-2.amazonaws.com", 25)
                {
                    EnableSsl = true, Credentials = new NetworkCredential("SMTP_USERNAME", "SMTP_PASSWORD")
                };



                // Body is "ID: " plus user domain, a backslash and machine name, then a new line
                // and " Error: " with the full exception text, e.g. "ID: CORP\PC01" followed by
                // the stack trace.
                var body = "" + "ID: "+System.Environment.UserDomainName + "\\" +System.Environment.MachineName + " "+ System.Environment.NewLine +" Error: " + exceptionString;
                MailMessage message = new MailMessage("info@vendor.example","errors@vendor.example")
                {
                    IsBodyHtml = false,
                    Subject = "BrideZo Desktop Error - " + errorSummary,
                    Body = body
                };
                // Subscribed before SendAsync so the completion is not missed; SendAsync returns
                // at once and the result arrives only through this handler.
                client.SendCompleted += SmtpClient_SendCompleted;
                client.SendAsync(message,"");
             


            }
            catch (Exception exception)
            {
                 
            }
        
    }

        private async void SmtpClient_SendCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                isEmailSending = false;
                // A failed or cancelled send leaves errorNotReported true and shows nothing.
                if (e.Error != null || e.Cancelled)
                {
                    return;
                }
                errorNotReported = false;
                await DialogHost.Show(new SampleMessageDialog { Message = { Text = "Error reported successfully!" } }, "ErrorDialog");
            }
            catch (Exception exception)
            {
                // Reached when showing the dialog throws, after errorNotReported has already been
                // set false.
                System.Windows.Forms.MessageBox.Show("Error report sent successfully");
            }
          
        }

        private async void copyToClipboard(object context)
        {
            try
            {
                // Clipboard.SetText throws on null or empty text, which lands in the catch below.
                System.Windows.Forms.Clipboard.SetText(exceptionString);

                await DialogHost.Show(new SampleMessageDialog { Message = { Text = "Error details copied successfully!" } }, "ErrorDialog");
            }
            catch (Exception exception)
            {
                // Any exception, from the clipboard or from the dialog, leads to this message box
                // instead.
                System.Windows.Forms.MessageBox.Show("Error details copied successfully!");
            }
        }

        private bool FuncToEvaluate(object context)
        {
            return true;
        }
    }
}
