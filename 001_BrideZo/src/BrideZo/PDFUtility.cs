/*
 * Wraps several PDF libraries (Aspose.Pdf, iTextSharp, the DevExpress document processor and
 * Gnostice PDFOne) behind one class. Each public operation reads a source PDF, writes a sibling
 * file with a suffix such as "_rotated", "_compressed" or "_edited", and returns a flag or the
 * output path. Most operations follow the same order: preprocessPDF first, which checks the file
 * exists, prompts for a password when the PDF is protected and enforces edition usage limits; then
 * the library work; then postprocessPDF, which records usage, may open the result and may ask for
 * a survey. The IsApiCall flag set by the constructor cuts both hooks short, so in that mode there
 * are no dialogs and no usage counting. Split-by-text reads a rectangle on each page through
 * getTextAtLocation, expiry methods inject open-action JavaScript that toggles per-page cover
 * fields, and static helpers count pages, build a merge table of contents and expand
 * random-character placeholders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using BrideZo.Viewer;
using Application = System.Windows.Application;
using Aspose.Pdf;
using Aspose.Pdf.Devices;
using Aspose.Pdf.Facades;
using DevExpress.Xpf.DocumentViewer;
using DevExpress.Xpf.PdfViewer;
using iTextSharp.text;
using iTextSharp.text.pdf;
using IOPath = System.IO.Path;
using PDFDRM;
using SettingsProvider;
using StringSearcher;
using Document = iTextSharp.text.Document;
using Rectangle = System.Drawing.Rectangle;
using HorizontalAlignment = Aspose.Pdf.HorizontalAlignment;
using VerticalAlignment = Aspose.Pdf.VerticalAlignment;
using MessageBox = System.Windows.MessageBox;
using Stamp = Aspose.Pdf.Facades.Stamp;

namespace BrideZo
{
    /// <summary>
    /// Instances carry only the Aspose license object and the IsApiCall flag. The random generator
    /// and license key strings are static and shared by every instance, so creating a new
    /// PDFUtility (as SplitPDFByRange does) costs a license load but shares no other per-operation
    /// state.
    /// </summary>
    public class PDFUtility
    {
        #region "global variables and structures"

        /// <summary>
        /// When true, preprocessPDF returns true at once and postprocessPDF returns at once. That
        /// skips the existence check, the password prompt, the usage-limit check and usage
        /// recording. setPDFExpiryWithDRM also skips logging the payload in this mode.
        /// </summary>
        public bool IsApiCall = false;
        private Aspose.Pdf.License license;


        public List<string> resultFiles;

        public static string selectPDFKey = @"YOUR_SELECTPDF_LICENSE_KEY";
        /// <summary>
        /// Passed to the constructor of every Gnostice PDFDocument created here (expiry and
        /// metadata operations), so it must be valid before those methods run.
        /// </summary>
        public static string pdfOneLicense = "YOUR_PDFONE_LICENSE_KEY";

        /// <summary>
        /// One Random shared by all callers. GetRandomNumber locks it because System.Random is not
        /// thread-safe and GenerateReplacementStringFrom calls it from Parallel.ForEach.
        /// </summary>
        private static Random _random = new Random();
        #endregion

        /// <summary>
        /// Applies the Aspose license on every construction, before any Aspose Document is opened
        /// by this instance. isApi defaults to false, so UI callers get prompts and usage tracking
        /// unless they opt out.
        /// </summary>
        public PDFUtility(bool isApi = false) { license = new Aspose.Pdf.License();

            license.SetLicense("BrideZo.Aspose.Pdf.lic");


            IsApiCall = isApi;
        }


        #region "PDF processing operations"


        /// <summary>
        /// Performs operations that are common to all PDF operations
        /// </summary>
        /// <param name="file"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool preprocessPDF(string file, ref string password)
        {
            // In API mode the password is neither detected nor prompted for, so it stays exactly
            // as the caller passed it, and no usage quota is checked.
            if (IsApiCall == true)
            {
                return true;
            }
            string openPassword = "";
            // A missing file is reported with a message box and a false result rather than an
            // exception; every caller treats false as "stop without writing output".
            if (!File.Exists(file))
            {
                MessageBox.Show($"Could not find the file '{file}'. Please make sure that the file exists and that you have full read and write permissions to it.", "BrideZo", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            try
            {
                // The prompt only happens when the caller supplied no password. A non-empty
                // password is passed through unchanged and is not verified here; a wrong one
                // surfaces later when the caller opens the document.
                if (string.IsNullOrEmpty(password))
                {
                    PdfFileInfo pdfinfo = new PdfFileInfo(file);
                    password = "";
                    openPassword = "";
                    // Either an open password or an edit (owner) password is enough to ask the
                    // user, since the later Aspose open needs the password in both cases.
                    if (pdfinfo.HasOpenPassword == true || pdfinfo.HasEditPassword == true)
                    {
                        // The WPF prompt must be created on the UI thread. Dispatcher.Invoke
                        // blocks until the dialog closes, so openPassword has its final value
                        // before it is copied to password below.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            PasswordPromptView prompt = new PasswordPromptView();
                            if (prompt.ShowPasswordPrompt(file) == System.Windows.Forms.DialogResult.OK)
                            {
                                openPassword = prompt.password;
                                // The typed password is checked by opening the file with Aspose
                                // and disposing it at once. If that open throws, the password is
                                // reset to empty. Cancelling the dialog also leaves it empty.
                                try
                                {
                                    Aspose.Pdf.Document pdf = new Aspose.Pdf.Document(file, openPassword);
                                    pdf.Dispose();
                                }
                                catch (Exception)
                                {
                                    openPassword = "";
                                }
                            }
                        }));
                    }

                    // Writing back through ref lets the caller open the document with the same
                    // password the user just confirmed.
                    password = openPassword;
                }

                // Trial limits apply only from day 14 of installation onward. For example, on day
                // 13 any number of PDFs passes. On day 14 with TotalProcessed at or above
                // gTotalPDFsAllowed, the purchase dialog is shown and the operation is refused.
                if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL && App.gTotalDaysInstalled >= 14)
                {
                    MonthlyUsageController monthUsageController = new MonthlyUsageController();

                    if (monthUsageController.GetCurrentMonthlyUsage().TotalProcessed >= App.gTotalPDFsAllowed)
                    {
                        // Shown on the UI thread, because callers such as mergePDFFiles may run
                        // this check from async code.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            BuyMorePDFProcessingView buyMorePDFs = new BuyMorePDFProcessingView();
                            buyMorePDFs.ShowDialog();
                        }));

                        return false;
                    }
                }
                else if ((App.gApplicationEdition == App.LICENSE_TYPE_ENUM.BUSINESS_GOLD) | (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.BUSINESS_PLATINUM) | (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.BUSINESS_STANDARD))
                {
                    // Business editions compare a separate usage count against the same allowance
                    // and show an upgrade prompt instead. The single | operators evaluate all
                    // three edition comparisons, which gives the same result as || here.
                    if (BusinessEditionController.GetCurrentUsageCount() >= App.gTotalPDFsAllowed)
                    {
                        Utility.showTrialMessageBox($"You have reached the maximum number of PDFs that can be processed in a month for this Business Plan ({App.gTotalPDFsAllowed})", "Would you like to upgrade your plan now?");
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // ex.ToString() includes inner exceptions, so a parser failure deep inside the
                // library that reports a missing startxref is replaced by a readable message. Any
                // other failure is rethrown with its original stack by the bare throw.
                if (ex.ToString().Contains("Reason: Startxref not found"))
                {
                    throw new Exception("Invalid PDF file. Make sure this file is a valid PDF document");
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Performs all operations required to rotate pages in a PDF file
        /// </summary>
        /// <remarks></remarks>
        public bool rotatePDF(string file, int rotation, string pageRanges, int totalPages, ref string outputFile)
        {
            // The output path is set before preprocessing, so the caller receives the intended
            // "_rotated" path even when the method returns false without writing it.
            var sourceFile = Path.GetDirectoryName(file);
            var newFile = Path.GetFileNameWithoutExtension(file) + "_rotated.pdf";
            outputFile = Path.Combine(sourceFile, newFile);
            var pdfPassword = "";
            // Starting from an empty password makes preprocessPDF prompt if the file is protected;
            // the confirmed password is then used to open and post-process.
            if (!preprocessPDF(file, ref pdfPassword))
            {
                return false;
            }

            Aspose.Pdf.Rotation rotationEnum = Rotation.None;
            // Only the four right angles map to a rotation; any other value (for example 45) falls
            // to Rotation.None, so pages are saved with no rotation.
            switch (rotation)
            {
                case 0:
                    rotationEnum = Rotation.None;
                    break;
                case 90:
                    rotationEnum = Rotation.on90;
                    break;
                case 180:
                    rotationEnum = Rotation.on180;
                    break;
                case 270:
                    rotationEnum = Rotation.on270;
                    break;
                default:
                    rotationEnum = Rotation.None;
                    break;
            }

            using (var pdf = new Aspose.Pdf.Document(file, pdfPassword))
            {
                // A null or empty range string applies the rotation to every page.
                if (string.IsNullOrEmpty(pageRanges))
                {
                    foreach (Page page in pdf.Pages)
                    {
                        page.Rotate = rotationEnum;
                    }
                }
                else
                {
                    // Ranges are comma-separated items of the form "a-b" or "a". For "1-3,7" on a
                    // 5-page file, pages 1 to 3 rotate. Then "7" gives start 7 and end 7, the end
                    // is clamped to 5, start and end now differ, and the loop from 7 to 5 runs
                    // zero times, so that item changes nothing.
                    var pageRangesList = pageRanges.Split(',');
                    foreach (var range in pageRangesList)
                    {
                        // Convert.ToInt32 accepts surrounding spaces but throws on empty or
                        // non-numeric text, which ends the whole operation before anything is
                        // saved.
                        int startPage = Convert.ToInt32(range.Split('-')[0]);
                        int endPage = startPage;
                        try
                        {
                            // An item without a dash has no second part. The resulting index
                            // exception is swallowed, leaving endPage equal to startPage, which
                            // makes it a single-page item.
                            endPage = Convert.ToInt32(range.Split('-')[1]);
                        }
                        catch 
                        {
                        }

                        // Reversed ranges such as "5-2" are rejected before clamping, so the clamp
                        // below cannot hide them.
                        if (endPage < startPage)
                        {
                            throw new Exception("Invalid page range specied");
                        }

                        // Clamping lets a range like "3-99" run to the last page instead of
                        // indexing past the 1-based Aspose page collection.
                        if (endPage > totalPages)
                        {
                            endPage = totalPages;
                        }

                        if (startPage == endPage)
                        {
                            pdf.Pages[startPage].Rotate = rotationEnum;
                        }
                        else
                        {
                            for (var i = startPage; i <= endPage; i++)
                            {
                                pdf.Pages[i].Rotate = rotationEnum;
                            }
                        }
                    }
                }
                // Saved inside the using block so the document is disposed only after the file is
                // written.
                pdf.Save(outputFile);
            }

            // Records usage without opening the result; the file's password is passed on for
            // consistency with the other operations.
            postprocessPDF(outputFile, pdfPassword, false);
            return true;
        }

        /// <summary>
        /// Performs all operation to compress a pdf file
        /// </summary>
        public string compressPDF(string file, bool linkDupStreams, bool removeUnsedObjects, bool removeUnusedStreams, bool compressImages, int imageQuality, out double newSize, string password = "")
        {
            // Output goes beside the source as "<name>_compressed.pdf", overwriting any earlier
            // result of the same name.
            var sourceFile = Path.GetDirectoryName(file);
            var newFile = Path.GetFileNameWithoutExtension(file) + "_compressed.pdf";

            var OutputFile = Path.Combine(sourceFile, newFile);
            // newSize is set before the early exit so the out parameter is defined; a refused
            // preprocess returns an empty string, not null.
            newSize = 0;
            if (!preprocessPDF(file, ref password))
            {
                return "";
            }

            Aspose.Pdf.Document pdf = new Aspose.Pdf.Document(file, password);
            // Each caller flag maps one-to-one onto an Aspose optimization option. imageQuality
            // only matters when compressImages is true.
            pdf.OptimizeResources(new Aspose.Pdf.Document.OptimizationOptions() { LinkDuplcateStreams = linkDupStreams, RemoveUnusedObjects = removeUnsedObjects, RemoveUnusedStreams = removeUnusedStreams, CompressImages = compressImages, ImageQuality = imageQuality });
            pdf.Save(OutputFile);
            pdf.Dispose();

            System.IO.FileInfo fileInfo = new System.IO.FileInfo(OutputFile);
            // Size is reported in kilobytes of 1000 bytes. The division is done on the long length
            // before conversion, so the fraction is dropped: 2,345,678 bytes gives 2345, not
            // 2345.678.
            newSize = fileInfo.Length / 1000;
            postprocessPDF(OutputFile, password);
            return OutputFile;
        }
        /// <summary>
        /// Performs all operations to unlock a password protected PDF file
        /// </summary>
        /// <remarks></remarks>
        public bool unlockPDF(string file, string password, ref string OutputFile)
        {
            // Preprocessing comes first here, and OutputFile is assigned only afterwards, so a
            // refusal leaves the caller's variable untouched. A caller-supplied password skips the
            // prompt.
            if (!preprocessPDF(file, ref password))
            {
                return false;
            }

            var sourceFile = Path.GetDirectoryName(file);
            var newFile = Path.GetFileNameWithoutExtension(file) + "_unlocked.pdf";
            OutputFile = Path.Combine(sourceFile, newFile);
            using (var pdf = new Aspose.Pdf.Document(file, password))
            {
                // Decrypt removes the encryption before saving, so the "_unlocked" copy opens
                // without a password while the source file is left as it was.
                pdf.Decrypt();
                pdf.Save(OutputFile);
            }
            postprocessPDF(OutputFile, password, false);
            return true;
        }

        /// <summary>
        /// Performs all operations required to merge selected PDF files into one PDF file
        /// </summary>
        public async Task<bool> mergePDFFiles(List<string> pdfFiles, string outputFile, bool createToc = true)
        {
            // GetTempFileName creates an empty temporary file. The merge is written there first
            // and copied to outputFile only at the end, so the destination is not touched if
            // merging fails midway.
            var tempFile = Path.GetTempFileName();

            Dictionary<string, string> pdfPasswordDictionary = new Dictionary<string, string>();
            // Every input is checked and unlocked before any merging starts. The first refusal
            // returns false and no output is written.
            foreach (var file in pdfFiles)
            {
                var pdfPassword = "";
                if (!preprocessPDF(file, ref pdfPassword))
                {
                    return false;
                }

                // A path listed twice keeps one dictionary entry, so its pages are added to the
                // merge only once.
                if (!pdfPasswordDictionary.ContainsKey(file))
                {
                    pdfPasswordDictionary.Add(file, pdfPassword);
                }
            }

            var start = DateTime.Now;

            // Each source document's pages are appended in turn to a new empty document, carrying
            // its stored password.
            Aspose.Pdf.Document newDoc = new Aspose.Pdf.Document();
            foreach (var pdfFile in pdfPasswordDictionary)
            {
                Aspose.Pdf.Document pdfmaster = new Aspose.Pdf.Document(pdfFile.Key, pdfFile.Value);
                newDoc.Pages.Add(pdfmaster.Pages);
            }
            // The save runs on the thread pool so the UI stays responsive. Execution resumes here
            // before the document is disposed.
            await Task.Run(() =>
            {
                newDoc.Save(tempFile);
            });
            newDoc.Dispose();
            newDoc = null;

            var end = DateTime.Now;
            
            var durationtaken = end.Subtract(start);

            // The table of contents maps each file name to the page where that file starts in the
            // final output.
            if (createToc == true)
            {
                Dictionary<string,int> toc = new Dictionary<string, int>();

                // Counting starts at 2 because AddTableOfContentsToPDF inserts its page at
                // position 1, shifting every merged page down by one. Example: A with 3 pages and
                // B with 5 gives A→2 and B→5.
                int currentToc = 2;
                foreach (var pdfFile in pdfFiles)
                {
                    int numPages;
                    // Page counts are read with the same password that preprocessPDF collected for
                    // that file.
                    using (PdfFileInfo pdfInfo = new PdfFileInfo(pdfFile, pdfPasswordDictionary[pdfFile]))
                    {
                        numPages = pdfInfo.NumberOfPages;
                    }
                    toc.Add(Path.GetFileNameWithoutExtension(pdfFile), currentToc);
                    currentToc += numPages;
                }

                // A failed table of contents is not fatal. The user is warned and tempFile still
                // points at the plain merge, which is then copied as the result.
                try
                {
                    // On success the result lives in a new temporary file, so tempFile is
                    // repointed to it before the final copy.
                    var toTemp = AddTableOfContentsToPDF(tempFile, toc);
                    tempFile = toTemp;
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Your files have been merged but we could not add a table of contents.", System.Windows.Forms.Application.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            // The overwrite flag lets a merge replace an existing file at outputFile.
            File.Copy(tempFile, outputFile, true);
            try
            {
                // Failure to delete the temporary file is ignored; the merged output is already in
                // place.
                File.Delete(tempFile);
            }

            catch (Exception e)
            {

            }
            // businessCount equals the number of input files, so a business plan is charged once
            // per merged file. A trial is still charged one unit.
            postprocessPDF(outputFile, "", false, pdfFiles.Count);
            return true;
        }

        /// <summary>
        /// Performs all operations required to extract every nth page specified from a PDF file
        /// </summary>
        public Tuple<bool,List<string>> extractEveryNthPage(int n, string pdfFile, string outputFile, int totalPages, bool useSelectionForFileName, PDFViewer.DocumentCoordinates cordinates, string fileNameformat = "", string password = "")
        {
            // Starts from the caller's password so a known password skips the prompt; the
            // confirmed one is used for every extraction.
            var pdfPassword = password;
            if (!preprocessPDF(pdfFile, ref pdfPassword))
            {
                return new Tuple<bool, List<string>>(false, null);
            }

            List<string> resultingFiles = new List<string>();
            // Pages are cut into consecutive chunks of n. With n=3 and 8 pages the chunks are 1-3,
            // 4-6 and 7-8, the last one clamped to totalPages.
            for (var i = 1; i <= totalPages; i = i + n)
            {
                var j = i + (n - 1);
                if (j > totalPages)
                {
                    j = totalPages;
                }

                string replacementFile;
                if (useSelectionForFileName == true)
                {
                    // The file name comes from the text inside the selected rectangle on the first
                    // page of the chunk. Characters that are invalid in file names become spaces.
                    replacementFile = getTextAtLocation(cordinates, pdfFile, i).Trim();
                    foreach (var c in IOPath.GetInvalidFileNameChars())
                    {
                        replacementFile = replacementFile.Replace(c, Convert.ToChar(" "));
                    }

                    // The template may contain {{pdfselection}}, {{pagefrom}} and {{pageto}}. For
                    // example, "Inv {{pdfselection}} p{{pagefrom}}-{{pageto}}" with selected text
                    // "A/1" on chunk 1-3 becomes "Inv A 1 p1-3", since '/' was replaced by a
                    // space.
                    replacementFile = fileNameformat.Replace("{{pdfselection}}", replacementFile);
                    replacementFile = replacementFile.Replace("{{pagefrom}}", i.ToString()).Replace("{{pageto}}", j.ToString());
                }
                else
                {
                    // Without a selection, names follow "<output base>_<from>_<to>", for example
                    // "out_4_6".
                    replacementFile = string.Format("{0}_{1}_{2}", Path.GetFileNameWithoutExtension(outputFile), i, j);
                }

                // Files go into the output file's directory. A repeated selected text produces the
                // same name, and extractPages then overwrites the earlier chunk.
                var newFile = Path.GetDirectoryName(outputFile) + "\\" + replacementFile.Trim() + ".pdf";
                // extractPages also calls postprocessPDF, so each chunk is recorded separately.
                extractPages(pdfFile, newFile, i, j, pdfPassword);
                resultingFiles.Add(newFile);
            }

            // One more usage record is made for the job as a whole, using the outputFile path
            // passed in.
            postprocessPDF(outputFile, pdfPassword);
            return new Tuple<bool, List<string>>(true, resultingFiles);
        }

        /// <summary>
        /// Returns the first line of text found inside the given rectangle on one page. If the text
        /// has no line break, the rectangle is widened horizontally and read again, up to 20 times.
        /// </summary>
        private string getTextAtLocation(PDFViewer.DocumentCoordinates cordinates, string file, int page)
        {
            string extractedText = "";
            // The DevExpress processor is used on the UI thread through Dispatcher.Invoke. The
            // caller blocks until extraction finishes, and the document is loaded again on every
            // call.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                DevExpress.Pdf.PdfDocumentProcessor proc = new DevExpress.Pdf.PdfDocumentProcessor();
                proc.LoadDocument(file);

                int attempts = 0;
                do
                {
                    DevExpress.Pdf.PdfRectangle area = new DevExpress.Pdf.PdfRectangle(cordinates.minX, cordinates.minY, cordinates.maxX, cordinates.maxY);
                    DevExpress.Pdf.PdfDocumentArea docArea = new DevExpress.Pdf.PdfDocumentArea(page, area);
                    extractedText = proc.GetText(docArea);

                    // A CRLF in the result is taken as the sign that at least one whole line was
                    // captured; without it the area is widened.
                    if (!extractedText.Contains("\r\n"))
                    {
                        // Each widening halves minX and grows maxX by half. For example, 100..200
                        // becomes 50..300, then 25..450.
                        cordinates.minX = cordinates.minX - (cordinates.minX / 2);
                        cordinates.maxX = cordinates.maxX + (cordinates.maxX / 2);
                    }

                } while (!(extractedText.Contains("\r\n")) && ++attempts < 20);
            }));

            if (extractedText.Contains("\r\n"))
            {
                // Splitting on the characters '\r' and '\n' keeps the text before the first break.
                // Text that begins with a break yields an empty string.
                extractedText = extractedText.Split("\r\n".ToCharArray())[0];
            }

            return extractedText;
        }

        /// <summary>
        /// Performs all operations required to extract pages from a pdf file
        /// </summary>
        /// <remarks></remarks>
        public bool extractPages(string sourcePDFpath, string outputPDFpath, int startpage, int endpage, string pdfPassword = "")
        {
            // Copies the inclusive page range startpage..endpage into a new file using
            // iTextSharp's PdfCopy. This lets it be called from worker threads without any UI
            // dependency.
            PdfReader reader = null;
            Document document = null;
            PdfCopy pdfcopy = null;
            PdfImportedPage page = null;


            // The password is converted to ASCII bytes, so any non-ASCII character becomes '?'
            // before iTextSharp uses it.
            reader = new PdfReader(sourcePDFpath, System.Text.Encoding.ASCII.GetBytes(pdfPassword));
            // The output document starts with the start page's size, taking its rotation into
            // account; PdfCopy keeps each copied page's own size.
            document = new Document(reader.GetPageSizeWithRotation(startpage));
            // FileMode.Create overwrites an existing file at the output path.
            pdfcopy = new PdfCopy(document, new FileStream(outputPDFpath, FileMode.Create));
            document.Open();
            for (var i = startpage; i <= endpage; i++)
            {
                page = pdfcopy.GetImportedPage(reader, i);
                pdfcopy.AddPage(page);
            }
            // Closing the document finishes the copy and closes the output stream. The reader is
            // closed after it because the imported pages read from it until then.
            document.Close();
            reader.Close();
            // Each extracted file is recorded as one processed PDF.
            postprocessPDF(outputPDFpath, pdfPassword);
            return true;
        }

        /// <summary>
        /// Performs all operations required to split a PDF based on Text and Pattern found in the document
        /// </summary>
        /// <remarks></remarks>
        public async Task<List<string>> SplitPDFByTextPositionAndPattern(string fileToSplit, string saveFileTemplate, PDFViewer.DocumentCoordinates cordinates, string pattern, bool matchCase, bool useSelectionForFileName)
        {
            // This split runs without preprocessPDF. The password stays empty and the source is
            // opened without one.
            List<string> resultsList = new List<string>();
            var pdfPassword = "";

            // The Aspose document is used only for its page count; text comes from
            // getTextAtLocation.
            var pdfDoc = new Aspose.Pdf.Document(fileToSplit);
            List<KeyValuePair<string, PageRangeStruct>> pageRangeList = new List<KeyValuePair<string, PageRangeStruct>>();
            int i = 0;
            string prev = "";
            for (var page = 1;page <= pdfDoc.Pages.Count;page++)
            {
                var s = getTextAtLocation(cordinates,fileToSplit, page);
                // A page starts a new section when its selected text passes the pattern test and
                // differs from the previous section's text. prev changes only on a match. Example:
                // headings A, A, B, x (no match), B, C on pages 1 to 6 give sections A:1-2, B:3-5
                // and C:6-6.
                if (Searcher.IsTextLike(s, pattern, matchCase) && !(s == prev))
                {
                    prev = s;
                    // Each new section provisionally runs to the last page; the next match
                    // shortens it.
                    var pageRange = new PageRangeStruct() { StartPage = page, EndPage = pdfDoc.Pages.Count};
                    pageRangeList.Add(new KeyValuePair<string, PageRangeStruct>(s,pageRange));
                    // KeyValuePair is immutable and PageRangeStruct is a value type, so the
                    // previous entry is rebuilt with its corrected EndPage and stored back at the
                    // same index.
                    if (i > 0)
                    {
                        var str = pageRangeList[i - 1].Key;
                        var r = pageRangeList[i - 1].Value;
                        r.EndPage = pageRange.StartPage - 1;
                        pageRangeList[i-1]= new KeyValuePair<string, PageRangeStruct>(str,r);
                    }
                    i++;
                }
            }

            // The template's base name is the format for output names. Pages before the first
            // match belong to no section and are not written.
            string fileNameformat = Path.GetFileNameWithoutExtension(saveFileTemplate);


            foreach (var kvp in pageRangeList)
            {
                string replacementFile = "";

                if (useSelectionForFileName == true)
                {
                    replacementFile = kvp.Key.Trim();
                    foreach (var c in IOPath.GetInvalidFileNameChars())
                    {
                        replacementFile = replacementFile.Replace(c, Convert.ToChar(" "));
                    }
                    replacementFile = fileNameformat.Replace("{{pdfselection}}", replacementFile);
                    replacementFile = replacementFile.Replace("{{pagefrom}}", kvp.Value.StartPage.ToString()).Replace("{{pageto}}", kvp.Value.EndPage.ToString());
                }
                else
                {
                    replacementFile = string.Format("{0}_{1}_{2}", IOPath.GetFileNameWithoutExtension(fileNameformat), kvp.Value.StartPage, kvp.Value.EndPage);
                }

                // Each section is written to the template's directory as <name>.pdf.
                var resultingFile = IOPath.GetDirectoryName(saveFileTemplate) + "\\" + replacementFile.Trim() + ".pdf";

                // Extraction runs on the thread pool but is awaited one at a time, so files are
                // written in section order.
                await Task.Run(() =>
                {
                    return extractPages(fileToSplit, resultingFile, kvp.Value.StartPage, kvp.Value.EndPage, pdfPassword);
                });

                resultsList.Add(resultingFile);
            }

            return resultsList;
        }

        /// <summary>
        /// Performs all operations required to split a PDF to individual pages
        /// </summary>
        /// <remarks></remarks>
        public async Task<List<string>> SplitPDFByRange(string fileToSplit, string pageRanges, string saveFileTemplate)
        {
            var pdfPassword = "";
            List<string> results = new List<string>();
            // A separate instance is created with isApi false. Its extractions always run
            // postprocessPDF, whatever this instance's IsApiCall is, and the constructor loads the
            // license again.
            PDFUtility utility = new PDFUtility();
            // An empty range string writes nothing and returns the source path itself as the only
            // result.
            if (pageRanges != "")
            {
                var pages = pageRanges.Split(',').ToList();
                foreach (var item in pages)
                {
                    // Output names append the raw item to the template base; item "2-4" with
                    // template "out.pdf" gives "out_2-4.pdf".
                    string newFile = Path.Combine(Path.GetDirectoryName(saveFileTemplate), Path.GetFileNameWithoutExtension(saveFileTemplate) + "_" + item + ".pdf");
                    if (item.Contains("-"))
                    {
                        int startPage = 0;
                        int endPage = 0;
                        // Both ends must parse as integers, so "3-" or "a-5" throws. int.TryParse
                        // accepts surrounding spaces, so " 2-4" works.
                        if (!int.TryParse(item.Split('-')[0], out startPage))
                        {
                            throw new Exception("Invalid page range");
                        }

                        if (!int.TryParse(item.Split('-')[1], out endPage))
                        {
                            throw new Exception("Invalid page range");
                        }

                        // Extraction runs on the thread pool. Since extractPages returns true when
                        // it does not throw, each processed item adds its file.
                        if (await Task.Run(() => { return utility.extractPages(fileToSplit, newFile, startPage, endPage, pdfPassword); }))
                        {
                            results.Add(newFile);
                        }
                    }
                    else
                    {
                        int page = 0;
                        if (int.TryParse(item, out page))
                        {
                            if (await Task.Run(() => { return utility.extractPages(fileToSplit, newFile, page, page, pdfPassword); }))
                            {
                                results.Add(newFile);
                            }
                        }
                        else
                        {
                            throw new Exception("Invalid page range");
                        }
                    }
                }
            }
            else
            {
                results.Add(fileToSplit);
            }

            // A final usage record uses the first result, which with an empty range string is the
            // source file.
            postprocessPDF(results[0]);
            return results;
        }

        /// <summary>
        /// Protects PDF documents from editing/modification and requests passwords for opening
        /// </summary>
        /// <remarks></remarks>
        public string protectPDF(string file, string userPassword, string ownerPassword, PDFPermissions perms)
        {
            var userpass1 = userPassword;
            string pdfPassword = "";
            // The protected copy goes beside the source as "<name>_protected.pdf".
            var outputFile = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + "_protected.pdf");
            var doubleR = false;

            // Fills pdfPassword with the confirmed password of a protected source, or an empty
            // string.
            if (!preprocessPDF(file, ref pdfPassword))
            {
                return null;
            }

            // pdfPassword starts as an empty string, so this branch runs unless the prompt yields
            // null. The source is re-saved without encryption into a temporary .pdf, and the
            // encryption below reads that copy instead of the original.
            if (pdfPassword != null)
            {
                doubleR = true;
                using (var pdf = new Aspose.Pdf.Document(file, pdfPassword))
                {
                    file = Path.ChangeExtension(Path.GetTempFileName(), "pdf");

                    pdf.Decrypt();
                    pdf.Save(file);
                }
            }
            if (userPassword == "")
            {
                userPassword = userpass1;
            }
            var fileSource = file;
            // The flags occupy distinct bits, so adding them equals OR-ing them. For example,
            // print plus copy gives 2052 + 16 = 2068. All flags false yields 0, which grants none
            // of these permissions.
            int permissions = 0;
            if (perms.canPrint == true)
                permissions = permissions + PdfWriter.ALLOW_PRINTING; // 2052
            if (perms.canCopy == true)
                permissions = permissions + PdfWriter.ALLOW_COPY; // 16
            if (perms.canFill == true)
                permissions = permissions + PdfWriter.ALLOW_FILL_IN; // 256
            if (perms.canScreenReaders == true)
                permissions = permissions + PdfWriter.ALLOW_SCREENREADERS; //  512
            if (perms.canModifyContent == true)
                permissions = permissions + PdfWriter.ALLOW_MODIFY_CONTENTS; // 8
            if (perms.canModifyAnnotations == true)
                permissions = permissions + PdfWriter.ALLOW_MODIFY_ANNOTATIONS; // 32

            // The source is opened read-only with read sharing, and the output is created
            // exclusively, replacing any earlier "_protected" file.
            using (Stream input = new FileStream(fileSource, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (Stream output = new FileStream(outputFile, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    PdfReader pdfreader = new PdfReader(input);
                    // In iTextSharp, the true strength argument selects 128-bit encryption. The
                    // user password is needed to open the file, and the owner password lifts the
                    // permission limits.
                    PdfEncryptor.Encrypt(pdfreader, output, true, userPassword, ownerPassword, permissions);
                }
            }


            // Usage is recorded with the new user password, without opening the file.
            postprocessPDF(outputFile, userPassword, false);

            // The decrypted temporary copy is removed; a failed delete is ignored because the
            // protected output already exists.
            if (doubleR == true)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception e)
                {

                }
            }


            return outputFile;
        }

        /// <summary>
        /// Builds viewer JavaScript that loops over the pages and sets the hidden state of each
        /// field named 'layer' + page number. These are the cover fields created by
        /// AddLayersToPDFDocument. Passing false makes the covers visible, and passing true hides
        /// them.
        /// </summary>
        private string GetLayerVisibilityJS(bool hidden)
        {
            // bool.ToString() gives "True" or "False"; lower-casing makes it a valid JavaScript
            // literal.
            var hiddenbool = hidden.ToString().ToLower();
            var js = $@"
                     
                     for (var i=1;i<=this.numPages;i++){{
                         
                        //this.removeField('layer' + i);
                        var field = this.getField('layer' + i);

                        if (field != null) field.hidden = {hiddenbool};
                        
                     
                     }}
                ";

            return js;
        }

        /// <summary>
        /// Escapes text for a single-quoted JavaScript string literal. Backslashes are doubled
        /// first so the backslashes added for quotes and line breaks are not doubled again; "It's"
        /// becomes "It\'s".
        /// </summary>
        private static string EscapeJavaScriptString(string value)
        {
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        /// <summary>
        /// Draws a white bitmap the size of a page in points, rounded to whole pixels, with a black
        /// notice written from the vertical middle inside a 100-unit-high band. It is used as the
        /// picture on the cover fields.
        /// </summary>
        private System.Drawing.Image GenerateWhiteImnage(float width, float height)
        {
            System.Drawing.Bitmap bitMap = new System.Drawing.Bitmap(Convert.ToInt32(width), Convert.ToInt32(height));

            System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(bitMap);

            graph.FillRectangle(System.Drawing.Brushes.White,
                new System.Drawing.RectangleF(0, 0, width, height));

            System.Drawing.RectangleF rectf = new System.Drawing.RectangleF(0, height / 2, width, 100f);


            graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;
            graph.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Default;

            string caption = "This document has expired or your PDF reader does not support PDFs that expire.";
            if (string.IsNullOrEmpty(caption))
            {
                caption = "This document has expired or your PDF reader does not support PDFs that expire.";
            }

            graph.DrawString(caption, new System.Drawing.Font("Tahoma", 18), System.Drawing.Brushes.Black, rectf);

            graph.Flush();

            return bitMap;
        }


        /// <summary>
        /// Writes a copy of the PDF, under a GUID name in the same folder, in which every page is
        /// covered by a read-only text field the size of the page. Each field is named
        /// layer&lt;i&gt; and carries the notice image. The caller must delete the returned file.
        /// </summary>
        private string AddLayersToPDFDocument(string pdfFile, string password = "")
        {
            var tempFIle = IOPath.Combine(Path.GetDirectoryName(pdfFile), Guid.NewGuid().ToString() + ".pdf");
            System.Drawing.Image fallbackImage;
            using (PdfFileInfo pdfInfo = new PdfFileInfo(pdfFile, password))
            {
                // Only page 1's size is measured. The same image is reused on every page, so pages
                // of another size get an image sized for page 1.
                var width = pdfInfo.GetPageWidth(1);
                var height = pdfInfo.GetPageHeight(1);
                fallbackImage = GenerateWhiteImnage(width, height);
            }

            using (Aspose.Pdf.Document pdfDocument = new Aspose.Pdf.Document(pdfFile, password))
            {

                for (int i = 1; i <= pdfDocument.Pages.Count; i++)
                {
                    var x = pdfDocument.Pages[i];
                    // The field rectangle copies the page's own lower-left and upper-right
                    // corners, so it covers the full page area.
                    Aspose.Pdf.Forms.TextBoxField txtbox = new Aspose.Pdf.Forms.TextBoxField(pdfDocument.Pages[i], new Aspose.Pdf.Rectangle(x.Rect.LLX, x.Rect.LLY, x.Rect.URX, x.Rect.URY));
                    // The name must match the 'layer' + i names used by GetLayerVisibilityJS, or
                    // the script cannot find the field to show or hide.
                    txtbox.PartialName = $"layer{i}";
                    txtbox.Value = "Enable Javascript";
                    txtbox.ReadOnly = true;
                    txtbox.Color = Aspose.Pdf.Color.FromRgb(System.Drawing.Color.AliceBlue);
                    txtbox.AddImage(fallbackImage);

                    // Each field is attached to its own page number in the form.
                    pdfDocument.Form.Add(txtbox, i);
                }

                pdfDocument.Save(tempFIle);
                System.Threading.Thread.Sleep(500);
            }

            return tempFIle;
        }


        /// <summary>
        /// Makes an "_expires" copy whose open action records the first time the file is opened in
        /// the viewer and, on later opens, closes it once more than nDays whole days have passed.
        /// </summary>
        public bool setPDFExpiryAfterNDays(string pdfFile, int nDays, string customMessage, bool hideContentsNoJS, string userPassword, string ownerPassword)
        {
            var pdfPassword = "";
            // A missing message is replaced by a default so the alert always has text.
            if (string.IsNullOrEmpty(customMessage))
            {
                customMessage = "This document is no longer valid.  Please contact the author";
            }
            if (!preprocessPDF(pdfFile, ref pdfPassword))
            {
                return false;
            }

            using (Gnostice.PDFOne.PDFDocument gnosticePDF = new Gnostice.PDFOne.PDFDocument(pdfOneLicense))
            {
                // A random 12-character name keys the first-open timestamp in the viewer's
                // persistent global object, so different protected files do not share one start
                // date.
                string globalVarName = Utility.GenerateRandomString(12);
                // On first open the script stores the current time and marks it persistent. On
                // later opens it rounds the elapsed days: with nDays 7, reopening after 7.4 days
                // rounds to 7 and passes, while 7.6 days rounds to 8 and triggers the covers, the
                // alert and closeDoc.
                string jsCode = $@"

                var expiryAfterDays = {nDays};

                if (global.{globalVarName} != undefined)
                {{
                        var startDate = new Date(global.{globalVarName});
                        var currentDate= new Date();
                        var dateDiffDays = Math.round((currentDate-startDate)/(1000*60*60*24));
                        
                        
                        if (dateDiffDays > expiryAfterDays)
                        {{
                            {GetLayerVisibilityJS(false)}

                            app.alert('{EscapeJavaScriptString(customMessage)}');
                            this.closeDoc(true);
                        }}
               }} 
               else 
               {{
                   global.{globalVarName} = new Date().getTime();
                   
                    global.setPersistent('{globalVarName}',true);
               }}";

                // The result goes beside the original file as "<name>_expires.pdf", not beside the
                // layered temporary copy.
                string outFile = IOPath.Combine(Path.GetDirectoryName(pdfFile), IOPath.GetFileNameWithoutExtension(pdfFile) + "_expires.pdf");

                // With hiding enabled, pdfFile is repointed to the covered temporary copy, and the
                // appended script hides the covers on every open. A reader that does not run
                // JavaScript leaves the covers over the content.
                if (hideContentsNoJS == true)
                {
                    pdfFile = AddLayersToPDFDocument(pdfFile, pdfPassword);
                    jsCode += GetLayerVisibilityJS(true);

                }

                // The same password confirmed by preprocessPDF opens the source, or its covered
                // copy.
                gnosticePDF.Load(pdfFile, pdfPassword);
                gnosticePDF.AddOpenActionJavaScript(jsCode);
                gnosticePDF.Save(outFile);
                gnosticePDF.Close();

                System.Threading.Thread.Sleep(1000);
                // When either password is given, the "_expires" file is encrypted with fixed
                // permissions: no printing, copying or modifying, with form filling and screen
                // readers allowed. The protected copy then replaces it under the same name.
                // protectPDF records its own usage as well.
                if (!string.IsNullOrEmpty(userPassword) || !string.IsNullOrEmpty(ownerPassword))
                {
                    PDFPermissions perms = new PDFPermissions() { canCopy = false, canFill = true, canModifyAnnotations = false, canModifyContent = false, canPrint = false, canScreenReaders = true };
                    var protectedPath = protectPDF(outFile, userPassword, ownerPassword, perms);
                    File.Delete(outFile);
                    File.Move(protectedPath, outFile);
                }

                postprocessPDF(outFile, "", false);

                if (hideContentsNoJS == true)
                {
                    // Deletes the covered temporary copy; the user's original file is untouched.
                    File.Delete(pdfFile);
                }
            }

            return true;
        }
        /// <summary>
        /// Packs the PDF with an expiry payload into a file with the same path and a "pdfe"
        /// extension through PayLoadController. It throws with the controller's message when
        /// packing fails.
        /// </summary>
        public bool setPDFExpiryWithDRM(string pdfFile, DateTime expiryDate, string customMessage, bool useInternetTime, bool expireAfterNDays, int nDays, string userPassword, string ownerPassword,ref string OutputFile)
        {
            if (string.IsNullOrEmpty(customMessage))
            {
                customMessage = "This document is no longer valid.  Please contact the author";
            }

            PayLoadController proxy = new PayLoadController();

            // Dates are stored as epoch values. A new GUID identifies the document, and printing
            // and save-as are disabled.
            PayloadModel payloadModel = new PayloadModel()
            {
                DateCreated = PayLoadController.DateToEpoch(DateTime.Now),
                ExpiryDate = PayLoadController.DateToEpoch(expiryDate),
                ExpiryMessage = customMessage,
                FileNameV2 = Path.GetFileName(pdfFile),
                Identifier = Guid.NewGuid().ToString(),
                UseInternetTime = useInternetTime,
                AllowPrinting = false,
                AllowSaveAs = false,
                ExpireDaysAfterFirstOpen = expireAfterNDays,
                ExpireDaysAfterOpeningNum = nDays,
                HasBeenOpened = false
            };
            OutputFile = Path.ChangeExtension(pdfFile, "pdfe");


            var pdfSource = pdfFile;
            // When passwords are given, the encrypted copy is moved into the user's TEMP folder
            // under the original file name. File.Move fails if a file of that name already exists
            // there.
            if (!string.IsNullOrEmpty(userPassword) || !string.IsNullOrEmpty(ownerPassword))
            {
                PDFPermissions perms = new PDFPermissions() { canCopy = false, canFill = true, canModifyAnnotations = false, canModifyContent = false, canPrint = false, canScreenReaders = true };
                pdfSource = protectPDF(pdfFile, userPassword, ownerPassword, perms);
                string newTempFile = Path.Combine(System.Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User), Path.GetFileName(pdfFile));
                File.Move(pdfSource, newTempFile);
                pdfSource = newTempFile;
            }


            // Item1 of the returned tuple reports success and Item2 carries the error text used
            // below.
            var result = proxy.ProtectPDF(pdfSource, payloadModel, OutputFile);

            // Usage is recorded against the packed source, which is the temporary encrypted copy
            // when passwords were given.
            postprocessPDF(pdfSource, "", false);

            try
            {
                // Only the temporary encrypted copy is deleted, never the caller's own file; a
                // failed delete is ignored.
                if (pdfSource != pdfFile)
                {
                    File.Delete(pdfSource);
                }
            }
            catch (Exception ex)
            {

            }

            if (result.Item1 == true)
            {
                // Successful packages are logged for business reporting except in API mode.
                if (IsApiCall == false)
                {
                    BusinessEditionController.LogPDFeDocument(payloadModel);
                }
                return true;
            }
            else
            {
                throw new Exception(result.Item2);
            }
        }


        /// <summary>
        /// Like setPDFExpiryAfterNDays, but the script compares against a fixed expiry moment
        /// instead of a first-open date. The output path is returned through outputFile.
        /// </summary>
        public bool setPDFExpiry(string pdfFile, DateTime expiryDate, string customMessage, bool hideContentsNoJS, string userPassword, string ownerPassword, ref string outputFile)
        {
            var pdfPassword = "";
            if (string.IsNullOrEmpty(customMessage))
            {
                customMessage = "This document is no longer valid.  Please contact the author";
            }

            if (!preprocessPDF(pdfFile, ref pdfPassword))
            {
                return false;
            }

            using (Gnostice.PDFOne.PDFDocument gnosticePDF = new Gnostice.PDFOne.PDFDocument(pdfOneLicense))
            {
                // The script divides the JavaScript Date by 1000 before comparing, so this value
                // is read as seconds since 1970.
                double epochDate = Utility.toEpochDate(expiryDate);
                string jsCode = $@"
                        var curDate = new Date(); 

                        curDate = curDate / 1000;

                        var finalDate = {epochDate};

                        if (finalDate < curDate)
                        {{ 

                            {GetLayerVisibilityJS(false)}

                            app.alert('{EscapeJavaScriptString(customMessage)}');

                            this.closeDoc(true);
                        }}";

                var temp = Path.GetDirectoryName(pdfFile);
                outputFile = IOPath.Combine(temp, IOPath.GetFileNameWithoutExtension(pdfFile) + "_expires.pdf");

                if (hideContentsNoJS == true)
                {
                    // Repoints pdfFile to the covered temporary copy and appends the code that
                    // hides the covers, so readers without JavaScript show only the notice image.
                    pdfFile = AddLayersToPDFDocument(pdfFile, pdfPassword);
                    jsCode += GetLayerVisibilityJS(true);

                }

                gnosticePDF.Load(pdfFile, pdfPassword);
                gnosticePDF.AddOpenActionJavaScript(jsCode);
                gnosticePDF.Save(outputFile);
                gnosticePDF.Close();

                System.Threading.Thread.Sleep(1000);
                // The same fixed-permission encryption as the N-days variant is applied, replacing
                // outputFile in place.
                if (!string.IsNullOrEmpty(userPassword) || !string.IsNullOrEmpty(ownerPassword))
                {
                    PDFPermissions perms = new PDFPermissions() { canCopy = false, canFill = true, canModifyAnnotations = false, canModifyContent = false, canPrint = false, canScreenReaders = true };
                    var protectedPath = protectPDF(outputFile, userPassword, ownerPassword, perms);
                    File.Delete(outputFile);
                    File.Move(protectedPath, outputFile);
                }

                postprocessPDF(outputFile, "", false);

                if (hideContentsNoJS == true)
                {
                    // Removes the covered temporary copy created above.
                    File.Delete(pdfFile);
                }
            }

            return true;
        }

        /// <summary>
        /// Performs all operations to add watermarks to a PDF file
        /// </summary>
        /// <remarks></remarks>
        public bool addWaterMark(string sFile, string sMark, string imageFile, string stampType, string overlay, string verticalPos, string horizontalPos, int stampAngle, System.Drawing.Font font, System.Drawing.Color fontColor,ref string outputFile)
        {
            var pdfPassword = "";
            if (!preprocessPDF(sFile, ref pdfPassword))
            {
                return false;
            }

            var isOverlay = false;
            Exception errInfo = null;

            switch (stampType.ToUpper())
            {
                case "TEXT":

                    if (overlay.ToLower() == "overlay")
                    {
                        isOverlay = true;
                    }

                    // The text path honours a non-empty outputFile as its destination and fills it
                    // in when empty.
                    addTextWatermarkToFile(sFile, sMark, font, fontColor, isOverlay, stampAngle, verticalPos, horizontalPos, out errInfo, ref outputFile,pdfPassword);

                    break;
                case "IMAGE":
                    if (overlay.ToLower() == "overlay")
                    {
                        isOverlay = true;
                    }

                    // The image path always writes "<name>_watermarked.pdf" beside the source, and
                    // outputFile is then set to that path.
                    addImageWatermarkToFile(sFile, imageFile, isOverlay, stampAngle, verticalPos, horizontalPos, out errInfo, pdfPassword);
                    outputFile = IOPath.Combine(Path.GetDirectoryName(sFile), IOPath.GetFileNameWithoutExtension(sFile) + "_watermarked.pdf");

                    break;
            }

            return true;
        }

        private bool addTextWatermarkToFile(string pdfFile, string caption, System.Drawing.Font font, System.Drawing.Color fontColor, bool overlay, int angle, string verticalPos, string horizontalPos, out Exception errInfo, ref string outputFile, string password = "")
        {
            var temp = Path.GetDirectoryName(pdfFile);
            string outFile;
            // An empty outputFile means "use the default", and the chosen path is written back so
            // addWaterMark can report it.
            if (string.IsNullOrEmpty(outputFile))
            {
                outFile = IOPath.Combine(temp, IOPath.GetFileNameWithoutExtension(pdfFile) + "_watermarked.pdf");
                outputFile = outFile;
            }
            else
            {
                outFile = outputFile;
            }


            Aspose.Pdf.Document pdf = new Aspose.Pdf.Document(pdfFile, password);
            TextStamp textStamp = new TextStamp(caption);

            // Background true draws the stamp beneath the page content; the overlay choice inverts
            // it.
            textStamp.Background = !overlay;
            textStamp.XIndent = 100;
            textStamp.YIndent = 100;
            textStamp.RotateAngle = angle;

            // Unrecognised positions fall back to centring, both vertically here and horizontally
            // below.
            switch (verticalPos.ToLower())
            {
                case "top":
                    textStamp.VerticalAlignment = VerticalAlignment.Top;
                    break;
                case "middle":
                    textStamp.VerticalAlignment = VerticalAlignment.Center;
                    break;
                case "bottom":
                    textStamp.VerticalAlignment = VerticalAlignment.Bottom;
                    break;
                default:
                    textStamp.VerticalAlignment = VerticalAlignment.Center;
                    break;
            }

            switch (horizontalPos.ToLower())
            {
                case "left":
                    textStamp.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case "right":
                    textStamp.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                case "center":
                    textStamp.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
                default:
                    textStamp.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
            }

            try
            {
                // FindFont throws when the system font name is unknown to Aspose, so the stamp
                // falls back to Courier instead of failing.
                textStamp.TextState.Font = Aspose.Pdf.Text.FontRepository.FindFont(font.FontFamily.Name);
            }
            catch (Exception ex)
            {
                textStamp.TextState.Font = Aspose.Pdf.Text.FontRepository.FindFont("Courier");
            }

            // The System.Drawing font size is used unchanged as the stamp's font size.
            textStamp.TextState.FontSize = font.Size;

            if (font.Bold == true)
            {
                textStamp.TextState.FontStyle = Aspose.Pdf.Text.FontStyles.Bold;
            }

            if (font.Italic == true)
            {
                textStamp.TextState.FontStyle = Aspose.Pdf.Text.FontStyles.Italic;
            }

            textStamp.TextState.ForegroundColor = Aspose.Pdf.Color.FromRgb(fontColor);

            // One stamp object is added to every page, so all pages get identical text, font and
            // placement.
            for (int i = 1; i <= pdf.Pages.Count; i++)
            {
                pdf.Pages[i].AddStamp(textStamp);
            }

            errInfo = null;

            pdf.Save(outFile);
            if (string.IsNullOrEmpty(outputFile))
            {
                postprocessPDF(outFile, password);
            }
            
            return true;
        }

        /// <summary>
        /// Stamps the image on every page with the same alignment rules as the text stamp. It
        /// always writes "&lt;name&gt;_watermarked.pdf" beside the source and records usage.
        /// </summary>
        private bool addImageWatermarkToFile(string pdfFile, string imageFile, bool overlay, int angle, string verticalPos, string horizontalPos, out Exception errInfo,string password = "")
        {
            var outFile = IOPath.Combine(Path.GetDirectoryName(pdfFile), IOPath.GetFileNameWithoutExtension(pdfFile) + "_watermarked.pdf");

            Aspose.Pdf.Document pdf = new Aspose.Pdf.Document(pdfFile, password);
            ImageStamp imageStamp = new ImageStamp(imageFile);

            imageStamp.XIndent = 100;
            imageStamp.YIndent = 100;
            imageStamp.RotateAngle = angle;

            switch (verticalPos.ToLower())
            {
                case "top":
                    imageStamp.VerticalAlignment = VerticalAlignment.Top;
                    break;
                case "middle":
                    imageStamp.VerticalAlignment = VerticalAlignment.Center;
                    break;
                case "bottom":
                    imageStamp.VerticalAlignment = VerticalAlignment.Bottom;
                    break;
                default:
                    imageStamp.VerticalAlignment = VerticalAlignment.Center;
                    break;
            }

            switch (horizontalPos.ToLower())
            {
                case "left":
                    imageStamp.HorizontalAlignment = HorizontalAlignment.Left;
                    break;
                case "right":
                    imageStamp.HorizontalAlignment = HorizontalAlignment.Right;
                    break;
                case "center":
                    imageStamp.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
                default:
                    imageStamp.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
            }

            for (int i = 1; i <= pdf.Pages.Count; i++)
            {
                pdf.Pages[i].AddStamp(imageStamp);
            }

            errInfo = null;
            pdf.Save(outFile);

            postprocessPDF(outFile);

            return true;
        }

        /// <summary>
        /// Performs all operations required to modify PDF metadata
        /// </summary>
        /// <remarks></remarks>
        public bool modifyPDFAttributes(string pdfFile, PDFAttributes attributes,ref string outputFile)
        {
            // Preprocessing supplies the password used to open the source.
            var pdfPassword = "";
            if (!preprocessPDF(pdfFile, ref pdfPassword))
            {
                return false;
            }

            // The result goes beside the source as "<name>_edited.pdf"; the reference parameter
            // receives the same path.
            var outFile = IOPath.Combine(Path.GetDirectoryName(pdfFile), IOPath.GetFileNameWithoutExtension(pdfFile) + "_edited.pdf");
            outputFile = outFile;
            var pdf = new Aspose.Pdf.Document(pdfFile, pdfPassword);

            // DocumentInfo edits the loaded document's information dictionary, and the values are
            // written by the Save that follows.
            DocumentInfo docInfo = new DocumentInfo(pdf);
            
            docInfo.Author = attributes.author;
            docInfo.Title = attributes.title;
            docInfo.Subject = attributes.subject;
            docInfo.CreationDate = attributes.dateCreated;
            docInfo.Keywords = attributes.keywords;
            pdf.Save(outFile);

            // A second pass reopens the saved file with Gnostice to set Producer, a fixed Creator
            // string and best compression, then saves over the same file. It must run after the
            // Aspose save because it reads that output.
            Gnostice.PDFOne.PDFDocument p = new Gnostice.PDFOne.PDFDocument(pdfOneLicense);
            p.Load(outFile);
            p.DocInfo.Producer = attributes.producer;
            p.DocInfo.Creator = "BrideZo";
            p.CompressionLevel = Gnostice.PDFOne.PDFCompressionLevel.Best;
            p.Save();
            p.Close();

            postprocessPDF(outFile);

            return true;
        }



        /// <summary>
        /// Gets the current pdf attributes including custom meta tags
        /// </summary>
        /// <remarks></remarks>
        public PDFAttributes getPDFAttributes(string pdfFile)
        {
            // Opened without a password, so a protected file fails here with the library's
            // exception.
            var pdfDoc = new Aspose.Pdf.Document(pdfFile);
            var docInfo = new DocumentInfo(pdfDoc);
            PDFAttributes newAttributes = new PDFAttributes() { author = docInfo.Author, title = docInfo.Title, subject = docInfo.Subject, keywords = docInfo.Keywords, producer = docInfo.Producer };
            // Reading CreationDate can throw on a malformed date. The fallback uses the
            // modification date truncated to the minute, and if that throws too, the current time
            // is used.
            try
            {
                newAttributes.dateCreated = docInfo.CreationDate;
            }
            catch (Exception ex)
            {
                try
                {
                    newAttributes.dateCreated = new DateTime(docInfo.ModDate.Year, docInfo.ModDate.Month, docInfo.ModDate.Day, docInfo.ModDate.Hour, docInfo.ModDate.Minute, 0);
                }
                catch (Exception ex2)
                {
                    newAttributes.dateCreated = DateTime.Now;
                }
            }
            return newAttributes;
        }
        
        /// <summary>
        /// Deletes pages specified (pageRanges) from the pdfFile
        /// </summary>
        /// <remarks></remarks>
        public bool deletePagesFromPDF(string pdfFile, string pageRanges, string password, ref string resultFile,bool deleteBlankpages)
        {
            // Preprocessing supplies or confirms the password before either deletion mode.
            if (!preprocessPDF(pdfFile, ref password))
            {
                return false;
            }

            string outputFile = IOPath.Combine(Path.GetDirectoryName(pdfFile), IOPath.GetFileNameWithoutExtension(pdfFile) + "_edited.pdf");
            var pageEditor = new PdfFileEditor();
            bool success = false;
            // Range mode expands the list into individual page numbers. For example, "1-3, 6"
            // becomes [1, 2, 3, 6], with spaces trimmed around each number.
            if (deleteBlankpages == false)
            {
                using (var fileStream = new FileStream(pdfFile, FileMode.Open))
                {
                    using (var outputStream = new FileStream(outputFile, FileMode.Create))
                    {
                        List<int> pages = new List<int>();

                        foreach (var pageitem in pageRanges.Split(','))
                        {
                            if (pageitem.Contains("-"))
                            {
                                // Only the text on either side of the first dash is used; a
                                // missing or non-numeric end throws before any page is deleted.
                                var startPageStr = pageitem.Split('-')[0].Trim();
                                var endPageStr = pageitem.Split('-')[1].Trim();

                                int startPage;
                                if (!int.TryParse(startPageStr, out startPage))
                                {
                                    throw new Exception("Invalid page range");
                                }

                                int endPage;
                                if (!int.TryParse(endPageStr, out endPage))
                                {
                                    throw new Exception("Invalid page range");
                                }

                                // A reversed range such as "5-2" adds no pages, because the loop
                                // body never runs.
                                for (int i = startPage; i <= endPage; i++)
                                {
                                    pages.Add(i);
                                }
                            }
                            else
                            {
                                var pg = pageitem.Trim();
                                int individualpage;
                                if (!int.TryParse(pg, out individualpage))
                                {
                                    throw new Exception("Invalid page specified");
                                }

                                pages.Add(individualpage);
                            }

                        }

                        // PdfFileEditor works stream-to-stream; its result becomes the method's
                        // return value.
                        success = pageEditor.Delete(fileStream, pages.ToArray(), outputStream);
                        outputStream.Close();
                    }
                }
            }
            else
            {
                // Blank mode ignores pageRanges and removes every page Aspose judges blank within
                // the 0.01 threshold.
                Aspose.Pdf.Document p = new Aspose.Pdf.Document(pdfFile, password);

                List<int> pagesToDelete = new List<int>();

                // Page numbers are 1-based to match the Aspose collection. They are gathered first
                // and deleted together after the loop, so the numbering does not shift while the
                // pages are still being enumerated.
                int c = 1;
                foreach (Page page in p.Pages)
                {
                    if (page.IsBlank(0.01))
                    {
                        pagesToDelete.Add(c);
                    }

                    c++;
                }

                if (pagesToDelete.Count > 0)
                {
                    p.Pages.Delete(pagesToDelete.ToArray());
                }

                p.Save(outputFile);
                success = true;
            }

           
            // Usage is recorded and the output path reported even when the range-mode editor
            // returned false.
            postprocessPDF(outputFile, password);
            resultFile = outputFile;
            return success;
        }

        #endregion

        /// <summary>
        /// Gets the number of total pages from a PDF
        /// </summary>
        /// <remarks></remarks>
        public static int getTotalPagesFromPDF(string pdfFile, string password = "")
        {
            // Any failure in loading any file, such as a missing file or a wrong password, makes
            // the method return 99999 instead of throwing.
            try
            {
                int pages = 0;
                // A wildcard in the file name is resolved against its directory. For matches of 3,
                // 10 and 7 pages the result is 10; no matches give 0.
                if (pdfFile.Contains("*") || pdfFile.Contains("?"))
                {
                    //multiple files find the largest number of pages per file
                    var dir = Path.GetDirectoryName(pdfFile);
                    int maxpages = 0;
                    var files = Directory.GetFiles(dir, Path.GetFileName(pdfFile));
                    foreach (var file in files)
                    {
                        using (var pdfDoc = new Aspose.Pdf.Document(file, password))
                        {
                            if (pdfDoc.Pages.Count > maxpages)
                            {
                                maxpages = pdfDoc.Pages.Count;
                            }
                        }
                    }

                    pages = maxpages;
                }
                else
                {
                    using (var pdfFiles = new Aspose.Pdf.Document(pdfFile, password))
                    {
                        pages = pdfFiles.Pages.Count;
                    }
                }

                return pages;
            }
            catch (Exception ex)
            {
                return 99999;
            }
        }

        /// <summary>
        /// Perform all operations for adding table of contents to a merged PDF file
        /// </summary>
        public string AddTableOfContentsToPDF(string file, Dictionary<string,int> toc)
        {
            // The table-of-contents version is written to a new temporary file and its path is
            // returned; the input file is not modified.
            var outputFile = Path.GetTempFileName();
            Aspose.Pdf.Document pdf = new Aspose.Pdf.Document(new FileStream(file, FileMode.Open));

            // A blank page is inserted at position 1 for the contents. This is why merge callers
            // number entries from page 2.
            pdf.Pages.Insert(1);

            using (MemoryStream pdfContentStream = new MemoryStream())
            {
                // The document is saved to memory so the facade classes can bind to it as a
                // stream.
                pdf.Save(pdfContentStream);
                var stampedData = new MemoryStream();
                PdfFileStamp pdfStamper = new PdfFileStamp();

                pdfStamper.BindPdf(pdfContentStream);
                Stamp stamp = new Aspose.Pdf.Facades.Stamp();
                // The title is drawn in 18-point Helvetica at x one third of page 1's width,
                // measured from the same stream, and y 700 from the bottom of the page.
                stamp.BindLogo(new FormattedText("Table Of Contents", System.Drawing.Color.Maroon,System.Drawing.Color.Transparent, Aspose.Pdf.Facades.FontStyle.Helvetica, EncodingType.Winansi,true,18f));
                stamp.SetOrigin(new PdfFileInfo(pdfContentStream).GetPageWidth(1) / 3, 700);

                stamp.Pages = new int[] { 1 };
                pdfStamper.AddStamp(stamp);

                // Entries start at y 650 and move down 30 units each, as "page  -  name" in
                // 12-point type; three entries sit at 650, 620 and 590. All entries go on page 1,
                // however many there are.
                var currentYpos = 650;

                foreach (var kvp in toc)
                {
                    stamp = new Stamp();
                    stamp.BindLogo(new FormattedText($"{kvp.Value}  -  {kvp.Key}", System.Drawing.Color.Black,System.Drawing.Color.Transparent, Aspose.Pdf.Facades.FontStyle.Helvetica, EncodingType.Winansi,true,12f));
                    stamp.SetOrigin(150, currentYpos);

                    stamp.Pages = new int[] { 1 };
                    pdfStamper.AddStamp(stamp);
                    currentYpos -= 30;
                }
                // The stamped result goes into a second memory stream, which the content editor
                // then binds.
                pdfStamper.Save(stampedData);
                pdfStamper.Close();

                // y is reset so each link lands on the line stamped for the same entry. Both loops
                // walk the same unmodified dictionary, so they see the entries in the same order.
                currentYpos = 650;
                PdfContentEditor editor = new PdfContentEditor();
                editor.BindPdf(stampedData);

                foreach (var kvp in toc)
                {
                    // Each link covers a 100×20 area starting at x 150 on page 1 and jumps to that
                    // file's start page. The link border colour is white.
                    editor.CreateLocalLink(new Rectangle(150, currentYpos, 100, 20), kvp.Value, 1, System.Drawing.Color.White);
                    currentYpos -= 30;
                }

                editor.Save(outputFile);

                editor.Dispose();
                editor = null;
            }

            return outputFile;
        }


        #region SelectPDF FindReplace

        /// <summary>
        /// Value type holding one split section; changing a stored copy requires writing it back,
        /// as SplitPDFByTextPositionAndPattern does.
        /// </summary>
        private struct PageRangeStruct
        {
            public int StartPage { get; set; }
            public int EndPage { get; set; }
        }
        /// <summary>
        /// Each true field adds its iTextSharp permission flag in protectPDF; fields left false
        /// grant nothing.
        /// </summary>
        public struct PDFPermissions
        {
            public bool canPrint;
            public bool canCopy;
            public bool canFill;
            public bool canScreenReaders;
            public bool canModifyContent;
            public bool canModifyAnnotations;
        }

        /// <summary>
        /// Carries document metadata between getPDFAttributes and modifyPDFAttributes. producer is
        /// written by the Gnostice pass, the rest through Aspose DocumentInfo.
        /// </summary>
        public struct PDFAttributes
        {
            public string title;
            public string author;
            public string producer;
            public string subject;
            public DateTime dateCreated;
            public string keywords;
        }

        #endregion

        /// <summary>
        /// Next's upper bound is exclusive, so the offset is 0 to 25 and maps onto 'a' to 'z'.
        /// </summary>
        public static string GetRandomLetter(bool upperCase)
        {
            int i = GetRandomNumber(0, 26);
            char temp = (char)('a' + i);

            if (upperCase)
                return temp.ToString().ToUpper();
          
            return temp.ToString();
        }

        /// <summary>
        /// max is exclusive, as with Random.Next; the lock serialises access from parallel callers.
        /// </summary>
        public static int GetRandomNumber(int min, int max)
        {
            lock (_random)
            {
                return _random.Next(min, max);
            }
        }
     
        /// <summary>
        /// Replaces each {{...}} token with random characters. Inside a token, '#' becomes a digit
        /// from 0 to 8 (the bound 9 is exclusive), 'a' a lowercase letter and 'A' an uppercase
        /// letter; the first two braces of each kind are dropped and other characters are kept. For
        /// example, "ID-{{AA##}}" may become "ID-QK37". Text outside tokens is unchanged.
        /// </summary>
        public static string GenerateReplacementStringFrom(string replacementFormat)
        {
            if (replacementFormat.Contains("{{") && replacementFormat.Contains("}}"))
            {
                List<string> vars = new List<string>();

                int startIndex = 0, endIndex = 0;
                // Scans left to right, collecting each token including its braces and continuing
                // after its closing pair.
                while (startIndex != -1)
                {
                    startIndex = replacementFormat.IndexOf("{{", startIndex);
                    if (startIndex != -1)
                    {
                        endIndex = replacementFormat.IndexOf("}}", startIndex) + 2;
                        var variable = replacementFormat.Substring(startIndex, endIndex - startIndex);
                        vars.Add(variable);
                        startIndex = endIndex;
                    }
                }


                var options = new ParallelOptions() { MaxDegreeOfParallelism = Environment.ProcessorCount * 2 };
                // Tokens are expanded in parallel. String.Replace swaps every copy of an identical
                // token, so "{{#}}-{{#}}" gets the same digit twice, and the second pass finds
                // nothing left to replace.
                Parallel.ForEach(vars, options, (variable) =>
                {
                    string s = "";
                    int openCount = 0;
                    int closeCount = 0;

                    foreach (var c in variable)
                    {
                        switch (c)
                        {
                            case '#':
                                s += GetRandomNumber(0, 9).ToString();
                                break;
                            case 'a':
                                s += GetRandomLetter(false);
                                break;
                            case 'A':
                                s += GetRandomLetter(true);
                                break;
                            case '{':
                                // Text from a third brace onward inside a token is kept literally.
                                if (openCount < 2) // nudge previous comparison from variable to preserve the opening indentifier but throwaway the rest
                                {
                                    s += "";
                                    openCount++;
                                }
                                else
                                {
                                    s += "{";
                                }
                                break;
                            case '}':
                                if (closeCount < 2) // nudge previous comparison from variable to preserve the closing indentifier but throwaway the rest
                                {
                                    s += "";
                                    closeCount++;
                                }
                                else
                                {
                                    s += "}";
                                }
                                break;
                            default:
                                s += c.ToString();
                                break;
                        }
                    }


                    // replacementFormat is shared by all parallel iterations, so each
                    // read-replace-assign happens under a lock to keep one update from overwriting
                    // another.
                    lock (vars)
                    {
                        replacementFormat = replacementFormat.Replace(variable, s);
                    }
                });

                return replacementFormat;
            }
            else
            {
                return replacementFormat;
            }
        }

        /// <summary>
        /// Finds each search term, optionally as a regular expression, within all pages or a range
        /// list. Matches are either blacked out in redactColor or replaced with generated text.
        /// totalInstances counts changed fragments across all terms.
        /// </summary>
        public bool FindReplaceRedactInPDF(string input,ref string output, List<string> findList,string replaceWith, bool isRegex, bool isRedact, Aspose.Pdf.Color redactColor,int totalPages, out int totalInstances, string pageRanges = "",bool strikeThrough = false, bool underLine = false)
        {
            var pdfPassword = "";
            totalInstances = 0;
            if (!preprocessPDF(input, ref pdfPassword))
            {
                return false;
            }
            Aspose.Pdf.Document pdf = new Aspose.Pdf.Document(input,pdfPassword);
            // An empty output path defaults to "<name>_processed.pdf" beside the input and is
            // returned through the reference parameter.
            if (string.IsNullOrEmpty(output))
            {
                var temp = System.IO.Path.GetDirectoryName(input);
                output = System.IO.Path.Combine(temp, System.IO.Path.GetFileNameWithoutExtension(input) + "_processed.pdf");
            }
            foreach (var findReplace in findList)
            {
                // A new absorber per term keeps one term's matches separate from the next.
                Aspose.Pdf.Text.TextFragmentAbsorber objabsorber = new Aspose.Pdf.Text.TextFragmentAbsorber(findReplace);
                objabsorber.TextSearchOptions.IsRegularExpressionUsed = isRegex;

                if (string.IsNullOrEmpty(pageRanges))
                {
                    pdf.Pages.Accept(objabsorber);
                }
                else
                {
                    // Range syntax matches the other methods. An end past totalPages is clamped, a
                    // reversed range or unparsable number throws, and a single page past
                    // totalPages throws rather than clamping.
                    var pageRangesList = pageRanges.Split(',').ToList();

                    foreach (var page in pageRangesList)
                    {
                        if (page.Contains("-"))
                        {
                            int pageFrom;
                            if (!int.TryParse(page.Split('-')[0], out pageFrom))
                            {
                                throw new Exception("Invalid page range provided");
                            }

                            int pageTo;
                            if (!int.TryParse(page.Split('-')[1], out pageTo))
                            {
                                throw new Exception("Invalid page range provided");
                            }

                            if (pageTo < pageFrom)
                            {
                                throw new Exception("Invalid page range provided");
                            }

                            if (pageTo > totalPages)
                            {
                                pageTo = totalPages; //fall back to the total number to prevent crashing
                            }

                            for (int i = pageFrom; i <= pageTo; i++)
                            {
                                pdf.Pages[i].Accept(objabsorber);
                            }
                        }
                        else
                        {
                            // single page only

                            int pageNumb;
                            if (!int.TryParse(page.Trim(), out pageNumb))
                            {
                                throw new Exception("Invalid page provided");
                            }

                            if (pageNumb > totalPages)
                            {
                                throw new Exception("Invalid page provided");
                            }

                            pdf.Pages[pageNumb].Accept(objabsorber);
                        }
                    }
                }

                Aspose.Pdf.Text.TextFragmentCollection collection = objabsorber.TextFragments;
                // Redaction replaces every character with 'X' and paints text and background in
                // the same colour; "secret" becomes "XXXXXX" shown as a solid block.
                if (isRedact)
                {

                    foreach (Aspose.Pdf.Text.TextFragment fragment in collection)
                    {
                        fragment.Text = new string('X', fragment.Text.Length);
                        fragment.TextState.BackgroundColor = redactColor;
                        fragment.TextState.ForegroundColor = redactColor;
                        totalInstances++;
                    }
                }
                else
                {
                    foreach (Aspose.Pdf.Text.TextFragment fragment in collection)
                    {
                        // The alignment is saved before the text is set and restored afterwards,
                        // because assigning Text can change the fragment's layout.
                        var oldAlignment = fragment.TextState.HorizontalAlignment;
                        // Replacement text is generated per fragment, so tokens like {{####}}
                        // produce different values for each match.
                        fragment.Text = GenerateReplacementStringFrom(replaceWith);
                        fragment.TextState.StrikeOut = strikeThrough;
                        fragment.TextState.Underline = underLine;
                        fragment.WrapLinesCount = 3;
                        fragment.TextState.HorizontalAlignment = oldAlignment;
                        totalInstances++;
                    }
                }
            }

            // save only if at least one instance was changed
            if (totalInstances > 0)
            {
            pdf.Save(output);
            }

            // Usage is recorded for the output path whether or not anything was saved.
            postprocessPDF(output, pdfPassword,false);
            return true;
        }

        /// <summary>
        /// Like FindReplaceRedactInPDF without redaction, but each dictionary key is a search term
        /// with its own replacement. It can apply a custom font, and skipPostProcess lets a caller
        /// run several passes while recording usage once.
        /// </summary>
        public bool AdvancedFindReplaceRedactInPDF(string input, ref string output, Dictionary<string, string> findReplace, bool isRegex, int totalPages, out int totalInstances, bool customizeFonts,PDFFindReplaceViewModel.FindReplaceFontModel fontDef,string pageRanges = "", bool strikeThrough = false, bool underLine = false,bool skipPostProcess = false)
        {
            var pdfPassword = "";
            totalInstances = 0;
            if (!preprocessPDF(input, ref pdfPassword))
            {
                return false;
            }


            if (string.IsNullOrEmpty(output))
            {
                var temp = System.IO.Path.GetDirectoryName(input);
                output = System.IO.Path.Combine(temp, System.IO.Path.GetFileNameWithoutExtension(input) + "_processed.pdf");
            }
            Aspose.Pdf.Document pdf = new Aspose.Pdf.Document(input, pdfPassword);
            foreach(var g in findReplace)
            {
                var replaceWith = g.Value;
                var findReplaceKey = g.Key;
                Aspose.Pdf.Text.TextFragmentAbsorber objabsorber = new Aspose.Pdf.Text.TextFragmentAbsorber(findReplaceKey);
                objabsorber.TextSearchOptions.IsRegularExpressionUsed = isRegex;

                if (string.IsNullOrEmpty(pageRanges))
                {
                    pdf.Pages.Accept(objabsorber);
                }
                else
                {
                    var pageRangesList = pageRanges.Split(',').ToList();

                    foreach (var page in pageRangesList)
                    {
                        if (page.Contains("-"))
                        {
                            int pageFrom;
                            if (!int.TryParse(page.Split('-')[0], out pageFrom))
                            {
                                throw new Exception("Invalid page range provided");
                            }

                            int pageTo;
                            if (!int.TryParse(page.Split('-')[1], out pageTo))
                            {
                                throw new Exception("Invalid page range provided");
                            }

                            if (pageTo < pageFrom)
                            {
                                throw new Exception("Invalid page range provided");
                            }

                            if (pageTo > totalPages)
                            {
                                pageTo = totalPages; //fall back to the total number to prevent crashing
                            }

                            for (int i = pageFrom; i <= pageTo; i++)
                            {
                                pdf.Pages[i].Accept(objabsorber);
                            }
                        }
                        else
                        {
                            // single page only

                            int pageNumb;
                            if (!int.TryParse(page.Trim(), out pageNumb))
                            {
                                throw new Exception("Invalid page provided");
                            }

                            if (pageNumb > totalPages)
                            {
                                throw new Exception("Invalid page provided");
                            }

                            pdf.Pages[pageNumb].Accept(objabsorber);
                        }
                    }
                }

                Aspose.Pdf.Text.TextFragmentCollection collection = objabsorber.TextFragments;

                Aspose.Pdf.Text.Font fontEmbedded = null;
                if (customizeFonts)
                {
                    // The font is looked up once per term and marked embedded, so the replacement
                    // renders with the font even on systems where it is not installed.
                    fontEmbedded = Aspose.Pdf.Text.FontRepository.FindFont(fontDef.Font.FontFamily.Name);
                    fontEmbedded.IsEmbedded = true;
                }

                foreach (Aspose.Pdf.Text.TextFragment fragment in collection)
                {
                    var oldAlignment = fragment.TextState.HorizontalAlignment;
                    fragment.Text = GenerateReplacementStringFrom(replaceWith);
                    fragment.TextState.StrikeOut = strikeThrough;
                    fragment.TextState.Underline = underLine;
                    fragment.WrapLinesCount = 3;
                    fragment.TextState.HorizontalAlignment = oldAlignment;

                    if (customizeFonts && fontEmbedded != null)
                    {
                        fragment.TextState.Font = fontEmbedded;
                        // Only the RGB parts of the chosen colour are used; its alpha is not
                        // carried over.
                        fragment.TextState.ForegroundColor =Aspose.Pdf.Color.FromArgb(fontDef.Color.R,fontDef.Color.G,fontDef.Color.B);

                        if (fontDef.Bold && fontDef.Italic)
                        {
                            fragment.TextState.FontStyle = Aspose.Pdf.Text.FontStyles.Regular;
                        }
                        else if (fontDef.Bold)
                        {
                            fragment.TextState.FontStyle = Aspose.Pdf.Text.FontStyles.Bold;
                        }
                        else if (fontDef.Italic)
                        {
                            
                            fragment.TextState.FontStyle = Aspose.Pdf.Text.FontStyles.Italic;
                        }
                        else
                        {
                            fragment.TextState.FontStyle = Aspose.Pdf.Text.FontStyles.Regular;
                        }
                        // The size comes from the chosen System.Drawing font and is applied
                        // together with the custom font.
                        fragment.TextState.FontSize = fontDef.Font.Size;
                    }

                    totalInstances++;
                }

                objabsorber = null;
            }

            // evalute the job only if we replaced one instance and return false if we didn't change the document
            if (totalInstances > 0)
            {
                pdf.Save(output);
            }

            if (!skipPostProcess)
            {
                postprocessPDF(output, pdfPassword, false);
            }

            // The document is disposed and a collection forced to release its memory promptly
            // after large files; any error here is ignored because the output is already saved.
            try
            {
                pdf.Dispose();
                pdf = null;
                GC.Collect();
            }
            catch (Exception e)
            {

            }

            return true;
        }

        /// <summary>
        /// Builds a payload from the chosen restrictions and packs the file, protected first when
        /// passwords are given, to outputFile through PayLoadController. The payload is logged and
        /// the original file's usage recorded.
        /// </summary>
        public bool AddDRMToPDF(string file,string outputFile, bool setExpiry,bool lockToCountries,bool lockToIPs,bool expireOnDate,DateTime expiryDate,bool expireXdaysAfterOpen, int xDays, List<CountryModel> allowedCountries, List<string> allowedIps,bool cloudValidation, string userPassword, string ownerPassword,bool AllowPrinting, int MaxPrints)
        {
            // For the standard edition or a trial past 14 days an upgrade prompt is shown; the
            // method then goes on to build and apply the payload.
            if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.STANDARD || (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL && App.gTotalDaysInstalled > 14))
            {
                Utility.showTrialMessageBox("In order to apply DRM to PDF documents, you must subscribe to one of the BrideZo Business Plans", "Would you like to view the plans now?");
            }

            featureLogger.logFeature(featureLogger.appApplyDRM);

            PayLoadController controller = new PayLoadController();
            
            PayloadModel newPayload = new PayloadModel();
            newPayload.Identifier = Guid.NewGuid().ToString();

            // With expiry on, the payload either gets a fixed epoch date or a
            // days-after-first-open count. With expiry off, the date is set 100 years ahead.
            if (setExpiry == true)
            {
                if (expireOnDate == true)
                {
                    newPayload.ExpiryDate = PayLoadController.DateToEpoch(expiryDate);
                }
                else
                {
                    newPayload.ExpireDaysAfterFirstOpen = true;
                    newPayload.ExpireDaysAfterOpeningNum = xDays;
                }
            }
            else
            {
                newPayload.ExpiryDate = PayLoadController.DateToEpoch(DateTime.Now.AddYears(100));
            }

            newPayload.UseInternetTime = true;
            newPayload.CloudValidation = cloudValidation;
            
            newPayload.ExtendedProp = new ExtendedDRMProps();
            // Only the country codes are kept from the chosen countries.
            if (lockToCountries == true)
            {
                newPayload.ExtendedProp.IsGeolocked = true;
                newPayload.ExtendedProp.AllowedCountryCodes = new List<string>();
                foreach (var country in allowedCountries)
                {
                    newPayload.ExtendedProp.AllowedCountryCodes.Add(country.CountryCode);
                }
            }

            // The allowed IP entries are stored in the payload's AllowedDomains list.
            if (lockToIPs == true)
            {
                newPayload.ExtendedProp.IsDomainLocked = true;
                newPayload.ExtendedProp.AllowedDomains = new List<string>();
                foreach (var ip in allowedIps)
                {
                    newPayload.ExtendedProp.AllowedDomains.Add(ip);
                }
            }

            // Printing is allowed only together with a print limit of MaxPrints.
            if (AllowPrinting)
            {
                newPayload.AllowPrinting = true;
                newPayload.ExtendedProp.LimitNumberOfPrintsAllowed = true;
                newPayload.ExtendedProp.MaxPrintsAllowed = MaxPrints;
            }

            newPayload.FileNameV2 = System.IO.Path.GetFileName(file);

                var pdfSource = file;
                // Passwords are applied first with fixed permissions, and the encrypted copy is
                // moved into the user's TEMP folder under the original name before packing.
                if (!string.IsNullOrEmpty(userPassword) || !string.IsNullOrEmpty(ownerPassword))
                {
                    PDFPermissions perms = new PDFPermissions() { canCopy = false, canFill = true, canModifyAnnotations = false, canModifyContent = false, canPrint = false, canScreenReaders = true };
                    pdfSource = protectPDF(file, userPassword, ownerPassword, perms);
                    string newTempFile = Path.Combine(System.Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User), Path.GetFileName(file));
                    File.Move(pdfSource, newTempFile);
                    pdfSource = newTempFile;
                }

            controller.ProtectPDF(pdfSource,newPayload,outputFile);

            BusinessEditionController.LogPDFeDocument(newPayload);
            postprocessPDF(file,autoOpen:false);

            return true;
        }

        /// <summary>
        /// Runs after an operation to record usage, optionally open the result and maybe ask for a
        /// survey. In API mode none of this happens.
        /// </summary>
        public void postprocessPDF(string file, string password = "", bool autoOpen = false, int businessCount = 1)
        {
            if (IsApiCall == true)
            {
                return;
            }
            // Trials count one unit per call whatever businessCount says.
            if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)


            {
                MonthlyUsageController mCon = new MonthlyUsageController();
                mCon.UpdateMonthlyUsage(1);
            }
            else if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.BUSINESS_GOLD | App.gApplicationEdition == App.LICENSE_TYPE_ENUM.BUSINESS_STANDARD | App.gApplicationEdition == App.LICENSE_TYPE_ENUM.BUSINESS_PLATINUM)
            {
                // Business usage is updated on a background thread that is not awaited, so the
                // caller continues before the count is stored.
                System.Threading.Thread update = new System.Threading.Thread(() =>
                {
                    BusinessEditionController.UpdateUsageCount(businessCount);
                });
                update.Start();
            }

            try
            {
                // The file is opened only when the OpenAfterProcessing setting is on and the
                // caller asked for it. Failures to read the setting or to start the viewer are
                // ignored.
                if (Convert.ToBoolean(App.gApplicationSettings.GetSetting("OpenAfterProcessing", false, false)) & autoOpen == true)
                {
                    try
                    {
                        System.Diagnostics.Process.Start(file);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
            }


            // The survey check runs after every non-API operation; AskToDoSurvey decides whether
            // to actually ask.
            AskToDoSurvey();
        }
       
        /// <summary>
        /// Asks at most once every 14 days until the user agrees. A yes opens the survey page and
        /// stops further asking; a no stores the current time so the next ask waits 14 more days.
        /// </summary>
        private void AskToDoSurvey()
        {
            try
            {
                var url = "https://us19.list-manage.com/survey?u=YOUR_MAILCHIMP_USER_ID&id=YOUR_SURVEY_ID&attribution=false";
                bool completed = Convert.ToBoolean(App.gApplicationSettings.GetSetting("SurveyCompleted", false, false, true));
                if (completed == false)
                {

                    // The default last-asked value is the epoch of 1970-01-01, so the first check
                    // always counts as overdue.
                    var lastAsk = Convert.ToDouble(App.gApplicationSettings.GetSetting("SurveyLastAsked", Utility.toEpochDate(new DateTime(1970, 1, 1)), false, true));
                    var currentDate = Utility.toEpochDate(DateTime.Now);

                    // Both values are in seconds, so dividing by 86400 gives days; the prompt
                    // appears only after more than 14 days.
                    var daysElapsed = (currentDate - lastAsk) / 86400;
                    if (daysElapsed > 14)
                    {
                        var msgBox = MessageBox.Show("Could you spare a couple of minutes to tell us your experience with BrideZo?", "BrideZo", MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (msgBox == MessageBoxResult.Yes)
                        {
                            Process.Start(url);
                            App.gApplicationSettings.SaveSetting("SurveyCompleted", true, false);
                        }
                        else
                        {
                            App.gApplicationSettings.SaveSetting("SurveyLastAsked", Utility.toEpochDate(DateTime.Now), false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        
        /// <summary>
        /// Renders one page to a JPEG at the screen's DPI and quality 50 under a GUID name in the
        /// TEMP folder, and returns the path; the caller owns the file. A page number beyond the
        /// page count falls back to page 1.
        /// </summary>
        public string convertPDFPageToImage(string file, int pageNumber,string openPassword = "")
        {
            var dpi = Utility.getDPI();

            var localAppData = System.Environment.GetEnvironmentVariable("TEMP");
            var outputFile = Guid.NewGuid().ToString() + ".jpg";

            outputFile = IOPath.Combine(localAppData, outputFile);

            using (Aspose.Pdf.Document objDocument = new Aspose.Pdf.Document(file, openPassword))
            {
                if (pageNumber > objDocument.Pages.Count)
                {
                    pageNumber = 1;
                }
                Page page = objDocument.Pages[pageNumber];

                    using (FileStream imageStream = new FileStream(outputFile, FileMode.Create))
                    {
                        Aspose.Pdf.Devices.Resolution resolution = new Aspose.Pdf.Devices.Resolution(dpi);
                        JpegDevice device = new JpegDevice(resolution, 50);
                        device.Process(page, imageStream);
                        imageStream.Close();
                    }

                return outputFile;
            }
        }
    }
}
