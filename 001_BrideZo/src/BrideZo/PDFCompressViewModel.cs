/*
 * Backs the PDF compression window: it holds the chosen path, an optional password and the
 * compression options, and runs PDFUtility.compressPDF on a worker thread for one file or every
 * file matching a wildcard pattern. The browse command only sets selectedFile. The compress
 * command reads all option properties when it runs and reports the outcome in a dialog. The
 * indexer applies the same path rule as the attributes view, accepting any wildcard path or an
 * existing file. Every setter skips unchanged values and raises PropertyChanged otherwise.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using MaterialDesignColors.WpfExample.Domain;
using MaterialDesignThemes.Wpf;
using Prism.Commands;

namespace BrideZo
{
    class PDFCompressViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _selectedFile;
        private bool _IsProcessing = false;
        private bool _areFieldsValid = false;


        public bool areFieldsValid
        {
            get
            {
                return _areFieldsValid;
            }

            set
            {
                if (_areFieldsValid == value)
                    return;

                _areFieldsValid = value;
                OnPropertyChanged("areFieldsValid");
            }
        }

        /// <summary>
        /// IDataErrorInfo lookup in which only selectedFile yields a message; validateAll refreshes
        /// areFieldsValid on every call regardless of the column asked for.
        /// </summary>
        public string this[string columnName]
        {
            get
            {

                string result = string.Empty;

                if (columnName == "selectedFile")
                {
                    // A path containing * or ? passes with no disk check, while a plain path must
                    // name an existing file.
                    if (string.IsNullOrEmpty(selectedFile) || (!selectedFile.Contains("*") && !selectedFile.Contains("?") && !File.Exists(selectedFile)))
                    {
                        areFieldsValid = false;
                        result = "Please select the file to modify";
                    }
                }
                validateAll();

                return result;
            }
        }

        public string Error { get; }

        private void validateAll()
        {
            if (string.IsNullOrEmpty(selectedFile) || (!selectedFile.Contains("*") && !selectedFile.Contains("?") && !File.Exists(selectedFile)))
            {
                areFieldsValid = false;
            }
            else
            {
                areFieldsValid = true;

            }
        }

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

        /// <summary>
        /// Empty by default and passed unchanged to compressPDF for every file.
        /// </summary>
        private string _pdfPassword = "";
        public string pdfPassword
        {
            get { return _pdfPassword; }
            set
            {
                if (value == _pdfPassword)
                    return;

                _pdfPassword = value;
                OnPropertyChanged("pdfPassword");
            }
        }

        /// <summary>
        /// The four cleanup and image options start enabled and are read when the compress command
        /// runs, not when they change.
        /// </summary>
        private bool _removedUnusedObject = true;

        public bool removedUnusedObject
        {
            get { return _removedUnusedObject; }
            set
            {
                if (value == _removedUnusedObject)
                    return;

                _removedUnusedObject = value;
                OnPropertyChanged("removedUnusedObject");
            }
        }

        private bool _linkDuplicateStreams = true;

        public bool linkDuplicateStreams
        {
            get { return _linkDuplicateStreams; }
            set
            {
                if (value == _linkDuplicateStreams)
                    return;

                _linkDuplicateStreams = value;
                OnPropertyChanged("linkDuplicateStreams");
            }
        }

        private bool _removeUnusedStreams = true;

        public bool removeUnusedStreams
        {
            get { return _removeUnusedStreams; }
            set
            {
                if (value == _removeUnusedStreams)
                    return;

                _removeUnusedStreams = value;
                OnPropertyChanged("removeUnusedStreams");
            }
        }

        private bool _compressImages = true;

        public bool compressImages
        {
            get { return _compressImages; }
            set
            {
                if (value == _compressImages)
                    return;

                _compressImages = value;
                OnPropertyChanged("compressImages");
            }
        }


        public string selectedFile
        {
            get { return _selectedFile; }
            set
            {
                if (value == _selectedFile)
                    return;

                _selectedFile = value;
                OnPropertyChanged("selectedFile");
            }
        }

        /// <summary>
        /// Starts at 8 and is passed as is to compressPDF; no range is enforced here.
        /// </summary>
        private int _imageQuality = 8;
        public int imageQuality
        {
            get { return _imageQuality; }
            set
            {
                if (value == _imageQuality)
                    return;

                _imageQuality = value;
                OnPropertyChanged("imageQuality");
            }
        }






        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Built afresh on each get and always executable through FuncToEvaluate.
        /// </summary>
        public ICommand browseButtonClicked
        {
            get
            {
                return new DelegateCommand<object>(browsePDF, FuncToEvaluate);
            }

        }

        /// <summary>
        /// A cancelled browse (null or empty result) leaves the previous path in place.
        /// </summary>
        private void browsePDF(object context)
        {
            string file = Utility.browseToOpenPDFFile("Please select a PDF file to compress", false);

            if (!string.IsNullOrEmpty(file))
            {
                selectedFile = file;
            }
        }


        public ICommand compresssButtonClicked
        {
            get
            {
                return new DelegateCommand<object>(compressPDF, FuncToEvaluate);
            }
        }

        /// <summary>
        /// selectedFile must be non-null, since Contains is called on it directly. newSize and file
        /// are written inside the worker lambdas and read after the await.
        /// </summary>
        private async void compressPDF(object c)
        {
            IsProcessing = true;

            PDFUtility util = new PDFUtility(false);
            double newSize = 0;
            double originalSize = 0;
            string file = "";

            bool wildCards = false; ;
            if (selectedFile.Contains("*") || selectedFile.Contains("?"))
            {//wild scards selected
                wildCards = true;
                // The trial edition refuses wildcards, and IsProcessing is reset here because the
                // reset at the end is skipped.
                if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
                {
                    Utility.showTrialMessageBox("You cannot use wild cards in the FREE Edition of BrideZo", "Would you like to upgrade to the FULL version of BrideZo?");

                    IsProcessing = false;
                    return;
                }
                string folder = Path.GetDirectoryName(selectedFile);
                file = await System.Threading.Tasks.Task.Run(() =>

                {
                   string fileToReturn = "";
                   // A missing folder yields no files instead of an exception, so file stays empty
                   // and no message is shown.
                   var files = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(selectedFile)) : new string[0];
                   foreach (string currFile in files)
                   {
                       // Each call overwrites fileToReturn and newSize, so after the loop the
                       // outcome reported is that of the last matched file.
                       fileToReturn = util.compressPDF(currFile, linkDuplicateStreams, removedUnusedObject, removeUnusedStreams, compressImages, imageQuality, out newSize, pdfPassword);

                   }
                   return fileToReturn;


               });



            }
            else
            {//one file selected
                // Size is taken before compression, and the long division truncates, e.g.
                // 2,500,000 bytes gives 2500.
                originalSize = (new FileInfo(selectedFile).Length / 1000);
                file = await System.Threading.Tasks.Task.Run(() => {
                    return util.compressPDF(selectedFile, linkDuplicateStreams, removedUnusedObject, removeUnusedStreams, compressImages, imageQuality, out newSize, pdfPassword);
                });
            }

            // An empty return from compressPDF counts as nothing compressed, so no message is
            // shown.
            if (!string.IsNullOrEmpty(file))
            {
                var message = "";
                if (wildCards)
                {
                    message = "PDF files compressed successfully";
                }
                else
                {
                    // Percentage saved relative to the original, e.g. originalSize 2500 and
                    // newSize 1000 give (1500 / 2500) * 100 = 60. The arithmetic is in double, so
                    // originalSize 0 does not throw.
                    double diff = ((originalSize - newSize) / (originalSize) * 100);
                    diff = Math.Round(diff, 0);
                    message = $"PDF file compressed successfully by {diff}%";
                }
                try
                {
                    await DialogHost.Show(new SampleMessageDialog { Message = { Text = message } }, "RootDialog");
                }
                catch (Exception)
                {


                    // Shows the same text in a WinForms message box when the DialogHost dialog
                    // throws.
                    System.Windows.Forms.MessageBox.Show(message, "BrideZo", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }


            }
            // Cleared only after the user dismisses the message, or at once when nothing was
            // compressed.
            IsProcessing = false;
        }

        /// <summary>
        /// Always true, so both commands stay enabled whatever areFieldsValid holds.
        /// </summary>
        private bool FuncToEvaluate(object context)
        {
            return true;
        }
    }
}
