/*
 * Backs a WPF redaction screen. It holds the chosen PDF path or wildcard pattern, the search
 * strings, the page ranges and the regex flag, and raises PropertyChanged so bindings refresh. The
 * IDataErrorInfo indexer reports a message for each field and then calls validateAll, which
 * recomputes AreFieldsValid across all inputs. The process command runs FindReplaceRedactInPDF on
 * a worker thread, once for a single file or in parallel over every file matching a wildcard, and
 * shows a dialog on success. IsProcessing and AreFieldsValid are held for the whole run and
 * restored at its end.
 */
using Aspose.Pdf; // This is included in the nuget package called Aspose.PDF                                   
using Aspose.Pdf.Devices;
using Aspose.Pdf.Text;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Input;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MaterialDesignThemes.Wpf;
using MaterialDesignColors.WpfExample.Domain;
using System.ComponentModel;

namespace BrideZo

{
    /// <summary>
    /// WPF validation bindings call the IDataErrorInfo indexer with each bound property name, so
    /// the names matched there must equal the property names exactly.
    /// </summary>
    public class PDFRedactViewModel : INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Holds either a single PDF path or a pattern containing * or ?; it stays empty until a
        /// file is chosen, which keeps validation failing.
        /// </summary>
        string _selectedFile = "";
        string _pageRanges = "";
        /// <summary>
        /// Upper page bound used by page-range validation and passed to the redaction call; it is
        /// replaced by the page count read whenever SelectedFile changes.
        /// </summary>
        int _totalPages = 99999;
        bool _useRegex = false;
        bool _IsProcessing = false;       
        bool _areFieldsValid = false;
        string _caption;
        bool _IsSelectionPossible = false;

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        /// <summary>
        /// Set only by the SelectedFile setter, not by validation.
        /// </summary>
        public bool IsSelectionPossible
        {
            get
            {
                return _IsSelectionPossible;
            }
            set
            {
                // Returning early on an equal value means no PropertyChanged is raised when
                // nothing changed; the other setters below follow the same pattern.
                if (value == _IsSelectionPossible)
                    return;

                _IsSelectionPossible = value;
                OnPropertyChanged("IsSelectionPossible");
            }
        }

        /// <summary>
        /// The list is compared by reference, so adding items to the existing list raises no
        /// PropertyChanged; validateAll looks only at its Count.
        /// </summary>
        public List<string> SearchStrings
        {
            get
            {
                return _searchStrings;
            }
            set
            {
                if (_searchStrings == value)
                    return;

                _searchStrings = value;
                OnPropertyChanged("SearchStrings");
            }
        }

        public bool AreFieldsValid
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
                OnPropertyChanged("AreFieldsValid");
            }
        }

        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                if (_caption == value)
                    return;

                _caption = value;
                OnPropertyChanged("Caption");
            }
        }

        public string SelectedFile
        {
            get
            {
                return _selectedFile;
            }
            set
            {
                if (_selectedFile == value)
                    return;

                _selectedFile = value;

                // Reads the page count with an empty password each time the path changes, so later
                // page-range checks use the new file's bounds.
                _totalPages = PDFUtility.getTotalPagesFromPDF(_selectedFile, "");

                // Only a non-empty path without '*' enables selection.
                if (!string.IsNullOrEmpty(_selectedFile) && !_selectedFile.Contains("*"))
                {
                    IsSelectionPossible = true;
                }
                else
                {
                    IsSelectionPossible = false;
                }

                OnPropertyChanged("SelectedFile");
            }
        }

        public string PageRanges
        {
            get
            {
                return _pageRanges;
            }
            set
            {
                if (_pageRanges == value)
                    return;

                _pageRanges = value;
                OnPropertyChanged("PageRanges");
            }
        }

        public bool IsProcessing
        {
            get
            {
                return _IsProcessing;
            }
            set
            {
                if (_IsProcessing == value)
                    return;

                _IsProcessing = value;
                OnPropertyChanged("IsProcessing");
            }
        }

        public bool UseRegex
        {
            get
            {
                return _useRegex;
            }
            set
            {
                if (_useRegex == value)
                    return;

                _useRegex = value;
                OnPropertyChanged("UseRegex");
            }
        }

        #endregion Properties

        #region Functions

        /// <summary>
        /// Fill color passed to every redaction call; it is a public field rather than a property,
        /// so it raises no change notification.
        /// </summary>
        public Aspose.Pdf.Color RedactionColor = Aspose.Pdf.Color.Black;
        List<string> _searchStrings = new List<string>();

       
        /// <summary>
        /// Get-only auto-property that is never assigned, so it always returns null; field messages
        /// come only from the indexer.
        /// </summary>
        public string Error
        {
            get; 
        }

        /// <summary>
        /// Returns the error text for one bound property, where an empty string means valid. For
        /// example, a PageRanges value that Utility.isPageRangeValid rejects against _totalPages
        /// yields the range message.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                String message = String.Empty;

                switch (columnName)
                {
                    case "SelectedFile":
                        // Wildcard patterns skip the File.Exists test because they stand for many
                        // files; a plain path must exist on disk.
                        if (String.IsNullOrEmpty(SelectedFile) || 
                            (!SelectedFile.Contains("*") && !SelectedFile.Contains("?") && !File.Exists(SelectedFile)))
                        {
                            AreFieldsValid = false;
                            message = "Please select the file to modify";
                        }
                            break;

                    case "PageRanges":
                        // An empty range skips the range check entirely.
                        if (!string.IsNullOrEmpty(PageRanges))
                        {
                            if (!Utility.isPageRangeValid(PageRanges, _totalPages))
                            {
                                AreFieldsValid = false;
                                message = "Please specify a valid page range";
                            }
                        }
                        break;                                              
                }

                // validateAll runs after every query and repeats the same checks plus the
                // search-string count, so AreFieldsValid ends up describing the whole form, not
                // just this field.
                validateAll();

                return message;
            }
        }
        /// <summary>
        /// Checks the file, then the search strings, then the page range, and stops at the first
        /// failure; AreFieldsValid becomes true only when all three pass.
        /// </summary>
        public void validateAll()
        {
              if (String.IsNullOrEmpty(SelectedFile) ||
                    (!SelectedFile.Contains("*") && !SelectedFile.Contains("?") && !File.Exists(SelectedFile)))
            {
                AreFieldsValid = false;
                return;
            }

            // At least one search string is required; the indexer has no case for SearchStrings,
            // so this is the only place the count is checked.
            if (SearchStrings.Count == 0)
            {
                AreFieldsValid = false;
                return;
            }

            if (!string.IsNullOrEmpty(PageRanges))
            {
                if (!Utility.isPageRangeValid(PageRanges, _totalPages))
                {
                    AreFieldsValid = false;
                    return;
                }
            }

            AreFieldsValid = true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Always returns true, so every command built from it can always execute.
        /// </summary>
        private bool FuncToEvaluate(object context)
        {
            return true;
        }

        /// <summary>
        /// Each get builds a new DelegateCommand; the command holds no state of its own.
        /// </summary>
        public ICommand browseButtonClicked
        {
            get { return new DelegateCommand<object>(browsePDF, this.FuncToEvaluate); }
        }

        public ICommand processButtonClicked
        {
            get { return new DelegateCommand<object>(FindAndReplaceTextInPDF, this.FuncToEvaluate); }
        }

        /// <summary>
        /// An empty result from the file dialog leaves the current selection unchanged.
        /// </summary>
        void browsePDF(object context)
        {
            string selectedPDF = Utility.browseToOpenPDFFile("Select PDF File", false, "PDF Files |*.pdf|All Files|*.*", false);

            if (!string.IsNullOrEmpty(selectedPDF))
            {
                SelectedFile = selectedPDF;
            }
        }

        /// <summary>
        /// async void because it is a command handler; exceptions from the worker are caught
        /// locally, so a failed run simply skips the result dialog.
        /// </summary>
        private async void FindAndReplaceTextInPDF(object context)
        {
            // Both flags stay in this state until the end, including while the result dialog is
            // open, because the final resets run only after DialogHost.Show returns.
            IsProcessing = true;
            AreFieldsValid = false;

            // One PDFUtility instance is shared by all the parallel workers below.
            PDFUtility util = new PDFUtility(false);

            bool processedOk = false;

            int totalInstances = 0;

            // Check if this is a multi-select operation
            if (SelectedFile.Contains("*") || SelectedFile.Contains("?"))
            {
                // Check if this situation is allowed
                if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
                {
                    // The trial edition refuses wildcard runs. It restores both flags here because
                    // returning early skips the reset at the end.
                    Utility.showTrialMessageBox("You cannot use wild cards in the FREE Edition of BrideZo", "Would you like to upgrade to the FULL version of BrideZo?");
                    AreFieldsValid = true;
                    IsProcessing = false;
                    return;
                }

                // Get all files which are specified by the wild cards
                try
                {
                // Example: reports\*.pdf gives the folder reports and the pattern *.pdf for
                // Directory.GetFiles.
                string folder = Path.GetDirectoryName(SelectedFile);

                processedOk = await Task.Run(() =>
                {
                    bool success = true;

                    string[] fileArray = Directory.GetFiles(folder, Path.GetFileName(SelectedFile));

                    ParallelOptions po = new ParallelOptions();
                    // At most ten files are redacted at once.
                    po.MaxDegreeOfParallelism = 10;

                Parallel.ForEach(fileArray, po, file =>
                {
                    // Each file gets its own output name, derived by the utility from that input
                    // path.
                    string Output = Utility.GetNewFileNameFromExisting(file, "redacted", "");

                    int instances;
                    // These positional arguments must stay in this order, matching the single-file
                    // call below; instances receives this file's match count.
                    bool fileOk = util.FindReplaceRedactInPDF(file, ref Output, SearchStrings,
                                                          "",
                                                          UseRegex,
                                                          true,
                                                          RedactionColor,
                                                          _totalPages,
                                                          out instances,
                                                          PageRanges,
                                                          false,
                                                          false
                                                          );

                    // success and totalInstances are shared by all iterations, and locking on
                    // fileArray serializes their updates so no count is lost. Example: files with
                    // 3 and 5 matches leave totalInstances at 8.
                    lock (fileArray)
                    {
                        if (!fileOk)
                            success = false;
                        totalInstances += instances;
                    }
                });

                    // False if any single file failed; the remaining files are still processed.
                    return success;
                });
                }
                catch (Exception)
                {
                    // Any exception, such as Directory.GetFiles finding no folder, counts as a
                    // failed run and shows no dialog.
                    processedOk = false;
                }
            }
            else
            {
                // The output name is computed on the UI thread and passed by ref, so the callee
                // may replace it.
                string Output = Utility.GetNewFileNameFromExisting(SelectedFile, "redacted", "");

                try
                {
                processedOk = await Task.Run(() =>
                {
                    // totalInstances is written through the out parameter and read after the await
                    // to build the message.
                    return util.FindReplaceRedactInPDF(SelectedFile, ref Output, SearchStrings,
                                                       "",
                                                       UseRegex,
                                                       true,
                                                       RedactionColor,
                                                       _totalPages,
                                                       out totalInstances,
                                                       PageRanges,
                                                       false,
                                                       false
                                                       );
                });
                }
                catch (Exception)
                {
                    processedOk = false;
                }
            }

            // Only success displays a dialog; a failure shows nothing.
            if (processedOk)
            {
                string message = $"{totalInstances} instances found and redacted!";

                // For wildcard runs the summed count is replaced by a generic message.
                if(SelectedFile.Contains("*") | SelectedFile.Contains("?"))
                {
                    message = $"PDF files processed successfully";
                }
                                
                // Awaits until the dialog hosted under the RootDialog identifier is closed.
                await DialogHost.Show(new SampleMessageDialog
                {
                    Message = { Text = message }
                }, "RootDialog");

            }

            // Reached on both success and failure, which re-enables the form.
            AreFieldsValid = true;
            IsProcessing = false;
        }
        #endregion Functions
    }
}
