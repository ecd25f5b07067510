/*
 * Backs the PDF unlock window. It holds the chosen path and owner password, validates them through
 * IDataErrorInfo and keeps areFieldsValid as the combined result. The unlock command runs
 * PDFUtility.unlockPDF on a worker thread for one file, or for each file a * or ? pattern matches,
 * then shows a success dialog if the last call succeeded and clears IsProcessing. Every setter
 * skips equal values and otherwise raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Prism.Commands;
using System.Windows;

using MaterialDesignThemes.Wpf;
using MaterialDesignColors.WpfExample.Domain;
using System.Threading.Tasks;
using PDFDRM;

namespace BrideZo
{
    class PDFUnlockViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Both path and password start null; the validation checks treat null the same as empty.
        /// </summary>
        private string _selectedFile;
        private string _ownerPassword;
        private bool _IsProcessing;
        private bool _areFieldsValid = false;

        public bool IsProcessing
        {
            get { return _IsProcessing; }
            set
            {
                if (_IsProcessing == value)
                {
                    return;
                }

                _IsProcessing = value;
                OnPropertyChanged("IsProcessing");
            }
        }

        /// <summary>
        /// Combined validity flag rewritten by validateAll after every indexer call.
        /// </summary>
        public bool areFieldsValid
        {
            set
            {
                if (_areFieldsValid == value)
                {
                    return;
                }

                _areFieldsValid = value;
                OnPropertyChanged("areFieldsValid");
            }

            get
            {
                return _areFieldsValid;
            }
        }

        #region For Validations
        // this is the column name Error to notify if 
        // data is Valid or not.
        public string this[string columnName]
        {
            // Returns the message for the named field, or empty if it is fine, after validateAll
            // refreshes the combined flag. Names not in the switch return empty.
            get
            {
                string result = string.Empty;
                switch (columnName)
                {
                    case "selectedFile":
                        // A pattern with * or ? passes unchecked; a plain path must exist on disk.
                        if (!string.IsNullOrEmpty(this.selectedFile) && (this.selectedFile.Contains("*") || this.selectedFile.Contains("?") || System.IO.File.Exists(this.selectedFile)))
                        {
                            // OK all is well
                        }
                        else
                        {
                            areFieldsValid = false;
                            result = "Please select the file to unlock";
                        }

                        break;

                    case "ownerPassword":
                        if (string.IsNullOrEmpty(this.ownerPassword))
                        {
                            areFieldsValid = false;
                            result = "Please specify the owner password";
                        }

                        break;
                }

                validateAll();
                return result;
            }
        }

        /// <summary>
        /// Applies both rules in order, stopping at the first failure; only when both pass is the
        /// flag set true.
        /// </summary>
        private void validateAll()
        {
            if (string.IsNullOrEmpty(this.selectedFile) || (!this.selectedFile.Contains("*") && !this.selectedFile.Contains("?") && !System.IO.File.Exists(this.selectedFile)))
            {
                areFieldsValid = false;
                return;
            }

            if (string.IsNullOrEmpty(this.ownerPassword))
            {
                areFieldsValid = false;
                return;
            }

            areFieldsValid = true;
        }
        /// <summary>
        /// Never assigned, so it stays null.
        /// </summary>
        public string Error { get; }
        #endregion

        #region various PDF file properties
        /// <summary>
        /// Set from the window's PasswordChanged handler rather than by binding.
        /// </summary>
        public string ownerPassword
        {
            set
            {
                if (_ownerPassword == value)
                {
                    return;
                }

                _ownerPassword = value;
                OnPropertyChanged("ownerPassword");
            }

            get
            {
                return _ownerPassword;
            }
        }

        public string selectedFile
        {
            set
            {
                if (_selectedFile == value)
                {
                    return;
                }

                _selectedFile = value;
                OnPropertyChanged("selectedFile");
            }

            get
            {
                return _selectedFile;
            }
        }

        #region Button Clicks
        /// <summary>
        /// A new command object is built on each read.
        /// </summary>
        public ICommand browseButtonClicked
        {
            get { return new DelegateCommand<object>(browseForPDF, FuncToEvaluate); }
        }

        public ICommand unlockButtonClicked
        {
            get { return new DelegateCommand<object>(unlockPDF, FuncToEvaluate); }
        }
        #endregion

        #endregion

        #region Click Handler Methodsn 
        private void browseForPDF(object context)
        {
            string selFile = Utility.browseToOpenPDFFile("Select PDF File to Unlock", false, "PDF Files |*.pdf|All Files|*.*", false);
            // Both null and empty results leave the selection unchanged.
            if (!string.IsNullOrEmpty(selFile))
            {
                this.selectedFile = selFile;
            }
        }

        /// <summary>
        /// IsProcessing is true from the start until after the success dialog closes.
        /// </summary>
        private async void unlockPDF(object context)
        {
            this.IsProcessing = true;
           
            PDFUtility unlocker = new PDFUtility(false);
            string output = "";
            bool unlocked = false;

            // Unlike the stamp form, the pattern test and the trial check run inside Task.Run, so
            // the trial return leaves only the lambda; unlocked stays false, no dialog shows, and
            // IsProcessing is still cleared below.
            await Task.Run(() =>
            {
                if (this.selectedFile.Contains("*") || this.selectedFile.Contains("?"))
                {
                    if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
                    {
                        Utility.showTrialMessageBox("You cannot use wild cards in the FREE Edition of BrideZo", "Would you like to upgrade to the FULL version of BrideZo?");
                        return;
                    }

                    string folder = System.IO.Path.GetDirectoryName(this.selectedFile);
                    // For C:\in\*.pdf this searches folder C:\in for *.pdf. A missing folder gives
                    // no files, so unlocked stays false.
                    string[] fileNames = System.IO.Directory.Exists(folder) ? System.IO.Directory.GetFiles(folder, System.IO.Path.GetFileName(this.selectedFile)) : new string[0];
                    foreach (var fileName in fileNames)
                    {
                        // The same output variable is passed to each call in turn and keeps
                        // whatever the last call left in it.
                        unlocked = unlocker.unlockPDF(fileName, this.ownerPassword, ref output);
                    }

                    // Returns from the lambda only. The awaiting method then continues below,
                    // where the dialog shows only if the last file was unlocked.
                    return;
                }

                unlocked = unlocker.unlockPDF(this.selectedFile, this.ownerPassword, ref output);
            });

            // The await resumes on the UI thread, so the dialog is shown from there.
            if (unlocked)
                await DialogHost.Show(new SampleMessageDialog { Message = { Text = "PDF protection removed successfully!" } }, "RootDialog");

            this.IsProcessing = false;
        }
        #endregion

        #region Ehnablement Methods
        /// <summary>
        /// Always returns true, so CanExecute never disables the browse or unlock commands.
        /// </summary>
        private bool FuncToEvaluate(object context)
        {
            return true;
        }
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
