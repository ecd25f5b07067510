/*
 * Drives a window that deletes pages from one PDF, or from every file matching a wildcard path,
 * either by page range or in blank-page mode. The window only sets its data context, and the view
 * model holds the inputs, checks them through IDataErrorInfo and runs the deletion. Choosing a
 * file or changing the password reloads the page count, which bounds the range check. The delete
 * command runs PDFUtility.deletePagesFromPDF on a background task with IsProcessing set around it,
 * and shows a dialog when the result is true.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows;
using Prism.Commands;
using System.Windows.Input;
using MaterialDesignThemes.Wpf;

using Path = System.IO.Path;


namespace BrideZo
{
    /// <summary>
    /// Interaction logic for PDFDeletePagesView.xaml
    /// </summary>
    public partial class PDFDeletePagesView : Window
    {
        private string _fileToSplit = "";



        public PDFDeletePagesView()
        {
            InitializeComponent();

            this.DataContext = new PDFDeletePagesViewModel();
        }
    }


    internal class PDFDeletePagesViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Upper bound handed to Utility.isPageRangeValid until the selectedFile or password setter
        /// has read a page count.
        /// </summary>
        private int _totalPages = 99999;

        private string _selectedFile;
        private string _pageRanges;
        private string _password;
        private bool _IsProcessing;
        private bool _deleteBlankPages;
        private bool _areFieldsValid;

        public event PropertyChangedEventHandler PropertyChanged;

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

        /// <summary>
        /// Bindable summary of every field. validateAll runs at the end of every indexer call, so
        /// whatever the indexer assigned for one column is replaced by the result of the full
        /// check.
        /// </summary>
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
        /// WPF calls this once per bound property to get its error text. The text concerns only the
        /// named column, but areFieldsValid afterwards reflects every field because validateAll
        /// runs last. Example: asking for pageRanges with a valid range while no file is chosen
        /// returns an empty string, yet areFieldsValid ends false.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                String msg = String.Empty;
                switch (columnName)
                {
                    case "selectedFile":
                        // A path containing * or ? counts as a wildcard pattern and passes without
                        // any check that a file exists; only a plain path must name an existing
                        // file.
                        if (String.IsNullOrEmpty(selectedFile) || (!selectedFile.Contains("*") && !selectedFile.Contains("?") && !System.IO.File.Exists(selectedFile)))
                        {
                            areFieldsValid = false;
                            msg= "Please select the file to modify";
                        }
                        break;
                    case "pageRanges":
                        // In blank-page mode an empty range is accepted and the range syntax is
                        // not checked.
                        if (String.IsNullOrEmpty(pageRanges) && !deleteBlankPages)
                        {
                            areFieldsValid = false;
                            msg = "Please specify a page range";
                        }
                        else
                        {
                            if (!deleteBlankPages && !Utility.isPageRangeValid(pageRanges, _totalPages))
                            {
                                areFieldsValid = false;
                                msg = "Please specify a valid page range";
                            }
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
        /// Recomputes areFieldsValid from every field and stops at the first failure. It keeps the
        /// same rules as the indexer.
        /// </summary>
        void validateAll()
        {
            if (String.IsNullOrEmpty(selectedFile) || (!selectedFile.Contains("*") && !selectedFile.Contains("?") && !System.IO.File.Exists(selectedFile)))
            {
                areFieldsValid = false;
                return;
            }    

            if (String.IsNullOrEmpty(pageRanges) && !deleteBlankPages)
            {
                areFieldsValid = false;
                return;
            }
               
            if (!deleteBlankPages && !Utility.isPageRangeValid(pageRanges, _totalPages))
            {
                areFieldsValid = false;
                return;

            }
                
            areFieldsValid = true;
        }


        /// <summary>
        /// Derived only from deleteBlankPages, so it has no field of its own, and its change event
        /// is raised by the deleteBlankPages setter.
        /// </summary>
        public bool disablePageRange { get { return !deleteBlankPages; } }

        public bool deleteBlankPages
        {
            get { return _deleteBlankPages; }
            set
            {
                if (deleteBlankPages == value) return;
                _deleteBlankPages = value;
                OnPropertyChanged("deleteBlankPages");
                OnPropertyChanged("disablePageRange");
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
                // Reads the page count using the password held at this moment. The password setter
                // reads it again with the new password.
                _totalPages = PDFUtility.getTotalPagesFromPDF(value, password);
                OnPropertyChanged("selectedFile");
            }
        }

        public string pageRanges
        {
            get { return _pageRanges; }
            set
            {
                if (_pageRanges == value) return;
                _pageRanges = value;
                OnPropertyChanged("pageRanges");
            }
        }

        public string password
        {
            get { return _password; }
            set
            {
                if (_password == value) return;
                _password = value;
                // Re-reading the count here keeps the bound used by the range check in step with
                // the latest password.
                _totalPages = PDFUtility.getTotalPagesFromPDF(selectedFile, value);
                OnPropertyChanged("password");
            }
        }



        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Each read builds a new command. Its can-execute always returns true, so the command
        /// never disables itself.
        /// </summary>
        public ICommand browseButtonClicked
        {
            get
            {
                var deleteCommand = new DelegateCommand<object>
                    (browsePDF,
                    FuncToEvaluate);
                return deleteCommand;
            }
        }

        /// <summary>
        /// An empty or null result from the dialog leaves the current selection unchanged.
        /// </summary>
        private void browsePDF(object context)
        {
            string file = Utility.browseToOpenPDFFile("Select PDF File", false, "PDF Files |*.pdf|All Files|*.*", false);
            if (!String.IsNullOrEmpty(file))
            {
               selectedFile = file;
            }
        }

        public ICommand deleteButtonClicked
        {
            get
            {
                var deleteCommand = new DelegateCommand<object>
                    (deletePages,
                    FuncToEvaluate);
                return deleteCommand;
            }
        }

        private async void deletePages(object context)
        {
            // Set before any work so bound UI shows the busy state; both the trial early return
            // and the normal end reset it.
            IsProcessing = true;

            PDFUtility util = new PDFUtility(false);
            bool rval = false;
            string outputFile = "";
            if (selectedFile.Contains("*") || selectedFile.Contains("?"))
            {
                // The TRIAL edition refuses wildcards before any file is touched.
                if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
                {
                    Utility.showTrialMessageBox("You cannot use wild cards in the FREE Edition of BrideZo",
                        "Would you like to upgrade to the FULL version of BrideZo?");
                    IsProcessing = false;
                    return;
                }

                string folder = Path.GetDirectoryName(selectedFile);
                // The file-name part becomes the search pattern within its folder; for example,
                // folder\*.pdf searches that folder for *.pdf. A missing folder yields no files.
                // Files are processed one after another, and rval ends as the result for the last
                // file, or false when nothing matched.
                rval = await Task.Run(() =>
                {
                    bool returnVal2 = false;
                    foreach (String filepath in System.IO.Directory.Exists(folder) ? System.IO.Directory.GetFiles(folder, Path.GetFileName(selectedFile)) : new string[0])
                    {
                        // outputFile is passed by ref and overwritten for each file.
                        returnVal2 = util.deletePagesFromPDF(filepath, pageRanges, password, ref outputFile, deleteBlankPages);
                    }

                    return returnVal2;
                });
            }
            else
            {
                rval = await Task.Run(() =>
                {
                    return util.deletePagesFromPDF(selectedFile, pageRanges, password, ref outputFile, deleteBlankPages);
                });
            }
            

            // This method shows nothing when the result is false.
            if (rval)
            {
                //show dialog if successful
                var view = new MaterialDesignColors.WpfExample.Domain.SampleMessageDialog();
                view.Message.Text = "PDF pages deleted successfully!";
                await DialogHost.Show(view, "RootDialog");
            }

            IsProcessing = false;
        }


        /// <summary>
        /// Shared can-execute for both commands.
        /// </summary>
        bool FuncToEvaluate(object context)
        {
            return true;
        }
    }
}
