/*
 * Modal PDF window built on the DevExpress viewer, used three ways: plain viewing, picking text to
 * redact, and choosing a page area. Each public entry point runs on the UI dispatcher, opens the
 * file, stores its path in loadedDocument and blocks in ShowDialog until the window closes, after
 * which the caller reads the result. Viewer selection events turn the start and end positions into
 * a page rectangle, read its text and record its bounds in SelectedCordinates. In redact mode,
 * confirmed text also goes to TextToRedact and the side window. Mouse handlers track a drag in the
 * same start and end fields.
 */
using BrideZo.Properties;
using DevExpress.Pdf;
using DevExpress.Xpf.PdfViewer;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BrideZo.Viewer
{
    /// <summary>
    /// Interaction logic for PDFViewer.xaml
    /// </summary>
    public partial class PDFViewer : Window
    {
        /// <summary>
        /// The viewer fills the window width and leaves 80 units of height below it;
        /// Window_SizeChanged keeps the same rule.
        /// </summary>
        public PDFViewer()
        {
            InitializeComponent();
            pdfViewer.Width = this.Width;
            pdfViewer.Height = this.Height - 80;
            pdfViewer.ZoomMode = DevExpress.Xpf.DocumentViewer.ZoomMode.FitToVisible;
        }

        /// <summary>
        /// Page-space bounds of the last selection, as the min and max on each axis.
        /// </summary>
        public struct DocumentCoordinates
        {
            public double minX { get; set; }
            public double maxX { get; set; }
            public double minY { get; set; }
            public double maxY { get; set; }
        }



        /// <summary>
        /// This is a field, so the selection handler updates its members in place.
        /// GetDocumentSelectionArea zeroes it, and it stays all zero if the dialog closes with no
        /// selection, even on OK.
        /// </summary>
        public DocumentCoordinates SelectedCordinates;

        private enum ViewerModeEnum
        {
            SPLIT, REDACT
        }
        /// <summary>
        /// Starts as SPLIT, the enum's first value. GetDocumentSelectionArea does not set it, so it
        /// keeps that value or whatever an earlier call left.
        /// </summary>
        private ViewerModeEnum ViewerMode;
        /// <summary>
        /// Only the two buttons set this. Closing the window any other way leaves the previous
        /// value, which starts true, so GetDocumentSelectionArea reports Cancel.
        /// </summary>
        private bool cancel = true;
        private bool mouseButtonPressed = false;

        /// <summary>
        /// Texts confirmed in redact mode; ViewPDFDocumentForRedact makes a new list on each call.
        /// </summary>
        private List<string> TextToRedact;

        /// <summary>
        /// Side window created in ViewPDFDocumentForRedact and kept beside this one by
        /// Window_LocationChanged.
        /// </summary>
        private ViewerChildView child = null;


        /// <summary>
        /// Shared by the mouse handlers and the selection handlers, so whichever fires last sets
        /// them.
        /// </summary>
        private PdfDocumentPosition start;
        private PdfDocumentPosition end;
        private string loadedDocument;

        private void pdfViewer_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseButtonPressed)
            {
                end = pdfViewer.ConvertPixelToDocumentPosition(e.GetPosition(pdfViewer));
                pdfViewer.InvalidateVisual();
            }
        }

        /// <summary>
        /// end is cleared so that a click without a drag leaves MouseUp no end point, and it
        /// returns early.
        /// </summary>
        private void PdfViewer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                start = pdfViewer.ConvertPixelToDocumentPosition(e.GetPosition(pdfViewer));
                end = null;
                mouseButtonPressed = true;
                pdfViewer.InvalidateVisual();
            }
        }


        private void pdfViewer_MouseUp(object sender, MouseButtonEventArgs e)
        {
             mouseButtonPressed = false;

            PdfDocumentPosition startPosition = start;
            PdfDocumentPosition endPosition = end;
            if (startPosition == null || endPosition == null)
                return;

            // A drag onto another page is pulled back to the start page. If the end Y is greater
            // than the start Y, the end's Y becomes 0; otherwise its X becomes 0. For example,
            // start page 2 at (100, 500) and end page 3 at (200, 700) give end page 2 at (200, 0).
            if (endPosition.PageNumber != startPosition.PageNumber)
            {
                if (endPosition.Point.Y > startPosition.Point.Y)
                    endPosition = new PdfDocumentPosition(startPosition.PageNumber, new PdfPoint(endPosition.Point.X, 0));
                else
                    endPosition = new PdfDocumentPosition(startPosition.PageNumber, new PdfPoint(0, endPosition.Point.Y));
            }

            PdfPoint p1 = startPosition.Point;
            PdfPoint p2 = endPosition.Point;


            Aspose.Pdf.Document asposeDoc = new Aspose.Pdf.Document(loadedDocument);

            var pdfDimension = new System.Drawing.SizeF(new System.Drawing.Size(System.Convert.ToInt32(asposeDoc.PageInfo.Width), System.Convert.ToInt32(asposeDoc.PageInfo.Height)));
            asposeDoc.Dispose();

            if (p2.X < p1.X)
            {
                p1 = new PdfPoint(p1.Y, p1.X);
                p2 = new PdfPoint(p2.Y, p2.X);
            }

            BitmapSource thumbnailImage = pdfViewer.CreateBitmap(startPosition.PageNumber, 3000);

            var scaleX = (pdfDimension.Width * 72 / thumbnailImage.Width);
            var scaleY = (pdfDimension.Height * 72 / thumbnailImage.Height);

            System.Drawing.PointF point;
            System.Single w, h;
            if (p2.X > p1.X)
            {
                point = new PointF(Convert.ToSingle(p1.X / scaleX), Convert.ToSingle((pdfDimension.Height * 72 - p1.Y) / scaleY));
                w = Convert.ToSingle((p2.X - p1.X) / scaleX);
            }
            else
            {
                point = new PointF(Convert.ToSingle((pdfDimension.Width * 72 - p1.X) / scaleX), Convert.ToSingle((pdfDimension.Height * 72 - p1.Y) / scaleY));
                w = Convert.ToSingle((p1.X - p2.X) / scaleX);
            }
            h = Convert.ToSingle(Math.Abs(p1.Y - p2.Y) / scaleY);
            
        }

        /// <summary>
        /// Read-only view that returns only after the user closes the window.
        /// </summary>
        public void ViewPDFDocument(string file)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ViewerMode = ViewerModeEnum.SPLIT;
                Title = file;
                pdfViewer.AsyncDocumentLoad = true;

                loadedDocument = file;
                pdfViewer.OpenDocument(file);
                pdfViewer.ForceCursor = true;

                this.ShowDialog();

            }));
        }

        /// <summary>
        /// Shows the document with the side list to its left, overlapping by 10 units. It closes
        /// the side window once ShowDialog returns, then returns the confirmed texts, which is an
        /// empty list if nothing was confirmed.
        /// </summary>
        public List<String> ViewPDFDocumentForRedact(string file)
        {
            ViewerMode = ViewerModeEnum.REDACT;
            TextToRedact = new List<string>();
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ViewerMode = ViewerModeEnum.REDACT;
                Title = file;
                pdfViewer.AsyncDocumentLoad = true;

                loadedDocument = file;
                pdfViewer.OpenDocument(file);
                pdfViewer.ForceCursor = true;


                child = new ViewerChildView();
                child.Left = this.Left - child.Width + 10;
                child.Top = this.Top;
                child.Show();

                this.ShowDialog();
                child.Close();

            }));

            return TextToRedact;
        }

        /// <summary>
        /// Lets the user drag out an area. The bounds land in SelectedCordinates, and the result is
        /// OK only if the confirm button closed the window.
        /// </summary>
        public System.Windows.Forms.DialogResult GetDocumentSelectionArea(string file)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Title = "Select the area of the PDF page to scan";
                pdfViewer.AsyncDocumentLoad = true;

                loadedDocument = file;
                pdfViewer.OpenDocument(file);
                pdfViewer.ForceCursor = true;
                pdfViewer.Cursor = Cursors.Cross;


                SelectedCordinates = new DocumentCoordinates()
                {
                    minX = 0d,
                    maxX = 0d,
                    minY = 0d,
                    maxY = 0d
                };

                this.ShowDialog();
            }));

            if (cancel)
            {
                return System.Windows.Forms.DialogResult.Cancel;
            }

            return System.Windows.Forms.DialogResult.OK;
        }

        private void PdfViewer_SelectionStarted(DependencyObject d, SelectionEventArgs e)
        {
            start = e.DocumentPosition;
        }

        /// <summary>
        /// Normalizes the two positions so the rectangle's smaller corner comes first: start (300,
        /// 100) and end (120, 400) give left 120, bottom 100, right 300, top 400. The page number
        /// comes from the end position. Any failure, such as no recorded start, is shown in a
        /// message box instead of thrown.
        /// </summary>
        private void PdfViewer_SelectionEnded(DependencyObject d, SelectionEventArgs e)
        {
            try
            {
                end = e.DocumentPosition;

                double Xl = start.Point.X < end.Point.X ? start.Point.X : end.Point.X;
                double Xr = start.Point.X > end.Point.X ? start.Point.X : end.Point.X;
                double Yb = start.Point.Y < end.Point.Y ? start.Point.Y : end.Point.Y;
                double Yt = start.Point.Y > end.Point.Y ? start.Point.Y : end.Point.Y;

                var rect = new PdfRectangle(Xl, Yb, Xr, Yt);
                var area = new PdfDocumentArea(e.DocumentPosition.PageNumber, rect);

                pdfViewer.Select(area);

                var text = pdfViewer.GetText(area);


                // In redact mode the text is kept only after a Yes answer and goes to both
                // TextToRedact and the side list; in other modes the text is only shown.
                if (ViewerMode == ViewerModeEnum.REDACT)
                {
                    if (MessageBox.Show("Confirm redacting the selected word: " + text, "BrideZo", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        TextToRedact.Add(text);
                        child.lsvItems.Items.Add(text);
                    }
                }
                else
                {
                    MessageBox.Show("Sample Text Found: " + text);
                }

                // Bounds are recorded in every mode, whatever the redact answer was.
                SelectedCordinates.maxX = Xr;
                SelectedCordinates.maxY = Yt;
                SelectedCordinates.minX = Xl;
                SelectedCordinates.minY = Yb;

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void BtnTest_Click(object sender, RoutedEventArgs e)
        {
            cancel = false;
            this.Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            this.Close();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            pdfViewer.Width = this.Width;
            pdfViewer.Height = this.Height - 80;
        }

        /// <summary>
        /// Keeps the side window attached to this window's left edge as the window moves.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            if (child != null)
            {
                child.Left = this.Left - child.Width + 10;
                child.Top = this.Top;
            }
        }
    }
}
