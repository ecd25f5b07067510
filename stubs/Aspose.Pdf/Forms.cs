// Stand-in for Aspose.Pdf.Forms (not available here): a text box field written with PDFsharp as an AcroForm widget
// (name, value, read-only flag, background colour, an image as its appearance).
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;

namespace Aspose.Pdf.Forms
{
    public class TextBoxField
    {
        internal readonly Rectangle Rect;
        internal System.Drawing.Image Image;
        /// <summary>
        /// The page argument is ignored here; only the pageNumber given to Form.Add places the
        /// field, while Aspose ties the field to the page passed in.
        /// </summary>
        public TextBoxField(Page page, Rectangle rect) { Rect = rect; }
        public string PartialName { get; set; }
        public string Value { get; set; }
        public bool ReadOnly { get; set; }
        public Color Color { get; set; }
        public void AddImage(System.Drawing.Image image) { Image = image; }
    }

    public class Form
    {
        readonly Document doc;
        internal Form(Document doc) { this.doc = doc; }

        public void Add(TextBoxField field, int pageNumber)
        {
            var pdf = doc.Pdf;
            var page = pdf.Pages[pageNumber - 1];
            var r = field.Rect;
            var w = new PdfDictionary(pdf);
            pdf.Internals.AddObject(w);
            w.Elements["/Type"] = new PdfName("/Annot");
            w.Elements["/Subtype"] = new PdfName("/Widget");
            w.Elements["/FT"] = new PdfName("/Tx");
            w.Elements["/T"] = new PdfString(field.PartialName ?? "");
            w.Elements["/V"] = new PdfString(field.Value ?? "");
            w.Elements["/Ff"] = new PdfInteger(field.ReadOnly ? 1 : 0);
            w.Elements["/F"] = new PdfInteger(4);
            w.Elements["/Rect"] = new PdfRectangle(new XPoint(r.LLX, r.LLY), new XPoint(r.URX, r.URY));
            w.Elements["/P"] = page.Reference;
            if (field.Color != null)
            {
                var c = field.Color.X;
                w.Elements["/MK"] = new PdfDictionary { Elements = { ["/BG"] = new PdfArray(pdf, new PdfReal(c.R / 255.0), new PdfReal(c.G / 255.0), new PdfReal(c.B / 255.0)) } };
            }
            if (field.Image != null)
            {
                var png = new MemoryStream();
                field.Image.Save(png, ImageFormat.Png);
                var img = new PdfImage(pdf, XImage.FromStream(png));
                pdf.Internals.AddObject(img);
                var ap = new PdfDictionary(pdf);
                pdf.Internals.AddObject(ap);
                ap.Elements["/Type"] = new PdfName("/XObject");
                ap.Elements["/Subtype"] = new PdfName("/Form");
                ap.Elements["/BBox"] = new PdfRectangle(new XPoint(0, 0), new XPoint(r.URX - r.LLX, r.URY - r.LLY));
                ap.Elements["/Resources"] = new PdfDictionary { Elements = { ["/XObject"] = new PdfDictionary { Elements = { ["/I0"] = img.Reference } } } };
                ap.CreateStream(Encoding.ASCII.GetBytes(string.Format(CultureInfo.InvariantCulture, "q {0} 0 0 {1} 0 0 cm /I0 Do Q", r.URX - r.LLX, r.URY - r.LLY)));
                w.Elements["/AP"] = new PdfDictionary { Elements = { ["/N"] = ap.Reference } };
            }
            var annots = page.Elements.GetArray("/Annots");
            if (annots == null) page.Elements["/Annots"] = annots = new PdfArray(pdf);
            annots.Elements.Add(w.Reference);
            var form = pdf.Internals.Catalog.Elements.GetDictionary("/AcroForm");
            if (form == null) { form = new PdfDictionary(pdf); pdf.Internals.Catalog.Elements["/AcroForm"] = form; }
            var fields = form.Elements.GetArray("/Fields");
            if (fields == null) form.Elements["/Fields"] = fields = new PdfArray(pdf);
            fields.Elements.Add(w.Reference);
            doc.Touch();
        }
    }
}
