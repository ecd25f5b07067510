/*
 * Backs the rotate window. It keeps a PDF path or wildcard pattern, a page range and a rotation
 * angle, exposes them with change notification, and validates them through IDataErrorInfo.
 * Browsing loads the file on a worker thread, prepares it, renders page one to a JPEG in TEMP for
 * preview and records the page count. The rotate buttons step the angle by 90 degrees. The rotate
 * command applies that angle to every selected file in parallel and shows a dialog when none
 * failed. The open password captured during preparation is reused for rendering and page counting.
 */
using Aspose.Pdf; // This is included in the nuget package called Aspose.PDF
using Aspose.Pdf.Text;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Win32;
using Prism.Commands;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Management;
using Aspose.Pdf.LogicalStructure;
using Aspose.Pdf.Devices;
using Aspose.Pdf.Optimization;
using MaterialDesignThemes.Wpf;
using MaterialDesignColors.WpfExample.Domain;

namespace BrideZo
{
    /// <summary>
    /// Validation messages are keyed on the lower-case property names used here, such as
    /// selectedFile and pageRange.
    /// </summary>
    public class RotatePDFViewModel : INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Shown while a file loads; as a plain auto-property, its changes raise no
        /// PropertyChanged.
        /// </summary>
        public Visibility IsVisible { get; set; } = Visibility.Collapsed;

        public event PropertyChangedEventHandler PropertyChanged;
                
        /// <summary>
        /// Half the preview image's height and width, set in convertPDFToJpg.
        /// </summary>
        private double rotateY { get; set; }
        private double rotateX { get; set; }

        string _selectedFile = "";
        string _pageRange = "";        
        /// <summary>
        /// Page bound for range validation and for rotation until browsePDF reads the real count.
        /// </summary>
        int _totalPages = 99999;

        /// <summary>
        /// Angle in degrees, kept at 0, 90, 180 or 270 by the rotate commands.
        /// </summary>
        int _rotation = 0;
        bool _areFieldsValid = false;
        System.Uri _imageUri = null;
        bool _isProcessing = false;

        /// <summary>
        /// The setter raises no PropertyChanged, so bindings see changes only when they read the
        /// value again.
        /// </summary>
        public bool isProcessing
        {
            get
            {
                return _isProcessing;
            }
            set
            {              
                _isProcessing = value;
            }
        }

        public System.Uri imageUri
        {
            get
            {
                return _imageUri;
            }
            set
            {
                if (_imageUri == value)
                    return;
                _imageUri = value;
                OnPropertyChanged("imageUri");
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
                    return;
                _selectedFile = value;
                OnPropertyChanged("selectedFile");
            }
        }

        public int rotation
        {
            get
            {
                return _rotation;
            }
            set
            {
                if (_rotation == value)
                    return;
                _rotation = value;
                OnPropertyChanged("rotation");
            }
        }        

        public string pageRange
        {
            get
            {
                return _pageRange;
            }
            set
            {
                if (_pageRange == value)
                    return;
                _pageRange = value;
                OnPropertyChanged("pageRange");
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
        /// Filled in by preprocessPDF through ref, then used to open the document for the preview
        /// and the page count.
        /// </summary>
        string openPassword = "";

        /// <summary>
        /// Returns the message for one bound field and then runs validateAll, so areFieldsValid
        /// reflects the whole form.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                String message = String.Empty;

                switch (columnName)
                {
                    case "selectedFile":
                        // Wildcards skip the existence check; a plain path must exist.
                        if (String.IsNullOrEmpty(selectedFile) ||
                            (!selectedFile.Contains("*") && !selectedFile.Contains("?") && !File.Exists(selectedFile)))
                        {
                            areFieldsValid = false;
                            message = "Please select the file to modify";
                        }
                        break;

                    case "pageRange":
                        if (!String.IsNullOrEmpty(pageRange))
                        {
                            if (!Utility.isPageRangeValid(pageRange, _totalPages))
                            {
                                areFieldsValid = false;
                                message = "Please specify a valid page range";
                            }
                        }
                        break;
                }

                validateAll();

                return message;
            }
        }

        public string Error
        {
            get;
        }

        /// <summary>
        /// Runs the same checks as the indexer and the first failure wins; no other inputs are
        /// required for rotation.
        /// </summary>
        void validateAll()
        {
            if (String.IsNullOrEmpty(selectedFile) ||
                   (!selectedFile.Contains("*") && !selectedFile.Contains("?") && !File.Exists(selectedFile)))
            {
                areFieldsValid = false;
                return;
            }

            if (!String.IsNullOrEmpty(pageRange))
            {
                if (!Utility.isPageRangeValid(pageRange, _totalPages))
                {
                    areFieldsValid = false;
                    return;
                }
            }

            areFieldsValid = true;
        }

        /// <summary>
        /// async void with an unawaited Task.Run, so the method returns at once while the file
        /// loads in the background.
        /// </summary>
        async void browsePDF(object context)
        {
            string file = Utility.browseToOpenPDFFile("Select PDF File", false, "PDF Files |*.pdf|All Files|*.*", false);

            if (!String.IsNullOrEmpty(file))
            {                
                IsVisible = System.Windows.Visibility.Visible;

                Task.Run(() =>
                {                    
                    // Assigned on the worker thread, so its PropertyChanged fires off the UI
                    // thread.
                    selectedFile = file;

                    PDFUtility util = new PDFUtility(false);

                    // Must run before rendering, because convertPDFToJpg opens the file with the
                    // password this call may fill in.
                    util.preprocessPDF(selectedFile, ref openPassword);
                    imageUri = new Uri(convertPDFToJpg(selectedFile));

                    IsVisible = System.Windows.Visibility.Collapsed;
                            
                    // Read last, so any range validation before this point uses the previous
                    // bound.
                    _totalPages = PDFUtility.getTotalPagesFromPDF(selectedFile, openPassword);                                       
                });                
            }
        }

        /// <summary>
        /// Steps the angle down by 90 with wraparound: 0 becomes 270 and 90 becomes 0. Any other
        /// value resets to 0.
        /// </summary>
        void rotateLeft(object context)
        {
            switch (rotation)
            {
                case 0:
                    rotation = 270;                    
                    break;

                case 270:
                    rotation = 180;                   
                    break;

                case 180:
                    rotation = 90;                    
                    break;

                case 90:
                    rotation = 0;                    
                    break;

                default:
                    rotation = 0;                    
                    break;
            }
        }

        /// <summary>
        /// Steps up by 90: 0 to 90, 90 to 180 and 180 to 270. 270 has no case and falls to default,
        /// giving 0, which closes the cycle.
        /// </summary>
        void rotateRight(object context)
        {
            switch (rotation)
            {
                case 0:
                    rotation = 90;                    
                    break;

                case 90:
                    rotation = 180;                    
                    break;

                case 180:
                    rotation = 270;                    
                    break;

                default:
                    rotation = 0;                    
                    break;
            }
        }

        /// <summary>
        /// Generates an image for use in preview
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        string convertPDFToJpg(string file)
        {
            // Only page one is rendered as the preview, at the resolution returned by
            // Utility.getDPI.
            int DPI = Utility.getDPI();

            string TEMP = Environment.GetEnvironmentVariable("TEMP");

            using (Aspose.Pdf.Document doc = new Aspose.Pdf.Document(file, openPassword))
            {
                List<string> listFiles = new List<string>();

                // Aspose page collections are 1-based, so index 1 is the first page.
                Page p = doc.Pages[1];

                // Generate the JPEG
                string imagefile = Guid.NewGuid().ToString() + ".jpg";
                // A new GUID name keeps each preview file distinct in TEMP.
                imagefile = Path.Combine(TEMP, imagefile);

                // The stream is closed before the image is reloaded from disk below; the 100
                // passed to the device is the JPEG quality.
                using (FileStream fw = new FileStream(imagefile, FileMode.Create))
                {
                    // Initialize JPEG image device
                    JpegDevice jepgDevice = new JpegDevice(new Resolution(DPI), 100);

                    // Convert a particular page and save the image to stream
                    jepgDevice.Process(p, fw);

                    // Close stream
                    fw.Close();
                }

                listFiles.Add(imagefile);

                // Loads the written file only to read its dimensions for the rotation center.
                BitmapImage bImg = new BitmapImage(new Uri(imagefile));

                rotateY = bImg.Height / 2;
                rotateX = bImg.Width / 2;

                // The returned path becomes imageUri for the preview.
                return imagefile;

            }//using
        }

        /// <summary>
        /// Builds the file list, rotates every file in parallel off the UI thread, and reports
        /// success only if no result is false.
        /// </summary>
        public async void rotatePDF(object context)
        {
            isProcessing = true;

            List<string> files = new List<string>();
           
            if (selectedFile.Contains("*") || selectedFile.Contains("?"))
            {               
                // Get all files which are specified by the wild cards
                string folder = Path.GetDirectoryName(selectedFile);
                string filespec = Path.GetFileName(selectedFile);

                // A missing folder yields no files instead of an exception; with nothing to
                // process, results stays empty and the success dialog still appears.
                string[] matchingFiles = Directory.Exists(folder) ? Directory.GetFiles(folder, filespec) : new string[0];
                foreach (string file in matchingFiles)
                {
                    files.Add(file);
                }
            }
            else
            {
                files.Add(selectedFile);
            }

            // One PDFUtility instance is shared across all workers.
            PDFUtility util = new PDFUtility(false);

            ParallelOptions po = new ParallelOptions();
            // Runs at most one worker per logical processor.
            po.MaxDegreeOfParallelism = Environment.ProcessorCount;
           
            bool processedOk = false;

            List<bool> results = new List<bool>();

            // Parallel.ForEach returns only when all files are done; it runs off the UI thread so
            // password prompts that preprocessPDF sends to the dispatcher can show. Results go
            // into a plain List, so each add is locked.
            await Task.Run(() => Parallel.ForEach(files, po, file =>
            {
                string errorMessage = "";
                // Each worker reads the shared rotation, pageRange and _totalPages; errorMessage
                // is local to each file and is not reported.
                bool result = util.rotatePDF(file, rotation, pageRange, _totalPages, ref errorMessage);
                lock (results)
                {
                    results.Add(result);
                }
            }));

            isProcessing = false;

            // Success means the list holds no false entries.
            if(results.Where(r => r==false).ToList().Count == 0)
            {
                processedOk = true;
            }

            if (processedOk)
            {                
                // Failures show no dialog.
                await DialogHost.Show(new SampleMessageDialog
                {
                    Message = { Text = "PDF pages rotated successfully!" }
                }, "RootDialog");  
            }
        }

        /// <summary>
        /// Each getter builds a new DelegateCommand; FuncToEvaluate always returns true, so every
        /// command can always execute.
        /// </summary>
        public ICommand browseButtonClicked
        {
            get { return new DelegateCommand<object>(browsePDF, this.FuncToEvaluate); }
        }

        public ICommand rotateLeftClicked
        {
            get { return new DelegateCommand<object>(rotateLeft, this.FuncToEvaluate); }
        }

        public ICommand rotateRightClicked
        {
            get { return new DelegateCommand<object>(rotateRight, this.FuncToEvaluate); }
        }

        public ICommand rotatePDFClicked
        {
            get { return new DelegateCommand<object>(rotatePDF, this.FuncToEvaluate); }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool FuncToEvaluate(object context)
        {
            return true;
        }
    }
}
