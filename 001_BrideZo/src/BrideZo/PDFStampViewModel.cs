/*
 * Holds the state of a WPF watermark form and runs the stamping job. The user picks a PDF path
 * (wild cards allowed), a text caption or an image, overlay or underlay, alignment, an angle and a
 * font, each kept in a property that raises PropertyChanged so bound controls refresh.
 * IDataErrorInfo validation checks the field it is asked about, then rechecks all fields to keep
 * areFieldsValid current. The stamp command runs PDFUtility.addWaterMark on a worker thread for
 * one file or for every file a pattern matches, then shows a success dialog and clears
 * IsProcessing.
 */
using MaterialDesignColors.WpfExample.Domain;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using DialogResult = System.Windows.Forms.DialogResult;

namespace BrideZo
{
    public class PDFStampViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Constructors
        /// <summary>
        /// Fills the pick lists once. The loop yields 73 angles, 0 to 360 in steps of 5, so the
        /// default angle of 45 is one of them.
        /// </summary>
        public PDFStampViewModel()
        {
            angles = new List<int>();
            stampTypes = new List<string>() { "Overlay", "Underlay"};
            horizontalAlignments =  new List<string>() { "Left", "Center", "Right" };
            verticalAlignments = new List<string>() { "Top", "Middle", "Bottom" };


            for (int i=0; i<=360; i+=5)
            {
                angles.Add(i);
            }
        }
        #endregion

        #region Data members
        /// <summary>
        /// Text stamping is the starting mode, so the image flag starts false and the text flag
        /// starts true.
        /// </summary>
        private bool _IsImageStamp;
        private bool _IsTextStamp = true;
        /// <summary>
        /// Public fields with no change notice. Their values at click time go straight to the
        /// watermark call; they start as a null font and Color.Empty.
        /// </summary>
        public Font selectedFont;
        public Color selectedFontColor;
        private string _fileToStamp = "";
        /// <summary>
        /// The caption setter keeps exampleText equal to the caption, so both start with the same
        /// text.
        /// </summary>
        private string _caption = "TOP SECRET";
        private string _fontDetailsString = "";
        private string _imageFile = "";
        private string _stampType = "Overlay";
        private string _hAlignment = "Center";
        private string _vAlignment = "Middle";
        private int _selectedAngle = 45;
        private string _exampleText = "TOP SECRET";
        private bool _IsProcessing;
        /// <summary>
        /// Starts false and only the validation code sets it here, so it stays false until a
        /// binding first asks for errors.
        /// </summary>
        private bool _areFieldsValid = false;
        #endregion

        #region Properties

        /// <summary>
        /// Read-only lists built in the constructor and exposed for binding.
        /// </summary>
        public IList<int> angles { get; }
        public IList<string> stampTypes { get; }
        public IList<string> horizontalAlignments { get; }
        public IList<string> verticalAlignments { get; }


        /// <summary>
        /// True for the length of a stamping run. As in every setter here, an equal value returns
        /// early, so no duplicate notification is raised.
        /// </summary>
        public bool IsProcessing
        {
            get { return _IsProcessing; }
            set
            {
                if (_IsProcessing == value)
                {
                    return;
                }

                _IsProcessing = value;
                OnPropertyChanged("IsProcessing");
            }
        }

        /// <summary>
        /// Combined validity flag written by validateAll after every indexer call. The stamp
        /// command's CanExecute does not read it.
        /// </summary>
        public bool areFieldsValid
        {
            set
            {
                if (_areFieldsValid == value)
                {
                    return;
                }

                _areFieldsValid = value;
                OnPropertyChanged("areFieldsValid");
            }

            get
            {
                return _areFieldsValid;
            }
        }

        #region For Validations
        // this is the column name Error to notify if 
        // data is Valid or not.
        public string this[string columnName]
        {
            // WPF calls this with a bound property's name when that binding validates. A non-empty
            // string is the message to show and empty means the field is fine; names not in the
            // switch return empty.
            get
            {
                String result = string.Empty;
                switch (columnName)
                {

                    // A path containing * or ? passes without a disk check because it is a pattern
                    // expanded at stamp time. For example, C:\in\*.pdf passes, while C:\in\a.pdf
                    // passes only if that file exists.
                    case "fileToStamp":
                        if (!string.IsNullOrEmpty(this.fileToStamp) && (this.fileToStamp.Contains("*") || this.fileToStamp.Contains("?") || File.Exists(this.fileToStamp)))
                        {
                            // OK all is well
                        }
                        else
                        {
                            areFieldsValid = false;
                            result = "Please select the file to protect";
                        }

                        break;

                    case "imageFile":
                        // Checked only in image mode, so a missing image is no error for text
                        // stamps.
                        if (IsImageStamp && (string.IsNullOrEmpty(this.imageFile) || !File.Exists(this.imageFile)))
                        {
                            areFieldsValid = false;
                            result = "Please select an image file";
                        }

                        break;

                    case "caption":
                        // Checked only in text mode, so an empty caption is allowed for image
                        // stamps.
                        if (string.IsNullOrEmpty(this.caption) && IsTextStamp)
                        {
                            areFieldsValid = false;
                            result = "Please specify the Watermark caption";
                        }

                        break;
                }

                // Runs after the single-field check so areFieldsValid reflects all three fields,
                // not just the one asked about. A false set in a case above is set again here by
                // the same rule.
                validateAll();
                return result;
            }
        }

        /// <summary>
        /// Never assigned, so it stays null and no object-level error is reported.
        /// </summary>
        public string Error { get; }

        /// <summary>
        /// Applies the indexer's three rules in order and stops at the first failure. Only when all
        /// pass is areFieldsValid set to true.
        /// </summary>
        private void validateAll()
        {
            // The negation of the indexer's fileToStamp test: the path is empty, or it is neither
            // a pattern nor an existing file.
            if (string.IsNullOrEmpty(this.fileToStamp) || (!this.fileToStamp.Contains("*") && !this.fileToStamp.Contains("?") && !File.Exists(this.fileToStamp)))
            {
                areFieldsValid = false;
                return;
            }

            if (IsImageStamp && (string.IsNullOrEmpty(this.imageFile) || !File.Exists(this.imageFile)))
            {
                areFieldsValid = false;
                return;
            }

            if (string.IsNullOrEmpty(this.caption) && IsTextStamp)
            {
                areFieldsValid = false;
                return;
            }

            areFieldsValid = true;
        }
        #endregion

        #region Simple Properties
        public string exampleText
        {
            set
            {
                if (_exampleText == value)
                {
                    return;
                }

                _exampleText = value;
                OnPropertyChanged("exampleText");
            }

            get
            {
                return _exampleText;
            }
        }

        public int selectedAngle
        {
            set
            {
                if (_selectedAngle == value)
                {
                    return;
                }

                _selectedAngle = value;
                OnPropertyChanged("selectedAngle");
            }

            get
            {
                return _selectedAngle;
            }
        }

        public string hAlignment
        {
            set
            {
                if (_hAlignment == value)
                {
                    return;
                }

                _hAlignment = value;
                OnPropertyChanged("hAlignment");
            }

            get
            {
                return _hAlignment;
            }
        }

        public string vAlignment
        {
            set
            {
                if (_vAlignment == value)
                {
                    return;
                }

                _vAlignment = value;
                OnPropertyChanged("vAlignment");
            }

            get
            {
                return _vAlignment;
            }
        }

        /// <summary>
        /// Holds Overlay or Underlay, not text versus image; that choice lives in IsTextStamp and
        /// IsImageStamp, and addWaterMark passes both.
        /// </summary>
        public string stampType
        {
            set
            {
                if (_stampType == value)
                {
                    return;
                }

                _stampType = value;
                OnPropertyChanged("stampType");
            }

            get
            {
                return _stampType;
            }
        }

        public string imageFile
        {
            set
            {
                if (_imageFile == value)
                {
                    return;
                }

                _imageFile = value;
                OnPropertyChanged("imageFile");
            }

            get
            {
                return _imageFile;
            }
        }

        /// <summary>
        /// Also announces fontDetails, so anything bound under that name refreshes when this string
        /// changes.
        /// </summary>
        public string fontDetailsString
        {
            set
            {
                if (_fontDetailsString == value)
                {
                    return;
                }

                _fontDetailsString = value;
                OnPropertyChanged("fontDetailsString");
                OnPropertyChanged("fontDetails");
            }

            get
            {
                return _fontDetailsString;
            }
        }

        public string fileToStamp
        {
            set
            {
                if (_fileToStamp == value)
                {
                    return;
                }

                _fileToStamp = value;
                OnPropertyChanged("fileToStamp");
            }

            get
            {
                return _fileToStamp;
            }
        }

        public string caption
        {
            set
            {
                if (_caption == value)
                {
                    return;
                }

                _caption = value;
                // Copies the caption into exampleText, which raises its own change before
                // caption's change is raised.
                exampleText = value;
                OnPropertyChanged("caption");
            }

            get
            {
                return _caption;
            }
        }

        /// <summary>
        /// Returns Hidden rather than Collapsed, so the group keeps its layout space when switched
        /// off.
        /// </summary>
        public Visibility textGroupVisible
        {
            get
            {
                if (IsTextStamp)
                {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }
        }

        public Visibility imageGroupVisible
        {
            get
            {
                if (IsImageStamp)
                {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }
        }

        public bool IsTextStamp
        {
            set
            {
                if (_IsTextStamp == value)
                {
                    return;
                }

                _IsTextStamp = value;
                OnPropertyChanged("IsTextStamp");
                // Also announces the computed visibility, because that read-only property has no
                // setter to raise it.
                OnPropertyChanged("textGroupVisible");
            }

            get
            {
                return _IsTextStamp;
            }
        }

        public bool IsImageStamp
        {
            set
            {
                if (_IsImageStamp == value)
                {
                    return;
                }

                // Also announces imageGroupVisible, and the stamp command's CanExecute depends on
                // this flag too.
                _IsImageStamp = value;
                OnPropertyChanged("IsImageStamp");
                OnPropertyChanged("imageGroupVisible");
            }

            get
            {
                return _IsImageStamp;
            }
        }
        #endregion

        #region UI Commands Properties
        /// <summary>
        /// A new command is built on each read, and browsing is always allowed.
        /// </summary>
        public ICommand browseButtonClicked
        {
            get { return new DelegateCommand<object>(browseForPDF, c => true); }
        }

        /// <summary>
        /// CanExecute is FuncToEvaluate, which looks only at the image file; the target path and
        /// the caption are not checked there.
        /// </summary>
        public ICommand stampButtonClicked
        {
            get { return new DelegateCommand<object>(addWaterMark, FuncToEvaluate); }
        }
        #endregion
        #endregion

        #region Click Handler Methods
        private void browseForPDF(object context)
        {
            string strFName = Utility.browseToOpenPDFFile("Select PDF to Watermark", false, "PDF Files |*.pdf|All Files|*.*", false);
            // A null result leaves fileToStamp unchanged.
            if (strFName != null)
            {
                this.fileToStamp = strFName;
            }
        }

        /// <summary>
        /// Code before each await runs on the UI thread, and the file work goes to Task.Run. Code
        /// after each await resumes on the UI thread, so the dialog and the property sets happen
        /// there. IsProcessing stays true until the success dialog is closed.
        /// </summary>
        private async void addWaterMark(object context)
        {
            this.IsProcessing = true;

            PDFUtility utility = new PDFUtility(false);

            // This local shadows the stampType property: it carries TEXT or IMAGE, while
            // this.stampType carries Overlay or Underlay.
            string stampType = "TEXT";
            if (IsImageStamp)
            {
                stampType = "IMAGE";
            }

            bool toReturn = false;
            string output = "";
            // Any * or ? makes the path a pattern. The trial edition refuses patterns, so this
            // branch must clear IsProcessing itself before returning.
            if (this.fileToStamp.Contains("*") || this.fileToStamp.Contains("?"))
            {
                if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
                {
                    Utility.showTrialMessageBox("You cannot use wild cards in the FREE Edition of BrideZo", "Would you like to upgrade to the FULL version of BrideZo?");
                    this.IsProcessing = false;
                    return;
                }

                // Splits the pattern into a folder and a search pattern: C:\in\*.pdf gives folder
                // C:\in and pattern *.pdf for Directory.GetFiles.
                string folder = Path.GetDirectoryName(this.fileToStamp);
                toReturn = await Task.Run<bool>(() =>
                {
                    bool temp = false;
                    // A missing folder, or no match, gives an empty list, so temp stays false and
                    // no success dialog appears.
                    string[] fileNames = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(this.fileToStamp)) : new string[0];
                    foreach (var fileName in fileNames)
                    {
                       // Every matched file gets the same caption, image, position, angle, font
                       // and colour. output is cleared on each pass: a set path is where the text stamp goes.
                       output = "";
                       temp = utility.addWaterMark(fileName, this.caption, this.imageFile, stampType, this.stampType, this.vAlignment, this.hAlignment, this.selectedAngle, this.selectedFont, this.selectedFontColor, ref output);
                    }

                    // Each pass overwrites temp, so only the last file's result is returned.
                    return temp;
                });
            }
            else
            {
                toReturn = await Task.Run<bool>(() =>
                {
                    return utility.addWaterMark(this.fileToStamp, this.caption, this.imageFile, stampType, this.stampType, this.vAlignment, this.hAlignment, this.selectedAngle, this.selectedFont, this.selectedFontColor, ref output);
                });
            }

            // A false result shows no dialog here.
            if (toReturn)
            {
                await DialogHost.Show(new SampleMessageDialog { Message = { Text = "Watermark added successfully!" } }, "RootDialog");
            }
            this.IsProcessing = false;
        }
        #endregion

        #region Ehnablement Methods
        /// <summary>
        /// Enables stamping unless image mode is on and the image path is empty or not on disk.
        /// </summary>
        private bool FuncToEvaluate(object context)
        {
            if (IsImageStamp && (string.IsNullOrEmpty(this.imageFile) || !File.Exists(this.imageFile)))
            {
            return false;
            }

            return true;
        }
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
