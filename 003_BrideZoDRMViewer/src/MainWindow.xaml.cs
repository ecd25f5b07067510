/*
 * Hosts the PDF viewer control in a modal window and applies the payload rules of documents
 * extracted from .pdfe files. The print button is enabled only when the payload allows printing
 * and its print count is below the maximum. Each printed page is checked again, and the process is
 * killed if a limit is crossed. Saving re-protects the edited document into a new .pdfe. ViewPDF
 * is the entry point: it configures the viewer, closes App's loader, shows the window modally and
 * cleans up the extracted copy once it closes. A timer started in the constructor checks for
 * updates once.
 */
using Microsoft.Win32;
using PDFDRM;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Text;
using System.Timers;
using System.Windows;
using iTextSharp.text.pdf;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using DevExpress.Xpf.PdfViewer;

namespace BrideZo_DRM_Viewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Null for plain PDFs; every check below treats null as no restrictions.
        /// </summary>
        private PayloadModel payload;
        string PDFFile;
        string PDFeFile;
        bool PrintStarted = false;
        bool IsPrinting = false;
        bool PrintEnding = false;
        /// <summary>
        /// Set only when the password prompt returns a non-null value.
        /// </summary>
        SecureString DocumentPassword;
        System.Timers.Timer UpdateChecker;

        public MainWindow()
        {
            InitializeComponent();
            DevExpress.Xpf.Core.ThemeManager.SetThemeName(PDFViewer, "Office2019Black");
            PDFViewer.DocumentClosing += PDFViewer_DocumentClosing;
            PDFViewer.PopupMenuShowing += PDFViewer_PopupMenuShowing;
            PDFViewer.PrintPage += PDFViewer_PrintPage;
            this.Closing += MainWindow_Closing;
            // With AutoReset false, Elapsed fires once, 5000 ms after construction, on a
            // thread-pool thread; that is why the handler marshals its dialog through the
            // Dispatcher.
            UpdateChecker = new System.Timers.Timer();
            UpdateChecker.AutoReset = false;
            UpdateChecker.Interval = 5000;
            UpdateChecker.Elapsed += UpdateChecker_Elapsed;
            UpdateChecker.Start();
        }

        /// <summary>
        /// Runs for every printed page. If a payload exists without ExtendedProp, or with
        /// PrintCount above MaxPrintsAllowed, the process is killed. With a maximum of 2, a count
        /// of 2 passes (the test is strict) and a count of 3 kills. After the last page, the
        /// payload is taken from the viewer control and printing is disabled if its count is above
        /// the maximum.
        /// </summary>
        private void PDFViewer_PrintPage(DependencyObject d, PdfPrintPageEventArgs e)
        {
            try
            {
                if (payload != null)
                {
                    if (payload.ExtendedProp == null)
                    {
                        throw new Exception("Printing is not allowed");
                    }

                    if (payload?.ExtendedProp?.PrintCount > payload?.ExtendedProp?.MaxPrintsAllowed)
                    {
                        throw new Exception("You have exceeded the number of prints allowed for this document");
                    }
                }

                if (payload != null && !e.HasMorePages)
                {
                    payload = PDFViewer.payload;
                    if (payload.ExtendedProp?.PrintCount > payload.ExtendedProp?.MaxPrintsAllowed)
                    {
                        btnPrint.IsEnabled = false;
                        PDFViewer.CanPrint = false;
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ".\r\n\r\nThe application will now terminate to prevent unauthorized printing", "PDFe Reader", MessageBoxButton.OK, MessageBoxImage.Hand);
                // Kill stops the process at once, so neither the closing handlers nor the cleanup
                // after ShowDialog in ViewPDF run.
                Process.GetCurrentProcess().Kill();
            }
        }

        private void PDFViewer_PopupMenuShowing(DependencyObject d, PopupMenuShowingEventArgs e)
        {
            // Suppresses the viewer's context menu on every request.
            e.Cancel = true;
        }

        private async void UpdateChecker_Elapsed(object sender, ElapsedEventArgs e)
        {
            var util = new Utility();
            // Item1 says whether an update exists and Item2 is the build shown in the prompt; any
            // failure to launch the download link is swallowed.
            var result = await util.isUpdateAvailable();

            if (result.Item1 == true)
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (System.Windows.Forms.MessageBox.Show(
                            string.Format("A new version of the PDF Reader (Build #{0}) is now available. Download now?", result.Item2)
                            , "BrideZo",
                            System.Windows.Forms.MessageBoxButtons.YesNo,
                            System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                        try
                        {
                            System.Diagnostics.Process.Start(Properties.Settings.Default.UpdateLink);
                        }
                        catch (Exception)
                        {
                        }
                });
            }
        }

        /// <summary>
        /// Copies the secret into an unmanaged Unicode buffer and builds a managed string from it;
        /// the finally block zeroes and frees the buffer even if the copy throws.
        /// </summary>
        private String SecureStringToString(SecureString value)
        {
            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        /// <summary>
        /// Never cancels the close. When the document is modified and the user answers Yes, it
        /// saves only if btnSave is enabled; this file only ever disables btnSave, and only when a
        /// payload exists.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (PDFViewer.Document == null)
            {
                return;
            }

            if (PDFViewer.Document.IsDocumentModified)
            {
                if (System.Windows.Forms.MessageBox.Show("Would you like to save your changes?", "BrideZo", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    if (btnSave.IsEnabled)
                    {
                        btnSave_ItemClick(null, null);
                    }
                }
            }
        }

        private void PDFViewer_DocumentClosing(DependencyObject d, DocumentClosingEventArgs e)
        {
            // Answering No ourselves keeps the viewer from showing its own save prompt;
            // MainWindow_Closing asks instead.
            e.SaveDialogResult = MessageBoxResult.No;
            e.Handled = true;
        }

        private bool IsPrintingAllowed(string PDFFile, bool PdfeCanPrint)
        {
            string unsecstr = "";
            if (DocumentPassword != null)
            {
                unsecstr = SecureStringToString(DocumentPassword);
            }

            var rp = Encoding.ASCII.GetBytes(unsecstr);

            using (PdfReader reader = new PdfReader(PDFFile, rp))
            {
                if (reader.Permissions == 0)
                {
                    return true;
                }
                else
                {
                    return (PdfEncryptor.IsPrintingAllowed(Convert.ToInt32(reader.Permissions)) & PdfeCanPrint);
                }
            }
        }

        /// <summary>
        /// Title is the caption suffix, PDFFile the file actually displayed, DeleteAfterView
        /// whether to remove it and its folder afterwards, model the payload or null, and PDFeFile
        /// the original encrypted path.
        /// </summary>
        public void ViewPDF(string Title, string PDFFile, bool DeleteAfterView, PayloadModel model, string PDFeFile)
        {
            this.PDFeFile = PDFeFile;
            if (model != null)
            {
                btnPrint.IsEnabled = false;
                btnSave.IsEnabled = false;

                if (model.AllowPrinting)
                {
                    try
                    {
                        // A missing ExtendedProp throws and lands in the catch, leaving printing
                        // disabled. For example, count 1 of max 3 enables the button, while 3 of 3
                        // does not.
                        if (model.ExtendedProp.PrintCount < model.ExtendedProp.MaxPrintsAllowed)
                        {
                            btnPrint.IsEnabled = true;
                        }
                    }
                    catch (Exception)
                    {
                        btnPrint.IsEnabled = false;
                    }
                    
                }
            }
            // Shows the window and pumps messages so it is created before the document is opened
            // into the viewer.
            Show();
            
            System.Windows.Forms.Application.DoEvents();
            this.payload = model;
            // Let's Open the File first ...
            PDFViewer.payload = model;
            PDFViewer.PDFFile = PDFFile;
            PDFViewer.PDFeFile = PDFeFile;
            this.PDFFile = PDFFile;
            // The viewer's own print permission mirrors the button chosen above.
            PDFViewer.CanPrint = btnPrint.IsEnabled;
            PDFViewer.OpenDocument(PDFFile);
            PDFViewer.GetDocumentPassword += PDFViewer_GetDocumentPassword;
            PDFViewer.DocumentLoaded += PDFViewer_DocumentLoaded;

            this.Title = "BrideZo Reader - " + Title;
            
            // Closes the loader that App.OpenPDF created.
            App.Loader.Close();
            // Hides the window because WPF's ShowDialog throws on a window that is already
            // visible; ShowDialog then blocks until the user closes it.
            Hide();
            ShowDialog();

            try
            {
                // Closes the document first so the file is released before it is deleted.
                PDFViewer.CloseDocumentCommand.Execute(null);

                if (DeleteAfterView)
                {
                    var Directory = Path.GetDirectoryName(PDFFile);
                    Guid g;
                    // Deletes only when the parent folder's name parses as a Guid, so for a path
                    // like Temp\<guid>\doc.pdf the whole Guid folder is removed recursively; any
                    // error is ignored.
                    if (Guid.TryParse(Path.GetFileName(Directory), out g))
                    {
                        File.Delete(PDFFile);
                        System.IO.DirectoryInfo di = new DirectoryInfo(Directory);
                        di.Delete(true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reapplies the same button rules as ViewPDF on every load; plain PDFs are left untouched.
        /// </summary>
        private void PDFViewer_DocumentLoaded (object sender, RoutedEventArgs e)
        {
            if (payload == null)
            {
                return;
            }

            btnPrint.IsEnabled = false;
            btnSave.IsEnabled = false;
            if (payload.AllowPrinting)
            {
                try
                {
                    if (payload.ExtendedProp.PrintCount < payload.ExtendedProp.MaxPrintsAllowed)
                    {
                        btnPrint.IsEnabled = true;
                    }
                }
                catch (Exception)
                {
                    btnPrint.IsEnabled = false;
                }

            }
        }

        private void PDFViewer_GetDocumentPassword(DependencyObject d, GetDocumentPasswordEventArgs e)
        {
            SecureString unsecstr = new SecureString();

            var pw = new PasswordView();

            // The SecureString created above is replaced by the prompt's result. A null result is
            // still passed on as the password but is not remembered.
            unsecstr = pw.GetPassword();
            if (unsecstr != null)
            {
                DocumentPassword = unsecstr;
            }

            e.Password = unsecstr;
            e.Handled = true;
        }

        private void btnSave_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // Without a payload, the viewer's own Save As is used.
            if (payload == null)
            {
                PDFViewer.SaveAsCommand.Execute(null);
                return;
            }
            else
            {
                PayLoadController plc = new PayLoadController();

                var SaveFile = new SaveFileDialog();
                SaveFile.Title = "Save Encrypted PDF As...";
                SaveFile.DefaultExt = ".pdfe";
                SaveFile.Filter = "Encrypted PDF|*.pdfe";
                SaveFile.OverwritePrompt = true;

                //Save The file to a temp location ...
                var tempfile = Path.GetTempFileName();
                tempfile = Path.ChangeExtension(tempfile, "pdf");
                // The current document, edits included, is written to a temporary .pdf path before
                // the user picks a target.
                PDFViewer.SaveDocument(tempfile);

                try
                {
                    if (SaveFile.ShowDialog() == true)
                    {
                        payload.FileNameV2 = Path.GetFileName(tempfile);
                        // The payload is given the temp file's name, then the temp PDF is wrapped
                        // with it into the chosen .pdfe file.
                        plc.ProtectPDF(tempfile, payload, SaveFile.FileName);
                    }
                }
                finally
                {
                    // Runs whether the dialog was cancelled or protection failed, so the
                    // unprotected copy does not stay on disk.
                    File.Delete(tempfile);
                }
            }
        }

        

        private void btnPrint_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            // When a payload forbids printing, nothing happens; otherwise the viewer prints and
            // PDFViewer_PrintPage checks each page.
            if (payload != null)
            {
                if (!payload.AllowPrinting)
                {
                    return;
                }
            }
            PDFViewer.PrintDocumentCommand.Execute(null);
        }
    }
}
