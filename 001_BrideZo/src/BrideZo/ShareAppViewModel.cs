/*
 * Backs a share form with three text fields (sender name, recipient addresses, message) and a
 * share command. WPF validation calls the IDataErrorInfo indexer for each bound field. Each call
 * returns a message when that field is empty and also refreshes areFieldsValid from all three
 * fields. Running the share command sets IsProcessing and hands the three values in a dictionary
 * to Utility.MakePostAPICall for the utility/shareapp endpoint under ApiUrl. It then shows a
 * thank-you dialog in the host named "ShareDialog", and IsProcessing is cleared in a finally block
 * whatever the outcome.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using MessageBox = System.Windows.Forms.MessageBox;

namespace BrideZo
{
    public class ShareAppViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _fullName = "";
        private string _emailAddress = "";
        /// <summary>
        /// The message starts pre-filled, so only the name and addresses begin empty and fail
        /// validation.
        /// </summary>
        private string _emailMessage = "Hello, check out this cool app called BrideZo that I have been using to process all my PDF documents. I think you will find it very useful. \r\n\r\nYou can download it from https://app-vendor.example/download. \r\n";
        /// <summary>
        /// Static, so every instance posts to the same base address; the endpoint path is passed
        /// separately in ShareAap.
        /// </summary>
        private static string ApiUrl = "https://app-backend.example/api";

        /// <summary>
        /// Set for the duration of ShareAap; PropertyChanged is raised only on an actual change, so
        /// bindings are not refreshed for repeated equal values.
        /// </summary>
        private bool _IsProcessing;
        public bool IsProcessing
        {
            get { return _IsProcessing; }
            set
            {
                if (_IsProcessing == value)
                    return;

                _IsProcessing = value;
                OnPropertyChanged("IsProcessing");
            }
        }

        public string EmailMessage
        {
            get => _emailMessage;
            set
            {
                if (value == _emailMessage) return;
                _emailMessage = value;
                OnPropertyChanged(nameof(EmailMessage));
            }
        }

        private bool _areFieldsValid;
        /// <summary>
        /// Written only from the validation indexer, so it reflects the last time a field was
        /// queried, not a live check of the current text.
        /// </summary>
        public bool areFieldsValid
        {
            get { return _areFieldsValid; }
            set
            {
                if (_areFieldsValid == value)
                    return;

                _areFieldsValid = value;
                OnPropertyChanged("areFieldsValid");
            }
        }

        public string FullName
        {
            get => _fullName;
            set
            {
                if (value == _fullName) return;
                _fullName = value;
                OnPropertyChanged(nameof(FullName));
            }
        }
        public string EmailAddress
        {
            get => _emailAddress;
            set
            {
                if (value == _emailAddress) return;
                _emailAddress = value;
                OnPropertyChanged(nameof(EmailAddress));
            }
        }

        /// <summary>
        /// IDataErrorInfo lookup by property name. An empty field returns its message and forces
        /// areFieldsValid to false; otherwise the result is empty and areFieldsValid is recomputed
        /// from all fields. Example: with FullName "Ann" and EmailAddress "", a query for FullName
        /// returns no message, but ValidateAll fails on EmailAddress, so areFieldsValid becomes
        /// false.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                // Names outside the three cases fall through to the full recomputation and return
                // an empty string.
                switch (columnName)
                {
                    case "FullName":
                        if (string.IsNullOrEmpty(FullName))
                        {
                            this.areFieldsValid = false;
                            return "Please enter your full name";
                        }
                        break;
                    case "EmailAddress":
                        if (string.IsNullOrEmpty(EmailAddress))
                        {
                            this.areFieldsValid = false;
                            return "Please provide the email addresses to share with";
                        }                            
                        break;
                    case "EmailMessage":
                        if (string.IsNullOrEmpty(EmailMessage))
                        {
                            this.areFieldsValid = false;
                            return "Please provide the email message";
                        }
                        break;

                }
                this.areFieldsValid = ValidateAll();
                return result;
            }
        }

        /// <summary>
        /// True only when none of the three strings is null or empty; whitespace-only text counts
        /// as filled.
        /// </summary>
        private bool ValidateAll()
        {
            if (string.IsNullOrEmpty(FullName))
                return false;
            if (string.IsNullOrEmpty(EmailAddress))
                return false;
            if (string.IsNullOrEmpty(EmailMessage))
                return false;
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Never assigned, so it stays null; per-field messages come from the indexer instead.
        /// </summary>
        public string Error { get; }

        /// <summary>
        /// Represents the command that should be executed when the Share Button is clicked
        /// </summary>
        public ICommand shareButtonClicked
        {
            get
            {
                // A new command is created on every read; since FuncToEvaluate returns true, it is
                // always executable.
                return new DelegateCommand<object>(this.ShareAap, this.FuncToEvaluate);
            }
        }

        /// <summary>
        /// Shares the app details with the given users
        /// </summary>
        /// <param name="context"></param>
        private async void ShareAap(object context)
        {
            // The same thank-you text is used both for the dialog and for the fallback message
            // box.
            string message = "Thank you for sharing BrideZo!!!";
            try
            {
                
                // Set before the post data is built, so the flag is on while both the call and the
                // dialog run.
                IsProcessing = true;
                var postData = new Dictionary<string, string>();
                postData.Add("fullname", this.FullName);
                postData.Add("emailaddress", this.EmailAddress);
                postData.Add("emailmessage", this.EmailMessage);

                // Nothing from this call's result is used; unless it throws, the thank-you dialog
                // follows.
                Utility.MakePostAPICall(ApiUrl, "utility/shareapp", postData);
                
                // Awaits until the dialog in the DialogHost identified as "ShareDialog" is closed,
                // so IsProcessing stays true while it is open.
                await MaterialDesignThemes.Wpf.DialogHost.Show( new MaterialDesignColors.WpfExample.Domain.SampleMessageDialog()
                {
                    Message = {Text = message}
                }, "ShareDialog" );
            }
            catch (Exception ex)
            {
                // Any exception from the post or the dialog ends up here and shows the same
                // thank-you text in a Windows Forms message box.
                MessageBox.Show(message, "BrideZo", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                // Runs after both success and failure, so the processing flag does not stay set.
                IsProcessing = false;
            }
        }

        /// <summary>
        /// for future
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private bool FuncToEvaluate(object context)
        {
            // Always true, so the share command is never disabled by its can-execute check.
            return true;
        }
    }
}
