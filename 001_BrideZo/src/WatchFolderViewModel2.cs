/*
 * View model for the dialog that edits one watch-folder job. Bound properties raise
 * PropertyChanged only when their value changes, and the folder setters add a trailing backslash.
 * The IDataErrorInfo indexer returns an error message for one field and keeps areFieldsValid in
 * step, using IsValid to check all fields once that field passes. Browse commands fill the
 * folders. SaveSettings builds a FolderWatchJob, saves it synchronously, closes the dialog and
 * starts the watcher.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using BrideZo;
using App.Windows;

public sealed class WatchFolderViewModel2 : INotifyPropertyChanged, IDataErrorInfo
{
    #region Fields

    private string _folderToWatch;
    private string _outputFolder;
    /// <summary>
    /// Defaults to *.pdf, which already passes the fileMask check.
    /// </summary>
    private string _fileMask = "*.pdf";
    private bool _convertToWord;
    private bool _convertToExcel;
    private bool _convertToPowerPoint;
    private bool _convertToHTML;
    private bool _convertToJPG;
    private bool _deleteOriginal;
    private bool _overwriteExisting;
    private bool _areFieldsValid;

    private readonly string _error;
    private EntryDialog _WatchFolderSettingsWindow;
    /// <summary>
    /// Empty means a new job. SaveSettings assigns a Guid the first time it saves.
    /// </summary>
    private string _id = string.Empty;

    #endregion 

    public WatchFolderViewModel2 (EntryDialog watchWindow)
    {
        _WatchFolderSettingsWindow = watchWindow;
    }

    /// <summary>
    /// Copies the job through the property setters, so the folders get their trailing backslash. It
    /// also keeps the job's Id, so SaveSettings reuses it instead of creating a new Guid.
    /// </summary>
    public WatchFolderViewModel2 (EntryDialog watchWindow, FolderWatchJob settings)
    {
        _WatchFolderSettingsWindow = watchWindow;

        _id = settings.Id;
        convertToExcel = settings.convertToExcel;
        convertToHTML = settings.convertToHTML;
        convertToJPG = settings.convertToJPG;
        convertToPowerPoint = settings.convertToPowerPoint;
        convertToWord = settings.convertToWord;
        deleteOriginal = settings.deleteOriginal;
        fileMask = settings.fileMask;
        folderToWatch = settings.folderToWatch;
        outputFolder = settings.outputFolder;
        overwriteExisting = settings.overwriteExisting;
    }

    public string folderToWatch
    {
        get
        {
            return _folderToWatch;
        }

        set
        {
            // The comparison runs before the backslash is added. With "C:\in\" stored, setting
            // "C:\in" still assigns and raises the event again.
            if (_folderToWatch == value) return;
            //Folders must have a trailing slash.
            if (!value.EndsWith(@"\"))
            {
                value = value + @"\";
            }
            _folderToWatch = value;
            RaisePropertyChanged("folderToWatch");
        }
    }

    public string outputFolder
    {
        get
        {
            return _outputFolder;
        }

        set
        {
            if (_outputFolder == value) return;
            //Folders must have a trailing slash.
            if (!value.EndsWith(@"\"))
            {
                value = value + @"\";
            }
            _outputFolder = value;
            RaisePropertyChanged("outputFolder");
        }
    }

    public string fileMask
    {
        get
        {
            return _fileMask;
        }

        set
        {
            if (_fileMask == value) return;
            _fileMask = value;
            RaisePropertyChanged("fileMask");
        }
    }

    public bool convertToWord
    {
        get
        {
            return _convertToWord;
        }

        set
        {
            if (_convertToWord == value) return;
            _convertToWord = value;
            RaisePropertyChanged("convertToWord");
        }
    }

    public bool convertToExcel
    {
        get
        {
            return _convertToExcel;
        }

        set
        {
            if (_convertToExcel == value) return;
            _convertToExcel = value;
            RaisePropertyChanged("convertToExcel");
        }
    }

    public bool convertToPowerPoint
    {
        get
        {
            return _convertToPowerPoint;
        }

        set
        {
            if (_convertToPowerPoint == value) return;
            _convertToPowerPoint = value;
            RaisePropertyChanged("convertToPowerPoint");
        }
    }

    public bool convertToHTML
    {
        get
        {
            return _convertToHTML;
        }

        set
        {
            if (_convertToHTML == value) return;
            _convertToHTML = value;
            RaisePropertyChanged("convertToHTML");
        }
    }

    public bool convertToJPG
    {
        get
        {
            return _convertToJPG;
        }

        set
        {
            if (_convertToJPG == value) return;
            _convertToJPG = value;
            RaisePropertyChanged("convertToJPG");
        }
    }

    public bool deleteOriginal
    {
        get
        {
            return _deleteOriginal;
        }

        set
        {
            if (_deleteOriginal == value) return;
            _deleteOriginal = value;
            RaisePropertyChanged("deleteOriginal");
        }
    }

    /// <summary>
    /// Set as a side effect of the indexer's validation. It is not recomputed when other properties
    /// change.
    /// </summary>
    public bool areFieldsValid
    {
        get
        {
            return _areFieldsValid;
        }

        set
        {
            if (_areFieldsValid == value) return;
            _areFieldsValid = value;
            RaisePropertyChanged("areFieldsValid");
        }
    }


    public string Error
    {
        get
        {
            return _error;
        }
    }

    /// <summary>
    /// Checks one field and returns its message, or an empty string when it passes. Folder
    /// comparisons ignore case, and both folders carry trailing backslashes, so "C:\In\" and
    /// "c:\in\" count as the same folder.
    /// </summary>
    public string this[string columnName]
    {
        get
        {
            switch (columnName)
            {
                case "folderToWatch":
                    if (string.IsNullOrEmpty(folderToWatch) || !System.IO.Directory.Exists(folderToWatch)) //Empty or doesn't exist. Reject it.
                    {
                        areFieldsValid = false;
                        return "You must select a folder to watch.";
                    }

                    if (String.Compare(folderToWatch, outputFolder, true) == 0) //is the same as the output folder
                    {
                        areFieldsValid = false;
                        return "The watch folder may not be the same folder as the file output folder.";
                    }

                    break;

                case "fileMask":
                    if (string.IsNullOrEmpty(fileMask) || !fileMask.ToLower().EndsWith(".pdf"))
                    {
                        areFieldsValid = false;
                        return @"Filemask must end in "".pdf"" for now.";
                    }

                    break;

                // This case only checks that the folder is set. Whether the output folder exists
                // is checked only in IsValid, so no message is shown for it.
                case "outputFolder":
                    if (string.IsNullOrEmpty(outputFolder)) //Doesn't have anything in it. Reject it.
                    {
                        areFieldsValid = false;
                        return "You must select an output folder.";
                    }

                    if (String.Compare(folderToWatch, outputFolder, true) == 0) //is the same as the watch folder
                    {
                        areFieldsValid = false;
                        return "The watch folder may not be the same folder as the file output folder.";
                    }

                    break;

                default:
                    break;
            }
            //Only here to turn off the send button if necessary
            areFieldsValid = IsValid();

            return string.Empty;
        }
    }

    /// <summary>
    /// Checks all fields at once, including whether the output folder exists. Both directories must
    /// exist at the time of the call.
    /// </summary>
    private bool IsValid()
    {

        if (string.IsNullOrEmpty(folderToWatch) || !System.IO.Directory.Exists(folderToWatch))
        {
            return false;
        }

        if (String.Compare(folderToWatch, outputFolder, true) == 0) //is the same as the watch folder
        {
            return false;
        }

        if (string.IsNullOrEmpty(fileMask) || !fileMask.ToLower().EndsWith(".pdf"))
        {
            return false;
        }

        if (string.IsNullOrEmpty(outputFolder) || !System.IO.Directory.Exists(outputFolder)) //Empty or doesn't exist. Reject it.
        {
            return false;
        }

        if (String.Compare(folderToWatch, outputFolder, true) == 0) //is the same as the watch folder
        {
            return false;
        }

        return true;
    }

    public bool overwriteExisting
    {
        get
        {
            return _overwriteExisting;
        }

        set
        {
            if (_overwriteExisting == value) return;
            _overwriteExisting = value;
            RaisePropertyChanged("overwriteExisting");
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The handler is not copied to a local before the call, so the event must not be unsubscribed
    /// from another thread between the check and the call.
    /// </summary>
    protected void RaisePropertyChanged(string val)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(val));
        }
    }

    public ICommand browseButtonClicked
    {
        get
        {
            // Each get creates a new command. CanExecuteAlways keeps it enabled whatever the field
            // state.
            return new Prism.Commands.DelegateCommand<object>(browseButtonClicked_Executed, CanExecuteAlways);
        }
    }

    private void browseButtonClicked_Executed(object parameter)
    {
        var dialog = new WK.Libraries.BetterFolderBrowserNS.BetterFolderBrowser();
        dialog.Title = "Select Source Folder (Where the original pdf files are stored).";
        dialog.RootFolder = Environment.SpecialFolder.MyComputer.ToString();
        dialog.Multiselect = false;

        // A cancelled dialog leaves folderToWatch unchanged.
        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            string folderName = dialog.SelectedFolder;
            folderToWatch = folderName;
        }
    }

    public ICommand outputbrowseButtonClicked
    {
        get
        {
            return new Prism.Commands.DelegateCommand<object>(BrowseOutputFolder, CanExecuteAlways);
        }
    }

    public void BrowseOutputFolder(object parameter)
    {
        string selectedFolder = AppUtilities.SelectFolder("Select Destination Folder (Where the converted files should be stored).");

        // A null or empty result, as when the dialog is cancelled, leaves outputFolder unchanged.
        if (!string.IsNullOrEmpty(selectedFolder))

        {
            outputFolder = selectedFolder;
        }
    }

    public ICommand saveButtonClicked
    {
        get
        {
            return new Prism.Commands.DelegateCommand<object>(SaveSettings, CanExecuteAlways);
        }
    }

    /// <summary>
    /// Saves without checking IsValid. The command is always enabled, so any disabling depends on
    /// areFieldsValid in the dialog.
    /// </summary>
    public void SaveSettings(object parameter)
    {
        if (string.IsNullOrEmpty(_id))
        {
            _id = System.Guid.NewGuid().ToString();
        }

        FolderWatchJob settings = new FolderWatchJob()
        {
            Id = _id,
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

        WatchFolderSettingsController wfsc = new WatchFolderSettingsController();
        // Blocks the calling thread until the asynchronous save finishes. An exception from the
        // save propagates here, before the dialog closes.
        wfsc.SaveSettings(settings).GetAwaiter().GetResult();
        // Set before Close, so code that reads Cancelled after the dialog closes sees a completed
        // save.
        _WatchFolderSettingsWindow.Cancelled = false;
        _WatchFolderSettingsWindow.Close();

        WatchFolderRunnerController wfrc = new WatchFolderRunnerController();
        // Runs only after the save has returned and the dialog has closed.
        wfrc.StartWatcher(true);
    }

    private bool CanExecuteAlways(object obj)
    {
        return true;
    }

}
