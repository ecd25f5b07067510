/*
 * Drives the form for one folder-watch job: which folder and PDF mask to watch, which output
 * formats to produce, where to write, and how to treat originals and existing files. A blank
 * instance serves the add case. The second constructor copies an existing job in through the
 * property setters, so folder paths get the same trailing-backslash normalization as typed or
 * browsed values. WPF validation calls the indexer for each bound field; it returns a message for
 * that field's failure and keeps areFieldsValid in step with a full check of every rule. Saving
 * builds a job record, stores it through WatchFolderSettingsController, closes the owning window
 * as accepted and calls StartWatcher(true) on a new WatchFolderRunnerController.
 */
using Prism.Commands;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrideZo
{
    public class WatchFolderSettingsViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Defaults to all PDFs; validation rejects any mask that does not end in .pdf.
        /// </summary>
        private string _fileMask = "*.pdf";
        private string _folderToWatch;
        private bool _convertToWord;
        private bool _convertToExcel;
        private bool _convertToPowerPoint;
        private bool _convertToHTML;
        private bool _convertToJPG;
        private string _outputFolder;
        private bool _deleteOriginal;
        private bool _overwriteExisting;
        private bool _areFieldsValid;
        /// <summary>
        /// Empty for a new job; the edit constructor copies the existing Id, so saving reuses it
        /// instead of generating a GUID.
        /// </summary>
        private string Id = "";
        /// <summary>
        /// The owning dialog, needed so that saving can mark it as accepted and close it.
        /// </summary>
        private WatchFolderSettingsView window;

        public string folderToWatch
        {
            get => _folderToWatch;
            set
            {
                // The equality check runs before normalization. While the field is still null, a
                // null value returns here, but once a path is stored, a null value reaches
                // EndsWith and throws NullReferenceException.
                if (_folderToWatch == value)
                {
                    return;
                }

                // Appends a backslash so that paths compare consistently, e.g. "C:\Docs" is stored
                // as "C:\Docs\" and then matches an output folder chosen as "c:\docs".
                if (!value.EndsWith("\\"))
                    value = value + "\\";

                _folderToWatch = value;                
                OnPropertyChanged("folderToWatch");
            }
        }

        public string outputFolder
        {
            get => _outputFolder;
            set
            {
                if(_outputFolder == value)
                {
                    return;
                }

                // Same normalization as folderToWatch, which the same-folder checks rely on.
                if(!value.EndsWith("\\"))
                    value = value + "\\";

                _outputFolder = value;                
                OnPropertyChanged("outputFolder");
            }
        }

        public string fileMask
        {
            get => _fileMask;
            set
            {
                if (_fileMask == value)
                {
                    return;
                }
                _fileMask = value;
                OnPropertyChanged("fileMask");
            }
        }

        public bool convertToWord
        {
            get => _convertToWord;
            set
            {
                if (_convertToWord == value)
                {
                    return;
                }
                _convertToWord = value;
                OnPropertyChanged("convertToWord");
            }
        }

        public bool convertToExcel
        {
            get => _convertToExcel;
            set
            {
                if (_convertToExcel == value)
                {
                    return;
                }
                _convertToExcel = value;
                OnPropertyChanged("convertToExcel");
            }
        }

        public bool convertToPowerPoint
        {
            get => _convertToPowerPoint;
            set
            {
                if (_convertToPowerPoint == value)
                {
                    return;
                }
                _convertToPowerPoint = value;
                OnPropertyChanged("convertToPowerPoint");
            }
        }

        public bool convertToHTML
        {
            get => _convertToHTML;
            set
            {
                if (_convertToHTML == value)
                {
                    return;
                }
                _convertToHTML = value;
                OnPropertyChanged("convertToHTML");
            }
        }

        public bool convertToJPG
        {
            get => _convertToJPG;
            set
            {
                if (_convertToJPG == value)
                {
                    return;
                }
                _convertToJPG = value;
                OnPropertyChanged("convertToJPG");
            }
        }

        public bool deleteOriginal
        {
            get => _deleteOriginal;
            set
            {
                if (_deleteOriginal == value)
                {
                    return;
                }
                _deleteOriginal = value;
                OnPropertyChanged("deleteOriginal");
            }
        }

        public WatchFolderSettingsViewModel(WatchFolderSettingsView window)
        {
            this.window = window;
        }
        /// <summary>
        /// Assigns through the setters rather than the fields, so paths are normalized;
        /// PropertyChanged fires, but the instance is not yet the window's DataContext.
        /// </summary>
        public WatchFolderSettingsViewModel(WatchFolderSettingsView window,WatchFolderSettingsModel model)
        {
            this.window = window;
            this.Id = model.Id;
            this.convertToExcel = model.convertToExcel;
            this.convertToHTML = model.convertToHTML;
            this.convertToJPG = model.convertToJPG;
            this.convertToPowerPoint = model.convertToPowerPoint;
            this.convertToWord = model.convertToWord;
            this.deleteOriginal = model.deleteOriginal;
            this.fileMask = model.fileMask;
            this.folderToWatch = model.folderToWatch;
            this.outputFolder = model.outputFolder;
            this.overwriteExisting = model.overwriteExisting;
        }

        /// <summary>
        /// Refreshed as a side effect of each indexer query; it reflects all fields, not only the
        /// one being queried.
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

        /// <summary>
        /// Never assigned, so it stays null; messages come only from the indexer.
        /// </summary>
        public string Error { get; }
        /// <summary>
        /// Validation lookup by property name. Example: if the watch folder "C:\In\" exists and the
        /// output is "c:\in\", a query for folderToWatch returns the same-folder message, because
        /// string.Compare is told to ignore case. When the queried field passes, the method ends
        /// with a full validateAllFields check and returns an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                switch (columnName)
                {
                    case "folderToWatch":
                        // The folder must exist on disk at query time, so a folder removed later
                        // fails the next time this field is validated.
                        if (string.IsNullOrEmpty(this.folderToWatch) || !Directory.Exists(this.folderToWatch))
                        {
                            this.areFieldsValid = false;
                            return "Please select the folder to watch";
                        }
                        
                        // Compared ignoring case; the same test appears under both folder fields,
                        // so whichever one is queried gets the message.
                        if(string.Compare(this.folderToWatch,this.outputFolder,true) == 0)
                        {
                            this.areFieldsValid = false;
                            return "The folder to watch cannot be the same as the output folder";
                        }
                        break;

                    case "fileMask":
                        // ToLower makes ".PDF" and ".Pdf" acceptable; "*.pdf" and "report*.pdf"
                        // both pass, while "*.*" fails.
                        if (string.IsNullOrEmpty(this.fileMask) || !this.fileMask.ToLower().EndsWith(".pdf"))
                        {
                            this.areFieldsValid = false;
                            return "Please make sure your file mask ends with .pdf";
                        }
                        break;
                    case "outputFolder":
                        // Only emptiness and the same-folder rule produce a message here; an
                        // output folder that does not exist shows no text but still leaves
                        // areFieldsValid false through validateAllFields.
                        if (string.IsNullOrEmpty(this.outputFolder))
                        {
                            this.areFieldsValid = false;
                            return "Please select the output folder";
                        }
                        if (string.Compare(this.folderToWatch, this.outputFolder, true) == 0)
                        {
                            this.areFieldsValid = false;
                            return "The folder to watch cannot be the same as the output folder";
                        }
                        break;

                }
                this.areFieldsValid = validateAllFields();
                return string.Empty;
            }
        }

        public bool overwriteExisting
        {
            get => _overwriteExisting;
            set
            {
                if (_overwriteExisting == value)
                {
                    return;
                }
                _overwriteExisting = value;
                OnPropertyChanged("overwriteExisting");
            }
        }

        /// <summary>
        /// Full check run after every indexer query: the watch folder is set and exists, the mask
        /// ends in .pdf, the output folder is set and exists, and the two folders differ ignoring
        /// case. Any failure returns false at once.
        /// </summary>
        private bool validateAllFields()
        {
            if (string.IsNullOrEmpty(this.folderToWatch) || !Directory.Exists(this.folderToWatch))
            {
                return false;
            }
            if (string.Compare(this.folderToWatch, this.outputFolder, true) == 0)
            {
                return false;
            }
            if (string.IsNullOrEmpty(this.fileMask) || !this.fileMask.ToLower().EndsWith(".pdf"))
            {
                return false;
            }
            if (string.IsNullOrEmpty(this.outputFolder) || !Directory.Exists(this.outputFolder))
            {
                return false;
            }
            if (string.Compare(this.folderToWatch, this.outputFolder, true) == 0)
            {
                return false;
            }
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Each read builds a new command; every command here uses FuncToEvaluate, which always
        /// returns true, so none is ever disabled.
        /// </summary>
        public ICommand browseButtonClicked
        {
            get
            {
                return new DelegateCommand<object>(this.browseForFolder, this.FuncToEvaluate);
            }
        }

        private void browseForFolder(object context)
        {
            // Single-selection folder dialog rooted at C:\; the choice goes through the
            // folderToWatch setter, so it gets the trailing backslash.
            WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser folderBrowser = new WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser();
            folderBrowser.Title = "Select folders...";
            folderBrowser.RootFolder = @"C:\";
            folderBrowser.Multiselect = false;
            // Any result other than OK leaves the current watch folder unchanged.
            if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                String selectedDirectory = folderBrowser.SelectedFolder;
                this.folderToWatch = selectedDirectory;
            }
        }

        public ICommand outputbrowseButtonClicked
        {
            get
            {
                return new DelegateCommand<object>(this.browseForOutputFolder, this.FuncToEvaluate);
            }
        }

        public void browseForOutputFolder(object context)
        {
            // A null or empty result leaves the current output folder unchanged.
            string selectedFolder = Utility.browseForFolder("Please select the folder to save to");

            if (!string.IsNullOrEmpty(selectedFolder))
            {
                this.outputFolder = selectedFolder;
            }

        }

        public ICommand saveButtonClicked
        {
            get
            {
                return new DelegateCommand<object>(this.saveWatchSettings, this.FuncToEvaluate);
            }
        }

        public void saveWatchSettings(object context)
        {
            // New jobs get a fresh GUID string here, and edited jobs keep the Id copied in the
            // constructor; once assigned, later saves from this instance reuse it.
            if (string.IsNullOrEmpty(Id))
                this.Id = Guid.NewGuid().ToString();
            
            WatchFolderSettingsModel model = new WatchFolderSettingsModel
            {
                Id = this.Id,
                convertToHTML = this.convertToHTML,
                convertToExcel = this.convertToExcel,
                convertToJPG = this.convertToJPG,
                convertToPowerPoint = this.convertToPowerPoint,
                convertToWord = this.convertToWord,
                deleteOriginal = this.deleteOriginal,
                fileMask = this.fileMask,
                folderToWatch = this.folderToWatch,
                outputFolder = this.outputFolder,
                overwriteExisting = this.overwriteExisting
            };            

            WatchFolderSettingsController watchFolderSettingsController = new WatchFolderSettingsController();
            // GetAwaiter().GetResult() blocks the calling thread until saving finishes and
            // rethrows a failure directly; in that case the window stays open and UserCancel is
            // unchanged.
            watchFolderSettingsController.SaveSettings(model).GetAwaiter().GetResult();
            // Cleared before Close, so the Add or Edit call waiting in ShowDialog returns true.
            this.window.UserCancel = false;
            this.window.Close();
            // Runs only after the save has completed and the dialog has closed.
            WatchFolderRunnerController runner = new WatchFolderRunnerController();            
            runner.StartWatcher(true);
        }

        private bool FuncToEvaluate(object context)
        {
            return true;
        }
    }
}
