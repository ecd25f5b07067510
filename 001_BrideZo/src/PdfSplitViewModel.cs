/*
 * Backs a WPF view that takes a PDF path or directory marker, page ranges and a password,
 * validates them, and runs the processing on the thread pool. Property setters store the value,
 * refresh the cached page limit when the file or password changes, and raise PropertyChanged. WPF
 * then queries the IDataErrorInfo indexer, which reports one field's error and recomputes
 * areFieldsValid across all fields. The delete command checks the license, runs a DeleteContext
 * for either the selected file or its whole folder, and shows a dialog when the work reports
 * success.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using LicenseManager = App.Windows.LicenseManager;
using MessageControl = App.Windows.MessageControl;

internal sealed partial class PdfSplitViewModel : INotifyPropertyChanged, IDataErrorInfo
{
    private string _selectedFile;
    private string _pageRanges;
    private string _password;
    private bool _isProcessing;
    private bool _deleteBlankPages;
    private bool _areFieldsValid;
    private readonly string _error;
    /// <summary>
    /// Upper bound passed to the page-range validator. The value 99999 applies only until a file or
    /// password is set; after that PdfProcessor supplies the count.
    /// </summary>
    private int _maxPageCount = 99999;

    public PdfSplitViewModel()
    {
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public bool IsProcessing
    {
        get
        {
            return _isProcessing;
        }
        set
        {
            if (_isProcessing == value)
            {
                return;
            }
            _isProcessing = value;
            RaisePropertyChanged(StringTable.Get(276902428));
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
            {
                return;
            }
            _areFieldsValid = value;
            RaisePropertyChanged(StringTable.Get(276901895));
        }
    }

    /// <summary>
    /// WPF calls this once per bound property, passing the property's name. A failing field gets
    /// its message here. ValidateFields then recomputes areFieldsValid from every field, so the
    /// false set here is only an intermediate value and the flag reflects the whole form.
    /// </summary>
    public string this[string columnName]
    {
        get
        {
            string result = string.Empty;
            if (columnName == StringTable.Get(276894033))
            {
                // A path passes if it contains either of the two marker strings, even when no such
                // file exists. Any other path must name an existing file.
                if (string.IsNullOrEmpty(selectedFile) || (!selectedFile.Contains(StringTable.Get(276898554)) && !selectedFile.Contains(StringTable.Get(276903872)) && !File.Exists(selectedFile)))
                {
                    areFieldsValid = false;
                    result = StringTable.Get(276894070);
                }
            }
            else if (columnName == StringTable.Get(276917059))
            {
                // Page ranges are required only while blank-page deletion is off. With it on, an
                // empty or malformed range is accepted.
                if (string.IsNullOrEmpty(pageRanges) && !deleteBlankPages)
                {
                    areFieldsValid = false;
                    result = StringTable.Get(276917108);
                }
                else if (!deleteBlankPages && !AppUtilities.IsValidPageRange(pageRanges, _maxPageCount))
                {
                    areFieldsValid = false;
                    result = StringTable.Get(276917014);
                }
            }
            ValidateFields();
            return result;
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
    /// Applies the same three checks as the indexer, in the same order, and stops at the first
    /// failure. The flag is therefore true only when the file, the range requirement and the range
    /// syntax all pass.
    /// </summary>
    private void ValidateFields()
    {
        if (string.IsNullOrEmpty(selectedFile) || (!selectedFile.Contains(StringTable.Get(276898554)) && !selectedFile.Contains(StringTable.Get(276903872)) && !File.Exists(selectedFile)))
        {
            areFieldsValid = false;
            return;
        }
        if (string.IsNullOrEmpty(pageRanges) && !deleteBlankPages)
        {
            areFieldsValid = false;
            return;
        }
        if (!deleteBlankPages && !AppUtilities.IsValidPageRange(pageRanges, _maxPageCount))
        {
            areFieldsValid = false;
            return;
        }
        areFieldsValid = true;
    }

    public bool disablePageRange
    {
        get
        {
            // This value is always the negation of deleteBlankPages. It has no setter and no
            // notification of its own, so it changes only through that property.
            return !deleteBlankPages;
        }
    }

    public bool deleteBlankPages
    {
        get
        {
            return _deleteBlankPages;
        }
        set
        {
            if (deleteBlankPages == value)
            {
                return;
            }
            _deleteBlankPages = value;
            RaisePropertyChanged(StringTable.Get(276917054));
            RaisePropertyChanged(StringTable.Get(276917205));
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
            if (_selectedFile == value)
            {
                return;
            }
            _selectedFile = value;
            // The page count is read with the password current at selection time. Changing the
            // password later reads it again.
            _maxPageCount = PdfProcessor.GetMaxPageCount(value, password);
            RaisePropertyChanged(StringTable.Get(276894033));
        }
    }

    public string pageRanges
    {
        get
        {
            return _pageRanges;
        }
        set
        {
            if (_pageRanges == value)
            {
                return;
            }
            _pageRanges = value;
            RaisePropertyChanged(StringTable.Get(276917059));
        }
    }

    public string password
    {
        get
        {
            return _password;
        }
        set
        {
            if (_password == value)
            {
                return;
            }
            _password = value;
            // Re-reads the page limit for the current file using the new password. The file is
            // still null if no file has been chosen yet.
            _maxPageCount = PdfProcessor.GetMaxPageCount(selectedFile, value);
            RaisePropertyChanged(StringTable.Get(276903132));
        }
    }

    public ICommand browseButtonClicked
    {
        get
        {
            // Each get builds a new DelegateCommand. CanExecute always returns true, so the
            // command never disables its button.
            return new DelegateCommand<object>(new Action<object>(Browse), new Func<object, bool>(CanExecute));
        }
    }

    public ICommand deleteButtonClicked
    {
        get
        {
            return new DelegateCommand<object>(new Action<object>(Delete), new Func<object, bool>(CanExecute));
        }
    }

    private void Browse(object parameter)
    {
        // A null or empty result leaves the current selection untouched.
        string path = AppUtilities.ShowOpenFileDialog(StringTable.Get(276897318), false, StringTable.Get(276896052), false);
        if (!string.IsNullOrEmpty(path))
        {
            // Assigning through the property triggers the page-count refresh and the validation
            // notification.
            selectedFile = path;
        }
    }

    private async void Delete(object parameter)
    {
        DeleteContext context = new DeleteContext();
        context.owner = this;
        // License type 7, and type 99 after more than 14 days of use, stop here: 14 days passes,
        // 15 is blocked. The user sees the license type in a Yes/No prompt, and Yes starts a
        // process from a string-table entry. No processing happens either way.
        if (LicenseManager.LicenseType.GetValue() == 7 || (LicenseManager.LicenseType.GetValue() == 99 && LicenseManager.DaysUsed.GetValue() > 14))
        {
            string message = StringTable.Get(276894654) + ((LicenseManager.LICENSE_TYPE_ENUM)LicenseManager.LicenseType.GetValue()).ToString() + StringTable.Get(276894281);
            if (MessageBox.Show(message, StringTable.Get(276904255), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Process.Start(StringTable.Get(276898847));
            }
            return;
        }
        // IsProcessing is set before any awaited work, so the view shows the busy state while the
        // thread-pool task runs. It is cleared only after the optional success dialog closes.
        IsProcessing = true;
        context.pdfInfo = new PdfProcessor(false);
        bool succeeded = false;
        context.resultMessage = string.Empty;
        // A path containing either marker string is processed as a directory, using the folder
        // that holds the path. Any other path is processed as a single file.
        if (selectedFile.Contains(StringTable.Get(276898554)) || selectedFile.Contains(StringTable.Get(276903872)))
        {
            ScanContext scan = new ScanContext { context = context, directoryPath = Path.GetDirectoryName(selectedFile) };
            // Task.Run moves the work onto the thread pool. The awaits resume on the captured UI
            // context, so the dialog and the IsProcessing update happen on the UI thread.
            succeeded = await Task.Run<bool>(new Func<bool>(scan.ProcessDirectory));
        }
        else
        {
            succeeded = await Task.Run<bool>(new Func<bool>(context.ProcessFile));
        }
        if (succeeded)
        {
            // No dialog is shown when the work returns false, and context.resultMessage is not
            // read here.
            await DialogHost.Show(new MessageControl { MessageText = { Text = StringTable.Get(276894909) } }, StringTable.Get(276899294));
        }
        IsProcessing = false;
    }

    public ICommand selectMultipleClicked
    {
        get
        {
            return new DelegateCommand<object>(new Action<object>(SelectMultiple), new Func<object, bool>(CanExecute));
        }
    }

    private void SelectMultiple(object parameter)
    {
        // The path is routed through the setter, so a changed path also refreshes the page limit
        // and raises the notification.
        selectedFile = AppUtilities.ResolveOutputPath(selectedFile);
    }

    private bool CanExecute(object parameter)
    {
        return true;
    }

    protected void RaisePropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    private sealed partial class DeleteContext
    {
        /// <summary>
        /// Holds the state handed to the background work: the owning view model, a processor
        /// created with false, and a result message. Each run creates a new context and resets the
        /// message to empty.
        /// </summary>
        public PdfSplitViewModel owner;
        public PdfProcessor pdfInfo;
        public string resultMessage;
    }

    private sealed partial class ScanContext
    {
        /// <summary>
        /// Wraps the same DeleteContext that single-file runs use and adds the folder derived from
        /// the selected path.
        /// </summary>
        public string directoryPath;
        public DeleteContext context;
    }
}
