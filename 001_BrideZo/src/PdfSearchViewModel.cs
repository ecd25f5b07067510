/*
 * Holds the inputs for a PDF text search over one file or a folder, for a WPF form. Property
 * setters raise PropertyChanged only when a value actually changes, and changing SelectedFile also
 * reloads the page count used to check PageRanges. The IDataErrorInfo indexer reports an error per
 * field, and every lookup reruns ValidateFields, which keeps AreFieldsValid in step with the file,
 * the search strings and the ranges. The process command first checks the license, then runs a
 * folder scan or a single-file run on a background task and shows the outcome in a dialog.
 */
using System.ComponentModel;
using System.Windows.Input;
using App.Windows;

public sealed partial class PdfSearchViewModel : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
{
	private string selectedFile;
	private string pageRanges;
	/// <summary>
	/// Upper page number for range checks until a file is chosen; the SelectedFile setter replaces
	/// it.
	/// </summary>
	private int maxPageCount = 99999;
	private bool useRegex;
	private bool isProcessing;
	private bool areFieldsValid;
	private System.Collections.Generic.List<string> searchStrings = new System.Collections.Generic.List<string>();
	private string caption;
	/// <summary>
	/// A public field rather than a property, so changing it raises no notification.
	/// </summary>
	public Aspose.Pdf.Color HighlightColor = Aspose.Pdf.Color.Black;
	private bool isSelectionPossible;
	private readonly string error;
	public PdfSearchViewModel()
	{
	}
	public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    public bool IsSelectionPossible
    {
        get
        {
            return this.isSelectionPossible;
        }
        set
        {
            if (value == this.isSelectionPossible)
            {
                return;
            }
            this.isSelectionPossible = value;
            this.RaisePropertyChanged(StringTable.Get(276917622));
        }
    }

    public System.Collections.Generic.List<string> SearchStrings
    {
        get
        {
            return this.searchStrings;
        }
        set
        {
            // Compares by reference: adding to or removing from the current list raises nothing,
            // and the new count is seen only the next time ValidateFields runs.
            if (this.searchStrings == value)
            {
                return;
            }
            this.searchStrings = value;
            this.RaisePropertyChanged(StringTable.Get(276917520));
        }
    }

    public bool AreFieldsValid
    {
        get
        {
            return this.areFieldsValid;
        }
        set
        {
            if (this.areFieldsValid == value)
            {
                return;
            }
            this.areFieldsValid = value;
            this.RaisePropertyChanged(StringTable.Get(276916782));
        }
    }

    public string Caption
    {
        get
        {
            return this.caption;
        }
        set
        {
            if (this.caption == value)
            {
                return;
            }
            this.caption = value;
            this.RaisePropertyChanged(StringTable.Get(276917508));
        }
    }

    public string SelectedFile
    {
        get { return this.selectedFile; }
        set
        {
            if (this.selectedFile == value)
            {
                return;
            }
            this.selectedFile = value;
            // The page count is reloaded before notifying, so any later PageRanges check uses the
            // new file's page count.
            maxPageCount = PdfProcessor.GetMaxPageCount(selectedFile, string.Empty);
            // Selection is possible only for a non-empty path without this marker string, one of
            // the two markers ProcessFiles uses to choose the folder scan.
            if (!string.IsNullOrEmpty(this.selectedFile) && !this.selectedFile.Contains(StringTable.Get(276898554)))
            {
                this.IsSelectionPossible = true;
            }
            else
            {
                this.IsSelectionPossible = false;
            }
            this.RaisePropertyChanged(StringTable.Get(276916975));
        }
    }

    public string PageRanges
    {
        get { return this.pageRanges; }
        set
        {
            if (this.pageRanges == value)
            {
                return;
            }
            this.pageRanges = value;
            this.RaisePropertyChanged(StringTable.Get(276916924));
        }
    }

    public bool IsProcessing
    {
        get { return this.isProcessing; }
        set
        {
            if (this.isProcessing == value)
            {
                return;
            }
            this.isProcessing = value;
            this.RaisePropertyChanged(StringTable.Get(276902428));
        }
    }

    public bool UseRegex
    {
        get { return this.useRegex; }
        set
        {
            if (this.useRegex == value)
            {
                return;
            }
            this.useRegex = value;
            this.RaisePropertyChanged(StringTable.Get(276916593));
        }
    }
    public string Error
    {
        get
        {
            return this.error;
        }
    }

    /// <summary>
    /// Per-property error lookup. A failed check sets AreFieldsValid to false, but ValidateFields
    /// runs after every lookup and sets the final value from all fields together.
    /// </summary>
    public string this[string columnName] {
        get {
            string message = string.Empty;
            if (columnName == StringTable.Get(276916975)) {
                // By operator precedence, the path fails when it is empty, or when it contains
                // neither marker string and no file exists at it. A path holding either marker
                // skips the existence check.
                if (string.IsNullOrEmpty(this.SelectedFile) || !this.SelectedFile.Contains(StringTable.Get(276898554)) && !this.SelectedFile.Contains(StringTable.Get(276903872)) && !System.IO.File.Exists(this.SelectedFile)) {
                    this.AreFieldsValid = false;
                    message = StringTable.Get(276894070);
                }
            } else if (columnName == StringTable.Get(276916924)) {
                // An empty range passes; any other value is checked against maxPageCount.
                if (!string.IsNullOrEmpty(this.PageRanges) && !AppUtilities.IsValidPageRange(this.PageRanges, maxPageCount)) {
                    this.AreFieldsValid = false;
                    message = StringTable.Get(276917014);
                }
            }
            this.ValidateFields();
            return message;
        }
    }

    /// <summary>
    /// Checks the path, then that at least one search string exists, then the page range, stopping
    /// at the first failure.
    /// </summary>
    public void ValidateFields() {
        if (string.IsNullOrEmpty(this.SelectedFile) || !this.SelectedFile.Contains(StringTable.Get(276898554)) && !this.SelectedFile.Contains(StringTable.Get(276903872)) && !System.IO.File.Exists(this.SelectedFile)) {
            this.AreFieldsValid = false;
            return;
        }
        if (this.SearchStrings.Count == 0) {
            this.AreFieldsValid = false;
            return;
        }
        if (!string.IsNullOrEmpty(this.PageRanges) && !AppUtilities.IsValidPageRange(this.PageRanges, maxPageCount)) {
            this.AreFieldsValid = false;
            return;
        }
        this.AreFieldsValid = true;
    }

	protected void RaisePropertyChanged(string propertyName)
	{
		if (this.PropertyChanged != null)
		{
			this.PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}

	/// <summary>
	/// Always true, so none of the commands is ever disabled.
	/// </summary>
	private bool CanExecute(object parameter)
	{
		return true;
	}

    /// <summary>
    /// Each read of this property builds a new command object.
    /// </summary>
    public System.Windows.Input.ICommand browseButtonClicked
    {
        get
        {
            return new Prism.Commands.DelegateCommand<object>(new System.Action<object>(Browse), new System.Func<object, bool>(this.CanExecute));
        }
    }

	public System.Windows.Input.ICommand processButtonClicked
	{
		get
		{
			return new Prism.Commands.DelegateCommand<object>(new System.Action<object>(ProcessFiles), new System.Func<object, bool>(this.CanExecute));
		}
	}

    public ICommand selectMultipleClicked
    {
        get
        {
            return new Prism.Commands.DelegateCommand<object>(this.SelectMultiple, this.CanExecute);
        }
    }

    private void SelectMultiple(object parameter)
    {
        // Assigns through the SelectedFile setter, so the page-count reload and selection flag
        // follow the resolved path.
        this.SelectedFile = AppUtilities.ResolveOutputPath(this.SelectedFile);
    }

    private void Browse(object parameter)
	{
		string path = AppUtilities.ShowOpenFileDialog(StringTable.Get(276897318), false, StringTable.Get(276896052), false);
		// A null or empty result leaves the current file unchanged.
		if (!string.IsNullOrEmpty(path))
		{
			this.SelectedFile = path;
		}
	}

	/// <summary>
	/// Only the background Run call sits inside the try block, and any exception there counts as
	/// failure.
	/// </summary>
	private async void ProcessFiles(object parameter)
	{
		SearchContext context = new SearchContext();
		context.Owner = this;
		// License type 7, or type 99 with more than 14 days used, stops here. A Yes/No box shows
		// the type name, Yes starts a process from a fixed string, and nothing is searched.
		if (LicenseManager.LicenseType.GetValue() == 7 || LicenseManager.LicenseType.GetValue() == 99 && LicenseManager.DaysUsed.GetValue() > 14)
		{
			string prefix = StringTable.Get(276894654);
			if (System.Windows.MessageBox.Show(prefix + ((LicenseManager.LICENSE_TYPE_ENUM)LicenseManager.LicenseType.GetValue()).ToString() + StringTable.Get(276894281), StringTable.Get(276904255), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
			{
				System.Diagnostics.Process.Start(StringTable.Get(276898847));
			}
			return;
		}
		// Marks the run as busy and clears the validity flag. Both are restored at the end
		// whatever the result, with AreFieldsValid set to true without rechecking.
		this.IsProcessing = true;
		this.AreFieldsValid = false;
		context.Processor = new PdfProcessor(false);
		bool result = false;
		context.ProcessedCount = 0;
		// PageLimit starts at -1 and becomes 25 only for license type 99, after a notice window is
		// shown.
		context.PageLimit = -1;
		if (LicenseManager.LicenseType.GetValue() == 99)
		{
			InputPromptWindow prompt = new InputPromptWindow();
			prompt.SetInputText(StringTable.Get(276917244));
			prompt.ShowMessage();
			context.PageLimit = 25;
		}
		try
		{
		// Either marker in the path selects the folder scan over the directory that holds
		// SelectedFile. Otherwise the single file is processed, with an output path built from it.
		// Both Run methods execute on the thread pool and share this context.
		if (this.SelectedFile.Contains(StringTable.Get(276898554)) || this.SelectedFile.Contains(StringTable.Get(276903872)))
		{
			result = await System.Threading.Tasks.Task.Run(new System.Func<bool>(new DirectoryScanContext {
				Search = context,
				FolderPath = System.IO.Path.GetDirectoryName(this.SelectedFile)
			}.Run));
		}
		else
		{
			result = await System.Threading.Tasks.Task.Run(new System.Func<bool>(new PageRangeContext {
				Search = context,
				OutputPath = AppUtilities.BuildOutputPath(this.SelectedFile, StringTable.Get(276917912), string.Empty, string.Empty)
			}.Run));
		}
		}
		catch (System.Exception)
		{
			result = false;
		}
		if (result)
		{
			// ProcessedCount, filled in during the background run, goes into the success text;
			// folder scans show a fixed text instead. No dialog appears when result is false.
			string message = string.Format(StringTable.Get(276917895), context.ProcessedCount);
			if (this.SelectedFile.Contains(StringTable.Get(276898554)) | this.SelectedFile.Contains(StringTable.Get(276903872)))
			{
				message = StringTable.Get(276917935);
			}
			await MaterialDesignThemes.Wpf.DialogHost.Show(new MessageControl {
				MessageText = {
					Text = message
				}
			}, StringTable.Get(276899294));
		}
		this.AreFieldsValid = true;
		this.IsProcessing = false;
	}

	/// <summary>
	/// State shared between ProcessFiles and the background run: owner, processor, processed count
	/// and page limit.
	/// </summary>
	private sealed class SearchContext
	{
		public PdfSearchViewModel Owner;
		public PdfProcessor Processor;
		public int ProcessedCount;
		public int PageLimit;
		public SearchContext()
		{
		}
	}

	private sealed partial class DirectoryScanContext
	{
		public string FolderPath;
		public PdfSearchViewModel.SearchContext Search;
		public DirectoryScanContext()
		{
		}
	}

	/// <summary>
	/// Pairs a Result flag with the DirectoryScanContext it refers to.
	/// </summary>
	private sealed class PageScanContext
	{
		public bool Result;
		public PdfSearchViewModel.DirectoryScanContext Scan;
		public PageScanContext()
		{
		}
	}

    private sealed partial class PageRangeContext
    {
        public string OutputPath;
        public PdfSearchViewModel.SearchContext Search;
        public PageRangeContext()
        {
        }
    }
}
