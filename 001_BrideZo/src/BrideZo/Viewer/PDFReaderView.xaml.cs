/*
 * A WPF window that shows PDF documents in an embedded viewer, either plain .pdf files or .pdfe
 * packages that are first extracted to a separate PDF file. Read stores the path and shows the
 * window. When content is first rendered, the chip colours and palette are set, the recent-files
 * chips are built and the document is loaded. The PdfeReader flag switches between an open mode
 * and a restricted mode that hides printing, saving, thumbnails and the context menu; in
 * restricted mode the extracted file in FileToOpen is deleted on close. Each load of a plain PDF
 * is written to a JSON recent-files list in the app data settings folder, which is read back to
 * rebuild the chip list.
 */
using BrideZo.Resources.Base;
using DevExpress.Pdf;
using DevExpress.Xpf.PdfViewer;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace BrideZo.Viewer
{

    /// <summary>
    /// Interaction logic for PDFReaderView.xaml
    /// </summary>
    public partial class PDFReaderView : Window
    {
        /// <summary>
        /// Path of the document being shown; in restricted mode this is the extracted copy, which
        /// is the file the close handlers delete.
        /// </summary>
        private string FileToOpen;
        private bool _pdfeReader;

        /// <summary>
        /// Created with a 100 ms interval in Read; Timer_Elapsed stops it and sets it to null so
        /// its body can only load once.
        /// </summary>
        private System.Timers.Timer OpenTimer;

        /// <summary>
        /// Setting true hides the print and save buttons and thumbnails, attaches the closing and
        /// context-menu handlers and turns off viewer printing; setting false reverses each step.
        /// The open paths set this only after OpenDocument has been called.
        /// </summary>
        public bool PdfeReader
        {
            get => _pdfeReader;
            set
            {

                _pdfeReader = value;
                if (value)
                {
                    btnPrint.Visibility = Visibility.Hidden;
                    btnSave.Visibility = Visibility.Hidden;
                    // A new settings object is assigned rather than the existing one being
                    // changed, so the viewer receives the whole settings value again.
                    PdfThumbnailsViewerSettings settings = new PdfThumbnailsViewerSettings();
                    settings.HideThumbnailsViewer = true;
                    PDFViewer.ThumbnailsViewerSettings = settings;


                    //Events
                    PDFViewer.DocumentClosing += PDFViewer_DocumentClosing;
                    // Together with the DocumentClosing subscription above, this cancels every
                    // context menu and runs the delete-on-close logic while in restricted mode.
                    PDFViewer.PopupMenuShowing += PDFViewer_PopupMenuShowing;
                    PDFViewer.CanPrint = false;


                }
                else
                {
                    btnPrint.Visibility = Visibility.Visible;
                    btnSave.Visibility = Visibility.Visible;
                    PdfThumbnailsViewerSettings settings = new PdfThumbnailsViewerSettings();
                    settings.HideThumbnailsViewer = false;
                    PDFViewer.ThumbnailsViewerSettings = settings;

                    //Events
                    PDFViewer.DocumentClosing -= PDFViewer_DocumentClosing;
                    // Removing a handler that was never added does nothing in C#, so switching to
                    // false from the start state is harmless.
                    PDFViewer.PopupMenuShowing -= PDFViewer_PopupMenuShowing;
                    PDFViewer.CanPrint = true;
                }


            }
        }

        /// <summary>
        /// Light-theme chip colours; ContentRendered replaces them with dark values before any chip
        /// is built when IsDarkMode is set.
        /// </summary>
        private Color ChipForegroud = Color.FromRgb(0, 0, 0);
        private Color ChipBackground = Color.FromRgb(245, 245, 245);
        private Color ChipHighlight = Color.FromRgb(225, 225, 225);

        public PDFReaderView()
        {
            InitializeComponent();

        }

        /// <summary>
        /// The ContentRendered handler is attached before Show so it is in place when the window
        /// first renders, which is when the document actually loads.
        /// </summary>
        public void Read(string file)
        {
            FileToOpen = file;
            OpenTimer = new System.Timers.Timer();
            OpenTimer.Interval = 100;
            OpenTimer.Elapsed += Timer_Elapsed;
            ContentRendered += PDFReaderView_ContentRendered;
            Show();
        }


        private void PDFViewer_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.LeftCtrl)
            {
                if (e.Key == System.Windows.Input.Key.P)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Attached only in restricted mode; cancelling here suppresses the viewer's right-click
        /// menu entirely.
        /// </summary>
        private void PDFViewer_PopupMenuShowing(DependencyObject d, PopupMenuShowingEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// The viewer's save prompt is answered with No and the event is marked handled. The
        /// path deleted is the extracted copy held in FileToOpen, not the package. Delete failures
        /// are swallowed so closing still proceeds.
        /// </summary>
        private void PDFViewer_DocumentClosing(DependencyObject d, DocumentClosingEventArgs e)
        {
            e.SaveDialogResult = MessageBoxResult.No;
            e.Handled = true;
            if (PdfeReader)
            {
                try
                {
                    File.Delete(FileToOpen);
                }
                catch (Exception)
                {

                }
            }

        }

        /// <summary>
        /// The setting is turned into text, lower-cased and parsed, so "True" and "true" both
        /// count; text that is not a boolean makes Convert.ToBoolean throw.
        /// </summary>
        private void PDFReaderView_ContentRendered(object sender, EventArgs e)
        {
            if (Convert.ToBoolean(App.gApplicationSettings.GetSetting("IsDarkMode", false, false, false).ToString().ToLower()))
            {
                ChipForegroud = Color.FromRgb(255, 255, 255);
                ChipBackground = Color.FromRgb(45, 45, 48);
                ChipHighlight = Color.FromRgb(37, 37, 38);

            }
            // Chips are built after the colour choice above so they use the dark or light values.
            LoadRecentDocs();
            // Assigning DocumentSource starts the load, and ChangeButtonStatusOnDocStatusChange
            // attaches the DocumentLoaded handler that fills the page list once loading finishes.
            this.PDFViewer.DocumentSource = FileToOpen;
            ChangeButtonStatusOnDocStatusChange();

            // The first swatch whose name equals the Palette setting (default "indigo") becomes
            // the primary colour; if no name matches, the theme is left as it is.
            var swatchesProvider = new MaterialDesignColors.SwatchesProvider();
            foreach (var swatch in swatchesProvider.Swatches)
            {
                if (swatch.Name == App.gApplicationSettings.GetSetting("Palette", "indigo", false, true).ToString())
                {
                    PaletteHelper paletteHelper = new PaletteHelper();
                    paletteHelper.ReplacePrimaryColor(swatch);
                    break;
                }
            }
        }

        /// <summary>
        /// Timers.Timer raises Elapsed on a pool thread, so the null check plus nulling keeps this
        /// to one run, and Dispatcher.Invoke moves the viewer work onto the UI thread that owns the
        /// controls.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (OpenTimer == null)
            {
                return;
            }
            OpenTimer.Stop();
            OpenTimer = null;
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                this.PDFViewer.DocumentSource = FileToOpen;
                ChangeButtonStatusOnDocStatusChange();
            });
        }

        /// <summary>
        /// On any window state change the viewer is widened to the primary screen width rather than
        /// to the window's own width.
        /// </summary>
        private void PDFReaderView_StateChanged(object sender, EventArgs e)
        {
            this.PDFViewer.Width = SystemParameters.PrimaryScreenWidth;
        }

        private void PDFReaderView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.PDFViewer.Width = this.Width;
        }

        /// <summary>
        /// The extension check is case-insensitive; only ".pdf" opens directly, and every other
        /// choice, including files picked under All Files, goes through extraction. Extraction
        /// failures show the returned Reason, and any exception shows its full text.
        /// </summary>
        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            //Prompt the user to choose PDF file to open
            try
            {
                var fileName = Utility.browseToOpenPDFFile("Select PDF File", false, "PDF Files|*.pdf|PDFE Files|*.pdfe|All Files|*.*", true);
                if (fileName != null)
                {
                    //Open the selected PDF file
                    if (System.IO.Path.GetExtension(fileName).ToLower() == ".pdf")
                    {
                        this.PDFViewer.OpenDocument(fileName);
                        this.PDFViewer.CanPrint = true;
                        // The mode is switched after OpenDocument, so the setter's handler changes
                        // apply to the newly opened document.
                        PdfeReader = false;
                        FileToOpen = fileName;
                    }
                    else
                    {
                        // The second argument to ExtractPDF is an empty string; on success
                        // ResultFile is the extracted PDF that becomes FileToOpen and is later
                        // deleted.
                        PDFDRM.PayLoadController controller = new PDFDRM.PayLoadController();
                        var extracted = controller.ExtractPDF(fileName, "");
                        if (extracted.Success)
                        {
                            this.PDFViewer.OpenDocument(extracted.ResultFile);
                            PdfeReader = true;
                            FileToOpen = extracted.ResultFile;
                        }
                        else
                        {

                            System.Windows.MessageBox.Show(extracted.Reason, "BrideZo", MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }
            // Runs even if the dialog was cancelled or extraction failed, so the controls are
            // re-enabled in every case.
            ChangeButtonStatusOnDocStatusChange();
        }


        /// <summary>
        /// True enables all toolbar controls and false disables them, as on close. The page list is
        /// cleared each time and is refilled only by PDFViewer_DocumentLoaded, which is attached
        /// again on every call.
        /// </summary>
        private void ChangeButtonStatusOnDocStatusChange(bool status = true)
        {
            btnSave.IsEnabled = status;
            btnPrint.IsEnabled = status;
            btnFind.IsEnabled = status;
            btnPrevPage.IsEnabled = status;
            btnNextPage.IsEnabled = status;
            btnClose.IsEnabled = status;
            btnZoomIn.IsEnabled = status;
            btnZoomOut.IsEnabled = status;
            cmbPages.IsEnabled = status;
            cmbPageView.IsEnabled = status;
            cmbZoomLevel.IsEnabled = status;
            cmbPages.Items.Clear();

            PDFViewer.DocumentLoaded += PDFViewer_DocumentLoaded;


        }

        /// <summary>
        /// Fills the page box with 1..N; for a 3-page document that gives 1, 2, 3 and the label "
        /// of 3". Selecting 1 fires CmbPages_SelectionChanged, which moves the viewer to page 1. In
        /// restricted mode the title uses only the extracted file's name, not its full path.
        /// </summary>
        private void PDFViewer_DocumentLoaded(object sender, RoutedEventArgs e)
        {
            var document = this.PDFViewer.Document;
            cmbPages.Items.Clear();
            for (int i = 1; i <= document.Pages.Count(); i++)
            {
                cmbPages.Items.Add(i);
            }
            lblPages.Content = string.Format(" of {0}", document.Pages.Count());
            lblPages.Visibility = Visibility.Visible;
            cmbPages.SelectedItem = 1;
            cmbPageView.SelectionChanged += cmbPageLayout_SelectionChanged;
            this.PDFViewer.Visibility = Visibility.Visible;
            recentFilesExpander.IsExpanded = false;
            // AppendToRecentFiles returns at once in restricted mode, so extracted copies never
            // enter the recent list.
            AppendToRecentFiles(this.PDFViewer.DocumentSource.ToString());
            if (!PdfeReader)
            {
                Title = "BrideZo Reader - " + this.PDFViewer.DocumentSource.ToString();
            }
            else
            {
                Title = "BrideZo Reader - " + Path.GetFileName(FileToOpen);
            }

        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            this.PDFViewer.SaveAsCommand.Execute(null);
        }

        /// <summary>
        /// The document is closed, the recent list is shown and the controls are disabled.
        /// GC.Collect runs before the delete of the extracted copy, which is attempted only in
        /// restricted mode and ignores failures.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.PDFViewer.CloseDocumentCommand.Execute(null);
            recentFilesExpander.IsExpanded = true;
            ChangeButtonStatusOnDocStatusChange(false);
            GC.Collect();
            if (PdfeReader)
            {
                try
                {
                    File.Delete(FileToOpen);
                }
                catch (Exception)
                {

                }
            }
        }

        private void BtnPrint_Click(object sender, RoutedEventArgs e)
        {
            this.PDFViewer.PrintDocumentCommand.Execute(null);
        }

        private void BtnFind_Click(object sender, RoutedEventArgs e)
        {
            this.PDFViewer.ShowFindTextCommand.Execute(null);
        }

        /// <summary>
        /// SelectedItem holds a boxed int page number. For example, on page 2 a click runs the
        /// previous-page command and selects 1; that also fires CmbPages_SelectionChanged, and
        /// because the result is 1 the Previous button is disabled.
        /// </summary>
        private void BtnPrevPage_Click(object sender, RoutedEventArgs e)
        {
            if (cmbPages.SelectedItem == null)
                return;
            if ((int)cmbPages.SelectedItem > 1)
            {
                this.PDFViewer.PreviousPageCommand.Execute(null);
                cmbPages.SelectedItem = (int)cmbPages.SelectedItem - 1;
            }

            if ((int)cmbPages.SelectedItem <= 1)
            {
                btnPrevPage.IsEnabled = false;
            }
            else
            {
                if ((int)cmbPages.SelectedItem > 1)
                    btnNextPage.IsEnabled = true;
            }
        }

        /// <summary>
        /// Mirrors BtnPrevPage_Click. For a 5-page document on page 4, a click moves to page 5 and
        /// disables Next; on page 2 of 5 it moves to page 3 and re-enables Previous.
        /// </summary>
        private void BtnNextPage_Click(object sender, RoutedEventArgs e)
        {

            if (cmbPages.SelectedItem == null)
                return;
            if ((int)cmbPages.SelectedItem < this.PDFViewer.Document.Pages.Count())
            {
                this.PDFViewer.NextPageCommand.Execute(null);
                cmbPages.SelectedItem = (int)cmbPages.SelectedItem + 1;
            }

            if ((int)cmbPages.SelectedItem >= this.PDFViewer.Document.Pages.Count())
            {
                btnNextPage.IsEnabled = false;
            }
            else
            {
                if ((int)cmbPages.SelectedItem < this.PDFViewer.Document.Pages.Count())
                    btnPrevPage.IsEnabled = true;
            }

        }

        private void BtnZoomIn_Click(object sender, RoutedEventArgs e)
        {
            this.PDFViewer.ZoomInCommand.Execute(null);
        }

        private void BtnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            this.PDFViewer.ZoomOutCommand.Execute(null);
        }

        /// <summary>
        /// Also fires when the list is cleared or filled; the document null check skips those
        /// moments before a load. A null SelectedValue converts to 0.
        /// </summary>
        private void CmbPages_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.PDFViewer != null)
            {
                if (this.PDFViewer.Document != null)
                {
                    this.PDFViewer.CurrentPageNumber = Convert.ToInt16(cmbPages.SelectedValue);
                }
            }
        }

        /// <summary>
        /// The item text picks the layout; text outside the four cases leaves the layout unchanged.
        /// The cast assumes the box holds ComboBoxItem entries.
        /// </summary>
        private void cmbPageLayout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = ((ComboBoxItem)this.cmbPageView.SelectedValue).Content as string;
            switch (item)
            {
                case "Single Page View":
                    this.PDFViewer.PageLayout = PdfPageLayout.SinglePage;
                    break;

                case "Two Page View":
                    this.PDFViewer.PageLayout = PdfPageLayout.TwoPageLeft;
                    break;

                case "Enable Scrolling":
                    this.PDFViewer.PageLayout = PdfPageLayout.OneColumn;
                    break;

                case "Two Page Scrolling":
                    this.PDFViewer.PageLayout = PdfPageLayout.TwoColumnLeft;
                    break;
            }
        }

        /// <summary>
        /// Items containing "%" set a custom zoom: "150%" becomes "150", which parses to 150 and
        /// gives a ZoomFactor of 1.5. If parsing fails the zoom is left unchanged. Named items
        /// choose a zoom mode, and any unknown name falls back to fit width.
        /// </summary>
        private void CmbZoomLevel_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.PDFViewer == null)
                return;
            ComboBoxItem selectedItem = (ComboBoxItem)cmbZoomLevel.SelectedValue;
            if (selectedItem == null || selectedItem.Content == null) return;
            if (selectedItem.Content.ToString().Contains("%"))
            {
                string zoomVal = selectedItem.Content.ToString().Replace('%', ' ').Trim();
                double outVal = 100;
                if (double.TryParse(zoomVal, out outVal))
                {
                    this.PDFViewer.ZoomMode = DevExpress.Xpf.DocumentViewer.ZoomMode.Custom;
                    this.PDFViewer.ZoomFactor = outVal / 100;
                }
            }
            else
            {
                switch (selectedItem.Content.ToString())
                {
                    case "Actual Size":
                        this.PDFViewer.ZoomMode = DevExpress.Xpf.DocumentViewer.ZoomMode.ActualSize;
                        break;
                    case "Page Level":
                        this.PDFViewer.ZoomMode = DevExpress.Xpf.DocumentViewer.ZoomMode.PageLevel;
                        break;

                    case "Fit Width":
                        this.PDFViewer.ZoomMode = DevExpress.Xpf.DocumentViewer.ZoomMode.FitToWidth;
                        break;

                    case "Fit Visible":
                        this.PDFViewer.ZoomMode = DevExpress.Xpf.DocumentViewer.ZoomMode.FitToVisible;
                        break;

                    default:
                        this.PDFViewer.ZoomMode = DevExpress.Xpf.DocumentViewer.ZoomMode.FitToWidth;
                        break;
                }
            }
        }

        /// <summary>
        /// LoadRecentFiles clears ctrl.Items first, so each call rebuilds the chips from disk,
        /// newest first. Entries whose file no longer exists get no chip but stay in the stored
        /// list. Any error leaves whatever chips were added so far.
        /// </summary>
        private void LoadRecentDocs()
        {
            try
            {
                LoadRecentFiles()?.ForEach(file =>
                {
                    if (File.Exists(file.FilePath))
                    {
                        System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                        image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/BrideZo;component/images/pdf.png", UriKind.Relative));
                        image.Width = 16;
                        string FileLocationDisplay = file.FilePath;
                        int MAX_LOCATION_PATH_LENGTH = 30;
                        // If the folder part is longer than 30 characters, a 45-character folder
                        // is cut to its first 30 characters, followed by "....\" and the file
                        // name. The full path stays in ToolTip, which Chip_Click reads.
                        if (System.IO.Path.GetDirectoryName(FileLocationDisplay).Length > MAX_LOCATION_PATH_LENGTH)
                        {
                            var FileName = System.IO.Path.GetFileName(FileLocationDisplay);
                            FileLocationDisplay = System.IO.Path.GetDirectoryName(FileLocationDisplay).Substring(0, MAX_LOCATION_PATH_LENGTH) + "....\\" + FileName;
                        }


                        Chip chip = new Chip()
                        {
                            Foreground = new SolidColorBrush(ChipForegroud),
                            Content = FileLocationDisplay,
                            IsDeletable = false,
                            ToolTip = file.FilePath,
                            Margin = new Thickness(5),
                            Tag = file,
                            Icon = image,
                            Height = 40,
                            IconBackground = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255)),
                            Background = new SolidColorBrush(ChipBackground),
                        };
                        ;
                        ctrl.Items.Add(chip);

                        chip.Click += Chip_Click;
                        chip.MouseEnter += Chip_MouseEnter;
                        chip.MouseLeave += Chip_MouseLeave;


                    }
                });

            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Hover feedback swaps between the two colours chosen in ContentRendered.
        /// </summary>
        private void Chip_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ((Chip)sender).Background = new SolidColorBrush(ChipBackground);
        }

        private void Chip_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ((Chip)sender).Background = new SolidColorBrush(ChipHighlight);
        }

        /// <summary>
        /// The path comes from the chip's ToolTip. The file is opened as a plain PDF whatever its
        /// extension, and restricted mode is switched off.
        /// </summary>
        private void Chip_Click(object sender, RoutedEventArgs e)
        {
            string path = ((Chip)sender).ToolTip.ToString();

            if (!File.Exists(path))
            {
                System.Windows.MessageBox.Show("The file '" + path + "' could not be found.", "BrideZo", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            this.PDFViewer.OpenDocument(path);
            this.PDFViewer.CanPrint = true;
            PdfeReader = false;
            FileToOpen = path;
            ChangeButtonStatusOnDocStatusChange();
            recentFilesExpander.IsExpanded = false;
        }

        /// <summary>
        /// Reads the list through a copy in the temp folder and returns it newest first by
        /// EpochDateLastOpened. Malformed JSON or a literal null gives an empty list; a missing
        /// file is created holding an empty JSON array. Clearing ctrl.Items here is a side effect
        /// that LoadRecentDocs relies on.
        /// </summary>
        private List<RecentFileModel> LoadRecentFiles()
        {
            try
            {
                this.ctrl.Items.Clear();
                var recentFilesPath = System.IO.Path.Combine(App.gAppDataSettingsFolder, "recentfiles.list");
                if (File.Exists(recentFilesPath))
                {
                    var tempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    File.Copy(recentFilesPath, tempFile, true);
                    var filesString = File.ReadAllText(tempFile);
                    try
                    {
                        return JsonConvert.DeserializeObject<List<RecentFileModel>>(filesString).OrderByDescending(f => f.EpochDateLastOpened).ToList();
                    }
                    catch (Exception)
                    {
                        return new List<RecentFileModel>();
                    }

                }
                else
                {
                    List<RecentFileModel> recentFiles = new List<RecentFileModel>();
                    string _str = JsonConvert.SerializeObject(recentFiles);
                    File.WriteAllText(recentFilesPath, _str);
                    return recentFiles.OrderByDescending(f => f.EpochDateLastOpened).ToList();
                }
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.ToString());
                return new List<RecentFileModel>();
            }
        }

        /// <summary>
        /// Paths are matched without regard to case. A known path only gets its timestamp
        /// refreshed; a new path is added after the list is sorted newest first and cut down. The
        /// list is then saved and the chips rebuilt. Any error is swallowed and happens before the
        /// file is rewritten.
        /// </summary>
        private void AppendToRecentFiles(string file)
        {
            if (PdfeReader)
            {
                return;
            }
            try
            {
                var recentFilesPath = System.IO.Path.Combine(App.gAppDataSettingsFolder, "recentfiles.list");
                List<RecentFileModel> recentFiles = null;
                if (File.Exists(recentFilesPath))
                {
                    recentFiles = JsonConvert.DeserializeObject<List<RecentFileModel>>(File.ReadAllText(recentFilesPath));
                    recentFiles = recentFiles.OrderByDescending(f => f.EpochDateLastOpened).ToList();
                    var fileModel = recentFiles.FindAll(f => f.FilePath.ToLower() == file.ToLower());
                    if (fileModel.Count == 0)
                    {
                        RecentFileModel r = new RecentFileModel();
                        r.FilePath = file;
                        r.EpochDateLastOpened = Utility.toEpochDate(DateTime.Now);
                        try
                        {
                            // With 20 stored entries, the 15 newest are kept and the new one is
                            // added, giving 16; the stored list can hold up to 16 entries after an
                            // add.
                            if (recentFiles.Count > 15)
                            {
                                recentFiles.RemoveRange(15, recentFiles.Count - 15);
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                        recentFiles.Add(r);

                    }
                    else
                    {
                        foreach (var fileM in fileModel)
                        {
                            fileM.EpochDateLastOpened = Utility.toEpochDate(DateTime.Now);
                        }

                    }
                }
                else
                {
                    recentFiles = new List<RecentFileModel>();
                    RecentFileModel r = new RecentFileModel();
                    r.FilePath = file;
                    r.EpochDateLastOpened = Utility.toEpochDate(DateTime.Now);
                    recentFiles.Add(r);

                }

                var _str = JsonConvert.SerializeObject(recentFiles);
                File.WriteAllText(recentFilesPath, _str);
                LoadRecentDocs();
            }
            catch (Exception ex)
            {


            }
        }

        /// <summary>
        /// The final cleanup point for the extracted copy in restricted mode; a failed delete is
        /// ignored so the window still closes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            if (PdfeReader)
            {
                try
                {
                    File.Delete(FileToOpen);
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
