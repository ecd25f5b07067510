using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Aspose.Pdf.Text;
using DocumentFormat.OpenXml.Packaging;
using SkiaSharp;
using UglyToad.PdfPig;
using Xunit;

namespace BrideZo.Tests
{
    /// <summary>
    /// The parts of BrideZo's PDF jobs that run without WPF (PDFUtility's preprocessPDF and
    /// postprocessPDF name WPF types, so the jobs that call them can't run under Mono).
    /// </summary>
    public class PdfUtilityTests
    {
        private readonly string folder = TestFiles.NewFolder();

        [Fact]
        public void MergeTableOfContentsIsANewFirstPageListingEachFileAndItsPage()
        {
            var merged = TestFiles.WritePdf(folder, "merged.pdf");
            var toc = new Dictionary<string, int> { { "January report", 2 }, { "February report", 5 } };

            var output = new PDFUtility().AddTableOfContentsToPDF(merged, toc);

            using (var pdf = PdfDocument.Open(output))
            {
                Assert.Equal(2, pdf.NumberOfPages);
                var text = pdf.GetPage(1).Text;
                Assert.Contains("Table Of Contents", text);
                Assert.Contains("2  -  January report", text);
                Assert.Contains("5  -  February report", text);
                Assert.Contains("Hello BrideZo", pdf.GetPage(2).Text);
            }
        }

        [Fact]
        public void AttributesAreReadFromTheDocumentInfo()
        {
            var pdf = TestFiles.WritePdf(folder, title: "Quarterly figures");

            var attributes = new PDFUtility().getPDFAttributes(pdf);

            Assert.Equal("Quarterly figures", attributes.title);
            Assert.Equal("BrideZo Tests", attributes.author);
        }

        [Fact]
        public void PageCountCoversWildcardsAndReportsUnreadableFilesAsUnlimited()
        {
            TestFiles.WritePdf(folder, "a.pdf");
            File.Copy(new PDFUtility().AddTableOfContentsToPDF(Path.Combine(folder, "a.pdf"), new Dictionary<string, int>()), Path.Combine(folder, "b.pdf"));

            Assert.Equal(1, PDFUtility.getTotalPagesFromPDF(Path.Combine(folder, "a.pdf")));
            Assert.Equal(2, PDFUtility.getTotalPagesFromPDF(Path.Combine(folder, "*.pdf")));
            Assert.Equal(99999, PDFUtility.getTotalPagesFromPDF(Path.Combine(folder, "missing.pdf")));
        }

        /// <summary>
        /// PDFConverter's per-format steps, which convertPDFsToFormat runs after preprocessPDF (WPF).
        /// </summary>
        [Fact]
        public void ConversionWritesAWordDocumentAndAPageImageHoldingThePdfText()
        {
            var pdf = TestFiles.WritePdf(folder);
            if (Environment.GetEnvironmentVariable("TEMP") == null) Environment.SetEnvironmentVariable("TEMP", Path.GetTempPath());
            var converter = new PDFConverter();
            string Convert(string step) => (string)typeof(PDFConverter).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(converter, new object[] { pdf, folder, "" });

            using (var word = WordprocessingDocument.Open(Convert("convertPDFToWord"), false))
                Assert.Contains("Hello BrideZo", word.MainDocumentPart.Document.Body.InnerText);
            using (var jpg = SKBitmap.Decode(Convert("convertPDFToJpg")))
                Assert.Contains(jpg.Pixels, pixel => pixel.Red < 100);
            Assert.Equal(0x89, File.ReadAllBytes(Convert("convertPDFToPng"))[0]);
            var zip = (string)typeof(PDFConverter).GetMethod("convertPDFToEpub", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(converter, new object[] { pdf, folder, "", true });
            using (var archive = Ionic.Zip.ZipFile.Read(zip))
                Assert.Equal(new[] { "sample.epub" }, archive.EntryFileNames);
        }

        /// <summary>
        /// Redaction as PDFUtility.FindReplaceRedactInPDF does it (which can't run here: preprocessPDF is WPF):
        /// each found fragment becomes X's on a box of the redaction colour, and the words are gone from the file.
        /// </summary>
        [Fact]
        public void RedactedWordsAreGoneFromTheText()
        {
            var pdf = TestFiles.WritePdf(folder, text: "Pay Alice 500 today");
            var output = Path.Combine(folder, "redacted.pdf");
            using (var document = new Aspose.Pdf.Document(pdf, ""))
            {
                var absorber = new TextFragmentAbsorber("Alice|500") { TextSearchOptions = { IsRegularExpressionUsed = true } };
                document.Pages.Accept(absorber);
                foreach (TextFragment fragment in absorber.TextFragments)
                {
                    fragment.Text = new string('X', fragment.Text.Length);
                    fragment.TextState.BackgroundColor = Aspose.Pdf.Color.Black;
                    fragment.TextState.ForegroundColor = Aspose.Pdf.Color.Black;
                }
                document.Save(output);
            }

            using (var redacted = PdfDocument.Open(output))
            {
                var text = redacted.GetPage(1).Text;
                Assert.DoesNotContain("Alice", text);
                Assert.DoesNotContain("500", text);
                Assert.Contains("Pay", text);
                Assert.Contains("today", text);
            }
        }

        [Fact]
        public void OutputNamesTakeASuffixBesideTheInputAndThePlainNameElsewhere()
        {
            var input = Path.Combine(folder, "report.pdf");
            var other = TestFiles.NewFolder();

            Assert.Equal(Path.Combine(folder, "report_processed.pdf"), Utility.GetNewFileNameFromExisting(input, "processed"));
            Assert.Equal(Path.Combine(other, "report.pdf"), Utility.GetNewFileNameFromExisting(input, "processed", other));
            Assert.Matches("^copy-[0-9]{3}-[a-z][A-Z]$", PDFUtility.GenerateReplacementStringFrom("copy-{{###}}-{{aA}}"));
            Assert.Equal("plain", PDFUtility.GenerateReplacementStringFrom("plain"));
        }

        [Fact]
        public void DeletePagesFormNeedsARangeUnlessBlankPagesAreDeleted()
        {
            var type = typeof(Utility).Assembly.GetType("BrideZo.PDFDeletePagesViewModel");
            var form = System.Activator.CreateInstance(type, true);
            void Set(string name, object value) => type.GetProperty(name).SetValue(form, value);
            bool Valid()
            {
                // The form validates as WPF asks it for a bound field's error.
                type.GetProperty("Item").GetValue(form, new object[] { "pageRanges" });
                return (bool)type.GetProperty("areFieldsValid").GetValue(form);
            }
            Set("selectedFile", TestFiles.WritePdf(folder));
            Set("pageRanges", "");

            Assert.False(Valid());
            Set("deleteBlankPages", true);
            Assert.True(Valid());

            // A page count read before the password is given is read again with it.
            var locked = Path.Combine(folder, "locked.pdf");
            using (var output = File.Create(locked))
                iTextSharp.text.pdf.PdfEncryptor.Encrypt(new iTextSharp.text.pdf.PdfReader(TestFiles.WritePdf(folder)), output, true, "open", "owner", 0);
            Set("deleteBlankPages", false);
            Set("selectedFile", locked);
            Set("password", "open");
            Set("pageRanges", "2");
            Assert.False(Valid());
        }
    }
}
