// Stand-in for Aspose.Pdf's conversion options (not available here). Saving with them writes the document's text, read
// with PdfPig page by page and line by line, in the named format: Word, Excel and PowerPoint files through
// DocumentFormat.OpenXml (a paragraph per line and a page break per page; a sheet per page and a row per line; a slide per
// page holding its text), EPUB as a zip of XHTML pages, one per PDF page (DotNetZip), HTML as one page. Layout, fonts and
// images are not carried over, and the options' settings change nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Pdf.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Ionic.Zip;
using W = DocumentFormat.OpenXml.Wordprocessing;
using X = DocumentFormat.OpenXml.Spreadsheet;

namespace Aspose.Pdf
{
    public enum SaveFormat { Epub }

    public abstract class SaveOptions
    {
        internal abstract void Write(List<string[]> pages, string file);

        // Each page's lines, without the characters XML can't hold.
        internal void Write(Document doc, string file) => Write(doc.Pages.Select(p =>
        {
            var a = new TextAbsorber();
            p.Accept(a);
            return Regex.Replace(a.Text, "[\0-\b\v\f\u000e-\u001f]", "").Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        }).ToList(), file);

        internal static void Feed(OpenXmlPart part, string xml)
        {
            using (var s = part.GetStream(FileMode.Create)) { var b = Encoding.UTF8.GetBytes(xml); s.Write(b, 0, b.Length); }
        }

        internal static string Xml(string text) => WebUtility.HtmlEncode(text);
    }

    public class DocSaveOptions : SaveOptions
    {
        public enum RecognitionMode { Flow }
        public enum DocFormat { DocX }
        public RecognitionMode Mode { get; set; }
        public DocFormat Format { get; set; }

        internal override void Write(List<string[]> pages, string file)
        {
            using (var word = WordprocessingDocument.Create(file, WordprocessingDocumentType.Document))
            {
                var body = new W.Body();
                for (int i = 0; i < pages.Count; i++)
                {
                    if (i > 0) body.Append(new W.Paragraph(new W.Run(new W.Break { Type = W.BreakValues.Page })));
                    foreach (var line in pages[i]) body.Append(new W.Paragraph(new W.Run(new W.Text(line) { Space = SpaceProcessingModeValues.Preserve })));
                }
                word.AddMainDocumentPart().Document = new W.Document(body);
            }
        }
    }

    public class ExcelSaveOptions : SaveOptions
    {
        public enum ExcelFormat { XLSX }
        public ExcelFormat Format { get; set; }

        internal override void Write(List<string[]> pages, string file)
        {
            using (var excel = SpreadsheetDocument.Create(file, SpreadsheetDocumentType.Workbook))
            {
                var book = excel.AddWorkbookPart();
                var sheets = new X.Sheets();
                book.Workbook = new X.Workbook(sheets);
                for (int i = 0; i < pages.Count; i++)
                {
                    var sheet = book.AddNewPart<WorksheetPart>();
                    sheet.Worksheet = new X.Worksheet(new X.SheetData(pages[i].Select((line, r) => new X.Row(
                        new X.Cell { CellReference = "A" + (r + 1), DataType = X.CellValues.InlineString, InlineString = new X.InlineString(new X.Text(line) { Space = SpaceProcessingModeValues.Preserve }) }) { RowIndex = (uint)r + 1 })));
                    sheets.Append(new X.Sheet { Id = book.GetIdOfPart(sheet), SheetId = (uint)i + 1, Name = "Page " + (i + 1) });
                }
            }
        }
    }

    // A presentation needs a theme, a slide master and a layout; each slide holds one text box with its page's lines.
    public class PptxSaveOptions : SaveOptions
    {
        const string P = "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\"";
        const string Tree = "<p:nvGrpSpPr><p:cNvPr id=\"1\" name=\"\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr/>";
        const string Fill = "<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>";
        const string Line = "<a:ln w=\"9525\">" + Fill + "</a:ln>";
        static string Colour(string name, string rgb) => "<a:" + name + "><a:srgbClr val=\"" + rgb + "\"/></a:" + name + ">";
        static readonly string Theme = "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"Office\"><a:themeElements><a:clrScheme name=\"Office\">"
            + Colour("dk1", "000000") + Colour("lt1", "FFFFFF") + Colour("dk2", "44546A") + Colour("lt2", "E7E6E6") + Colour("accent1", "4472C4") + Colour("accent2", "ED7D31")
            + Colour("accent3", "A5A5A5") + Colour("accent4", "FFC000") + Colour("accent5", "5B9BD5") + Colour("accent6", "70AD47") + Colour("hlink", "0563C1") + Colour("folHlink", "954F72")
            + "</a:clrScheme><a:fontScheme name=\"Office\"><a:majorFont><a:latin typeface=\"Calibri\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/></a:majorFont><a:minorFont><a:latin typeface=\"Calibri\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/></a:minorFont></a:fontScheme>"
            + "<a:fmtScheme name=\"Office\"><a:fillStyleLst>" + Fill + Fill + Fill + "</a:fillStyleLst><a:lnStyleLst>" + Line + Line + Line + "</a:lnStyleLst>"
            + "<a:effectStyleLst><a:effectStyle><a:effectLst/></a:effectStyle><a:effectStyle><a:effectLst/></a:effectStyle><a:effectStyle><a:effectLst/></a:effectStyle></a:effectStyleLst>"
            + "<a:bgFillStyleLst>" + Fill + Fill + Fill + "</a:bgFillStyleLst></a:fmtScheme></a:themeElements></a:theme>";

        internal override void Write(List<string[]> pages, string file)
        {
            using (var pptx = PresentationDocument.Create(file, PresentationDocumentType.Presentation))
            {
                var pres = pptx.AddPresentationPart();
                var master = pres.AddNewPart<SlideMasterPart>();
                var layout = master.AddNewPart<SlideLayoutPart>();
                layout.AddPart(master);
                var theme = master.AddNewPart<ThemePart>();
                pres.AddPart(theme);
                Feed(theme, Theme);
                Feed(layout, "<p:sldLayout " + P + "><p:cSld><p:spTree>" + Tree + "</p:spTree></p:cSld><p:clrMapOvr><a:masterClrMapping/></p:clrMapOvr></p:sldLayout>");
                Feed(master, "<p:sldMaster " + P + "><p:cSld><p:spTree>" + Tree + "</p:spTree></p:cSld><p:clrMap bg1=\"lt1\" tx1=\"dk1\" bg2=\"lt2\" tx2=\"dk2\" accent1=\"accent1\" accent2=\"accent2\" accent3=\"accent3\" accent4=\"accent4\" accent5=\"accent5\" accent6=\"accent6\" hlink=\"hlink\" folHlink=\"folHlink\"/>"
                    + "<p:sldLayoutIdLst><p:sldLayoutId id=\"2147483649\" r:id=\"" + master.GetIdOfPart(layout) + "\"/></p:sldLayoutIdLst>"
                    + "<p:txStyles><p:titleStyle/><p:bodyStyle/><p:otherStyle/></p:txStyles></p:sldMaster>");
                var ids = new StringBuilder();
                for (int i = 0; i < pages.Count; i++)
                {
                    var slide = pres.AddNewPart<SlidePart>();
                    slide.AddPart(layout);
                    var text = string.Concat(pages[i].Select(l => "<a:p><a:r><a:rPr lang=\"en-US\" sz=\"1400\"/><a:t>" + Xml(l) + "</a:t></a:r></a:p>"));
                    Feed(slide, "<p:sld " + P + "><p:cSld><p:spTree>" + Tree + "<p:sp><p:nvSpPr><p:cNvPr id=\"2\" name=\"Text\"/><p:cNvSpPr txBox=\"1\"/><p:nvPr/></p:nvSpPr>"
                        + "<p:spPr><a:xfrm><a:off x=\"457200\" y=\"457200\"/><a:ext cx=\"8229600\" cy=\"5943600\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></p:spPr>"
                        + "<p:txBody><a:bodyPr wrap=\"square\"><a:normAutofit/></a:bodyPr><a:lstStyle/>" + text + "</p:txBody></p:sp></p:spTree></p:cSld><p:clrMapOvr><a:masterClrMapping/></p:clrMapOvr></p:sld>");
                    ids.Append("<p:sldId id=\"" + (256 + i) + "\" r:id=\"" + pres.GetIdOfPart(slide) + "\"/>");
                }
                Feed(pres, "<p:presentation " + P + "><p:sldMasterIdLst><p:sldMasterId id=\"2147483648\" r:id=\"" + pres.GetIdOfPart(master) + "\"/></p:sldMasterIdLst>"
                    + (pages.Count > 0 ? "<p:sldIdLst>" + ids + "</p:sldIdLst>" : "") + "<p:sldSz cx=\"9144000\" cy=\"6858000\"/><p:notesSz cx=\"6858000\" cy=\"9144000\"/></p:presentation>");
            }
        }
    }

    // EPUB 3: the mimetype entry first and stored, the container, the package document, a navigation page and a page each.
    public class EpubSaveOptions : SaveOptions
    {
        public enum RecognitionMode { PdfFlow }
        public RecognitionMode ContentRecognitionMode { get; set; }

        static readonly Encoding Utf8 = new UTF8Encoding(false);

        static string Page(string title, string body) => "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<!DOCTYPE html>\n<html xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:epub=\"http://www.idpf.org/2007/ops\"><head><title>"
            + Xml(title) + "</title></head><body>" + body + "</body></html>";

        internal override void Write(List<string[]> pages, string file)
        {
            var title = Path.GetFileNameWithoutExtension(file);
            var names = pages.Select((p, i) => "page" + (i + 1) + ".xhtml").ToList();
            using (var zip = new ZipFile(Encoding.UTF8) { EmitTimesInWindowsFormatWhenSaving = false })
            {
                zip.AddEntry("mimetype", "application/epub+zip", Encoding.ASCII).CompressionMethod = CompressionMethod.None;
                zip.AddEntry("META-INF/container.xml", "<?xml version=\"1.0\"?>\n<container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>", Utf8);
                zip.AddEntry("OEBPS/content.opf", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<package xmlns=\"http://www.idpf.org/2007/opf\" version=\"3.0\" unique-identifier=\"id\"><metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\">"
                    + "<dc:identifier id=\"id\">urn:uuid:" + Guid.NewGuid() + "</dc:identifier><dc:title>" + Xml(title) + "</dc:title><dc:language>en</dc:language><meta property=\"dcterms:modified\">" + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") + "</meta></metadata>"
                    + "<manifest><item id=\"nav\" href=\"nav.xhtml\" media-type=\"application/xhtml+xml\" properties=\"nav\"/>" + string.Concat(names.Select((n, i) => "<item id=\"p" + (i + 1) + "\" href=\"" + n + "\" media-type=\"application/xhtml+xml\"/>"))
                    + "</manifest><spine>" + string.Concat(names.Select((n, i) => "<itemref idref=\"p" + (i + 1) + "\"/>")) + "</spine></package>", Utf8);
                zip.AddEntry("OEBPS/nav.xhtml", Page(title, "<nav epub:type=\"toc\"><ol>" + string.Concat(names.Select((n, i) => "<li><a href=\"" + n + "\">Page " + (i + 1) + "</a></li>")) + "</ol></nav>"), Utf8);
                for (int i = 0; i < pages.Count; i++)
                    zip.AddEntry("OEBPS/" + names[i], Page(title + " - page " + (i + 1), string.Concat(pages[i].Select(l => "<p>" + Xml(l) + "</p>"))), Utf8);
                zip.Save(file);
            }
        }
    }

    public class HtmlSaveOptions : SaveOptions
    {
        public enum RasterImagesSavingModes { AsEmbeddedPartsOfPngPageBackground }
        public string SpecialFolderForAllImages { get; set; }
        public bool FixedLayout { get; set; }
        public bool SplitIntoPages { get; set; }
        public RasterImagesSavingModes RasterImagesSavingMode { get; set; }

        internal override void Write(List<string[]> pages, string file) => File.WriteAllText(file, "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"></head><body><pre>"
            + WebUtility.HtmlEncode(string.Join(Environment.NewLine, pages.Select(p => string.Join(Environment.NewLine, p)))) + "</pre></body></html>\n");
    }
}
