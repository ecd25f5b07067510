/*
 * Sets an expiry on a PDF, or on every file matching a wildcard path, through one of three
 * PDFUtility routes chosen from the view model's flags: a fixed date and time, a number of days,
 * or a DRM call that also receives the internet-time and relative-date settings. The window only
 * sets its data context and opens an external help page from a button. The view model holds the
 * inputs and validates the file, message and day count through IDataErrorInfo. It runs the chosen
 * route when setExpiryButtonClicked fires, with IsProcessing set around the work. Exceptions
 * thrown during the work are shown in a message box, and success in a dialog.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MaterialDesignThemes.Wpf;
using Prism.Commands;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for PDFSetExpiryView.xaml
    /// </summary>
    public partial class PDFSetExpiryView : Window
    {



        public PDFSetExpiryView()
        {
            InitializeComponent();

            this.DataContext = new PDFSetExpiryViewModel();
        }



        /// <summary>
        /// Opens the help page through Process.Start. Any exception is caught and ignored, so a
        /// failed launch leaves the window unchanged.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(@"https://docs.example/blog/2020/7/10/pdf-expiry-using-drm-technology");
            }
            catch (System.Exception)
            {

                
            }
        }
    }

    internal class PDFSetExpiryViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _selectedFile = "";
        /// <summary>
        /// Only the day part is used; the time of day comes from ExpiryTime.
        /// </summary>
        private DateTime _expiryDate = DateTime.Now;
        private string _expiryMessage = "This document is no longer valid.  Please contact the author.";
        private bool _IsProcessing;
        /// <summary>
        /// Starts true while _UseRelativeDate starts false, and the two setters keep them opposite.
        /// </summary>
        private bool _UseStaticDate = true;
        private bool _UseRelativeDate;
        private int _ExpiryAfterDays = 30;
        /// <summary>
        /// Selects the JavaScript routes in expirePDF; when false, the DRM route runs.
        /// </summary>
        private bool _UseJavaScriptEngine = true;
        private bool _HideContentsNoJS = false;
        private bool _UseDRMEngine = false;
        private bool _UseInternetTime = false;

        /// <summary>
        /// Today at midnight. Only its hour, minute and second are used, combined with expiryDate
        /// in expirePDF.
        /// </summary>
        private DateTime _expiryTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
        private string _userPassword;
        private string _ownerPassword;
        private bool _areFieldsValid;

        public DateTime ExpiryTime
        {
            get { return _expiryTime; }
            set
            {
                if (value == _expiryTime) return;
                _expiryTime = value;
                OnPropertyChanged("ExpiryTime");
            }
        }

        public string userPassword
        {
            get { return _userPassword; }
            set
            {
                if (_userPassword == value) return;
                _userPassword = value;
                OnPropertyChanged("userPassword");

            }
        }
        public string ownerPassword
        {
            get { return _ownerPassword; }
            set
            {
                if (_ownerPassword == value) return;
                _ownerPassword = value;
                OnPropertyChanged("ownerPassword");
            }
        }

        public bool UseInternetTime
        {
            get { return _UseInternetTime; }
            set
            {
                if (_UseInternetTime == value) return;
                _UseInternetTime = value;
                OnPropertyChanged("UseInternetTime");
            }
        }


        public bool UseJavaScriptEngine
        {
            get { return _UseJavaScriptEngine; }
            set
            {
                if (_UseJavaScriptEngine == value) return;
                _UseJavaScriptEngine = value;
                OnPropertyChanged("UseJavaScriptEngine");
            }
        }

        public bool UseDRMEngine
        {
            get { return _UseDRMEngine; }
            set
            {
                if (_UseDRMEngine == value) return;
                _UseDRMEngine = value;
                OnPropertyChanged("UseDRMEngine");
            }
        }

        public bool HideContentsNoJS
        {
            get { return _HideContentsNoJS; }
            set
            {
                if (_HideContentsNoJS == value) return;
                _HideContentsNoJS = value;
                OnPropertyChanged("HideContentsNoJS");
            }
        }


        public bool UseRelativeDate
        {
            get { return _UseRelativeDate; }
            set
            {
                if (_UseRelativeDate == value) return;
                _UseRelativeDate = value;
                // Each setter writes its own field and then sets the other flag to the opposite
                // value, and the equality guard ends the mutual calls. Setting UseRelativeDate to
                // true stores true and sets UseStaticDate to false, whose setter calls
                // UseRelativeDate = true, which returns at once because the value already matches.
                // Both properties then raise their change events.
                UseStaticDate = !value;
                OnPropertyChanged("UseRelativeDate");
            }
        }

        public bool UseStaticDate
        {
            get { return _UseStaticDate; }
            set
            {
                if (_UseStaticDate == value) return;
                _UseStaticDate = value;
                UseRelativeDate = !value;
                OnPropertyChanged("UseStaticDate");

            }
        }
        /// <summary>
        /// Defaults to 30 and is passed to both the after-N-days route and the DRM route.
        /// </summary>
        public int ExpiryAfterDays
        {
            get { return _ExpiryAfterDays; }
            set
            {
                if (_ExpiryAfterDays == value) return;
                _ExpiryAfterDays = value;
                OnPropertyChanged("ExpiryAfterDays");
            }
        }

        public bool IsProcessing
        {
            get { return _IsProcessing; }
            set
            {
                if (_IsProcessing == value) return;
                _IsProcessing = value;
                OnPropertyChanged("IsProcessing");
            }
        }

        public bool areFieldsValid
        {
            get { return _areFieldsValid; }
            set
            {
                if (_areFieldsValid == value) return;
                _areFieldsValid = value;
                OnPropertyChanged("areFieldsValid");
            }
        }


        /// <summary>
        /// Returns the error text for the named column only. validateAll then recomputes
        /// areFieldsValid across every field, so the flag ends the same whichever column WPF asks
        /// about.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                String msg = String.Empty;
                switch (columnName)
                {
                    case "selectedFile":
                        if (String.IsNullOrEmpty(selectedFile) || (!selectedFile.Contains("*") && !selectedFile.Contains("?") && !System.IO.File.Exists(selectedFile)))
                        {
                            areFieldsValid = false;
                            msg = "Please select the file to modify";
                        }
                        break;
                    case "expiryMessage":
                        if (String.IsNullOrEmpty(expiryMessage))
                        {
                            areFieldsValid = false;
                            msg = "Please specify the expiry message";
                        }
                        break;
                    // The day count is checked only when UseStaticDate is false, that is, in
                    // relative-date mode.
                    case "ExpiryAfterDays":
                        if(ExpiryAfterDays <= -100 && !UseStaticDate)
                        {
                            areFieldsValid = false;
                            msg = "Please enter a value greater than 0";
                        }

                        break;
                    default:
                        break;
                }

                validateAll();

                return msg;
            }
        }

        public string Error { get; }

        /// <summary>
        /// Applies the indexer's rules in order and stops at the first failing field.
        /// </summary>
        void validateAll()
        {
            if (String.IsNullOrEmpty(selectedFile) || (!selectedFile.Contains("*") && !selectedFile.Contains("?") && !System.IO.File.Exists(selectedFile)))
            {
                areFieldsValid = false;
                return;
            }

            if (String.IsNullOrEmpty(expiryMessage))
            {
                areFieldsValid = false;
                return;
            }
            

            if(!UseStaticDate && ExpiryAfterDays <= -100)
            {
                areFieldsValid = false;
                return;
            }

            areFieldsValid = true;
        }


        /// <summary>
        /// Starts with a default text, so the expiryMessage rule passes until the user clears the
        /// message.
        /// </summary>
        public string expiryMessage
        {
            get
            {
                return _expiryMessage;
            }
            set
            {
                if (_expiryMessage == value) return;
                _expiryMessage = value;
                OnPropertyChanged("expiryMessage");
            }
        }



        public string selectedFile
        {
            get
            {
                return _selectedFile;
            }
            set
            {
                if (_selectedFile == value) return;
                _selectedFile = value;
                OnPropertyChanged("selectedFile");
            }
        }

        public DateTime expiryDate
        {
            get
            {
                return _expiryDate;
            }
            set
            {
                if (_expiryDate == value) return;
                _expiryDate = value;
                OnPropertyChanged("expiryDate");
            }
        }

        public ICommand setExpiryButtonClicked
        {
            get
            {
                var deleteCommand = new DelegateCommand<object>
                    (expirePDF,
                    FuncToEvaluate);
                return deleteCommand;
            }
        }

        /// <summary>
        /// The route is chosen per file. With the JavaScript engine and a static date, setPDFExpiry
        /// gets the combined date and time. With the JavaScript engine and a relative date,
        /// setPDFExpiryAfterNDays gets ExpiryAfterDays. Otherwise setPDFExpiryWithDRM gets the date
        /// and time together with the day settings.
        /// </summary>
        private async void expirePDF(object context)
        {
            // Both the trial early return and the normal end reset this. Exceptions inside the try
            // blocks are caught, so those cases also reach the end.
            IsProcessing = true;
            PDFUtility utility = new PDFUtility(false);

            // An empty message is replaced with a default.
            if (String.IsNullOrEmpty(expiryMessage))
            {
                expiryMessage = "This document is no longer valid.  Please contact the author";
            }

            bool rvalSetExpiry = false;
            String output = "";

            // Combines the day of expiryDate with the time of ExpiryTime. For example, any moment
            // on a given day plus an ExpiryTime of 17:30:00 gives that day at 17:30:00, with
            // milliseconds dropped.
            DateTime finalExpiryDate = new DateTime(expiryDate.Year, expiryDate.Month, expiryDate.Day, ExpiryTime.Hour, ExpiryTime.Minute, ExpiryTime.Second);

            if (selectedFile.Contains("*") || selectedFile.Contains("?"))
            {
                // The TRIAL edition refuses wildcards before any file is read or any feature is
                // logged.
                if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
                {
                    Utility.showTrialMessageBox("You cannot use wild cards in the FREE Edition of BrideZo",
                        "Would you like to upgrade to the FULL version of BrideZo?");
                    IsProcessing = false;
                    return;
                }
                // An exception from any file ends the loop. The await rethrows it here,
                // rvalSetExpiry keeps false, and only the message box appears.
                try
                {
                string folder = Path.GetDirectoryName(selectedFile);
                rvalSetExpiry = await Task.Run(() =>
                {
                    bool returnVal2 = false;
                    // The file-name part becomes the search pattern within its folder. A missing
                    // folder gives no files and a false result.
                    foreach (String filepath in System.IO.Directory.Exists(folder) ? System.IO.Directory.GetFiles(folder, Path.GetFileName(selectedFile)) : new string[0])
                    {
                        if (UseJavaScriptEngine)
                        {
                            // The feature is logged once per matched file, before that file's
                            // call.
                            featureLogger.logFeature(featureLogger.setExpiry);
                            if (UseStaticDate)
                            {
                                // returnVal2 is overwritten for each file, so the batch result is
                                // that of the last file.
                                returnVal2 = utility.setPDFExpiry(filepath, finalExpiryDate, expiryMessage, HideContentsNoJS, userPassword, ownerPassword, ref output);
                            }
                            else
                            {
                                returnVal2 = utility.setPDFExpiryAfterNDays(filepath, ExpiryAfterDays, expiryMessage, HideContentsNoJS, userPassword, ownerPassword);
                            }
                        }
                        else
                        {
                            featureLogger.logFeature(featureLogger.appSetExpiryDRM);
                            // This call receives the fixed date and time and the relative settings
                            // together, along with UseRelativeDate.
                            returnVal2 = utility.setPDFExpiryWithDRM(filepath, finalExpiryDate, expiryMessage, UseInternetTime, UseRelativeDate, ExpiryAfterDays, userPassword, ownerPassword, ref output);
                        }
                        
                    }

                    return returnVal2;
                });
                }
                catch (Exception x)
                {
                    MessageBox.Show(x.Message);
                }
            }
            else
            {
                try
                {
                if (UseJavaScriptEngine)
                {
                    featureLogger.logFeature(featureLogger.setExpiry);
                    if (UseStaticDate)
                    {

                        rvalSetExpiry = await Task.Run(() =>
                        {
                            return utility.setPDFExpiry(selectedFile, finalExpiryDate, expiryMessage, HideContentsNoJS, userPassword, ownerPassword, ref output);
                        });

                    }
                    else
                    {
                        rvalSetExpiry = await Task.Run(() =>
                        {
                            return utility.setPDFExpiryAfterNDays(selectedFile, ExpiryAfterDays, expiryMessage, HideContentsNoJS, userPassword, ownerPassword);
                        });
                    }                    
                }
                else
                {
                    // Logged once, before the single-file DRM call.
                    featureLogger.logFeature(featureLogger.appSetExpiryDRM);
                    rvalSetExpiry = utility.setPDFExpiryWithDRM(selectedFile, finalExpiryDate, expiryMessage, UseInternetTime, UseRelativeDate, ExpiryAfterDays, userPassword, ownerPassword, ref output);
                }
                }
                catch (Exception x)
                {
                    MessageBox.Show(x.Message);
                }
            }

          

            // This is false when nothing matched, when the last call returned false, or after a
            // caught exception. Only true shows the success dialog.
            if (rvalSetExpiry)
            {
                //show dialog if successful
                var view = new MaterialDesignColors.WpfExample.Domain.SampleMessageDialog();
                view.Message.Text = "Expiry date set successfully!";
                await DialogHost.Show(view, "RootDialog");
            }


            // Reset only after the success dialog, if one was shown, has closed.
            IsProcessing = false;
        }


        /// <summary>
        /// Each read builds a new command whose can-execute always returns true.
        /// </summary>
        public ICommand browseButtonClicked
        {
            get
            {
                var deleteCommand = new DelegateCommand<object>
                    (browse,
                    FuncToEvaluate);
                return deleteCommand;
            }
        }

        /// <summary>
        /// An empty or null result from the dialog leaves the current selection unchanged.
        /// </summary>
        private void browse(object context)
        {
            string file = Utility.browseToOpenPDFFile("Select PDF to set expiry date for", false, "PDF Files |*.pdf|All Files|*.*", false);
            if (!String.IsNullOrEmpty(file))
            {
                selectedFile = file;
            }
        }


        /// <summary>
        /// Shared can-execute for both commands.
        /// </summary>
        bool FuncToEvaluate(object context)
        {
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
