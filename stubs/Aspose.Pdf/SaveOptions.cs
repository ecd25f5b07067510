// Stand-in for Aspose.Pdf's conversion options (not available here). No served package converts PDF to Word, Excel,
// PowerPoint, HTML or EPUB, so saving with these options writes the document's text (read with PdfPig) to the named file:
// as an HTML page for HtmlSaveOptions, as plain text for the others. Their settings are kept but change nothing.
using System.IO;
using System.Net;
using Aspose.Pdf.Text;

namespace Aspose.Pdf
{
    public enum SaveFormat { Epub }

    public abstract class SaveOptions
    {
        internal virtual string Wrap(string text) => text;
        internal void Write(Document doc, string file)
        {
            var a = new TextAbsorber();
            doc.Pages.Accept(a);
            File.WriteAllText(file, Wrap(a.Text));
        }
    }

    public class DocSaveOptions : SaveOptions
    {
        public enum RecognitionMode { Flow }
        public enum DocFormat { DocX }
        public RecognitionMode Mode { get; set; }
        public DocFormat Format { get; set; }
    }

    public class ExcelSaveOptions : SaveOptions
    {
        public enum ExcelFormat { XLSX }
        public ExcelFormat Format { get; set; }
    }

    public class PptxSaveOptions : SaveOptions { }

    public class EpubSaveOptions : SaveOptions
    {
        public enum RecognitionMode { PdfFlow }
        public RecognitionMode ContentRecognitionMode { get; set; }
    }

    public class HtmlSaveOptions : SaveOptions
    {
        public enum RasterImagesSavingModes { AsEmbeddedPartsOfPngPageBackground }
        public string SpecialFolderForAllImages { get; set; }
        public bool FixedLayout { get; set; }
        public bool SplitIntoPages { get; set; }
        public RasterImagesSavingModes RasterImagesSavingMode { get; set; }
        internal override string Wrap(string text) => "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"></head><body><pre>" + WebUtility.HtmlEncode(text) + "</pre></body></html>\n";
    }
}
