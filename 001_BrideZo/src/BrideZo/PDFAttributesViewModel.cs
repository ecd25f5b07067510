/*
 * Backs a window that edits a PDF's document properties (title, author, subject, producer,
 * keywords and creation date) for one file or for every file matching a wildcard pattern. The
 * browse command fills the bound properties from the chosen file's current attributes. The go
 * command copies them into a PDFUtility.PDFAttributes and writes them on a worker thread. The
 * indexer validates the selected path for the bound view. Every setter ignores an unchanged value
 * and otherwise raises PropertyChanged, which is how the view sees both user edits and values
 * loaded by browsing.
 */
using Prism.Commands;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using MaterialDesignColors.WpfExample.Domain;
using MaterialDesignThemes.Wpf;

namespace BrideZo
{

    class PDFAttributesViewModel : INotifyPropertyChanged, IDataErrorInfo
    {

        private string _selectedFile;
        private string _title;
        private string _author;
        private string _producer;
        private string _subject;
        /// <summary>
        /// Starts at the time the view model is created, so if no file has been read yet, or a
        /// file's creation date cannot be read, this value is the one shown and written.
        /// </summary>
        DateTime _dateCreated = DateTime.Now;
        private string _keywords;
        private bool _IsProcessing = false;

        /// <summary>
        /// Recomputed by validateAll on every validation query; it starts false so the form counts
        /// as invalid until a path passes.
        /// </summary>
        private bool _areFieldsValid = false;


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
        /// IDataErrorInfo hook the view queries per bound property, where an empty string means no
        /// error. Only selectedFile is checked, but validateAll runs on every call whatever the
        /// column, so areFieldsValid is refreshed whenever any bound property is validated.
        /// </summary>
        public string this[string columnName]
        {
            get
            {

                string result = string.Empty;

                switch (columnName)
                {
                    case "selectedFile":
                        // A path with * or ? is accepted without touching the disk, because it is
                        // expanded later; any other path must name an existing file. For example
                        // "C:\docs\*.pdf" passes even if the folder is empty, while
                        // "C:\docs\a.pdf" passes only if that file exists.
                        if (string.IsNullOrEmpty(selectedFile) || (!selectedFile.Contains("*") && !selectedFile.Contains("?") && !File.Exists(selectedFile)))
                        {
                            areFieldsValid = false;
                            result = "Please select the file to modify";
                        }

                        break;
                    case "dateCreated":
                        break;
                }

                validateAll();

                return result;
            }
        }

        /// <summary>
        /// Has no setter and is not assigned in this class, so it returns null.
        /// </summary>
        public string Error { get; }

        /// <summary>
        /// Same path rule as the indexer, applied as a whole-form flag: false for a null or empty
        /// path, true for any wildcard path or any existing file.
        /// </summary>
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

        public string selectedFile
        {
            get { return _selectedFile; }
            set
            {
                if (_selectedFile == value)
                    return;

                _selectedFile = value;
                OnPropertyChanged("selectedFile");
            }
        }

        public string title
        {
            get { return _title; }
            set
            {
                if (_title == value)
                    return;

                _title = value;
                OnPropertyChanged("title");
            }
        }

        public string author
        {
            get { return _author; }
            set
            {
                if (_author == value)
                    return;

                _author = value;
                OnPropertyChanged("author");
            }
        }

        public string producer
        {
            get { return _producer; }
            set
            {
                if (_producer == value)
                    return;

                _producer = value;
                OnPropertyChanged("producer");
            }
        }

        public string subject
        {
            get { return _subject; }
            set
            {
                if (_subject == value)
                    return;

                _subject = value;
                OnPropertyChanged("subject");
            }
        }

        public DateTime dateCreated
        {
            get { return _dateCreated; }
            set
            {
                if (_dateCreated == value)
                    return;

                _dateCreated = value;
                OnPropertyChanged("dateCreated");
            }
        }


        public string keywords
        {
            get { return _keywords; }
            set
            {
                if (_keywords == value)
                    return;

                _keywords = value;
                OnPropertyChanged("keywords");
            }
        }

        /// <summary>
        /// A new DelegateCommand is built on each get, and FuncToEvaluate makes it always
        /// executable.
        /// </summary>
        public ICommand browseButtonClicked
        {
            get
            {
                return new DelegateCommand<object>(browseForPDF, FuncToEvaluate);
            }

        }

        /// <summary>
        /// Runs on the UI thread, and a cancelled dialog (null or empty result) leaves every field
        /// unchanged. Otherwise the path is stored first, then each attribute read from the file
        /// overwrites the matching property and raises PropertyChanged for each one that differs.
        /// </summary>
        private void browseForPDF(object context)
        {
            string file = Utility.browseToOpenPDFFile("Select PDF file to modify", false);

            if (!string.IsNullOrEmpty(file))
            {
                selectedFile = file;


                PDFUtility utility = new PDFUtility(false);
                PDFUtility.PDFAttributes attrib = utility.getPDFAttributes(file);
                title = attrib.title;
                author = attrib.author;
                subject = attrib.subject;

                // If reading or assigning the creation date throws, the exception is swallowed, so
                // producer and keywords below are still loaded and dateCreated keeps its prior
                // value.
                try
                {
                    dateCreated = attrib.dateCreated;
                }
                catch (Exception)
                {

                }

                producer = attrib.producer;
                keywords = attrib.keywords;


            }
        }


        public ICommand goButtonClicked
        {
            get
            {
                return new DelegateCommand<object>(modifyPDFAttributes, FuncToEvaluate);
            }
        }

        /// <summary>
        /// async void so it can serve as a command handler. selectedFile must be non-null here,
        /// since Contains is called on it directly.
        /// </summary>
        private async void modifyPDFAttributes(object context)
        {
            IsProcessing = true;
            PDFUtility utility = new PDFUtility(false);

            // The attribute snapshot is taken on the UI thread before Task.Run, so edits made
            // while the worker runs do not affect this write.
            PDFUtility.PDFAttributes attributes = new PDFUtility.PDFAttributes()
            {
                author = author,
                title = title,
                subject = subject,
                producer = producer,
                dateCreated = Convert.ToDateTime(dateCreated),
                keywords = keywords
            };
            string outputFile = "";
            bool succeeded = false;
            if (selectedFile.Contains("*") || selectedFile.Contains("?"))
            {//multiple files with wildcards

                // Wildcard runs are refused in the trial edition, and IsProcessing is cleared
                // before returning because the reset at the end is skipped.
                if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
                {
                    Utility.showTrialMessageBox("You cannot use wild cards in the FREE Edition of BrideZo", "Would you like to upgrade to the FULL version of BrideZo?");

                    IsProcessing = false;
                    return;
                }
                try
                {
                    string folder = Path.GetDirectoryName(selectedFile);
                    succeeded = await System.Threading.Tasks.Task.Run(() =>
                    {
                        // The folder comes from the directory part of the path and the pattern
                        // from its file-name part, e.g. "C:\docs\a*.pdf" searches C:\docs for
                        // a*.pdf.
                        var files = Directory.GetFiles(folder, Path.GetFileName(selectedFile));
                        // No matches gives false, so a pattern that finds nothing is reported as a
                        // failure.
                        bool result = files.Length > 0;
                        // The modify call is placed before && so a failed file does not
                        // short-circuit the calls for the files after it.
                        foreach (string currFile in files)
                        {
                            // outputFile is overwritten for each file, so after the loop it holds
                            // the last file's value. result is true only if every file succeeded.
                            result = utility.modifyPDFAttributes(currFile, attributes, ref outputFile) && result;

                        }
                        return result;
                    });
                }
                catch (Exception)
                {
                    // Any exception, such as DirectoryNotFoundException from GetFiles, is reported
                    // as a failed run instead of escaping the async void handler.
                    succeeded = false;
                }
            }
            else
            {//one file selected
                try
                {
                    succeeded = await System.Threading.Tasks.Task.Run(() =>
                    {
                        return utility.modifyPDFAttributes(selectedFile, attributes, ref outputFile);
                    });
                }
                catch (Exception)
                {
                    succeeded = false;
                }
            }


            // The dialog is awaited, so IsProcessing stays raised until the user closes it;
            // "RootDialog" has to be a DialogHost identifier present in the window.
            await DialogHost.Show(new SampleMessageDialog { Message = { Text = succeeded ? "PDF Attributes set successfully!" : "PDF Attributes could not be set." } }, "RootDialog");
            IsProcessing = false;
        }
        /// <summary>
        /// Can-execute predicate shared by both commands; returning true keeps them enabled
        /// regardless of areFieldsValid.
        /// </summary>
        private bool FuncToEvaluate(object context)
        {
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises only when a handler is attached, and the literal names passed by the setters must
        /// match the bound property names exactly.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
