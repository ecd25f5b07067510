/*
 * Shows PDF documents in a DevExpress viewer inside a WPF window, with page navigation, zoom and
 * layout pickers, and a list of recently opened files kept as JSON. Plain .pdf files open
 * normally. Any other file goes through PayLoadController.ExtractPDF, and the extracted PDF opens
 * in a restricted mode: thumbnails, print and save-as are hidden, the context menu is cancelled,
 * and the extracted file is deleted when the document or the window closes. The thumbnailsHidden
 * flag is the shared switch for that mode, and the load, close and recent-file code all read it.
 * LoadInitialDocument stores the path and shows the window, then Window_ContentRendered applies
 * theme colors, fills the recent list and loads the document. A small modal password window bound
 * to a view model is also declared.
 */
using MaterialDesignColors;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using PDFDRM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Pdf;
using DevExpress.Xpf.DocumentViewer;
using DevExpress.Xpf.PdfViewer;

namespace App.Windows
{
    /// <summary>
    /// Interaction logic for PdfViewerWindow.xaml
    /// </summary>
    public sealed partial class PdfViewerWindow : System.Windows.Window
    {
        /// <summary>
        /// Path of the document now shown. In restricted mode it is the extracted file, which the
        /// close handlers delete.
        /// </summary>
        string documentPath;

        /// <summary>
        /// The three chip colors default to the light theme. Window_ContentRendered replaces them
        /// when dark mode is on, and every chip built afterwards takes its brushes from these
        /// fields.
        /// </summary>
        private Color foregroundColor = Color.FromRgb(0, 0, 0);
        private Color chipBackgroundColor = Color.FromRgb(245, 245, 245);
        private Color chipHoverColor = Color.FromRgb(225, 225, 225);

        /// <summary>
        /// True means restricted mode. The DocumentLoaded handler, the three delete paths and
        /// AddToRecentFiles read it through GetThumbnailsHidden.
        /// </summary>
        bool thumbnailsHidden = false;

        /// <summary>
        /// LoadTimer_Elapsed stops this timer and sets the field to null before loading, so any
        /// later tick returns early.
        /// </summary>
        private Timer loadTimer;

        public PdfViewerWindow()
        {
            InitializeComponent();
        }

        public bool GetThumbnailsHidden()
        {
            return thumbnailsHidden;
        }

        public void SetThumbnailsHidden(bool hidden)
        {
            thumbnailsHidden = hidden;
            // Restricted mode hides the print and save-as buttons, hides the thumbnail pane and
            // blocks printing in the viewer itself.
            if (hidden)
            {
                PrintButton.Visibility = Visibility.Collapsed;
                SaveAsButton.Visibility = Visibility.Collapsed;

                PdfThumbnailsViewerSettings hiddenSettings = new PdfThumbnailsViewerSettings();

                hiddenSettings.HideThumbnailsViewer = true;
                PdfViewer.ThumbnailsViewerSettings = hiddenSettings;

                // While these handlers are attached, the close-time save prompt is answered
                // automatically and the context menu is suppressed.
                PdfViewer.DocumentClosing += PdfViewer_DocumentClosing;
                PdfViewer.PopupMenuShowing += PdfViewer_PopupMenuShowing;
                PdfViewer.SetPrintAllowed(false);
            }
            else
            {
                PrintButton.Visibility = Visibility.Visible;
                SaveAsButton.Visibility = Visibility.Visible;

                PdfThumbnailsViewerSettings visibleSettings = new PdfThumbnailsViewerSettings();
                visibleSettings.HideThumbnailsViewer = false;
                PdfViewer.ThumbnailsViewerSettings = visibleSettings;

                // Detaching the handlers gives plain PDFs the viewer's normal save prompt and
                // context menu again.
                PdfViewer.DocumentClosing -= PdfViewer_DocumentClosing;
                PdfViewer.PopupMenuShowing -= PdfViewer_PopupMenuShowing;
                PdfViewer.SetPrintAllowed(true);
            }
        }

        public void LoadInitialDocument(string path)
        {
            // Loading is deferred: the path is only stored here and is handed to the viewer once
            // the window has rendered.
            documentPath = path;
            loadTimer = new Timer();
            loadTimer.Interval = 100;
            loadTimer.Elapsed += LoadTimer_Elapsed;

            // The handler is subscribed before Show so the first render triggers theme setup and
            // document loading.
            ContentRendered += Window_ContentRendered;

            Show();
        }

        void PdfViewer_PopupMenuShowing(
            DependencyObject sender,
            PopupMenuShowingEventArgs e)
        {
            // This handler is attached only in restricted mode, so the context menu is cancelled
            // only there.
            e.Cancel = true;
        }

        /// <summary>
        /// In restricted mode the save prompt on close is answered with No, so the viewer never
        /// writes the document out. The file at documentPath is then deleted, and a failed delete
        /// is ignored.
        /// </summary>
        void PdfViewer_DocumentClosing(
          DependencyObject sender,
         DocumentClosingEventArgs e)
        {
            e.SaveDialogResult = MessageBoxResult.No;
            e.Handled = true;

            // Plain PDFs picked by the user are never deleted. Only the extracted file is removed,
            // and only in restricted mode.
            if (GetThumbnailsHidden())
                try
                {
                    File.Delete(documentPath);
                }
                catch (Exception)
                {
                }
        }

        void Window_ContentRendered(object sender, EventArgs e)
        {
            // The setting is lowercased text passed to Convert.ToBoolean, so "True" and "true"
            // both turn dark mode on. Text that is not a boolean throws a FormatException.
            if (Convert.ToBoolean(AppContext.cyl.GetSetting(".DarkMode", false, false, false).ToString().ToLower()))
            {
                foregroundColor = Color.FromRgb(255, 255, 255);
                chipBackgroundColor = Color.FromRgb(45, 45, 48);
                chipHoverColor = Color.FromRgb(37, 37, 38);
            }

            // This must come after the color change above, because each chip copies the current
            // color fields when it is created.
            LoadRecentFiles();

            // Setting DocumentSource starts the load. The next call subscribes
            // PdfViewer_DocumentLoaded, which fills the page list and title when loading finishes.
            PdfViewer.DocumentSource = documentPath;

            SetDocumentControlsEnabled(true);

            // Finds the swatch whose Name equals the saved color setting (default "Indigo") and
            // makes it the primary color. If no name matches, the theme is left unchanged.
            SwatchesProvider swatchesProvider = new SwatchesProvider();
            foreach (Swatch swatch in swatchesProvider.Swatches)
            {
                if (swatch.Name == AppContext.cyl.GetSetting(".selectedColor", "Indigo", false, true).ToString())
                {
                    PaletteHelper paletteHelper = new PaletteHelper();
                    paletteHelper.ReplacePrimaryColor(swatch);
                    break;
                }
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so viewer access is
        /// marshalled to the UI thread through Dispatcher.Invoke.
        /// </summary>
        void LoadTimer_Elapsed(
            object sender,
            ElapsedEventArgs e)
        {
            // A null field means an earlier tick already started the load, so this tick does
            // nothing.
            if (loadTimer == null)
            {
                return;
            }
            loadTimer.Stop();
            loadTimer = null;
            Application.Current.Dispatcher.Invoke(LoadDocumentSource);
        }

        void LoadDocumentSource()
        {
            PdfViewer.DocumentSource = documentPath;
            SetDocumentControlsEnabled(true);
        }

        void OpenButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            try
            {
                // A null result means the dialog was cancelled. Nothing opens, but the call after
                // the try block still runs.
                string filePath = AppUtilities.ShowOpenFileDialog(".FilePath", false, ".Open PDF", true);
                if (filePath != null)
                    if (Path.GetExtension(filePath).ToLower() == ".pdf")
                    {
                        // The extension is compared in lowercase, so "a.PDF" also opens on this
                        // plain, unrestricted path.
                        PdfViewer.OpenDocument(filePath);
                        PdfViewer.SetPrintAllowed(true);

                        // Leaving restricted mode shows print and save-as again and detaches the
                        // close and context-menu handlers.
                        SetThumbnailsHidden(false);

                        documentPath = filePath;
                    }
                    else
                    {
                        // Non-PDF files are passed to the extractor with an empty second argument.
                        // On success, ResultFile names the PDF it produced.
                        PayLoadController payLoadController = new PayLoadController();
                        ExtractionResultModel extractionResult = payLoadController.ExtractPDF(filePath, string.Empty, false);
                        if (extractionResult.Success)
                        {
                            // Restricted mode is switched on before the document opens. This way
                            // printing is already blocked, and the DocumentLoaded handler sees the
                            // flag set, so it keeps the path out of the recent list and shows only
                            // the file name in the title. The previous document is closed first,
                            // while its own mode still applies.
                            PdfViewer.CloseDocumentCommand.Execute(null);
                            SetThumbnailsHidden(true);

                            PdfViewer.OpenDocument(extractionResult.ResultFile);
                            documentPath = extractionResult.ResultFile;
                        }
                        else
                        {
                            // On a failed extraction the viewer keeps its current document, and
                            // only the reason is shown.
                            MessageBox.Show(extractionResult.Reason, ".Document error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.None, MessageBoxOptions.None);
                        }
                    }
            }
            catch (Exception ex)
            {
                // Any exception from the dialog, the open or the extraction is shown with its full
                // text instead of closing the window.
                MessageBox.Show(ex.ToString());
            }

            // This runs on every path, including cancel and errors, so the controls are enabled
            // and the DocumentLoaded handler is subscribed.
            SetDocumentControlsEnabled(true);
        }

        /// <summary>
        /// Enables or disables the document toolbar in one chained assignment. It also clears the
        /// page list and attaches the DocumentLoaded handler, so the list is rebuilt from the next
        /// document that finishes loading.
        /// </summary>
        void SetDocumentControlsEnabled(bool enabled)
        {
            SaveAsButton.IsEnabled =
                PrintButton.IsEnabled =
                FindButton.IsEnabled =
                PreviousPageButton.IsEnabled =
                NextPageButton.IsEnabled =
                CloseButton.IsEnabled =
                ZoomInButton.IsEnabled =
                ZoomOutButton.IsEnabled =
                PageComboBox.IsEnabled =
                PageLayoutComboBox.IsEnabled = ZoomComboBox.IsEnabled = enabled;

            PageComboBox.Items.Clear();
            PdfViewer.DocumentLoaded += PdfViewer_DocumentLoaded;
        }

        void PdfViewer_DocumentLoaded(
            object sender,
            RoutedEventArgs e)
        {
            // Pages are numbered from 1. For example, a 3-page document gives the items 1, 2 and 3
            // and the label "of 3".
            IPdfDocument document = PdfViewer.Document;

            PageComboBox.Items.Clear();
            for (int pageNumber = 1; pageNumber <= document.Pages.Count(); pageNumber++)
            {
                PageComboBox.Items.Add(pageNumber);
            }

            PageCountLabel.Content = string.Format("of {0}", document.Pages.Count());
            PageCountLabel.Visibility = Visibility.Visible;
            // Selecting 1 raises PageComboBox_SelectionChanged, which moves the viewer to page 1.
            PageComboBox.SelectedItem = 1;
            // The layout picker is wired only after a document has loaded, so layout choices made
            // before that have no effect.
            PageLayoutComboBox.SelectionChanged += PageLayoutComboBox_SelectionChanged;
            PdfViewer.Visibility = Visibility.Visible;

            RecentFilesExpander.IsExpanded = false;

            // AddToRecentFiles returns without writing in restricted mode, so extracted files
            // never reach the list.
            AddToRecentFiles(PdfViewer.DocumentSource.ToString());

            // Normal mode puts the full source path in the title. Restricted mode shows only the
            // extracted file's name.
            if (GetThumbnailsHidden() == false)
                Title = "BrideZo - " + PdfViewer.DocumentSource.ToString();
            else
                Title = "BrideZo - " + Path.GetFileName(documentPath);
        }

        void SaveAsButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            // Reachable only in normal mode, because restricted mode collapses SaveAsButton.
            PdfViewer.SaveAsCommand.Execute(null);
        }

        void CloseButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            // In restricted mode, closing raises PdfViewer_DocumentClosing, which answers the save
            // prompt with No and deletes the file itself.
            PdfViewer.CloseDocumentCommand.Execute(null);
            RecentFilesExpander.IsExpanded = true;

            // Disabling the controls also clears the page list, which raises
            // PageComboBox_SelectionChanged with no selection.
            SetDocumentControlsEnabled(false);

            GC.Collect();

            // File.Delete does not throw when the file is already gone, for example after the
            // closing handler removed it. Any other failure is ignored.
            if (GetThumbnailsHidden())
                try
                {
                    File.Delete(documentPath);
                }
                catch (Exception)
                {
                }
        }

        void PrintButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            // Hidden in restricted mode, where the viewer's print permission is also off.
            PdfViewer.PrintDocumentCommand.Execute(null);
        }

        void FindButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            PdfViewer.ShowFindTextCommand.Execute(null);
        }

        void PreviousPageButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            // Nothing happens without a selected page. Changing SelectedItem also sets
            // CurrentPageNumber through PageComboBox_SelectionChanged.
            if (PageComboBox.SelectedItem == null)
                return;
            // Example: on page 3, the viewer steps back and the combo is set to 2. On page 1,
            // nothing moves.
            if ((int)PageComboBox.SelectedItem > 1)
            {
                PdfViewer.PreviousPageCommand.Execute(null);
                PageComboBox.SelectedItem = (int)PageComboBox.SelectedItem - 1;
            }

            // On page 1 the Previous button is disabled. On any later page Next is re-enabled,
            // since a forward step is possible again.
            if ((int)PageComboBox.SelectedItem <= 1)
                PreviousPageButton.IsEnabled = false;
            else if ((int)PageComboBox.SelectedItem > 1)
                NextPageButton.IsEnabled = true;
        }

        void NextPageButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            if (PageComboBox.SelectedItem == null)
                return;
            // The page count is read live from the document. With 5 pages, a click on page 4 moves
            // to 5 and then disables Next.
            if ((int)PageComboBox.SelectedItem < PdfViewer.Document.Pages.Count())
            {
                PdfViewer.NextPageCommand.Execute(null);
                PageComboBox.SelectedItem = (int)PageComboBox.SelectedItem + 1;
            }

            // On the last page Next is disabled. Otherwise Previous is re-enabled.
            if ((int)PageComboBox.SelectedItem >= PdfViewer.Document.Pages.Count())
                NextPageButton.IsEnabled = false;
            else if ((int)PageComboBox.SelectedItem < PdfViewer.Document.Pages.Count())
                PreviousPageButton.IsEnabled = true;
        }

        void ZoomInButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            PdfViewer.ZoomInCommand.Execute(null);
        }

        void ZoomOutButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            PdfViewer.ZoomOutCommand.Execute(null);
        }

        void PageComboBox_SelectionChanged(
            object sender,
            SelectionChangedEventArgs e)
        {
            // The guard covers calls with no viewer or no document. Convert.ToInt16 turns a null
            // selection into 0.
            if (PdfViewer != null && PdfViewer.Document != null)
                PdfViewer.CurrentPageNumber = Convert.ToInt16(PageComboBox.SelectedValue);
        }

        void PageLayoutComboBox_SelectionChanged(
            object sender,
            SelectionChangedEventArgs e)
        {
            // Only string content is handled. Any text that matches none of the cases leaves the
            // layout unchanged.
            if (((ComboBoxItem)PageLayoutComboBox.SelectedValue).Content is String choice)
                switch (choice)
                {
                    case ".Single Page":
                        PdfViewer.PageLayout = PdfPageLayout.SinglePage;
                        break;

                    case ".Two Page Left":
                        PdfViewer.PageLayout = PdfPageLayout.TwoPageLeft;
                        break;

                    case ".One Column":
                        PdfViewer.PageLayout = PdfPageLayout.OneColumn;
                        break;

                    case ".Two Column left":
                        PdfViewer.PageLayout = PdfPageLayout.TwoColumnLeft;
                        break;
                }
        }

        void ZoomComboBox_SelectionChanged(
            object sender,
            SelectionChangedEventArgs e)
        {
            if (PdfViewer == null)
                return;

            ComboBoxItem selectedItem = (ComboBoxItem)ZoomComboBox.SelectedValue;

            if (selectedItem == null || selectedItem.Content == null)
                return;

            // Percentage entries are parsed as numbers. For example, text that reads 150 once '%'
            // is replaced and the text trimmed gives Custom mode with ZoomFactor 1.5.
            if (selectedItem.Content.ToString().Contains(".%"))
            {
                string s = selectedItem.Content.ToString().Replace('%', ' ').Trim();
                double num = 100;
                // Text that fails to parse leaves the zoom mode and factor unchanged.
                if (double.TryParse(s, out num))
                {
                    PdfViewer.ZoomMode = ZoomMode.Custom;
                    PdfViewer.ZoomFactor = num / 100.0;
                }
            }
            else
                switch (selectedItem.Content.ToString())
                {
                    case ".Actual Size":
                        PdfViewer.ZoomMode = ZoomMode.ActualSize;
                        break;

                    case ".Page Level":
                        PdfViewer.ZoomMode = ZoomMode.PageLevel;
                        break;

                    case ".Fit To Width":
                        PdfViewer.ZoomMode = ZoomMode.FitToWidth;
                        break;

                    case ".Fit To Visible":
                        PdfViewer.ZoomMode = ZoomMode.FitToVisible;
                        break;

                    // Any unrecognised name falls back to fit-to-width.
                    default:
                        PdfViewer.ZoomMode = ZoomMode.FitToWidth;
                        break;
                }
        }

        void LoadRecentFiles()
        {
            try
            {
                // ReadRecentFiles clears the panel first, so each call rebuilds the list. An
                // exception leaves whatever chips were already added.
                ReadRecentFiles()?.ForEach(AddRecentFileChip);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Hovering swaps the chip background between the two colors fixed at render time.
        /// </summary>
        void RecentFileChip_MouseLeave(object sender, MouseEventArgs e)
        {
            ((Chip)sender).Background = new SolidColorBrush(chipBackgroundColor);
        }

        void RecentFileChip_MouseEnter(
            object sender,
            MouseEventArgs e)
        {
            ((Chip)sender).Background = new SolidColorBrush(chipHoverColor);
        }

        void RecentFileChip_Click(
            object sender,
            RoutedEventArgs e)
        {
            // The tooltip holds the full path, while the chip text may be shortened.
            string text = ((Chip)sender).ToolTip.ToString();

            // A missing file shows a message, and its entry stays in the list and the JSON.
            if (!File.Exists(text))
            {
                MessageBox.Show(".The following File was not found\n\n" + text + "\n\nPlease remove it from the list", ".Document error", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.None, MessageBoxOptions.None);
                return;
            }

            PdfViewer.OpenDocument(text);
            // Files opened from the list always use normal mode.
            SetThumbnailsHidden(false);
            documentPath = text;
            // This re-enables the controls and attaches the load handler that rebuilds the page
            // list and title.
            SetDocumentControlsEnabled(true);

            RecentFilesExpander.IsExpanded = false;
        }

        /// <summary>
        /// Returns the stored records newest first. It returns an empty list when the JSON is
        /// missing, unreadable or null. When the file does not exist, it first writes an empty list
        /// to it.
        /// </summary>
        List<RecentFileRecord> ReadRecentFiles()
        {
            try
            {
                RecentFilesPanel.Items.Clear();
                string path = Path.Combine(AppContext.cyo(), ".RecentFiles.json");
                if (File.Exists(path))
                {
                    // The JSON is copied to a randomly named temp file and read from that copy,
                    // not from the original.
                    string text = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    File.Copy(path, text, true);
                    string json = File.ReadAllText(text);

                    try
                    {
                        // If the JSON does not parse, or parses to null, the call throws, and the
                        // catch returns an empty list.
                        return JsonConvert.DeserializeObject<List<RecentFileRecord>>(json).OrderByDescending((RecentFileRecord rf) => rf.EpochDateLastOpened).ToList();
                    }
                    catch (Exception)
                    {
                        return new List<RecentFileRecord>();
                    }
                }
                // With no stored file, "[]" is written so later reads and updates find a file.
                List<RecentFileRecord> list = new List<RecentFileRecord>();
                string value = JsonConvert.SerializeObject(list);
                File.WriteAllText(path, value);

                return list.OrderByDescending((RecentFileRecord rf) => rf.EpochDateLastOpened).ToList();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return new List<RecentFileRecord>();
            }
        }

        /// <summary>
        /// Turns one record into a clickable chip in the recent-files panel. Records whose file no
        /// longer exists are skipped here but stay in the JSON.
        /// </summary>
        private void AddRecentFileChip(RecentFileRecord record)
        {
            if (System.IO.File.Exists(record.FilePath))
            {
                System.Windows.Controls.Image icon = new System.Windows.Controls.Image();
                System.Windows.Media.Imaging.BitmapImage iconBitmap = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(".resources/PdfIcon.png",
               System.UriKind.Relative));
                icon.Source = (System.Windows.Media.ImageSource)iconBitmap;
                icon.Width = 16.0;
                string text = record.FilePath;
                int num = 30;
                // A directory longer than 30 characters is cut to its first 30, followed by the
                // literal marker and the file name. For example, a 45-character directory loses
                // its last 15 characters.
                if (Path.GetDirectoryName(text).Length > num)
                {
                    string fileName = Path.GetFileName(text);
                    text = Path.GetDirectoryName(text).Substring(0, num) + ".....\\" + fileName;
                }
                // Tag keeps the record and ToolTip the full path, which the click handler opens.
                // The icon background has alpha 0, so it is transparent.
                Chip chip = new Chip()
                {
                    Foreground = new SolidColorBrush(foregroundColor),
                    Content = text,
                    IsDeletable = false,
                    ToolTip = record.FilePath,
                    Margin = new Thickness(5.0),
                    Tag = record,
                    Icon = icon,
                    Height = 40.0,
                    IconBackground = new SolidColorBrush(Color.FromArgb(0, byte.MaxValue, byte.MaxValue, byte.MaxValue)),
                    Background = new SolidColorBrush(chipBackgroundColor)
                };

                RecentFilesPanel.Items.Add(chip);
                chip.Click += RecentFileChip_Click;
                chip.MouseEnter += RecentFileChip_MouseEnter;
                chip.MouseLeave += RecentFileChip_MouseLeave;
            }
        }

        /// <summary>
        /// Adds a path to the recent list or refreshes its timestamp, writes the list back, and
        /// redraws the chips. It does nothing in restricted mode, and all errors are swallowed.
        /// </summary>
        void AddToRecentFiles(string filePath)
        {
            try
            {
                if (!GetThumbnailsHidden())
                {
                    string path = Path.Combine(AppContext.cyo(), ".RecentFiles.json");

                    List<RecentFileRecord> records = null;

                    int index;

                    if (File.Exists(path))
                    {
                        records = JsonConvert.DeserializeObject<List<RecentFileRecord>>(File.ReadAllText(path));
                        // Sorting newest first makes the trimming below drop the oldest entries.
                        records = records.OrderByDescending((RecentFileRecord rf) => rf.EpochDateLastOpened).ToList();

                        // Paths are matched by exact string, so the same file written with
                        // different casing counts as a separate entry.
                        List<RecentFileRecord> matches = records.FindAll((RecentFileRecord rf) => rf.FilePath == filePath);

                        if (matches.Count == 0)
                        {
                            RecentFileRecord newRecord = new RecentFileRecord
                            {
                                FilePath = filePath,
                                EpochDateLastOpened = AppUtilities.ToUnixTime(DateTime.Now, false)
                            };

                            try
                            {
                                // Removes every index from 15 upward before the new record is
                                // added, so the list holds at most 16. For example, 20 records
                                // lose indexes 19 to 15, leaving 15 plus the new one.
                                for (index = records.Count - 1; index >= 15; index--)
                                {
                                    records.RemoveAt(index);
                                }
                            }
                            catch (Exception)
                            {

                            }

                            records.Add(newRecord);
                        }
                        else
                        {
                            // A path already present only gets its timestamp set to now. No
                            // trimming happens, and the next read sorts it first.
                            foreach (RecentFileRecord match in matches)
                            {
                                match.EpochDateLastOpened = AppUtilities.ToUnixTime(DateTime.Now, false);
                            }
                        }
                    }
                    else
                    {
                        records = new List<RecentFileRecord>();
                        RecentFileRecord firstRecord = new RecentFileRecord
                        {
                            FilePath = filePath,
                            EpochDateLastOpened = AppUtilities.ToUnixTime(DateTime.Now, false)
                        };
                        records.Add(firstRecord);
                    }
                    string value = JsonConvert.SerializeObject(records);
                    File.WriteAllText(path, value);
                    // Reloading rebuilds the chips from the file just written.
                    LoadRecentFiles();
                }
            }
            catch (Exception)
            {

            }
        }

        void Window_Closing(
            object sender,
            CancelEventArgs e)
        {
            // Closing the window in restricted mode removes the extracted file. A failed delete is
            // ignored.
            if (GetThumbnailsHidden())
                try
                {
                    File.Delete(documentPath);
                }
                catch (Exception)
                {
                }
        }
    }

    /// <summary>
    /// Interaction logic for InputPassword.xaml
    /// </summary>
    public sealed partial class PasswordWindow : System.Windows.Window
    {
        string password = string.Empty;

        public PasswordWindow()
        {
            InitializeComponent();
            // The view model receives the password field's value at construction, which is an
            // empty string.
            DataContext = new PasswordViewModel(password);
        }

        public void ShowPasswordDialog()
        {
            // ShowDialog is modal and returns only after the window closes.
            ShowDialog();
        }
    }
}
