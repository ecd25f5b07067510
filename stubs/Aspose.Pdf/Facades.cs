// Stand-in for Aspose.Pdf.Facades (not available here): file info and the password probe (PdfPig), page deletion,
// logo stamps and local links, all on the stand-in Document (PDFsharp).
using System;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using Pig = UglyToad.PdfPig.PdfDocument;

namespace Aspose.Pdf.Facades
{
    public enum FontStyle { Helvetica }
    public enum EncodingType { Winansi }

    public class PdfFileInfo : IDisposable
    {
        readonly byte[] bytes;
        readonly string password;
        Document doc;
        Document Doc => doc ?? (doc = new Document(bytes, password));
        public PdfFileInfo(string file) : this(file, "") { }
        public PdfFileInfo(Stream stream) : this(Document.ReadAll(stream), "") { }
        public PdfFileInfo(string file, string password) : this(File.ReadAllBytes(file), password) { }

        PdfFileInfo(byte[] bytes, string password)
        {
            this.bytes = bytes;
            this.password = password;
            // An open password makes reading without it fail; any encryption means an owner (edit) password.
            try { using (var p = Pig.Open(bytes)) HasEditPassword = p.IsEncrypted; }
            catch (UglyToad.PdfPig.Exceptions.PdfDocumentEncryptedException) { HasOpenPassword = HasEditPassword = true; }
        }

        public bool HasOpenPassword { get; }
        public bool HasEditPassword { get; }
        public int NumberOfPages => Doc.Pages.Count;
        public float GetPageWidth(int page) { var r = Doc.Pages[page].Rect; return (float)(r.URX - r.LLX); }
        public float GetPageHeight(int page) { var r = Doc.Pages[page].Rect; return (float)(r.URY - r.LLY); }
        public void Dispose() => doc?.Dispose();
    }

    public class PdfFileEditor
    {
        public bool Delete(Stream input, int[] pages, Stream output)
        {
            using (var doc = new Document(input))
            {
                doc.Pages.Delete(pages);
                doc.Save(output);
            }
            return true;
        }
    }

    public class FormattedText
    {
        internal readonly TextStamp Stamp;
        /// <summary>
        /// The encoding and embed arguments are ignored in this stub. In Aspose they set the font's
        /// encoding and whether the font is embedded.
        /// </summary>
        public FormattedText(string text, System.Drawing.Color textColor, System.Drawing.Color backColor, FontStyle font, EncodingType encoding, bool embed, float fontSize)
        {
            Stamp = new TextStamp(text);
            Stamp.TextState.Font = Text.FontRepository.FindFont(font.ToString());
            Stamp.TextState.FontSize = fontSize;
            Stamp.TextState.ForegroundColor = Color.FromRgb(textColor);
            if (backColor.A > 0) Stamp.TextState.BackgroundColor = Color.FromRgb(backColor);
        }
    }

    public class Stamp
    {
        internal FormattedText Logo;
        float x, y;
        public int[] Pages { get; set; }
        public void BindLogo(FormattedText text) { Logo = text; }
        public void SetOrigin(float originX, float originY) { x = originX; y = originY; }
        internal void AddTo(Page page) { Logo.Stamp.XIndent = x; Logo.Stamp.YIndent = y; page.AddStamp(Logo.Stamp); }
    }

    public class PdfFileStamp
    {
        Document doc;
        public void BindPdf(Stream stream) { doc = new Document(stream); }
        public void AddStamp(Stamp stamp)
        {
            foreach (var p in doc.Pages.Where(p => stamp.Pages == null || stamp.Pages.Contains(p.Number))) stamp.AddTo(p);
        }
        public void Save(Stream stream) => doc.Save(stream);
        public void Close() => doc.Dispose();
    }

    public class PdfContentEditor : IDisposable
    {
        Document doc;
        public void BindPdf(Stream stream) { doc = new Document(stream); }

        // A link over rect (PDF units from the lower left) on page originPage that goes to page destPage.
        public void CreateLocalLink(System.Drawing.Rectangle rect, int destPage, int originPage, System.Drawing.Color color)
        {
            var page = doc.Pages[originPage].Pdf;
            var link = page.AddDocumentLink(new PdfSharp.Pdf.PdfRectangle(new XPoint(rect.Left, rect.Top), new XPoint(rect.Right, rect.Bottom)), destPage);
            link.Color = XColor.FromArgb(color.A, color.R, color.G, color.B);
        }

        public void Save(string file) => doc.Save(file);
        public void Dispose() => doc.Dispose();
    }
}
