/*
 * Backs a WPF form that splits a PDF. It holds the form fields, keeps three split modes mutually
 * exclusive, validates fields through IDataErrorInfo, and runs the split from bound commands. The
 * mode setters also rewrite splitHint, saveFileName and enableTextSelection, and each change
 * raises PropertyChanged so bindings refresh. Every validation lookup ends in FinalCheck, which
 * recomputes areFieldsValid from all the fields plus the stored selection rectangle. Setting
 * fileToSplit or pdfPassword re-reads the page count that bounds page ranges and nth-page values,
 * and the split handler sets IsProcessing while background PdfProcessor work runs.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Win32;
using System.IO;
using Prism.Commands;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using MaterialDesignThemes.Wpf;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using App.Windows;

sealed class SplitViewModel : INotifyPropertyChanged, IDataErrorInfo {
    /// <summary>
    /// Upper bound for page numbers until PdfProcessor.GetMaxPageCount has run for a file, so range
    /// checks have a limit even before any file is chosen.
    /// </summary>
    int numberOfPagesInFileToSplit = 99999;
    /// <summary>
    /// Rectangle picked in PdfSelectionWindow; a selection whose four edges all read 0 counts as no
    /// selection in FinalCheck and in the split handler.
    /// </summary>
    PdfSelectionWindow.SelectionBounds selection;

    #region Constructor
    public SplitViewModel()
    {
        // Fills the choices for the page-to-split-by list with 1 through 10; the loop stops before
        // 11.
        nthPages = new List<int>();

        for (int i = 1; i < 11; i++)
        {
            nthPages.Add(i);
        }
    }
    
    /// <summary>
    /// Goes through the fileToSplit setter, so the page count is read at construction with an empty
    /// pdfPassword.
    /// </summary>
    public SplitViewModel(string fileToSplit) : this() => this.fileToSplit = fileToSplit;
    #endregion

    #region Properties
    public IList<int> nthPages { get; private set; }

    /// <summary>
    /// Picks the suffix appended to saveFileName when useSelectionAsFileName turns on, based on the
    /// active mode. For example, in pattern mode with the selection flag set, "report" becomes
    /// "report___"; in page-range mode nothing is added.
    /// </summary>
    string DetermineSplitHintForFilename()
    {
        if (splitByPageRange)
        {
            return string.Empty;
        }
        else if (splitByNthPage)
        {
            if (useSelectionAsFileName)
            {
                return "___";
            }
            else
            {
                return string.Empty;
            }
        }
        else if (splitByPattern)
        {
            if (useSelectionAsFileName)
            {
                return "___";
            }
            else
            {
                // Only reached in pattern mode with the selection flag off, which the
                // splitByPattern setter prevents by forcing that flag on.
                return "_{page-number}";
            }
        }
        
        return string.Empty;            
    }

    /// <summary>
    /// Starts with the page-range hint because splitByPageRange is the default mode.
    /// </summary>
    string _splitHint = "{page-ranges}";
    public string splitHint
    {
        get { return _splitHint; }
        set
        {
            if (value != _splitHint)
            {
                _splitHint = value;
                RaisePropertyChanged(nameof(splitHint));
            }
        }
    }

    string _saveFileName = string.Empty;
    public string saveFileName
    {
        get { return _saveFileName; }
        set
        {
            if (value != _saveFileName)
            {
                _saveFileName = value;
                RaisePropertyChanged(nameof(saveFileName));
            }
        }
    }

    string _selectionButtonCapton = "Select";
    public string selectionButtonCaption
    {
        get { return _selectionButtonCapton; }
        set
        {
            if (value != _selectionButtonCapton)
            {
                _selectionButtonCapton = value;
                RaisePropertyChanged(nameof(selectionButtonCaption));
            }
        }
    }

    string _selectionPosition = string.Empty;
    public string selectionPosition
    {
        get { return _selectionPosition; }
        set
        {
            if (value != _selectionPosition)
            {
                _selectionPosition = value;
                RaisePropertyChanged(nameof(selectionPosition));
            }
        }
    }

    bool _useSelectionAsFileName = false;
    public bool useSelectionAsFileName
    {
        get { return _useSelectionAsFileName; }
        set
        {
            if (value != _useSelectionAsFileName)
            {
                _useSelectionAsFileName = value;
                if (value)
                {
                    // Skips the suffix only when the name already holds both "{split" and "}". The
                    // field is set above before this call, so DetermineSplitHintForFilename sees
                    // the new true value.
                    if (!saveFileName.Contains("{split") || !saveFileName.Contains("}"))
                    {
                        saveFileName = saveFileName + DetermineSplitHintForFilename();
                    }
                    splitHint = "-{0} {1}.pdf";
                }
                else
                {
                    // Strips every suffix or hint token these setters can add, so turning the flag
                    // off undoes an earlier append. For example, "report___" becomes "report".
                    saveFileName = saveFileName.Replace("-{0} {1}.pdf", string.Empty).Replace("_{page-number}", string.Empty).Replace("-part_{number}", string.Empty).Replace(@"{page-ranges}", string.Empty).Replace("___", string.Empty).Trim();
                    splitHint = "{page-ranges}";
                }
                RaisePropertyChanged(nameof(useSelectionAsFileName));
                // Raised here as well because the saveFileName setter skips notification when the
                // text did not change.
                RaisePropertyChanged(nameof(saveFileName));
            }
        }
    }

    string _selectedNthPage = string.Empty;
    public string selectedNthPage
    {
        get { return _selectedNthPage; }
        set
        {
            if (_selectedNthPage != value)
            {
                _selectedNthPage = value;
                RaisePropertyChanged(nameof(selectedNthPage));
            }
        }
    }

    bool _splitByNthPage = false;
    public bool splitByNthPage
    {
        get { return _splitByNthPage; }
        set
        {
            if (_splitByNthPage != value)
            {
                // The field is set before the other modes are cleared. Their setters therefore see
                // this mode already on, which stops the setters from calling back into each other.
                _splitByNthPage = value;
                if (value)
                {
                    splitByPageRange = !value;
                    splitByPattern = !value;

                    if (useSelectionAsFileName)
                    {
                        splitHint = "-{0} {1}.pdf";
                    }
                    else
                    {
                        splitHint = "{page-ranges}";
                    }
                }

                // Runs on both turning on and off, so text selection stays enabled after this mode
                // is cleared by another setter.
                enableTextSelection = true;

                RaisePropertyChanged(nameof(splitByNthPage));
            }
        }
    }

    bool _splitByPattern = false;
    public bool splitByPattern
    {
        get { return _splitByPattern; }
        set
        {
            if (_splitByPattern != value)
            {
                _splitByPattern = value;
                if (value)
                {
                    splitByPageRange = !value;
                    splitByNthPage = !value;
                    // Forcing the flag on makes the check below always choose the "-{0} {1}.pdf"
                    // hint, and it appends the pattern suffix to saveFileName.
                    useSelectionAsFileName = true;

                    if (useSelectionAsFileName)
                    {
                        splitHint = "-{0} {1}.pdf";
                    }
                    else
                    {
                        splitHint = "{page-ranges}";
                    }
                }

                // Runs whether the mode was turned on or off.
                useSelectionAsFileName = true;
                enableTextSelection = true;

                RaisePropertyChanged(nameof(splitByPattern));
                // Notifies textPattern so its validation, which depends on this mode, is looked up
                // again.
                RaisePropertyChanged(nameof(textPattern));
            }
        }
    }

    bool _splitByPageRange = true;
    public bool splitByPageRange
    {
        get { return _splitByPageRange; }
        set
        {
            if (_splitByPageRange != value)
            {
                _splitByPageRange = value;
                if (value)
                {
                    // Clears the other two modes. Their setters run with false, which only updates
                    // enableTextSelection and notifies.
                    splitByNthPage = !value;
                    splitByPattern = !value;
                    splitHint = "{page-ranges}";
                    // Turning the flag off runs its setter, which strips hint tokens from
                    // saveFileName.
                    useSelectionAsFileName = false;
                }

                // Applied after the other modes are cleared, because clearing them sets
                // enableTextSelection to true.
                enableTextSelection = false;

                RaisePropertyChanged(nameof(splitByPageRange));
            }
        }
    }

    string _textPattern = string.Empty;
    public string textPattern
    {
        get { return _textPattern; }
        set
        {
            if (_textPattern != value)
            {
                _textPattern = value;
                RaisePropertyChanged(nameof(textPattern));
            }
        }
    }

    bool _isProcessing = false;
    public bool IsProcessing
    {
        get { return _isProcessing; }
        set
        {
            if (_isProcessing == value)
            {
                return;
            }

            _isProcessing = value;
            RaisePropertyChanged(nameof(IsProcessing));
        }
    }

    bool _enableTextSelection = false;
    public bool enableTextSelection
    {
        get { return _enableTextSelection; }
        set
        {
            if (value != _enableTextSelection)
            {
                _enableTextSelection = value;
                RaisePropertyChanged(nameof(enableTextSelection));
            }
        }
    }

    bool _areFieldsValid = false;
    public bool areFieldsValid
    {
        get { return _areFieldsValid; }
        set
        {
            if (_areFieldsValid == value)
            {
                return;
            }

            _areFieldsValid = value;
            RaisePropertyChanged(nameof(areFieldsValid));
        }
    }

    string _pdfPassword = string.Empty;
    public string pdfPassword
    {
        get { return _pdfPassword; }
        set
        {
            if (_pdfPassword == value)
            {
                return;
            }
            _pdfPassword = value;
            // Re-reads the page count with the new password against the current file, so range
            // validation uses the count for an opened, protected file.
            numberOfPagesInFileToSplit = PdfProcessor.GetMaxPageCount(fileToSplit, value);
            RaisePropertyChanged(nameof(pdfPassword));
        }
    }

    string _saveFolderLocation = string.Empty;
    public string saveFolderLocation
    {
        get { return _saveFolderLocation; }
        set
        {
            if (_saveFolderLocation == value)
            {
                return;
            }
            _saveFolderLocation = value;
            RaisePropertyChanged(nameof(saveFolderLocation));
        }
    }

    string _fileToSplit = string.Empty;
    public string fileToSplit
    {
        get { return _fileToSplit; }
        set
        {
            if (_fileToSplit == value)
            {
                return;
            }

            _fileToSplit = value;
            // The page count is read using whatever pdfPassword holds at this moment; a
            // password entered later reads it again.
            numberOfPagesInFileToSplit = PdfProcessor.GetMaxPageCount(value, pdfPassword);
            RaisePropertyChanged(nameof(fileToSplit));
        }
    }
    string _pageRanges = string.Empty;
    public string pageRanges
    {
        get { return _pageRanges; }
        set
        {
            if (_pageRanges == value)
            {
                return;
            }
            _pageRanges = value;
            RaisePropertyChanged(nameof(pageRanges));
        }
    }
    #endregion

    #region Error Property
    /// <summary>
    /// Get-only and never assigned in this class, so it always returns null.
    /// </summary>
    public string Error { get; }

    /// <summary>
    /// IDataErrorInfo lookup: returns the message for one bound property, or an empty string. The
    /// switch may set areFieldsValid to false, but FinalCheck runs afterwards and sets the flag
    /// from all fields, so the final value comes from FinalCheck.
    /// </summary>
    public string this[string columnName]
    {
        get
        {
            string result = string.Empty;
            switch (columnName)
            {
                case nameof(saveFileName):
                    if(string.IsNullOrEmpty(saveFileName))
                    {
                        areFieldsValid = false;
                        result = "Split Files Should be Saved With a Filename";
                    }
                    break;
                case nameof(fileToSplit):
                    // A path that contains an encoded space or backslash is accepted without
                    // checking the disk, so web URLs pass. Any other path must exist as a file.
                    if (string.IsNullOrEmpty(fileToSplit) || (!fileToSplit.Contains(@"%20") && !fileToSplit.Contains(@"%5C") && !File.Exists(fileToSplit)))
                    {
                        areFieldsValid = false;
                        result = "You Must Select a PDF file or Enter a Web URL";
                    }
                    break;
                case nameof(saveFolderLocation):
                    if (string.IsNullOrEmpty(saveFolderLocation))
                    {
                        areFieldsValid = false;
                        result = "You Must Select an Output Directory";
                    }
                    break;
                case nameof(pageRanges):
                    // Range errors are reported only in page-range mode; in other modes the field
                    // is ignored.
                    if (string.IsNullOrEmpty(pageRanges) && splitByPageRange == true)
                    {
                        areFieldsValid = false;
                        result = "Page range cannot be empty.";
                    }
                    else if (!AppUtilities.IsValidPageRange(pageRanges, numberOfPagesInFileToSplit) && splitByPageRange == true)
                    {
                        areFieldsValid = false;
                        result = "Page range is invalid.";
                    }
                    break;
                case nameof(selectedNthPage):
                    int nthPage = 0;
                    if(!int.TryParse(selectedNthPage, out nthPage) && splitByNthPage)
                    {
                        areFieldsValid = false;
                        result = "Page to split by cannot be empty";
                    }
                    else
                    {
                        // The page to split by must lie between 1 and the page count read for the
                        // file.
                        if (nthPage > numberOfPagesInFileToSplit || nthPage < 1)
                        {                                
                            areFieldsValid = false;
                            result += "Specified 'page to split by' is out of range.";
                        }
                    }
                    break;
                case nameof(textPattern):
                    if(splitByPattern && string.IsNullOrEmpty(textPattern))
                    {
                        areFieldsValid = false;
                        result = "You Must Enter A search term to split the pdf.";
                    }
                    break;
            }

            FinalCheck();

            return result;
        }
    }

    /// <summary>
    /// Recomputes areFieldsValid from the whole form. It stops at the first failing check, and
    /// reaches true only when every check for the active mode passes. Unlike the indexer, it also
    /// requires a selection when useSelectionAsFileName is set, so a form in pattern mode stays
    /// invalid until a region is picked.
    /// </summary>
    private void FinalCheck()
    {
        // Only nth-page mode requires a parsable page number between 1 and the page count.
        if (splitByNthPage)
        {
            int pg;
            if (!int.TryParse(selectedNthPage, out pg))
            {
                areFieldsValid = false;
                return;
            }
            else
            {
                if (pg > numberOfPagesInFileToSplit || pg < 1)
                {
                    areFieldsValid = false;
                    return;
                }
            }
        }
            

        if (string.IsNullOrEmpty(fileToSplit) || (!fileToSplit.Contains(@"%20") && !fileToSplit.Contains(@"%5C") && !File.Exists(fileToSplit)))
        {
            areFieldsValid = false;
            return;
        }

        if (string.IsNullOrEmpty(saveFolderLocation))
        {
            areFieldsValid = false;
            return;
        }

        if (string.IsNullOrEmpty(pageRanges) && splitByPageRange == true )
        {
            areFieldsValid = false;
            return;
        }
        else if (!AppUtilities.IsValidPageRange(pageRanges, numberOfPagesInFileToSplit) && splitByPageRange == true)
        {
            areFieldsValid = false;
            return;
        }

        // Check for page-split start pattern
        if (useSelectionAsFileName && (selection.GetLeft() == 0 && selection.GetRight() == 0 && selection.GetTop() == 0 && selection.GetBottom() == 0))
        {
            areFieldsValid = false;
            return;
        }

        // Check for page-split by pattern
        if (splitByPattern && string.IsNullOrEmpty(textPattern))
        {
            areFieldsValid = false;
            return;
        }
        
        // Check for save filename
        if (string.IsNullOrEmpty(saveFileName))
        {
            areFieldsValid = false;
            return;
        }

        // Set form as valid
        areFieldsValid = true;
        
    }
    #endregion

    #region INotifyPropertyChanged Implementation

    public event PropertyChangedEventHandler PropertyChanged;

    // Create the RaisePropertyChanged method to raise the event
    protected void RaisePropertyChanged(string name)
    {
        // Copies the delegate to a local so a handler removed between the null check and the call
        // cannot cause a null invocation.
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(name));
        }
    }

    #endregion

    #region Commands

    /// <summary>
    /// Each get builds a new DelegateCommand. CanOpenDialog always returns true, so none of these
    /// commands is ever disabled by its canExecute.
    /// </summary>
    public ICommand browseButtonClicked
    {
        get { return new DelegateCommand<object>(execute: OpenFileDialog_Click, canExecute: CanOpenDialog); }
    }

    public ICommand splitButtonClicked
    {
        get { return new DelegateCommand<object>(execute: splitButtonHandler, canExecute: CanOpenDialog); }
    }

    public ICommand saveButtonClicked
    {
        get { return new DelegateCommand<object>(execute: Button_MouseUp, canExecute: CanOpenDialog); }
    }

    public ICommand testButtonClicked
    {
        get { return new DelegateCommand<object>(execute: TestButtonHandler, canExecute: CanOpenDialog); }
    }

    public ICommand learnMoreButtonClicked
    {
        get { return new DelegateCommand<object>(execute: LearnMoreHandler, canExecute: CanOpenDialog); }
    }
    #endregion

    #region Button Handlers

    private async void LearnMoreHandler(object obj)
    {
        try
        {
            // Any failure to start the browser is swallowed and the handler returns.
            Process.Start(@"http://www.docvendor.example/splitter/");
        }
        catch (Exception)
        {
            return;
        }
    }

    private void Button_MouseUp(object parameter)
    {
        saveFolderLocation = AppUtilities.SelectFolder("Select Folder to Save the Splitted File");
    }

    private async void splitButtonHandler(object parameter)
    {
        // For license type 7, or 99 with more than 14 days to expiry, the handler only shows the
        // notice with an optional pricing link and returns without splitting.
        if (App.Windows.LicenseManager.LicenseType.GetValue() == 7 || (App.Windows.LicenseManager.LicenseType.GetValue() == 99 && App.Windows.LicenseManager.DaysToExpiry.GetValue() > 14))
        {
            string eula = "Running the product on your PDF files in Trail Mode is only supported to test the product and ensure expected results before implementing. This software tool comes with zero price and no obligations, we would appreciate it if you can buy a license to run this product on massive numbers of PDF files or bigger size of PDFs beyond 5 MB. To find all pricing options and purchase a license for this product, click here to continue:\n\nYour ";
            // The license type value is cast to LICENSE_TYPE_ENUM so its enum name is written
            // after "Your " in the message.
            if (System.Windows.MessageBox.Show($"{eula}{(App.Windows.LicenseManager.LICENSE_TYPE_ENUM)App.Windows.LicenseManager.LicenseType.GetValue()} license.", "PDF Splitter Test Button", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Process.Start(@"http://www.docvendor.example/splitter-pricing/");
            }
            return;
        }

        PdfProcessor splitter = new PdfProcessor(false);
        string error = string.Empty;

        // When CheckAccess fails, the handler ends here without showing anything, and IsProcessing
        // stays false.
        if (splitter.CheckAccess(fileToSplit, ref error))
        {
            IsProcessing = true;
            // Base output path. In page-range mode only its folder and name without extension are
            // used.
            string saveFile = Path.Combine(saveFolderLocation, saveFileName);

            if (splitByPageRange)
            {
                if (pageRanges != string.Empty)
                {
                    try
                    {
                    // Each comma-separated entry is extracted as its own task, and all of them run
                    // at once. For example, with saveFolderLocation "C:\out", saveFileName "doc"
                    // and ranges "1,3-5", the files written are C:\out\doc-part_1.pdf and
                    // C:\out\doc-part_3-5.pdf.
                    await Task.WhenAll(pageRanges.Split(',').Select(async (pageRange) =>
                    {
                        string newFileName = Path.Combine(Path.GetDirectoryName(saveFile), Path.GetFileNameWithoutExtension(saveFile) + "-part_" + pageRange + ".pdf");

                        if (pageRange.Contains("-"))
                        {
                            // Only the first two pieces around "-" are used. An entry where either
                            // piece fails to parse writes no file and raises no error.
                            int start = -1, end = -1;
                            
                            // It's a range
                            if (int.TryParse(pageRange.Split('-')[0], out start) && 
                                int.TryParse(pageRange.Split('-')[1], out end))
                            {
                                // Each task gets its own PdfProcessor, so concurrent extractions
                                // do not share one instance.
                                PdfProcessor rangeSplitter = new PdfProcessor(false);

                                // Make sure not to lock UI thread
                                await Task.Run(() => rangeSplitter.ExtractPages(fileToSplit, newFileName, start, end, pdfPassword));
                            }
                        }
                        else
                        {
                            // It's a single page
                            int page = -1;
                            if (int.TryParse(pageRange, out page))
                            {
                                // A single page is extracted as a range whose start and end are
                                // the same page.
                                PdfProcessor pageSplitter = new PdfProcessor(false);

                                // Make sure not to lock UI thread
                                await Task.Run(() => pageSplitter.ExtractPages(fileToSplit, newFileName, page, page, pdfPassword));
                            }
                        }

                    }));
                    }
                    catch (Exception ex)
                    {
                        // If any extraction throws, Task.WhenAll rethrows it here; the details are
                        // shown and the completion dialog is skipped.
                        IsProcessing = false;
                        System.Windows.Forms.MessageBox.Show(ex.ToString());
                        return;
                    }
                }
            }
            else if (splitByPattern)
            {
                // Pattern mode needs a selected region. Without one it shows the message dialog,
                // clears IsProcessing and returns without splitting.
                if (selection.GetLeft() == 0 && selection.GetRight() == 0 && selection.GetTop() == 0 && selection.GetBottom() == 0)
                {
                    await DialogHost.Show(new MessageControl
                    {
                        MessageText = { Text = "Please wait while we analyze the pdf for your search term. Since no page range was supplied, this might take a while." }
                    }, "AboutDialog");

                    IsProcessing = false;
                    return;
                }
                else
                {
                    // Make sure not to lock UI thread
                    await Task.Run(() => splitter.SplitBySearchTextAsync(fileToSplit, saveFile, selection, textPattern, useSelectionAsFileName, false));
                }
            }
            // Nth page
            else
            {
                // Parsing should already pass when the form is valid. This check still guards a
                // failed parse by clearing IsProcessing and returning before any file is written.
                int selectedPage = 1;
                if (!int.TryParse(selectedNthPage, out selectedPage))
                {
                    IsProcessing = false;
                    return;
                }

                // When names come from the selection, a region must have been picked. The
                // SplitToFiles call below receives the page count, selection, password and text
                // pattern.
                if (useSelectionAsFileName && selection.GetLeft() == 0 && selection.GetRight() == 0 && selection.GetTop() == 0 && selection.GetBottom() == 0)
                {
                    await DialogHost.Show(new MessageControl
                    {
                        MessageText = { Text = "Please wait while we analyze the pdf for your search term. Since no page range was supplied, this might take a while." }
                    }, "AboutDialog");

                    IsProcessing = false;
                    return;
                }

                // Make sure not to lock UI thread
                await Task.Run(() => splitter.SplitToFiles(selectedPage, fileToSplit, saveFile, numberOfPagesInFileToSplit, useSelectionAsFileName, selection, pdfPassword, textPattern));
            }

            // Reached after any of the three paths finishes, so the completion dialog appears once
            // per split.
            await DialogHost.Show(new MessageControl
            {
                MessageText = { Text = "Split Completed Succesfully" }
            }, "AboutDialog");

            IsProcessing = false;
        }
    }

    private bool CanOpenDialog(object obj)
    {
        return true;
    }

    private void OpenFileDialog_Click(object sender)
    {
        // ShowDialog returns a nullable bool, so comparing it with true treats both false and null
        // as cancelled.
        bool deuce = true;
        Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
        openFileDialog.Title = "Select PDF to Split";
        openFileDialog.Multiselect = false;
        openFileDialog.Filter = "PDF File|*.pdf";
        if (openFileDialog.ShowDialog() == deuce)
        {
            fileToSplit = openFileDialog.FileName;
        };
    }

    private async void TestButtonHandler(object obj)
    {
        try
        {
            PdfSelectionWindow selectionWindow = new PdfSelectionWindow();

            // So that we don't prevent any UI responsiveness
            var result = await Task.Run(() => 
            {
                return selectionWindow.ShowDialog();
            });

            // If we got a valid selection
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                selection = selectionWindow.Selection;

                // Writes the backing field directly, so the setter's filename suffix, hint change
                // and notifications do not run.
                _useSelectionAsFileName = true;

                selectionButtonCaption = "Re-select";
                // Shows the corners rounded to two decimals with midpoints away from zero. For
                // example, a left edge of 10.126 is shown as 10.13.
                selectionPosition = $"Started At Point ({Math.Round(selection.GetLeft(), 2, MidpointRounding.AwayFromZero)}, {Math.Round(selection.GetTop(), 2, MidpointRounding.AwayFromZero)})" +
                                    $" and Ended At Point ({Math.Round(selection.GetRight(), 2, MidpointRounding.AwayFromZero)}, {Math.Round(selection.GetBottom(), 2, MidpointRounding.AwayFromZero)})";

                // The selection is a field rather than a bound property, so validity is recomputed
                // here to account for the new rectangle.
                FinalCheck();
            }
        }
        catch (Exception ex)
        {
            System.Windows.Forms.MessageBox.Show(ex.ToString());
            return;
        }
        
    }

    #endregion
}
