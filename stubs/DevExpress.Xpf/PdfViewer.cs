// Stand-in for DevExpress.Xpf.PdfViewer (not available here): a plain WPF control that holds the PDF
// OpenDocument opens (read with PdfPig: pages, password), its current page, zoom and selection, and
// raises the viewer's events. It shows the current page as PDFium draws it (PDFtoImage, with the
// document's password) at the zoom, with the selection over it; CreateBitmap is such a page image.
// Area text comes from DevExpress.Pdf's PdfDocumentProcessor; printing goes to the system "print" verb.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.Mvvm;
using DevExpress.Pdf;
using DevExpress.Xpf.DocumentViewer;
using PDFtoImage;
using RenderOptions = PDFtoImage.RenderOptions;
using SkiaSharp;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Exceptions;
using UglyToad.PdfPig.Writer;

[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/pdf", "DevExpress.Xpf.PdfViewer")]

namespace DevExpress.Xpf.PdfViewer
{
    public delegate void PdfViewerEventHandler<T>(DependencyObject d, T e);
    public class SelectionEventArgs : EventArgs { public PdfDocumentPosition DocumentPosition { get; set; } }
    public class DocumentClosingEventArgs : EventArgs { public MessageBoxResult SaveDialogResult { get; set; } public bool Handled { get; set; } }
    public class PopupMenuShowingEventArgs : EventArgs { public bool Cancel { get; set; } }
    public class PdfPrintPageEventArgs : EventArgs { public bool HasMorePages { get; set; } }
    public class GetDocumentPasswordEventArgs : EventArgs { public SecureString Password { get; set; } public bool Handled { get; set; } }
    public class PdfThumbnailsViewerSettings { public bool HideThumbnailsViewer { get; set; } }
    public interface IPdfPage { }
    public interface IPdfDocument { IList<IPdfPage> Pages { get; } bool IsDocumentModified { get; } }

    public class PdfViewerControl : Control
    {
        /// <summary>
        /// IsDocumentModified is always false in this stub; in DevExpress it turns true once the
        /// document is edited in the viewer.
        /// </summary>
        class Doc : IPdfDocument { public IList<IPdfPage> Pages { get; set; } public bool IsDocumentModified => false; }
        class Page : IPdfPage { }

        UglyToad.PdfPig.PdfDocument pdf;
        byte[] data;
        string password;
        (int page, int dpi, BitmapSource image) shown;
        object source;
        int page = 1;
        double zoom = 1;
        ZoomMode zoomMode;
        PdfDocumentArea selection;
        Dictionary<int, Size> sizes = new Dictionary<int, Size>();

        public event PdfViewerEventHandler<SelectionEventArgs> SelectionStarted, SelectionEnded;
        public event PdfViewerEventHandler<DocumentClosingEventArgs> DocumentClosing;
        public event PdfViewerEventHandler<PopupMenuShowingEventArgs> PopupMenuShowing;
        public event PdfViewerEventHandler<PdfPrintPageEventArgs> PrintPage;
        public event PdfViewerEventHandler<GetDocumentPasswordEventArgs> GetDocumentPassword;
        public event RoutedEventHandler DocumentLoaded;

        public IPdfDocument Document { get; private set; }
        public bool AsyncDocumentLoad { get; set; } = true;
        /// <summary>
        /// This stub stores the layout but never reads it, so only the current page is ever shown;
        /// DevExpress arranges the pages by it.
        /// </summary>
        public PdfPageLayout PageLayout { get; set; }
        public PdfThumbnailsViewerSettings ThumbnailsViewerSettings { get; set; }

        public object DocumentSource
        {
            get => source;
            // This stub takes any non-null source as a file path through ToString; DevExpress also
            // opens a stream, a byte array or a Uri.
            set { if (value == null) CloseDocument(); else OpenDocument(value.ToString()); }
        }

        public int CurrentPageNumber
        {
            get => page;
            set { page = Math.Max(1, Math.Min(value, Document?.Pages.Count ?? 1)); InvalidateVisual(); }
        }

        public ZoomMode ZoomMode { get => zoomMode; set { zoomMode = value; InvalidateVisual(); } }

        // Custom uses the factor set; the other modes derive it from the current page and the control size.
        public double ZoomFactor
        {
            get
            {
                if (pdf == null || zoomMode == ZoomMode.Custom) return zoom;
                if (zoomMode == ZoomMode.ActualSize) return 1;
                var s = PageSize(page);
                double fw = ActualWidth * 0.75 / s.Width, f = zoomMode == ZoomMode.FitToWidth ? fw : Math.Min(fw, ActualHeight * 0.75 / s.Height);
                return f > 0 ? f : 1;
            }
            set { zoom = value; ZoomMode = ZoomMode.Custom; }
        }

        public ICommand SaveAsCommand => Command(() =>
        {
            var dlg = new Microsoft.Win32.SaveFileDialog { Filter = "PDF Files|*.pdf", FileName = Path.GetFileName(source.ToString()) };
            if (dlg.ShowDialog() == true) SaveDocument(dlg.FileName);
        }, CanSaveAs);
        public ICommand CloseDocumentCommand => Command(CloseDocument);
        public ICommand PrintDocumentCommand => Command(Print);
        public ICommand ShowFindTextCommand => Command(FindText);
        public ICommand PreviousPageCommand => Command(() => CurrentPageNumber--);
        public ICommand NextPageCommand => Command(() => CurrentPageNumber++);
        public ICommand ZoomInCommand => Command(() => ZoomFactor *= 1.25);
        public ICommand ZoomOutCommand => Command(() => ZoomFactor /= 1.25);

        ICommand Command(Action action, Func<bool> can = null) => new DelegateCommand(action, () => Document != null && (can == null || can()));

        protected virtual bool CanSaveAs() => Document != null;

        // With AsyncDocumentLoad the file is read once the dispatcher is free, so handlers added right
        // after this call still see GetDocumentPassword and DocumentLoaded.
        public void OpenDocument(string file)
        {
            CloseDocument();
            source = file;
            if (!AsyncDocumentLoad) Load(file);
            else Dispatcher.BeginInvoke(new Action(() =>
            {
                try { if (Equals(source, file)) Load(file); }
                catch (Exception ex) { source = null; MessageBox.Show(ex.Message); }
            }));
        }

        void Load(string file)
        {
            var bytes = File.ReadAllBytes(file);
            string password = null;
            while (pdf == null)
            {
                try { pdf = UglyToad.PdfPig.PdfDocument.Open(bytes, new ParsingOptions { Password = password }); }
                catch (PdfDocumentEncryptedException)
                {
                    var e = new GetDocumentPasswordEventArgs();
                    GetDocumentPassword?.Invoke(this, e);
                    if (!e.Handled || e.Password == null) { source = null; return; }
                    password = new NetworkCredential("", e.Password).Password;
                }
            }
            data = bytes;
            this.password = password;
            page = 1;
            Document = new Doc { Pages = Enumerable.Range(0, pdf.NumberOfPages).Select(i => (IPdfPage)new Page()).ToList() };
            InvalidateVisual();
            DocumentLoaded?.Invoke(this, new RoutedEventArgs());
        }

        void CloseDocument()
        {
            if (Document != null) DocumentClosing?.Invoke(this, new DocumentClosingEventArgs());
            pdf?.Dispose();
            pdf = null; data = null; password = null; source = null; Document = null; selection = null; shown = default;
            sizes.Clear();
            InvalidateVisual();
        }

        public void SaveDocument(string path) => File.WriteAllBytes(path, data);

        public virtual void Print() => Print(Enumerable.Range(1, Document?.Pages.Count ?? 0));

        // PrintPage is raised for each page before the pages go to the default PDF application's print verb.
        public void Print(IEnumerable<int> pages)
        {
            var list = pages.ToList();
            if (data == null || list.Count == 0) return;
            for (int i = 0; i < list.Count; i++) PrintPage?.Invoke(this, new PdfPrintPageEventArgs { HasMorePages = i < list.Count - 1 });
            var file = source.ToString();
            if (!list.SequenceEqual(Enumerable.Range(1, pdf.NumberOfPages)))
                File.WriteAllBytes(file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf"), PdfMerger.Merge(new[] { data }, new[] { list }));
            Process.Start(new ProcessStartInfo(file) { Verb = "print", UseShellExecute = true });
        }

        void FindText()
        {
            // This stub asks for the text in an input box and jumps to the next page that holds
            // it; DevExpress opens its own search panel.
            var text = Microsoft.VisualBasic.Interaction.InputBox("Find text:", "Find");
            if (text == "") return;
            for (int i = 0, n = pdf.NumberOfPages; i < n; i++)
            {
                int p = (page + i) % n + 1;
                if (pdf.GetPage(p).Text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) { CurrentPageNumber = p; return; }
            }
            MessageBox.Show("The text was not found.");
        }

        Size PageSize(int n)
        {
            if (!sizes.TryGetValue(n, out var s)) { var p = pdf.GetPage(n); sizes[n] = s = new Size(p.Width, p.Height); }
            return s;
        }

        // Maps a point of this control onto the current page (PDF units, origin bottom left).
        public PdfDocumentPosition ConvertPixelToDocumentPosition(Point point)
        {
            double k = ZoomFactor * 4 / 3;
            return new PdfDocumentPosition(page, new PdfPoint(point.X / k, PageSize(page).Height - point.Y / k));
        }

        // The page's image, its longer edge the given length.
        public BitmapSource CreateBitmap(int pageNumber, int largestEdgeLength)
        {
            var s = PageSize(pageNumber);
            double k = largestEdgeLength / Math.Max(s.Width, s.Height);
            return Render(pageNumber, new RenderOptions(Width: Math.Max(1, (int)(s.Width * k)), Height: Math.Max(1, (int)(s.Height * k)), WithAnnotations: true));
        }

        BitmapSource Render(int pageNumber, RenderOptions options)
        {
            using (var drawn = Conversion.ToImage(data, pageNumber - 1, password, options))
            using (var bgra = drawn.ColorType == SKColorType.Bgra8888 ? null : drawn.Copy(SKColorType.Bgra8888))
            {
                var b = bgra ?? drawn;
                var image = BitmapSource.Create(b.Width, b.Height, 96, 96, PixelFormats.Pbgra32, null, b.Bytes, b.RowBytes);
                image.Freeze();
                return image;
            }
        }

        public void Select(PdfDocumentArea area) { selection = area; InvalidateVisual(); }

        public string GetText(PdfDocumentArea area)
        {
            var processor = new PdfDocumentProcessor();
            processor.LoadDocument(source.ToString());
            return processor.GetText(area);
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Background ?? Brushes.LightGray, null, new Rect(RenderSize));
            if (pdf == null) return;
            double k = ZoomFactor * 4 / 3, h = PageSize(page).Height;
            var frame = new Rect(0, 0, PageSize(page).Width * k, h * k);
            dc.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), frame);
            int dpi = Math.Max(1, (int)Math.Round(72 * k));
            if (shown.image == null || shown.page != page || shown.dpi != dpi) shown = (page, dpi, Render(page, new RenderOptions(Dpi: dpi, WithAnnotations: true)));
            dc.DrawImage(shown.image, frame);
            if (selection?.PageNumber == page)
            {
                var r = selection.Area;
                dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(64, 0, 120, 215)), null, new Rect(new Point(r.Left * k, (h - r.Top) * k), new Point(r.Right * k, (h - r.Bottom) * k)));
            }
        }

        /// <summary>
        /// Pressing and releasing the button only raises SelectionStarted and SelectionEnded; this
        /// stub selects nothing itself, whereas dragging in DevExpress selects the text.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (pdf == null) return;
            CaptureMouse();
            SelectionStarted?.Invoke(this, new SelectionEventArgs { DocumentPosition = ConvertPixelToDocumentPosition(e.GetPosition(this)) });
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!IsMouseCaptured) return;
            ReleaseMouseCapture();
            SelectionEnded?.Invoke(this, new SelectionEventArgs { DocumentPosition = ConvertPixelToDocumentPosition(e.GetPosition(this)) });
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            var args = new PopupMenuShowingEventArgs();
            PopupMenuShowing?.Invoke(this, args);
            e.Handled = args.Cancel;
        }
    }
}
