// Stand-in for Aspose.Pdf (not available here): Document, pages, page size/rotation, stamps, document info and licence,
// handed on to PDFsharp 6 (editing, saving, passwords); page text is read with PdfPig (see LogicalStructure.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Pdf.LogicalStructure;
using Aspose.Pdf.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Pig = UglyToad.PdfPig.PdfDocument;

namespace Aspose.Pdf
{
    public enum Rotation { None, on90, on180, on270 }
    public enum HorizontalAlignment { None, Left, Center, Right }
    public enum VerticalAlignment { None, Top, Center, Bottom }

    // The stand-in has no evaluation mode: there is nothing to unlock, so any file (or none) is accepted.
    public class License { public void SetLicense(string file) { } }

    public class Rectangle
    {
        public Rectangle(double llx, double lly, double urx, double ury) { LLX = llx; LLY = lly; URX = urx; URY = ury; }
        public double LLX { get; }
        public double LLY { get; }
        public double URX { get; }
        public double URY { get; }
    }

    public class Color
    {
        internal XColor X;
        Color(XColor x) { X = x; }
        public static Color Black => new Color(XColors.Black);
        public static Color FromRgb(System.Drawing.Color c) => new Color(XColor.FromArgb(c.A, c.R, c.G, c.B));
        public static Color FromArgb(int r, int g, int b) => new Color(XColor.FromArgb(r, g, b));
        internal static Color FromPig(UglyToad.PdfPig.Graphics.Colors.IColor c)
        {
            if (c == null) return Black;
            var (r, g, b) = c.ToRGBValues();
            return new Color(XColor.FromArgb((int)(r * 255), (int)(g * 255), (int)(b * 255)));
        }
    }

    public class PageInfo { public double Width { get; set; } public double Height { get; set; } }

    public class Document : IDisposable
    {
        internal PdfDocument Pdf;
        internal string Password;
        Pig pig;
        byte[] saved;
        internal readonly List<TextFragment> Edits = new List<TextFragment>();
        internal readonly SortedDictionary<int, List<TextFragment>> Paragraphs = new SortedDictionary<int, List<TextFragment>>();

        public Document() { Pdf = new PdfDocument(); }
        public Document(string file) : this(file, "") { }
        public Document(string file, string password) : this(File.ReadAllBytes(file), password) { }
        public Document(Stream stream) : this(ReadAll(stream), "") { }
        internal Document(byte[] bytes, string password)
        {
            Password = password ?? "";
            Pdf = Open(bytes, Password);
            if (Password.Length > 0) Keep(bytes);
        }

        // PDFsharp writes without encryption, so a document opened with a password is protected again on saving: with the
        // user password (worked out by iTextSharp from the owner password, else the given one), the owner password
        // (the given one) and the document's permissions (all, where iTextSharp cannot read its encryption).
        string user, owner;
        int permissions = -1;
        void Keep(byte[] bytes)
        {
            using (var p = Pig.Open(bytes, new UglyToad.PdfPig.ParsingOptions { Password = Password })) if (!p.IsEncrypted) return;
            user = owner = Password;
            try
            {
                using (var r = new iTextSharp.text.pdf.PdfReader(bytes, Encoding.UTF8.GetBytes(Password)))
                {
                    var u = r.IsOpenedWithFullPermissions ? r.ComputeUserPassword() : null;
                    if (u != null) user = Encoding.UTF8.GetString(u);
                    permissions = r.Permissions;
                }
            }
            catch (Exception) { }
        }

        void Protect()
        {
            if (owner == null) return;
            var s = Pdf.SecuritySettings;
            s.UserPassword = user;
            s.OwnerPassword = owner;
            s.PermitPrint = (permissions & 4) != 0;
            s.PermitModifyDocument = (permissions & 8) != 0;
            s.PermitExtractContent = (permissions & 16) != 0;
            s.PermitAnnotations = (permissions & 32) != 0;
            s.PermitFormsFill = (permissions & 256) != 0;
            s.PermitAssembleDocument = (permissions & 1024) != 0;
            s.PermitFullQualityPrint = (permissions & 2048) != 0;
        }

        internal static byte[] ReadAll(Stream s)
        {
            if (s.CanSeek) s.Position = 0;
            var ms = new MemoryStream();
            s.CopyTo(ms);
            return ms.ToArray();
        }

        // PDFsharp modifies a document only with the owner password; opened with the user password (or none, when only an
        // owner password is set) its pages are imported into a new document.
        static PdfDocument Open(byte[] bytes, string password)
        {
            try { return PdfReader.Open(new MemoryStream(bytes), password, PdfDocumentOpenMode.Modify); }
            catch (PdfReaderException)
            {
                var src = PdfReader.Open(new MemoryStream(bytes), password, PdfDocumentOpenMode.Import);
                var d = new PdfDocument();
                foreach (var p in src.Pages) d.AddPage(p);
                d.Info.Title = src.Info.Title; d.Info.Author = src.Info.Author; d.Info.Subject = src.Info.Subject;
                d.Info.Keywords = src.Info.Keywords; d.Info.Creator = src.Info.Creator;
                if (src.Info.CreationDate != DateTime.MinValue) d.Info.CreationDate = src.Info.CreationDate;
                return d;
            }
        }

        public PageCollection Pages => new PageCollection(this);
        public Forms.Form Form => new Forms.Form(this);
        public PageInfo PageInfo => Pdf.PageCount == 0 ? new PageInfo { Width = 595, Height = 842 } : new PageInfo { Width = Pdf.Pages[0].MediaBox.Width, Height = Pdf.Pages[0].MediaBox.Height };

        // PDFsharp writes a document only once, so every save writes the bytes and reopens them for further work.
        internal byte[] Snapshot()
        {
            foreach (var kv in Paragraphs.Reverse()) LayOut(kv.Key, kv.Value);
            Paragraphs.Clear();
            TextFragment.Apply(this);
            Protect();
            var ms = new MemoryStream();
            Pdf.Save(ms, false);
            var bytes = ms.ToArray();
            Pdf = PdfReader.Open(new MemoryStream(bytes), Password, PdfDocumentOpenMode.Modify);
            return saved = bytes;
        }

        // The bytes last written, while nothing has changed since.
        internal byte[] Bytes => saved != null && Edits.Count == 0 && Paragraphs.Count == 0 ? saved : Snapshot();
        internal void Touch() { pig?.Dispose(); pig = null; saved = null; }
        internal Pig Pig => pig ?? (pig = Pig.Open(Bytes, new UglyToad.PdfPig.ParsingOptions { Password = Password }));

        public void Save(string file) => File.WriteAllBytes(file, Snapshot());
        public void Save(Stream stream) { var b = Snapshot(); stream.Write(b, 0, b.Length); }
        public void Save(string file, SaveOptions options) => options.Write(this, file);
        /// <summary>
        /// This stub ignores format and always writes EPUB, whereas Aspose.Pdf saves in the format
        /// given.
        /// </summary>
        public void Save(string file, SaveFormat format) => new EpubSaveOptions().Write(this, file);

        // Paragraphs of a new page: lines wrapped to the page width inside 72pt margins, going on over new pages as needed.
        void LayOut(int number, List<TextFragment> paragraphs)
        {
            var page = Pdf.Pages[number - 1];
            var g = XGraphics.FromPdfPage(page);
            double y = 72, w = g.PageSize.Width - 144, bottom = g.PageSize.Height - 72;
            foreach (var f in paragraphs)
            {
                var font = f.TextState.XFont();
                var brush = new XSolidBrush(f.TextState.ForegroundColor.X);
                double lh = font.GetHeight();
                foreach (var para in (f.Text ?? "").Replace("\r", "").Split('\n'))
                {
                    var line = "";
                    foreach (var word in para.Split(' ').Concat(new string[] { null }))
                    {
                        var next = word == null ? null : line.Length == 0 ? word : line + " " + word;
                        if (next != null && (line.Length == 0 || g.MeasureString(next, font).Width <= w)) { line = next; continue; }
                        if (y + lh > bottom)
                        {
                            g.Dispose();
                            page = Pdf.InsertPage(number++);
                            page.MediaBox = Pdf.Pages[number - 2].MediaBox;
                            g = XGraphics.FromPdfPage(page);
                            y = 72;
                        }
                        g.DrawString(line, font, brush, new XPoint(72, y), XStringFormats.TopLeft);
                        y += lh;
                        line = word;
                    }
                }
            }
            g.Dispose();
        }

        public void Decrypt() { owner = user = null; }
        public void Flatten() { if (Pdf.Internals.Catalog.Elements.ContainsKey("/AcroForm")) Pdf.Flatten(); Touch(); }

        public class OptimizationOptions : Optimization.OptimizationOptions { }
        public void OptimizeResources(Optimization.OptimizationOptions options) { options.Run(Pdf); Touch(); }

        public void Dispose() { Touch(); Pdf.Dispose(); }
    }

    public class PageCollection : IEnumerable<Page>
    {
        readonly Document doc;
        internal PageCollection(Document doc) { this.doc = doc; }
        public int Count => doc.Pdf.PageCount;
        public Page this[int number] => number >= 1 && number <= Count ? new Page(doc, number) : throw new IndexOutOfRangeException("Page " + number);
        public IEnumerator<Page> GetEnumerator() { for (int i = 1; i <= Count; i++) yield return new Page(doc, i); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public Page Add() { doc.Pdf.AddPage(); doc.Touch(); return this[Count]; }

        // PDFsharp imports pages only from a document opened for import, so the source is written and reopened that way.
        public void Add(PageCollection pages)
        {
            var src = PdfReader.Open(new MemoryStream(pages.doc.Snapshot()), pages.doc.Password, PdfDocumentOpenMode.Import);
            foreach (var p in src.Pages) doc.Pdf.AddPage(p);
            doc.Touch();
        }

        public Page Insert(int number)
        {
            var near = doc.Pdf.Pages[Math.Min(number, Count) - 1];
            var p = doc.Pdf.InsertPage(number - 1);
            p.MediaBox = near.MediaBox;
            doc.Touch();
            return this[number];
        }

        public void Delete(int[] numbers)
        {
            foreach (var n in numbers.Distinct().OrderByDescending(n => n)) doc.Pdf.Pages.RemoveAt(n - 1);
            doc.Touch();
        }

        public void Accept(Absorber absorber)
        {
            absorber.Begin();
            foreach (var p in this) absorber.Visit(p, PageReader.Read(doc.Pig.GetPage(p.Number)));
        }
    }

    public class Page
    {
        internal readonly Document Doc;
        internal readonly int Number;
        internal Page(Document doc, int number) { Doc = doc; Number = number; }
        internal PdfPage Pdf => Doc.Pdf.Pages[Number - 1];

        public Rotation Rotate { get => (Rotation)(((Pdf.Rotate % 360 + 360) % 360) / 90); set { Pdf.Rotate = (int)value * 90; Doc.Touch(); } }
        public Rectangle Rect { get { var b = Pdf.MediaBox; return new Rectangle(b.X1, b.Y1, b.X2, b.Y2); } }
        public List<TextFragment> Paragraphs => Doc.Paragraphs.TryGetValue(Number, out var l) ? l : Doc.Paragraphs[Number] = new List<TextFragment>();

        public void Accept(Absorber absorber) { absorber.Begin(); absorber.Visit(this, PageReader.Read(Doc.Pig.GetPage(Number))); }

        // A page is blank when it shows no letters, images or paths.
        public bool IsBlank(double fillThreshold)
        {
            // This stub ignores fillThreshold: any non-blank letter, image or path makes the page
            // non-blank, whereas Aspose.Pdf compares the filled share of the page with the
            // threshold.
            var p = Doc.Pig.GetPage(Number);
            return !p.Letters.Any(l => !string.IsNullOrWhiteSpace(l.Value)) && p.NumberOfImages == 0 && p.Paths.Count == 0;
        }

        // The page as shown, drawn by PDFium (PDFtoImage) on white.
        internal SkiaSharp.SKBitmap Render(int dpi) => PDFtoImage.Conversion.ToImage(Doc.Bytes, Number - 1, Doc.Password, new PDFtoImage.RenderOptions(Dpi: dpi, WithAnnotations: true));

        public void AddStamp(PageStamp stamp)
        {
            using (var g = Graphics(stamp.Background ? XGraphicsPdfPageOptions.Prepend : XGraphicsPdfPageOptions.Append, out var size))
                stamp.Draw(g, size);
            Doc.Touch();
        }

        // Drawing in the page as shown (turned by its rotation), as PdfPig reports letter positions: origin top left.
        internal XGraphics Graphics(XGraphicsPdfPageOptions options, out XSize size)
        {
            var g = XGraphics.FromPdfPage(Pdf, options);
            double w = g.PageSize.Width, h = g.PageSize.Height;
            var turn = Rotate;
            size = turn == Rotation.on90 || turn == Rotation.on270 ? new XSize(h, w) : new XSize(w, h);
            if (turn != Rotation.None)
                g.MultiplyTransform(turn == Rotation.on90 ? new XMatrix(0, -1, 1, 0, 0, h) : turn == Rotation.on180 ? new XMatrix(-1, 0, 0, -1, w, h) : new XMatrix(0, 1, -1, 0, w, 0));
            return g;
        }
    }

    public abstract class PageStamp
    {
        public bool Background { get; set; }
        public double XIndent { get; set; }
        public double YIndent { get; set; }
        public double RotateAngle { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        internal abstract XSize Measure(XGraphics g);
        internal abstract void Draw(XGraphics g, XRect r);

        // Placed by its alignments, or (alignment None) at XIndent/YIndent from the lower left; turned counter-clockwise about its centre.
        internal void Draw(XGraphics g, XSize page)
        {
            var s = Measure(g);
            double w = page.Width, h = page.Height;
            double x = HorizontalAlignment == HorizontalAlignment.Left ? 0 : HorizontalAlignment == HorizontalAlignment.Center ? (w - s.Width) / 2 : HorizontalAlignment == HorizontalAlignment.Right ? w - s.Width : XIndent;
            double y = VerticalAlignment == VerticalAlignment.Top ? 0 : VerticalAlignment == VerticalAlignment.Center ? (h - s.Height) / 2 : VerticalAlignment == VerticalAlignment.Bottom ? h - s.Height : h - YIndent - s.Height;
            var r = new XRect(x, y, s.Width, s.Height);
            g.RotateAtTransform(-RotateAngle, r.Center);
            Draw(g, r);
        }
    }

    public class TextStamp : PageStamp
    {
        readonly string text;
        public TextStamp(string value) { text = value; }
        public TextState TextState { get; } = new TextState();
        internal override XSize Measure(XGraphics g) => g.MeasureString(text, TextState.XFont());
        internal override void Draw(XGraphics g, XRect r)
        {
            if (TextState.BackgroundColor != null) g.DrawRectangle(new XSolidBrush(TextState.BackgroundColor.X), r);
            g.DrawString(text, TextState.XFont(), new XSolidBrush(TextState.ForegroundColor.X), r, XStringFormats.TopLeft);
        }
    }

    public class ImageStamp : PageStamp
    {
        readonly string file;
        public ImageStamp(string file) { this.file = file; }
        internal override XSize Measure(XGraphics g) { using (var i = XImage.FromFile(file)) return new XSize(i.PointWidth, i.PointHeight); }
        internal override void Draw(XGraphics g, XRect r) { using (var i = XImage.FromFile(file)) g.DrawImage(i, r); }
    }

    public class DocumentInfo
    {
        readonly Document doc;
        public DocumentInfo(Document doc) { this.doc = doc; }
        PdfDocumentInformation info => doc.Pdf.Info;
        public string Title { get => info.Title; set => info.Title = value ?? ""; }
        public string Author { get => info.Author; set => info.Author = value ?? ""; }
        public string Subject { get => info.Subject; set => info.Subject = value ?? ""; }
        public string Keywords { get => info.Keywords; set => info.Keywords = value ?? ""; }
        public string Producer => info.Producer;
        public DateTime CreationDate { get => info.CreationDate != DateTime.MinValue ? info.CreationDate : throw new InvalidOperationException("No creation date"); set => info.CreationDate = value; }
        public DateTime ModDate => info.ModificationDate;
    }
}
