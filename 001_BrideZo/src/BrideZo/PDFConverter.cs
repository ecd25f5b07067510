/*
 * Converts PDF files to Word, Excel, PowerPoint, HTML, JPG, PNG, EPUB or plain text with the
 * Aspose.Pdf library. convertPDFsToFormat is the entry point: it asks PDFUtility.preprocessPDF for
 * each file's password, optionally splits each accepted file into temporary parts by a page range,
 * then runs the matching private converter on every file or part in parallel. A path-to-password
 * dictionary links these steps, since each converter opens its input with the password stored
 * under that input's path. Each converter writes into outputFolder and returns the path it
 * produced, and failures from all files are gathered and returned together rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Aspose.Pdf;
using Aspose.Pdf.Devices;
using Aspose.Pdf.Text;
using DocSaveOptions = Aspose.Pdf.DocSaveOptions;
using Resolution = Aspose.Pdf.Devices.Resolution;

namespace BrideZo
{
    public class PDFConverter
    {
        /// <summary>
        /// The target format for one call; each value is handled by one case of the switch in
        /// convertPDFsToFormat, which calls the matching private converter.
        /// </summary>
        public enum FORMAT_ENUM
        {
            MSWORD,
            POWERPOINT,
            HTML,
            PNG,
            JPG,
            MSEXCEL,
            EPUB,
            TEXT
        }

        /// <summary>
        /// Forwarded to every PDFUtility this class creates.
        /// </summary>
        public bool IsAPICall;

        /// <summary>
        /// The license is applied here, so it is in place before any method of this instance opens
        /// an Aspose Document.
        /// </summary>
        public PDFConverter()
        {
            var license = new License();
            license.SetLicense("Aspose.Total.NET.lic");
        }

        /// <summary>
        /// Runs one conversion for every file that passes PDFUtility.preprocessPDF and returns
        /// (true, output path), or (false, every error message joined by newlines) if any file
        /// failed. A file skipped by preprocessPDF is neither converted nor reported.
        /// </summary>
        public Tuple<bool, string> convertPDFsToFormat(FORMAT_ENUM format, List<string> files, string outputFolder,
            bool useZip = false, string pageRange = "")
        {
            // Maps each accepted input path, and later each split part, to its password; it is
            // filled before the parallel loop and only read inside it.
            var ProcessedFiles = new Dictionary<string, string>();
            // Accepted files in input order; these are converted directly when no page range is
            // given, or split first when one is.
            var LockedFiles = new List<string>();
            // Every successful conversion writes to this variable, so with several files the
            // returned path is whichever conversion assigned it last.
            var result = string.Empty;
            var hasErr = false;
            var errs = new List<string>();
            var isSplit = false;

            var pmp = new PDFUtility(IsAPICall);

            foreach (var fl in files)
            {
                var pass = string.Empty;
                try
                {
                    // The password is filled in through ref and stored under the file's path,
                    // because each conversion looks up its password by that path. A file for which
                    // preprocessPDF returns false is dropped silently.
                    if (pmp.preprocessPDF(fl, ref pass))
                    {
                        ProcessedFiles.Add(fl, pass);
                        LockedFiles.Add(fl);
                    }
                }
                catch (Exception es)
                {
                    hasErr = true;
                    errs.Add("ERROR " + fl + ":" + es.Message);
                }
            }

            try
            {
                // Stays 1 when the setting cannot be read or cast to int, because the empty catch
                // below swallows that failure, and then files are converted one at a time.
                var maxThreads = 1;
                try
                {
                    maxThreads = (int)App.gApplicationSettings.GetSetting("Maxthreads", 1, false, true);
                }
                catch (Exception)
                {
                }

                var options = new ParallelOptions { MaxDegreeOfParallelism = maxThreads };
                var tmpFiles = new List<string>();

                // With a page range, the split parts are converted instead of the originals, and
                // each part gets its source file's password; for example, if report.pdf splits
                // into two parts, both parts are converted with report.pdf's password.
                if (!string.IsNullOrEmpty(pageRange))
                {
                    isSplit = true;
                    var splitter = new PDFUtility(IsAPICall);
                    foreach (var lf in LockedFiles)
                    {
                        // .Result blocks until the split finishes; if the split task faults, the
                        // failure arrives as an AggregateException, which the outer catch turns
                        // into a (false, message) result.
                        var parts = splitter.SplitPDFByRange(lf, pageRange, lf).Result;
                        var password = ProcessedFiles[lf];
                        parts.ForEach(p =>
                        {
                            tmpFiles.Add(p);
                            ProcessedFiles.Add(p, password);
                        });
                    }
                }
                else
                {
                    // The same list object is used here, not a copy.
                    tmpFiles = LockedFiles;
                }

                // Each iteration catches its own exceptions, so a failing file is recorded in errs
                // and the other files still get converted; errs is locked because iterations run
                // concurrently.
                var aresult = Parallel.ForEach(tmpFiles, options, (fn) =>
                {
                    try
                    {
                        switch (format)
                        {
                            case FORMAT_ENUM.MSWORD:
                                result = convertPDFToWord(fn, outputFolder, ProcessedFiles[fn]);
                                break;
                            case FORMAT_ENUM.MSEXCEL:
                                result = convertPDFToExcel(fn, outputFolder, ProcessedFiles[fn]);
                                break;
                            case FORMAT_ENUM.POWERPOINT:
                                result = convertPDFToPowerPoint(fn, outputFolder, ProcessedFiles[fn]);
                                break;
                            case FORMAT_ENUM.HTML:
                                result = convertPDFToHTML(fn, outputFolder, ProcessedFiles[fn], useZip);
                                break;
                            case FORMAT_ENUM.JPG:
                                result = convertPDFToJpg(fn, outputFolder, ProcessedFiles[fn]);
                                break;
                            case FORMAT_ENUM.PNG:
                                result = convertPDFToPng(fn, outputFolder, ProcessedFiles[fn]);
                                break;
                            case FORMAT_ENUM.EPUB:
                                result = convertPDFToEpub(fn, outputFolder, ProcessedFiles[fn], useZip);
                                break;
                            case FORMAT_ENUM.TEXT:
                                result = convertPDFToText(fn, outputFolder, ProcessedFiles[fn]);
                                break;
                        }
                    }
                    catch (Exception es)
                    {
                        hasErr = true;
                        lock (errs)
                        {
                            errs.Add("ERROR " + fn + ":" + es.Message);
                        }
                        return;
                    }
                });

                try
                {
                    // Only split parts are deleted here, never the input files, and any exception
                    // during this cleanup is swallowed so it cannot change the returned result.
                    if (isSplit)
                        tmpFiles.ForEach(f => { File.Delete(f); });
                }
                catch (Exception)
                {
                }

                // errs holds both preprocessing and conversion failures, so one failure anywhere
                // makes the whole call report false, even when other files were converted.
                if (hasErr) //return the message to caller!
                    return new Tuple<bool, string>(false, string.Join(Environment.NewLine, errs.ToArray()));

                return new Tuple<bool, string>(true, result);
            }
            catch (AggregateException ex)
            {
                var errstr = string.Empty;

                // Each inner exception is appended in full through its ToString, one per line,
                // unlike the message-only entries collected in errs.
                foreach (var inne in ex.InnerExceptions)
                    errstr += inne + Environment.NewLine;

                return new Tuple<bool, string>(false, errstr);
            }
        }

        /// <summary>
        /// The output keeps the input's base name and changes only the extension; for example,
        /// C:\in\report.pdf with outputFolder C:\out gives C:\out\report.docx, so two inputs with
        /// the same base name write to the same path.
        /// </summary>
        private string convertPDFToWord(string file, string outputFolder, string password = "")
        {
            var result = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(file) + ".docx");
            using (var doc = new Document(file, password))
            {
                var options = new DocSaveOptions
                {
                    Mode = DocSaveOptions.RecognitionMode.Flow,
                    Format = DocSaveOptions.DocFormat.DocX,
                };
                doc.Save(result, options);
            }

            return result;
        }

        private string convertPDFToText(string file, string outputFolder, string password = "")
        {
            var result = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(file) + ".txt");
            using (var document = new Document(file, password))
            {
                var textAbsorber = new TextAbsorber();
                // Flattening moves form field contents into ordinary page content before the
                // absorber runs, so filled-in field values appear in the extracted text.
                document.Flatten();
                document.Pages.Accept(textAbsorber);

                var extractedText = textAbsorber.Text;
                var lines = extractedText.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                // The absorbed text is written unchanged, replacing any existing file with the
                // same name.
                File.WriteAllText(result, textAbsorber.Text);
            }

            return result;
        }

        private string convertPDFToExcel(string file, string outputFolder, string password = "")
        {
            // Same naming rule as the Word output, with an .xlsx extension.
            var result = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(file) + ".xlsx");
            using (var doc = new Document(file, password))
            {
                var options = new ExcelSaveOptions();
                options.Format = ExcelSaveOptions.ExcelFormat.XLSX;

                doc.Save(result, options);
            }

            return result;
        }

        private string convertPDFToPowerPoint(string file, string outputFolder, string password = "")
        {
            var result = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(file) + ".pptx");
            using (var doc = new Document(file, password))
            {
                var options = new PptxSaveOptions { };
                doc.Save(result, options);
            }

            return result;
        }

        /// <summary>
        /// Each PDF gets its own subfolder of outputFolder, named after the input's base name with
        /// every invalid file-name or path character replaced by '_', while the .html file inside
        /// still uses the base name as it stands.
        /// </summary>
        private string convertPDFToHTML(string file, string outputFolder, string password = "",
            bool zipResult = false)
        {
            var safeNewFileName = Path.GetFileNameWithoutExtension(file);

            //First remove illegal characters from a file name.
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                safeNewFileName = safeNewFileName.Replace(c, '_');
            }

            //Then remove invalid characters to use in a path string.
            foreach (var c in Path.GetInvalidPathChars())
            {
                safeNewFileName = safeNewFileName.Replace(c, '_');
            }

            var newOutputFolder = Path.Combine(outputFolder, safeNewFileName);
            var result = Path.Combine(newOutputFolder, Path.GetFileNameWithoutExtension(file) + ".html");
            Directory.CreateDirectory(newOutputFolder);

            using (var doc = new Document(file, password))
            {
                var options = new HtmlSaveOptions();
                // Images go to an images subfolder, built with a backslash separator, inside the
                // per-file folder; the page is saved as a single fixed-layout HTML file with
                // raster images merged into PNG page backgrounds.
                options.SpecialFolderForAllImages = newOutputFolder + "\\images";
                options.FixedLayout = true;
                options.SplitIntoPages = false;
                options.RasterImagesSavingMode =
                    HtmlSaveOptions.RasterImagesSavingModes.AsEmbeddedPartsOfPngPageBackground;
                doc.Save(result, options);

                if (zipResult)
                {
                    // With zipResult, the whole per-file folder (the HTML plus its images) is
                    // zipped into a new GUID-named folder under the parent of outputFolder,
                    // outside the folder being zipped, and the zip path is returned instead of the
                    // HTML path.
                    var userFolder = Path.Combine(Path.GetDirectoryName(outputFolder), Guid.NewGuid().ToString());
                    Directory.CreateDirectory(userFolder);
                    var epubFileName = Path.Combine(userFolder,
                        Path.GetFileNameWithoutExtension(file) + ".zip");
                    Utility.zipDirectory(newOutputFolder, epubFileName);
                    return epubFileName;
                }
            }

            return result;
        }

        /// <summary>
        /// Each page is rendered at the DPI from Utility.getDPI, with quality 100, to its own
        /// GUID-named JPEG in the TEMP directory; Utility.CombineImages then joins them into one
        /// image, which is moved into outputFolder, so a three-page report.pdf yields three
        /// temporary files and one report.jpg.
        /// </summary>
        private string convertPDFToJpg(string file, string outputFolder, string password = "")
        {
            string outputFileName;
            var dpii = Utility.getDPI();
            var tempPath = Environment.GetEnvironmentVariable("TEMP");

            using (var pdfDocument = new Document(file, password))
            {
                var outputFiles = new List<string>();

                foreach (var page in pdfDocument.Pages)
                {
                    outputFileName = Guid.NewGuid() + ".jpg";
                    outputFileName = Path.Combine(tempPath, outputFileName);
                    using (var imageStream = new FileStream(outputFileName, FileMode.Create))
                    {
                        new JpegDevice(new Resolution(dpii), 100)
                            .Process(page, imageStream);
                        imageStream.Close();
                    }

                    outputFiles.Add(outputFileName);
                }

                var joinedImage = Utility.CombineImages(outputFiles);

                var resultPath = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(file) + ".jpg");
                // File.Move throws when the destination already exists, so an earlier output with
                // the same name is deleted first.
                if (File.Exists(resultPath))
                    File.Delete(resultPath);

                File.Move(joinedImage, resultPath);
                // The per-page temporary files are removed only after the joined image has been
                // moved into place.
                outputFiles.ForEach(f => { File.Delete(f); });
                return resultPath;
            }
        }

        /// <summary>
        /// Follows the same steps as convertPDFToJpg, rendering PNG pages and asking CombineImages
        /// for a PNG result.
        /// </summary>
        private string convertPDFToPng(string file, string outputFolder, string password = "")
        {
            string outputFileName;
            var dpii = Utility.getDPI();
            var tempPath = Environment.GetEnvironmentVariable("TEMP");

            using (var pdfDocument = new Document(file, password))
            {
                var outputFiles = new List<string>();

                foreach (var page in pdfDocument.Pages)
                {
                    outputFileName = Guid.NewGuid() + ".png";
                    outputFileName = Path.Combine(tempPath, outputFileName);
                    using (var imageStream = new FileStream(outputFileName, FileMode.Create))
                    {
                        var resolution = new Resolution(dpii);

                        // PngDevice-Object created
                        var pngDevice = new PngDevice(resolution);

                        // Convert a particular page and 
                        //save the image to stream
                        pngDevice.Process(page, imageStream);
                        imageStream.Close();
                    }

                    outputFiles.Add(outputFileName);
                }

                var joinedImage = Utility.CombineImages(outputFiles, System.Drawing.Imaging.ImageFormat.Png);


                var resultPath = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(file) + ".png");

                if (File.Exists(resultPath))
                    File.Delete(resultPath);

                File.Move(joinedImage, resultPath);
                outputFiles.ForEach(f => { File.Delete(f); });
                return resultPath;
            }
        }

        /// <summary>
        /// Saved as an .epub under the input's base name; with zipResult the single .epub is packed
        /// into a zip in a new GUID-named folder under the parent of outputFolder and that zip path
        /// is returned, while the .epub stays in outputFolder.
        /// </summary>
        private string convertPDFToEpub(string file, string outputFolder, string password = "",
            bool zipResult = false)
        {
            var result = Path.Combine(outputFolder, Path.GetFileNameWithoutExtension(file) + ".epub");

            using (var doc = new Document(file, password))
            {
                var loadOptions = new Aspose.Pdf.EpubSaveOptions();
                loadOptions.ContentRecognitionMode = EpubSaveOptions.RecognitionMode.PdfFlow;
                doc.Save(result, Aspose.Pdf.SaveFormat.Epub);
            }

            if (zipResult)
            {
                var userFolder = Path.Combine(Path.GetDirectoryName(outputFolder), Guid.NewGuid().ToString());
                Directory.CreateDirectory(userFolder);
                var epubFileName = Path.Combine(userFolder,
                    Path.GetFileNameWithoutExtension(file) + ".zip");
                Utility.zipFiles(new List<string> { result }, epubFileName);
                return epubFileName;
            }

            return result;
        }
    }
}
