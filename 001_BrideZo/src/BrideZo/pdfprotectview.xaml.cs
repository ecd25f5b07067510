/*
 * Collects a PDF path, a user password, an owner password and six permission flags, then passes
 * the chosen file, or every file matching a wildcard path, to PDFUtility.protectPDF on a
 * background task. The window only sets its data context and shows itself modally through protect.
 * Only the file path is validated, and IsProcessing is set around the work so the UI can show a
 * busy state. Success is judged by protectPDF returning a non-empty string.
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
    /// Interaction logic for PDFProtectView.xaml
    /// </summary>
    public partial class PDFProtectView : Window
    {
       


        public PDFProtectView()
        {
            InitializeComponent();

            this.DataContext = new PDFProtectViewModel();
        }




        /// <summary>
        /// Blocks until the window closes, since ShowDialog is modal.
        /// </summary>
        public void protect()
        {
            this.ShowDialog();
        }

     
    }

    public class PDFProtectViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _pdfPassword = "";
        private string _ownerPassword = "";
        private bool _canPrint;
        private bool _canFill;
        private bool _canModifyContent;
        private bool _canCopy;
        private bool _canModifyAnnotation;
        /// <summary>
        /// This is the only permission on by default; the other five start false.
        /// </summary>
        private bool _canScreenReaders = true;
        private bool _IsProcessing = false;
        private bool _areFieldsValid;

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
        /// Only selectedFile has a rule. Every other column returns an empty string and sets
        /// areFieldsValid to true, as does a selectedFile that passes.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                String msg = String.Empty;



                if (columnName == "selectedFile")
                {
                    // Wildcard paths pass without a file check; only a plain path must exist.
                    if (String.IsNullOrEmpty(selectedFile) || (!selectedFile.Contains("*") && !selectedFile.Contains("?") && !File.Exists(selectedFile)))
                    {
                        areFieldsValid = false;
                        return "Please select the file to protect";
                    }
                }

                areFieldsValid = true;
                return String.Empty;
            }
        }
        public string Error { get; }


        public bool canPrint
        {
            get { return _canPrint; }
            set
            {
                if (_canPrint == value) return;
                _canPrint = value;
                OnPropertyChanged("canPrint");
            }
        }

        public bool canFill
        {
            get { return _canFill; }
            set
            {
                if (_canFill == value) return;
                _canFill = value;
                OnPropertyChanged("canFill");
            }
        }

        public bool canModifyContent
        {
            get { return _canModifyContent; }
            set
            {
                if (_canModifyContent == value) return;
                _canModifyContent = value;
                OnPropertyChanged("canModifyContent");
            }
        }

        public bool canScreenReaders
        {
            get { return _canScreenReaders; }
            set
            {
                if (_canScreenReaders == value) return;
                _canScreenReaders = value;
                OnPropertyChanged("canScreenReaders");
            }
        }

        public bool canCopy
        {
            get { return _canCopy; }
            set
            {
                if (_canCopy == value) return;
                _canCopy = value;
                OnPropertyChanged("canCopy");
            }
        }

        public bool canModifyAnnotation
        {
            get { return _canModifyAnnotation; }
            set
            {
                if (_canModifyAnnotation == value) return;
                _canModifyAnnotation = value;
                OnPropertyChanged("canModifyAnnotation");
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

        public string pdfPassword
        {
            get { return _pdfPassword; }
            set
            {
                if (_pdfPassword == value) return;
                _pdfPassword = value;
                OnPropertyChanged("pdfPassword");
            }
        }

        /// <summary>
        /// Starts as an empty string, which the indexer rejects just as it rejects null.
        /// </summary>
        private string _selectedFile = "";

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

        public event PropertyChangedEventHandler PropertyChanged;
        

        
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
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
        /// An empty or null result from the dialog keeps the current selection.
        /// </summary>
        private void browse(object context)
        {
            string file = Utility.browseToOpenPDFFile("Select PDF File to protect", false, "PDF Files |*.pdf|All Files|*.*", false);
            if (!String.IsNullOrEmpty(file))
            {
               selectedFile = file;
            }
        }

        public ICommand protectButtonClicked
        {
            get
            {
                var deleteCommand = new DelegateCommand<object>
                    (protectPDF,
                    FuncToEvaluate);
                return deleteCommand;
            }
        }

        private async void protectPDF(object context)
        {
            IsProcessing = true;

            PDFUtility utility = new PDFUtility(false);

            // Permissions are read from the properties now, on the UI thread, before the task
            // starts. The path and passwords used below are read inside the task when it runs.
            PDFUtility.PDFPermissions perms = new PDFUtility.PDFPermissions()
            {
                canCopy = canCopy,
                canFill = canFill,
                canModifyAnnotations = canModifyAnnotation,
                canModifyContent = canModifyContent,
                canPrint = canPrint,
                canScreenReaders = canScreenReaders
            };

            String newFile = await Task.Run(() =>
            {
                // Wildcard detection matches the indexer: any * or ? marks a pattern.
                if (selectedFile.Contains("*") || selectedFile.Contains("?"))
                {
                    // For the TRIAL edition the task returns an empty string before touching any
                    // file, which also suppresses the success dialog.
                    if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
                    {
                        Utility.showTrialMessageBox("You cannot use wild cards in the FREE Edition of BrideZo",
                            "Would you like to upgrade to the FULL version of BrideZo?");
                        return "";
                    }
                    string folder = Path.GetDirectoryName(selectedFile);
                    String returnVal2 = "";
                    // The file-name part becomes the search pattern within its folder. A missing
                    // folder yields no matches and an empty result.
                    foreach (String filepath in System.IO.Directory.Exists(folder) ? System.IO.Directory.GetFiles(folder, Path.GetFileName(selectedFile)) : new string[0])
                    {
                        // Each matched file is protected in turn, and newFile ends as the result
                        // for the last one.
                        returnVal2 = utility.protectPDF(filepath, pdfPassword, ownerPassword, perms);
                    }

                    return returnVal2;
                }
                else
                {
                    return utility.protectPDF(selectedFile, pdfPassword, ownerPassword, perms);
                }
            });

           


            //show dialog if successful
            if (!String.IsNullOrEmpty(newFile))
            {
                var view = new MaterialDesignColors.WpfExample.Domain.SampleMessageDialog();
                view.Message.Text = "PDF protected successfully!";
                await DialogHost.Show(view, "RootDialog");
            }

            // When a dialog was shown, this line runs only after the dialog closes.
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
