/*
 * A WPF dialog and its view model for splitting a PDF in one of three modes: by typed page ranges,
 * by every nth page, or by finding a text pattern inside a picked page area. The window only shows
 * itself modally and binds to PDFSplitViewModel, which holds all of the state. The setters of the
 * three mode flags keep them mutually exclusive, and the useSelectionAsFileName setter adds or
 * strips a placeholder template in saveFileName. WPF asks the IDataErrorInfo indexer about each
 * bound field; the indexer sets a message and then re-runs validateAllFields to refresh
 * areFieldsValid. The split command gets the password through PDFUtility.preprocessPDF, runs the
 * extraction on background tasks and reports the outcome through the MaterialDesign dialog host
 * named RootDialog.
 */
using BrideZo.Properties;
using GongSolutions.Wpf.DragDrop;
using MaterialDesignColors.WpfExample.Domain;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static BrideZo.App;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for PDFSpliterView.xaml
    /// </summary>
    public partial class PDFSpliterView : Window
    {
        /// <summary>
        /// Starts empty and is handed to the view model as is, so the dialog opens with no file
        /// chosen until the browse command sets one.
        /// </summary>
        private string _fileToSplit = "";

        public PDFSpliterView()
        {
            InitializeComponent();
            // The view model's fileToSplit already holds an empty string, so its setter returns
            // early here: no page count is read, and _totalPages keeps its starting value.
            this.DataContext = new PDFSplitViewModel(_fileToSplit);
        }

        public void SplitPDFView()
        {
            // Blocks the caller until the window closes, while the view model's commands run
            // inside it.
            this.ShowDialog();
        }
    }

    /// <summary>
    /// ViewModel for Split
    /// </summary>
    class PDFSplitViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Holds the numbers 1 to 10, filled once by the parameterless constructor; the property
        /// has no setter, so the list instance never changes.
        /// </summary>
        public IList<int> nthPages { get; }
        private bool _areFieldsValid;
        private bool _IsProcessing;
        private bool _splitByNthPage;
        private bool _useSelectionAsFileName;
        /// <summary>
        /// The page area picked in the viewer by getCordinates. When all four bounds are zero, the
        /// code treats it as no area picked yet.
        /// </summary>
        private Viewer.PDFViewer.DocumentCoordinates selectedCordinates;
        private bool _splitByPattern;
        private bool _enableTextSelection;
        private string _fileToSplit = "";
        private string _pageRanges = "";
        private string _saveFolderLocation = "";
        private string _pdfPassword = "";
        /// <summary>
        /// The page count of fileToSplit, read again whenever the file or the password changes.
        /// Until a file is read, the range and nth-page checks compare against this starting value.
        /// </summary>
        private int _totalPages = 99999;
        /// <summary>
        /// Page-range mode is the starting mode, and the other two mode flags start false, which
        /// matches the default hint below.
        /// </summary>
        private bool _splitByPageRange = true;
        private string _selectionPosition = "";
        private string _selectionButtonCaption = "SELECT";
        private string _selectedNthPage = "";
        private string _splitHint = "Save split file as (page range will be appended)";
        private string _textPattern = "";
        private string _saveFileName = "";


        /// <summary>
        /// Only builds nthPages; the string constructor chains to this one before it sets the file.
        /// </summary>
        public PDFSplitViewModel()
        {
            this.nthPages = new List<int>();
            // i runs from 1 to 10 inclusive, so the list gets ten entries.
            for (var i = 1; i < 11; i++)
            {
                this.nthPages.Add(i);
            }
        }

        /// <summary>
        /// Gives the placeholder template that the useSelectionAsFileName setter appends to
        /// saveFileName. Page-range mode gets none, nth-page mode gets one only when the selection
        /// is used as the name, and pattern mode always gets one, with the {{pdfselection}} part
        /// only when the selection is used. For example, pattern mode with the selection off yields
        /// "{{pagefrom}}-{{pageto}}".
        /// </summary>
        string getFileNameFormat()
        {
            // Checked first, so page-range mode wins if more than one flag were set.
            if (this.splitByPageRange)
            {
                return "";
            }
            
            if (this.splitByNthPage)
            {
                if (this.useSelectionAsFileName)
                {
                    return "{{pdfselection}} {{pagefrom}}-{{pageto}}";
                }

                return "";
            }
            
            if (this.splitByPattern)
            {
                if(this.useSelectionAsFileName)
                {
                    return "{{pdfselection}} {{pagefrom}}-{{pageto}}";
                }

                return "{{pagefrom}}-{{pageto}}";
            }

            // Reached only when none of the three mode flags is set.
            return "";
        }

        /// <summary>
        /// Like the other setters here, it raises PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        public string splitHint
        {
            get { return _splitHint; }
            set
            {
                if (value == _splitHint) return;
                _splitHint = value;
                OnPropertyChanged("splitHint");
            }
        }

        /// <summary>
        /// The base name of the output files, which splitPDF combines with saveFolderLocation; it
        /// may carry the {{...}} placeholders added by useSelectionAsFileName.
        /// </summary>
        public string saveFileName
        {
            get { return _saveFileName; }
            set
            {
                if (value == _saveFileName) return;
                _saveFileName = value;
                OnPropertyChanged("saveFileName");
            }
        }

        /// <summary>
        /// getCordinates sets this to "RESET" after an area is picked.
        /// </summary>
        public string selectionButtonCaption
        {
            get { return _selectionButtonCaption; }
            set
            {
                if (value == _selectionButtonCaption) return;
                _selectionButtonCaption = value;
                OnPropertyChanged("selectionButtonCaption");
            }
        }

        /// <summary>
        /// Text of the picked area as minX,minY,maxX,maxY, each rounded to two decimals by
        /// getCordinates.
        /// </summary>
        public string selectionPosition
        {
            get { return _selectionPosition; }
            set
            {
                if (value == _selectionPosition) return;
                _selectionPosition = value;
                OnPropertyChanged("selectionPosition");
            }
        }

        public bool useSelectionAsFileName
        {
            get { return _useSelectionAsFileName; }
            set
            {
                if (value == _useSelectionAsFileName) return;
                _useSelectionAsFileName = value;

                // The template is appended only when saveFileName lacks one of the brace pairs, so
                // it is not added twice. Example: "Invoice" in pattern mode becomes
                // "Invoice{{pdfselection}} {{pagefrom}}-{{pageto}}".
                if (value)
                {
                    if (!this.saveFileName.Contains("{{") || !this.saveFileName.Contains("}}"))
                    {
                        this.saveFileName += this.getFileNameFormat();
                    }

                    this.splitHint = "Save split file as";
                }
                else
                {
                    // The joined range is removed before the loose pieces so that its hyphen goes
                    // with it. Tracing "Invoice{{pdfselection}} {{pagefrom}}-{{pageto}}": it first
                    // becomes "Invoice {{pagefrom}}-{{pageto}}", then "Invoice ", and Trim gives
                    // "Invoice".
                    this.saveFileName = this.saveFileName.Replace("{{pdfselection}}", "").Replace("{{pagefrom}}-{{pageto}}", "").Replace("{{pagefrom}}", "").Replace("{{pageto}}", "").Trim();
                    this.splitHint = "Save split file as (page range will be appended)";
                }

                // Raised even when saveFileName itself did not change, for instance when the
                // template was already present.
                OnPropertyChanged("saveFileName");
                OnPropertyChanged("useSelectionAsFileName");
            }
        }

        public string selectedNthPage
        {
            get { return _selectedNthPage; }
            set
            {
                if (value == _selectedNthPage) return;
                _selectedNthPage = value;
                OnPropertyChanged("selectedNthPage");
            }
        }

        public bool splitByNthPage
        {
            get { return _splitByNthPage; }
            set
            {
                if (value == _splitByNthPage) return;
                _splitByNthPage = value;

                // Turning this on clears the other two modes through their setters, which act on
                // the rest of the state only when set to true.
                if (value)
                {
                    this.splitByPageRange = !value;
                    this.splitByPattern = !value;

                    if (this.useSelectionAsFileName)
                    {
                        this.splitHint = "Save split file as";
                    }
                    else
                    {
                        this.splitHint = "Save split file as (page range will be appended)";
                    }

                    
                }

                // Runs after the other flags are cleared, because clearing splitByPageRange turns
                // text selection off; this order leaves it on.
                this.enableTextSelection = true;

                OnPropertyChanged("splitByNthPage");
            }
        }

        public bool splitByPattern
        {
            get { return _splitByPattern; }
            set
            {
                if (value == _splitByPattern) return;
                _splitByPattern = value;

                if(value)
                {
                    // Clears the other modes and then turns on the selection-based name, so
                    // pattern mode starts with the template in saveFileName.
                    this.splitByPageRange = !value;
                    this.splitByNthPage = !value;
                    this.useSelectionAsFileName = true;

                    if (this.useSelectionAsFileName)
                    {
                        this.splitHint = "Save split file as";
                    }
                    else
                    {
                        this.splitHint = "Save split file as (page range will be appended)";
                    }
                }

                // These two lines run after the if-block, so they take effect whether the flag is
                // set or cleared.
                this.useSelectionAsFileName = true;
                this.enableTextSelection = true;

                OnPropertyChanged("splitByPattern");
                // textPattern is raised as well because its rule in the indexer depends on
                // splitByPattern.
                OnPropertyChanged("textPattern");
            }
        }

        public bool splitByPageRange
        {
            get { return _splitByPageRange; }
            set
            {
                if (value == _splitByPageRange) return;
                _splitByPageRange = value;
                if (value)
                {
                    this.splitByNthPage = !value;
                    this.splitByPattern = !value;
                    this.splitHint = "Save split file as (page range will be appended)";
                    // Goes through the setter, so any template is stripped from saveFileName; in
                    // this mode splitPDF appends "_" and the range to each output name instead.
                    this.useSelectionAsFileName = false;
                }

                // Runs after the other flags are cleared, and their setters turn text selection
                // on, so page-range mode ends with it off.
                this.enableTextSelection = false;

                OnPropertyChanged("splitByPageRange");
            }
        }

        public string textPattern
        {
            get { return _textPattern; }
            set
            {
                if (value == _textPattern) return;
                _textPattern = value;
                OnPropertyChanged("textPattern");
            }
        }

        /// <summary>
        /// True while splitPDF works; splitPDF sets it back to false before each return that
        /// follows setting it.
        /// </summary>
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

        public bool enableTextSelection
        {
            get { return _enableTextSelection; }
            set
            {
                if (value == _enableTextSelection) return;
                _enableTextSelection = value;

                OnPropertyChanged("enableTextSelection");
            }
        }

        /// <summary>
        /// Written by the indexer and by validateAllFields. Since the indexer always calls
        /// validateAllFields last, a false set for one field is then overwritten by the overall
        /// result.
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
        /// Assigns through the property rather than the field, so the page count of a non-empty
        /// path is read.
        /// </summary>
        public PDFSplitViewModel(string filetosplit) : this()
        {
            this.fileToSplit = filetosplit;
        }

        public string pdfPassword
        {
            get { return _pdfPassword; }
            set
            {
                if (_pdfPassword == value) return;
                _pdfPassword = value;
                // Reads the page count again with the current file, so _totalPages follows
                // whichever of the file or the password changed last.
                _totalPages = PDFUtility.getTotalPagesFromPDF(fileToSplit, value);
                OnPropertyChanged("pdfPassword");
            }
        }


        public string saveFolderLocation
        {
            get { return _saveFolderLocation; }
            set
            {
                if (_saveFolderLocation == value) return;
                _saveFolderLocation = value;
                OnPropertyChanged("saveFolderLocation");
            }
        }

        /// <summary>
        /// May hold * or ? wildcards; validation then skips the on-disk check, and splitPDF matches
        /// files in the path's folder.
        /// </summary>
        public string fileToSplit
        {
            get { return _fileToSplit; }
            set
            {
                if (_fileToSplit == value) return;
                _fileToSplit = value;

                // The count is read with whatever pdfPassword holds at this moment. Changing the
                // password later reads it again.
                _totalPages = PDFUtility.getTotalPagesFromPDF(value, this.pdfPassword);

                OnPropertyChanged("fileToSplit");
            }
        }

        /// <summary>
        /// A comma-separated list in which each entry is a single page such as 3 or a span such as
        /// 2-5; Utility.isPageRangeValid checks it against _totalPages, and splitPDF parses it.
        /// </summary>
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

        /// <summary>
        /// The IDataErrorInfo lookup: it returns the message for one property, empty when that
        /// property passes, and as a side effect recalculates areFieldsValid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string errorMsg = string.Empty;
                switch (columnName)
                {
                    case "saveFileName":
                        if (string.IsNullOrEmpty(saveFileName))
                        {
                            this.areFieldsValid = false;
                            errorMsg = "Please enter the name of the split files";
                        }
                        break;
                    case "fileToSplit":
                        // A path containing * or ? is treated as a pattern and is not checked on
                        // disk.
                        if (string.IsNullOrEmpty(fileToSplit) || (!fileToSplit.Contains("*") && !fileToSplit.Contains("?") && !File.Exists(fileToSplit)))
                        {
                            this.areFieldsValid = false;
                            errorMsg = "Please provide the file to split";
                        }
                        break;
                    case "saveFolderLocation":
                        if (string.IsNullOrEmpty(saveFolderLocation))
                        {
                            this.areFieldsValid = false;
                            errorMsg = "Please provide the folder to save the results of the split to";
                        }
                        break;
                    // The mode flags themselves never report an error.
                    case "splitByPageRange":
                        errorMsg = "";
                        break;
                    case "pageRanges":
                        // Both page-range rules apply only in page-range mode, so in other modes
                        // an empty or malformed list is accepted.
                        if (string.IsNullOrEmpty(pageRanges) && this.splitByPageRange)
                        {
                            this.areFieldsValid = false;
                            errorMsg = "Please specify a page range";
                        }
                        else if(!Utility.isPageRangeValid(pageRanges, _totalPages) && this.splitByPageRange)
                        {
                            this.areFieldsValid = false;
                            errorMsg = "Please specify a valid page range";
                        }
                        break;
                    case "splitByNthPage":
                        errorMsg = "";
                        break;
                    case "selectedNthPage":
                        var test = 0;
                        if (!int.TryParse(this.selectedNthPage, out test) && this.splitByNthPage)
                        {
                            this.areFieldsValid = false;
                            errorMsg = "Please provide a valid value";
                        }
                        else
                        {
                            // With a 10-page file, a value of 12 or 0 fails here and 10 passes.
                            if(test > _totalPages || test < 1)
                            {
                                this.areFieldsValid = false;
                                errorMsg = "The page must be greater than 0 and less than the total pages in the selected PDF file";
                            }
                        }
                        break;
                    case "splitByPattern":
                        errorMsg = "";
                        break;
                    case "textPattern":
                        if (this.splitByPattern && string.IsNullOrEmpty(this.textPattern))
                        {
                            this.areFieldsValid = false;
                            errorMsg = "Please specify the pattern to match";
                        }
                        break;
                    default:
                        break;
                }

                // Runs after the field check so that areFieldsValid covers every field; a field
                // that passes can still leave it false.
                this.validateAllFields();

                return errorMsg;
            }
        }

        /// <summary>
        /// Checks the current mode's requirements in turn and stops at the first failure with
        /// areFieldsValid false; it sets true only when all of them pass. Unlike the indexer, it
        /// produces no messages.
        /// </summary>
        void validateAllFields()
        {
            //if optin for split is nth page and if nth page chosen does not exist in this document, then do not allow
            if (this.splitByNthPage)
            {
                var pagenumber = 0;
                // In nth-page mode, the value must parse and lie between 1 and _totalPages.
                if (!int.TryParse(this.selectedNthPage, out pagenumber))
                {
                    this.areFieldsValid = false;
                    return;
                }

                if (pagenumber > _totalPages || pagenumber < 1)
                {
                    this.areFieldsValid = false;
                    return;
                }
            }

            // Same file rule as the indexer: a wildcard path passes without a disk check.
            if (string.IsNullOrEmpty(fileToSplit) || (!fileToSplit.Contains("*") && !fileToSplit.Contains("?") && !File.Exists(fileToSplit)))
            {
                this.areFieldsValid = false;
                return;
            }

            if (string.IsNullOrEmpty(saveFolderLocation))
            {
                this.areFieldsValid = false;
                return;
            }

            if (string.IsNullOrEmpty(pageRanges) && this.splitByPageRange)
            {
                this.areFieldsValid = false;
                return;
            }

            if(!Utility.isPageRangeValid(pageRanges, _totalPages) && this.splitByPageRange)
            {
                this.areFieldsValid = false;
                return;
            }

            if (this.useSelectionAsFileName)
            {
                // Only all four bounds at zero counts as no area, so an area with any nonzero edge
                // passes.
                if ((this.selectedCordinates.maxX == 0 & this.selectedCordinates.maxY == 0) &
                    (this.selectedCordinates.minX == 0 & this.selectedCordinates.minY == 0))
                {
                    this.areFieldsValid = false;
                    return;
                }
            }

            // Pattern mode needs a non-empty textPattern, matching the indexer's rule.
            if (this.splitByPattern)
            {
                if (string.IsNullOrEmpty(textPattern))
                {
                    this.areFieldsValid = false;
                    return;
                }
            }

            // Checked in every mode, since each split path builds its output path from this name.
            if (string.IsNullOrEmpty(saveFileName))
            {
                this.areFieldsValid = false;
                return;
            }

            this.areFieldsValid = true;
        }

        public string Error
        {
            // There is no object-level error; all messages come per property from the indexer.
            get { return null; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised with the property names as plain strings, so the names in each setter must match
        /// the bound property names.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Each getter builds a new Prism DelegateCommand every time it is read, and FuncToEvaluate
        /// returns true, so the commands never disable their buttons.
        /// </summary>
        public ICommand browseButtonClicked => new Prism.Commands.DelegateCommand<object>(this.browseForPDF, this.FuncToEvaluate);

        public ICommand splitButtonClicked => new Prism.Commands.DelegateCommand<object>(this.splitPDF, this.FuncToEvaluate);

        public ICommand saveButtonClicked => new Prism.Commands.DelegateCommand<object>(this.browseSaveLocation, this.FuncToEvaluate);

        public ICommand testButtonClicked => new Prism.Commands.DelegateCommand<object>(this.getCordinates, this.FuncToEvaluate);

        public ICommand learnMoreButtonClicked => new Prism.Commands.DelegateCommand<object>(this.learnMore, this.FuncToEvaluate);

        /// <summary>
        /// Opens a help web page through the shell with Process.Start.
        /// </summary>
        private async void learnMore(object context)
        {
            try
            {
                Process.Start("https://pdftools.example/blog/2020/10/12/how-to-split-pdf-by-finding-text-pattern");
            }
            catch
            { 
                //Throw no error. Throwing an error here gives a bad impression
            }
        }

        /// <summary>
        /// Shows the PDF viewer and, if the user confirms, stores the picked area, sets the
        /// selection-name flag and shows the bounds as text. It writes the flag's backing field
        /// directly, so no template is added to saveFileName and no change event is raised for that
        /// flag.
        /// </summary>
        private async void getCordinates(object context)
        {
            try
            {
                Viewer.PDFViewer viewer;
                viewer = new Viewer.PDFViewer();

                // The viewer dialog runs inside Task.Run and is awaited, so the result is handled
                // back in this method once the dialog closes.
                var res = await Task.Run(() => viewer.GetDocumentSelectionArea(this._fileToSplit));

                if (res == System.Windows.Forms.DialogResult.OK)
                {
                    this.selectedCordinates = viewer.SelectedCordinates;
                    this._useSelectionAsFileName = true;
                    this.selectionButtonCaption = "RESET";
                    // Away-from-zero rounding to two places turns a value of 12.3456 into 12.35.
                    this.selectionPosition = Math.Round(selectedCordinates.minX, 2, MidpointRounding.AwayFromZero) + "," + Math.Round(selectedCordinates.minY, 2, MidpointRounding.AwayFromZero) + ",";
                    this.selectionPosition += Math.Round(selectedCordinates.maxX, 2, MidpointRounding.AwayFromZero) + "," + Math.Round(selectedCordinates.maxY, 2, MidpointRounding.AwayFromZero);

                    // Checks again so that the new area can make areFieldsValid true.
                    this.validateAllFields();
                }
            }
            catch (Exception x)
            {
                // Any failure in the viewer is shown as the full exception text in a WinForms
                // message box.
                System.Windows.Forms.MessageBox.Show(x.ToString());
            }
        }


        private void browseSaveLocation(object context)
        {
            // Whatever browseForFolder returns replaces the save folder.
            this.saveFolderLocation = Utility.browseForFolder("Select the folder to save the split results into");
        }

        /// <summary>
        /// Runs one split in the current mode. The steps are: preprocess the file and keep its
        /// password, set IsProcessing, build finalFile from the folder and name, then branch by
        /// mode; each branch ends with a failure or a success dialog on RootDialog.
        /// </summary>
        private async void splitPDF(object context)
        {
            var util = new PDFUtility(false); var asPDFFilePassword = "";
            // preprocessPDF fills asPDFFilePassword by ref; on false the method returns before
            // IsProcessing is set, with no dialog.
            if (!util.preprocessPDF(this.fileToSplit, ref asPDFFilePassword))
            {
                //error processing file
                return;
            }
            // The extraction calls below read pdfPassword, so keep the password preprocessPDF asked for.
            this.pdfPassword = asPDFFilePassword;

            IsProcessing = true;

            // Example: folder Out and name Report give Out\Report, which each mode uses as its
            // base output path.
            var finalFile = Path.Combine(this.saveFolderLocation, this.saveFileName);
            // Only the pattern and nth-page branches assign this; in page-range mode it stays
            // true, and the results of extractPages are not read.
            var splitSucceeded = true;

            if (this.splitByPageRange)
            {
                if (this.pageRanges != "")
                {
                    // Each range starts its own extraction, and splitPDF waits for all of them
                    // before carrying on past the loop.
                    try
                    {
                    await Task.WhenAll(this.pageRanges.Split(',').Select(async range =>
                    {
                        // Example: finalFile Out\Report and range 2-5 give Out\Report_2-5.pdf; any
                        // extension on the save name is dropped first.
                        var newFile = Path.Combine(Path.GetDirectoryName(finalFile), Path.GetFileNameWithoutExtension(finalFile) + "_" + range + ".pdf");

                        if (range.Contains("-"))
                        {
                            //this is a range
                            int startPage, endPage;
                            // A part that fails to parse returns from this range's lambda only, so
                            // that entry is skipped and the other ranges go on.
                            if (!int.TryParse(range.Split('-')[0], out startPage))
                                return;

                            // Only the first two parts are used, so for 2-5-7 the 7 is ignored.
                            if (!int.TryParse(range.Split('-')[1], out endPage))
                                return;

                            var utility = new PDFUtility(false);

                            await Task.Run(() =>
                            {
                                if(this.fileToSplit.Contains("*") || this.fileToSplit.Contains("?"))
                                {
                                    // In the trial edition, a wildcard path shows the upgrade
                                    // prompt and yields false; because each range runs this check,
                                    // several ranges can show the prompt more than once.
                                    if (App.gApplicationEdition == LICENSE_TYPE_ENUM.TRIAL)
                                    {
                                        Utility.showTrialMessageBox("You cannot use wild cards in the FREE Edition of BrideZo", "Would you like to upgrade to the FULL version of BrideZo?");
                                        return false;
                                    }

                                    var directory = Path.GetDirectoryName(this.fileToSplit);

                                    var result = false;
                                    // The file-name part of the path is the search pattern. Every
                                    // match writes to newFile with its own name appended, and result
                                    // holds only the last call's value.
                                    var files = Directory.GetFiles(directory, Path.GetFileName(this.fileToSplit));

                                    foreach(var file in files)
                                    {
                                        result = utility.extractPages(file, getBatchOutputFile(newFile, file), startPage, endPage, this.pdfPassword);
                                    }

                                    return result;
                                }
                                else
                                {
                                    return utility.extractPages(this.fileToSplit, newFile, startPage, endPage, this.pdfPassword);
                                }
                            });
                        }
                        else
                        {
                            //this is a page
                            int page;
                            // A single page is extracted as a span from that page to itself; an
                            // entry that is not a number is skipped.
                            if (int.TryParse(range, out page))
                            {
                                var utility = new PDFUtility(false);

                                await Task.Run(() =>
                                {
                                    // The same wildcard handling as in the span case above.
                                    if (this.fileToSplit.Contains("*") || this.fileToSplit.Contains("?"))
                                    {
                                        if (App.gApplicationEdition == LICENSE_TYPE_ENUM.TRIAL)
                                        {
                                            Utility.showTrialMessageBox("You cannot use wild cards in the FREE Edition of BrideZo", "Would you like to upgrade to the FULL version of BrideZo?");
                                            return false;
                                        }

                                        var directory = Path.GetDirectoryName(this.fileToSplit);

                                        var result = false;
                                        var files = Directory.GetFiles(directory, Path.GetFileName(this.fileToSplit));

                                        foreach (var file in files)
                                        {
                                            result = utility.extractPages(file, getBatchOutputFile(newFile, file), page, page, this.pdfPassword);
                                        }

                                        return result;
                                    }
                                    else
                                    {
                                        return utility.extractPages(this.fileToSplit, newFile, page, page, this.pdfPassword);
                                    }
                                });
                            }
                        }
                    }));
                    }
                    catch (Exception x)
                    {
                        // An exception from any range ends the whole split: the processing flag is
                        // cleared and the full exception text is shown.
                        IsProcessing = false;
                        System.Windows.Forms.MessageBox.Show(x.ToString());
                        return;
                    }
                }
            }
            else if (this.splitByPattern) //search for pattern and organize the pdf into groups using that pattern
            {
                // With no area picked, pattern mode stops before any work. Otherwise it counts as
                // succeeded when SplitPDFByTextPositionAndPattern returns a non-empty collection,
                // with case-sensitive matching.
                if ((this.selectedCordinates.maxX == 0 && this.selectedCordinates.maxY == 0) &&
                    (this.selectedCordinates.minX == 0 && this.selectedCordinates.minY == 0))
                {
                    await MaterialDesignThemes.Wpf.DialogHost.Show(new SampleMessageDialog
                    {
                        Message = { Text = "Specify PDF area to search" }
                    }, "RootDialog");

                    IsProcessing = false;

                    return;
                }

                //extract pages based on pattern
                splitSucceeded = (await Task.Run(() => util.SplitPDFByTextPositionAndPattern(this.fileToSplit, finalFile, this.selectedCordinates, 
                                                            this.textPattern, matchCase:true, this.useSelectionAsFileName))).Count > 0;
            }
            else
            {
                //extract every nth page per PDF
                //check if the nth page selection is a valid option
                int intValue = 1;
                // nth-page mode needs selectedNthPage to parse; if it doesn't, the method returns
                // without a dialog.
                if (!int.TryParse(this.selectedNthPage, out intValue))
                {
                    IsProcessing = false;
                    return;
                }


                // The area is required only when the outputs are named from the selection.
                if (this.useSelectionAsFileName & ((this.selectedCordinates.maxX == 0 & this.selectedCordinates.maxY == 0) &
                                                   (this.selectedCordinates.minX == 0 & this.selectedCordinates.minY == 0) ))
                {
                    await MaterialDesignThemes.Wpf.DialogHost.Show(new SampleMessageDialog
                    {
                        Message = { Text = "Specify PDF area to select text from" }
                    }, "RootDialog");

                    IsProcessing = false;

                    return;
                }

                // Only Item1 of the tuple returned by extractEveryNthPage decides success.
                splitSucceeded = await Task.Run(() =>
                {
                    var actionFileName = "";
                    if (this.useSelectionAsFileName)
                    {
                        // When the selection names the files, the save name without its extension
                        // is passed as actionFileName; otherwise it is passed empty.
                        actionFileName = Path.GetFileNameWithoutExtension(finalFile);
                    }

                    return util.extractEveryNthPage(intValue, this.fileToSplit, finalFile, _totalPages, 
                        this.useSelectionAsFileName, this.selectedCordinates, actionFileName, this.pdfPassword).Item1;
                });
            }

            // Reached when the pattern split returned no items or the nth-page split reported
            // false.
            if (!splitSucceeded)
            {
                await MaterialDesignThemes.Wpf.DialogHost.Show(new SampleMessageDialog
                {
                    Message = { Text = "The PDF file could not be split" }
                }, "RootDialog");

                IsProcessing = false;

                return;
            }

            await MaterialDesignThemes.Wpf.DialogHost.Show(new SampleMessageDialog
            {
                Message = { Text = "PDF file split and saved successfully!" }
            }, "RootDialog");

            IsProcessing = false;
        }

        /// <summary>
        /// Opens a single-file picker; cancelling leaves fileToSplit unchanged.
        /// </summary>
        private void browseForPDF(object context)
        {
            Microsoft.Win32.OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "Select PDF File to Split";
            dialog.Multiselect = false;
            dialog.Filter = "PDF Files |*.pdf|All Files|*.*";

            var result = dialog.ShowDialog();
            if(result == true)
            {
                // Assigning through the property reads the page count with the current password.
                this.fileToSplit = dialog.FileName;
            }
        }

        private bool FuncToEvaluate(object context) => true;

        /// <summary>
        /// Builds the output name for one wildcard match. Example: newFile Out\Report_2-5.pdf and
        /// source In\a.pdf give Out\Report_2-5_a.pdf, so each matched file gets its own output.
        /// </summary>
        private static string getBatchOutputFile(string newFile, string sourceFile)
        {
            return Path.Combine(Path.GetDirectoryName(newFile), Path.GetFileNameWithoutExtension(newFile) + "_" + Path.GetFileNameWithoutExtension(sourceFile) + ".pdf");
        }


    }
}
