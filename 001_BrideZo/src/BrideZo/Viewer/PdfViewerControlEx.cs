using System.IO;
using App.Windows;
using PDFDRM;

namespace BrideZo.Viewer
{
    /// <summary>
    /// The readers' viewer: RestrictedPdfViewer, which prints only when allowed, with Save As open
    /// for plain documents. Each print of a protected document is counted in its payload, and the
    /// count is kept in its .pdfe.
    /// </summary>
    public class PdfViewerControlEx : RestrictedPdfViewer
    {
        public PayloadModel payload { get; set; }
        public string PDFFile { get; set; }
        public string PDFeFile { get; set; }

        public bool CanPrint
        {
            get { return GetPrintAllowed(); }
            set { SetPrintAllowed(value); }
        }

        public override void Print()
        {
            // Counted before printing, so the per-page check sees this print in the count.
            if (CanPrint && payload?.ExtendedProp != null)
            {
                payload.ExtendedProp.PrintCount++;
                if (File.Exists(PDFeFile) && File.Exists(PDFFile))
                    new PayLoadController().ProtectPDF(PDFFile, payload, PDFeFile);
            }
            base.Print();
        }

        protected override bool CanSaveAs()
        {
            return payload == null;
        }
    }
}
