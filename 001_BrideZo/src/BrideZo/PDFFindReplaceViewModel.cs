/*
 * A view model for a PDF find-and-replace form. It holds a target file or wildcard pattern, the
 * find/replace pairs, the page ranges, the font and style flags and the output folder, and it
 * raises PropertyChanged for each setter that changes a value. Validation goes through
 * IDataErrorInfo, and each lookup also recomputes AreFieldsValid. Prism commands open the font
 * dialog and the file and folder pickers, or start processing. A single file is processed on a
 * background task. A wildcard pattern is expanded in its folder and run either in parallel
 * in-process or through CommandLineController, and any failures are written to a temporary log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing;
using MaterialDesignThemes.Wpf;
using BrideZo.CommandLineInterface;
using RestSharp.Extensions;
using System.Threading;
using static iTextSharp.text.pdf.PdfDictionary;
using iTextSharp.text;

namespace BrideZo
{
    public class PDFFindReplaceViewModel: System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Pairs passed unchanged to every processing call. Changing this dictionary raises no
        /// notification, so AreFieldsValid only reflects it when validateAll runs again.
        /// </summary>
        public Dictionary<string, string> FindReplaceDict { get; set; }

        public PDFFindReplaceViewModel()
        {
            FindReplaceDict = new Dictionary<string, string>();

        }

        string _selectedFile = "";

        /// <summary>
        /// Stays at 99999 until a file is chosen. It is the upper bound for page-range validation,
        /// and in a wildcard run this one value is passed for every file.
        /// </summary>
        int _totalPages = 99999;

        /// <summary>
        /// Computed from SelectedFile, which is why the SelectedFile setter raises this property's
        /// notification itself.
        /// </summary>
        public bool enableSeparateProcs
        {
            get { return SelectedFile.Contains("*") | SelectedFile.Contains("?"); }
        }


        bool _ModifyFont;

        public bool ModifyFont
        {
            get { return _ModifyFont; }
            set
            {
                if (value == _ModifyFont)
                    return;
                _ModifyFont = value;
                OnPropertyChanged("ModifyFont");
            }
        }

        bool _areFieldsValid;
        public bool AreFieldsValid
        {
            get { return _areFieldsValid; }
            set
            {
                if (_areFieldsValid == value)
                    return;
                _areFieldsValid = value;
                OnPropertyChanged("AreFieldsValid");
            }
        }

        string _outputFolder = "";
        public string OutputFolder
        {
            get { return _outputFolder; }
            set
            {
                if (value == _outputFolder)
                    return;
                _outputFolder = value;
                OnPropertyChanged("OutputFolder");
            }
        }

        /// <summary>
        /// A value type. loadFontSelector can assign its members in place only because FontDef is a
        /// field and not a property.
        /// </summary>
        public struct FindReplaceFontModel
        {
            public System.Drawing.Font Font { get; set; }
            public System.Drawing.Color Color { get; set; }
            public bool Italic { get; set; }
            public bool Bold { get; set; }
        }

        bool _useExternalProcess;
        public bool useExternalProcess
        {
            get { return _useExternalProcess; }
            set
            {
                if (_useExternalProcess == value)
                    return;
                _useExternalProcess = value;
                OnPropertyChanged("useExternalProcess");
            }
        }

        /// <summary>
        /// Font stays null until the font dialog is first accepted; loadFontSelector tests that
        /// null to decide whether to preload the dialog.
        /// </summary>
        FindReplaceFontModel FontDef;

        string _pageRanges;
        bool _strikeThrough;
        bool _underline;
        bool _useRegex;
        bool _IsProcessing;

        public string SelectedFile
        {
            get { return _selectedFile; }
            set
            {
                if (_selectedFile == value)
                    return;
                _selectedFile = value;
                // The page count is refreshed before the notifications are raised, so any
                // validation that runs in response checks ranges against the new file's count.
                this._totalPages = PDFUtility.getTotalPagesFromPDF(_selectedFile, "");
                OnPropertyChanged("SelectedFile");
                OnPropertyChanged("enableSeparateProcs");
            }
        }

        public string PageRanges
        {
            get { return _pageRanges; }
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
            get { return _IsProcessing; }
            set
            {
                if (_IsProcessing == value)
                    return;
                _IsProcessing = value;
                OnPropertyChanged("IsProcessing");
            }
        }

        public bool StrikeThrough
        {
            get { return _strikeThrough; }
            set
            {
                if (_strikeThrough == value)
                    return;
                _strikeThrough = value;
                OnPropertyChanged("StrikeThrough");
            }
        }

        public bool Underline
        {
            get { return _underline; }
            set
            {
                if (_underline == value)
                    return;
                _underline = value;
                OnPropertyChanged("Underline");
            }
        }

        public bool UseRegex
        {
            get { return _useRegex; }
            set
            {
                if (_useRegex == value)
                    return;
                _useRegex = value;
                OnPropertyChanged("UseRegex");
            }
        }

        /// <summary>
        /// Never assigned in the class, so it is always null and errors are reported only per
        /// property.
        /// </summary>
        public string Error { get; }

        /// <summary>
        /// Returns a message for SelectedFile or PageRanges, and an empty string for any other
        /// name. The switch may set AreFieldsValid to false, but validateAll then overwrites it
        /// from all rules. For example, "C:\docs\*.pdf" passes the file check because a pattern
        /// skips the existence test.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string errMessage = string.Empty;
                switch (columnName)
                {
                    case nameof(SelectedFile):
                        if (string.IsNullOrEmpty(SelectedFile) || (!SelectedFile.Contains("*") && !SelectedFile.Contains("?") && !System.IO.File.Exists(SelectedFile)))
                        {
                            AreFieldsValid = false;
                            errMessage = "Please select the file to modify";
                        }
                        break;
                    case nameof(PageRanges):
                        // An empty range is not treated as an error; only a non-empty one is
                        // checked against _totalPages.
                        if (!string.IsNullOrEmpty(PageRanges) && !Utility.isPageRangeValid(this.PageRanges, this._totalPages))
                        {
                            AreFieldsValid = false;
                            errMessage = "Please specify a valid page range";
                        }
                        break;
                }
                validateAll();
                return errMessage;
            }
        }

        /// <summary>
        /// Checks in order: a usable file or pattern, at least one pair, then a valid non-empty
        /// range. The first failure sets false and stops.
        /// </summary>
        public void validateAll()
        {
            if (string.IsNullOrEmpty(SelectedFile) || (!SelectedFile.Contains("*") && !SelectedFile.Contains("?") && !System.IO.File.Exists(SelectedFile)))
            {
                AreFieldsValid = false;
                return;
            }
            if(this.FindReplaceDict.Count == 0)
            {
                AreFieldsValid = false;
                return;
            }
            if (!string.IsNullOrEmpty(PageRanges) && !Utility.isPageRangeValid(this.PageRanges, this._totalPages))
            {
                AreFieldsValid = false;
                return;
            }
            AreFieldsValid = true;       
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Every command's can-execute check returns true.
        /// </summary>
        private bool FuncToEvaluate(object context)
        {
            return true;
        }

        /// <summary>
        /// Each read of this property builds a new DelegateCommand, as do the other command
        /// properties.
        /// </summary>
        public System.Windows.Input.ICommand modifyFontButtonClicked
        {
            get
            {
                return new Prism.Commands.DelegateCommand<object>(this.loadFontSelector, this.FuncToEvaluate);
            }
        }

        public System.Windows.Input.ICommand browseButtonClicked
        {
            get
            {
                return new Prism.Commands.DelegateCommand<object>(this.browsePDF, this.FuncToEvaluate);
            }
        }

        public ICommand processButtonClicked
        {
            get
            {
                return new Prism.Commands.DelegateCommand<object>(this.FindAndReplaceTextInPDF, this.FuncToEvaluate);
            }
        }

        public ICommand browseFolderClicked
        {
            get
            {
                return new Prism.Commands.DelegateCommand<object>(this.browseForFolder, this.FuncToEvaluate);
            }
        }

        /// <summary>
        /// Limits sizes to the 8–96 range and shows the color and effects options. Accepting copies
        /// the font, color, italic and bold into FontDef, and strikeout and underline into their
        /// bound properties. Cancelling changes nothing.
        /// </summary>
        private void loadFontSelector(object context)
        {
            FontDialog dialog = new FontDialog();
            dialog.MaxSize = 96;
            dialog.MinSize = 8;
            dialog.ShowColor = true;
            dialog.ShowEffects = true;

            if (FontDef.Font != null)
            {
                dialog.Font = FontDef.Font;
                dialog.Color = FontDef.Color;
            }
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.FontDef.Font = dialog.Font;
                this.FontDef.Color = dialog.Color;
                if (dialog.Font.Italic)
                {
                    this.FontDef.Italic = true;
                }
                else
                {
                    this.FontDef.Italic = false;
                }
                if (dialog.Font.Bold)
                {
                    this.FontDef.Bold = true;
                }
                else
                {
                    this.FontDef.Bold = false;
                }
                if(dialog.Font.Strikeout)
                {
                    StrikeThrough = true;
                }
                else
                {
                    StrikeThrough = false;
                }
                if (dialog.Font.Underline)
                {
                    Underline = true;
                }else
                {
                    Underline = false;
                }
            }
        }

        private void browseForFolder(object context)
        {
            string folder = Utility.browseForFolder("Please select the folder to watch");
            // A cancelled or empty selection keeps the previous folder.
            if(!string.IsNullOrEmpty(folder))
            {
                OutputFolder = folder;
            }
        }

        private void browsePDF(object context)
        {
            string PDFPath = Utility.browseToOpenPDFFile("Select PDF File", false, "PDF Files |*.pdf|All Files|*.*", false);
            // A cancelled pick leaves SelectedFile as it was, so no page recount happens.
            if (!string.IsNullOrEmpty(PDFPath))
            {
                SelectedFile = PDFPath;
            }
        }

        /// <summary>
        /// Writes one "path : message" line per failed file to a temporary file named with the
        /// current HHmmss time, then opens it through the shell. A failure to open is ignored, and
        /// the file is left in place.
        /// </summary>
        private void ShowErrorMessage(Dictionary<string, CommandLineController.ResultModel> errors)
        {
            System.Windows.MessageBox.Show("Some files failed to get processed\r\n\r\nA log file of these files and respective errors will now be opened in your text editor", "BRIDEZO", MessageBoxButton.OK, MessageBoxImage.Warning);

            List<string> lines = new List<string>();

            foreach (var error in errors)
            {
                lines.Add(error.Key + " : " + error.Value.ErrorMessage);
            }
            string logPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "FindReplaceResult_" + DateTime.Now.ToString("HHmmss") + ".txt");
            System.IO.File.WriteAllLines(logPath, lines.ToArray());
            try
            {
                Process.Start(logPath);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// async void handler behind processButtonClicked. It clears AreFieldsValid and sets
        /// IsProcessing for the run, and resets both on each path that returns or reaches the end.
        /// </summary>
        private async void FindAndReplaceTextInPDF(object context)
        {
            IsProcessing = true;
            AreFieldsValid = false;

            PDFUtility util = new PDFUtility(false);

            bool ok = false;
            int totalInstances = 0;
            if (SelectedFile.Contains("*") || SelectedFile.Contains("?"))
            {
                // The trial edition refuses patterns and restores both flags before returning, so
                // nothing is processed.
                if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
                {
                    Utility.showTrialMessageBox("You cannot use wild cards in the FREE Edition of BrideZo", "Would you like to upgrade to the FULL version of BrideZo?");
                    AreFieldsValid = true;
                    IsProcessing = false;
                    return;
                }
                string FolderPath = System.IO.Path.GetDirectoryName(SelectedFile);
                // The directory part of the pattern is the folder to search and the file-name part
                // is the search pattern: "C:\docs\*.pdf" searches "C:\docs" for "*.pdf". A missing
                // folder yields no files.
                var files = Directory.Exists(FolderPath) ? Directory.GetFiles(FolderPath, System.IO.Path.GetFileName(SelectedFile)) : new string[0];

                int totalErrors=0;
                if (!_useExternalProcess)
                {
                    ok = await Task.Run(() =>
                    {
                        bool processedOk = true;
                        // At most 10 files are processed at once.
                        ParallelOptions olpts = new ParallelOptions() { MaxDegreeOfParallelism = 10 };

                        Dictionary<string, CommandLineController.ResultModel> errors = new Dictionary<string, CommandLineController.ResultModel>();

                        // Iterations run concurrently and share util and the captured
                        // totalInstances and processedOk. Only errors is guarded with a lock, and
                        // it is keyed by file path.
                        Parallel.ForEach(files, olpts, file =>
                        {
                            try
                            {
                                // Each output name is derived from its input, "processed" and
                                // OutputFolder.
                                string newFilePath = Utility.GetNewFileNameFromExisting(file, "processed",OutputFolder);
                                // The final argument is true here and false in the single-file
                                // call.
                                processedOk = util.AdvancedFindReplaceRedactInPDF(file, ref newFilePath, FindReplaceDict,UseRegex, this._totalPages,out totalInstances,ModifyFont,FontDef,this.PageRanges,StrikeThrough,Underline,true);
                            }
                            catch (Exception ex)
                            {
                                processedOk = false;
                                lock (errors)
                                {
                                    errors.Add(file, new CommandLineController.ResultModel() { ErrorMessage = ex.Message, Success = false });
                                }
                            }

                        });
                        // The error count is kept so the usage update below can subtract failed
                        // files.
                        if (errors.Count > 0)
                        {
                            totalErrors = errors.Count;
                            this.ShowErrorMessage(errors);
                        }
                        return processedOk;
                    });
                }
                else
                {
                    // The external branch blocks on a background task, then reads
                    // cli.errorCollection; ok becomes true only when that collection is empty.
                    CommandLineController cli = new CommandLineController();
                    await Task.Run(()=>
                    {
                        cli.invokeExternalProcess(files, FindReplaceDict,PageRanges, StrikeThrough,Underline,OutputFolder);
                    });
                    if(cli.errorCollection.Count()>0)
                    {
                        totalErrors = cli.errorCollection.Count;
                        ShowErrorMessage(cli.errorCollection);
                    }else
                    {
                        ok = true;
                    }
                }
                // Reports the files that did not fail, e.g. 12 matches with 2 errors reports 10.
                // It runs on its own thread, which is not awaited, and runs in wildcard mode
                // whether or not ok is set.
                Thread t = new Thread(()=> {
                    BusinessEditionController.UpdateUsageCount(files.Length - totalErrors);
                });
                t.Start();
            }else
            {
                // The output path is computed before the task and passed by ref, so the called
                // method can change it.
                string Output = Utility.GetNewFileNameFromExisting(SelectedFile,"processed",OutputFolder);
                ok = await Task.Run(() =>
                {
                    return util.AdvancedFindReplaceRedactInPDF(this.SelectedFile, ref Output, this.FindReplaceDict, this.UseRegex, this._totalPages,out totalInstances,ModifyFont,FontDef,this.PageRanges,StrikeThrough,Underline,false);
                });
            }
            // A success dialog appears only when ok is true. A batch gets a generic message, and a
            // single file gets its replacement count, for example "3 instances found and
            // replaced!".
            if(ok)
            {
                String mText = "";
                if(SelectedFile.Contains("*") | SelectedFile.Contains("?"))
                {
                    mText = "PDF files processed successfully";
                }else
                {
                    mText = String.Format("{0} instances found and replaced!", totalInstances);
                }
                // Shown in the DialogHost registered as "RootDialog", and awaited before the flags
                // are reset.
                await MaterialDesignThemes.Wpf.DialogHost.Show(new MaterialDesignColors.WpfExample.Domain.SampleMessageDialog { Message = { Text = mText } }, "RootDialog");
            }
            AreFieldsValid = true;
            IsProcessing = false;
        }
    }
    
}
