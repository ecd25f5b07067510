/*
 * Displays a PDF in a DevExpress viewer and lets the user select regions of it. Both entry points
 * run on the application dispatcher. PromptUser shows the document modally and reports OK or
 * Cancel depending on which button closed it. ExtractTexts opens a side FolderListWindow and
 * returns a list that later confirmed selections are added to. When a selection ends, its
 * normalized rectangle's text is read and its edges are passed to Selection's RedactMargin_
 * methods. UpdatePDF uses those edges to blank text on the current page with Aspose.Pdf.
 */
using Aspose.Pdf.Text;
using DevExpress.Pdf;
using DevExpress.Xpf.DocumentViewer;
using DevExpress.Xpf.PdfViewer;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace App.Windows
{
    /// <summary>
    /// Interaction logic for PdfSelectionWindow.xaml
    /// </summary>
    public sealed partial class PdfSelectionWindow : Window
    {
        string documentPath;
        SearchMode searchMode;
        /// <summary>
        /// Created fresh by ExtractTexts. The reference it returns is the same list that
        /// pdfControl_SelectionEnded later appends to.
        /// </summary>
        List<string> finalSelection;
        /// <summary>
        /// Set only by ExtractTexts. MultiSelection handling uses it, and MainWinLocationChange
        /// checks it for null.
        /// </summary>
        FolderListWindow selWin = null;
        PdfDocumentPosition selectionStartPosition;
        PdfDocumentPosition selectionEndPosition;
        /// <summary>
        /// Set by ShowTextOnDispatcher and opened again with Aspose on mouse-up to read the page
        /// size.
        /// </summary>
        string tempPath;
        public SelectionBounds Selection;
        /// <summary>
        /// Set by cancel_selection and end_selection, and read by PromptUser after the dialog
        /// returns.
        /// </summary>
        bool isCancelPressed = true;
        /// <summary>
        /// True from a left-button press until mouse-up; it gates drag tracking in
        /// OnViewerMouseMove.
        /// </summary>
        bool isMouseButtonPressed;

        public PdfSelectionWindow()
        {
            InitializeComponent();
            // Uses the same 80-unit height reserve as SizeChange, so the viewer keeps that size
            // relation as the window is resized.
            Viewer.Width = this.Width;
            Viewer.Height = this.Height - 80;
            Viewer.ZoomMode = ZoomMode.FitToVisible;
        }

        private string GetDocumentPath()
        {
            return documentPath;
        }

        private void SetDocumentPath(string path)
        {
            documentPath = path;
        }

        private void OnViewerMouseMove(object sender, MouseEventArgs e)
        {
            if(isMouseButtonPressed)
            {
                System.Windows.Point currentMousePoint = e.GetPosition(Viewer);
                // Converts the pixel point to a page-relative document position; InvalidateVisual
                // then asks the viewer to redraw.
                selectionEndPosition = this.Viewer.ConvertPixelToDocumentPosition(currentMousePoint);
                this.Viewer.InvalidateVisual();
            }
        }

        private void OnViewerMouseDown(object sender, MouseButtonEventArgs e)
        {
            if(e.LeftButton == MouseButtonState.Pressed)
            {
                System.Windows.Point _startPixelPoint = e.GetPosition(Viewer);
                selectionStartPosition = this.Viewer.ConvertPixelToDocumentPosition(_startPixelPoint);
                // Clearing the end means a click with no movement makes mouse-up use the start as
                // the end, which gives a zero-size area.
                selectionEndPosition = null;
                isMouseButtonPressed = true;
                this.Viewer.InvalidateVisual();
            }
        }

        private void OnPDF_MouseUp(object sender, MouseButtonEventArgs e)
        {
            isMouseButtonPressed = false;
            PdfDocumentPosition _endPositon;
            PdfDocumentPosition _selPosition = selectionStartPosition;
            _endPositon = selectionEndPosition ?? _selPosition;
            // When the drag crosses onto another page, the end is moved back onto the start page.
            // If its Y is greater it keeps X and sets Y to 0; otherwise it keeps Y and sets X to
            // 0.
            if (_endPositon.PageNumber != _selPosition.PageNumber)
            {
                if (_endPositon.Point.Y > _selPosition.Point.Y)
                {
                    _endPositon = new PdfDocumentPosition(_selPosition.PageNumber, new PdfPoint(_endPositon.Point.X, 0));
                }
                else 
                {
                    _endPositon = new PdfDocumentPosition(_selPosition.PageNumber, new PdfPoint(0, _endPositon.Point.Y));
                }
            }

            PdfPoint x1PDFPoint = _selPosition.Point;
            PdfPoint x2PDFPoint = _endPositon.Point;

            Aspose.Pdf.Document doc = new Aspose.Pdf.Document(tempPath);
            // Page size comes from the document's PageInfo, rounded to whole numbers.
            SizeF pageSize = new SizeF(new System.Drawing.Size(Convert.ToInt32(doc.PageInfo.Width), Convert.ToInt32(doc.PageInfo.Height)));
            doc.Dispose();

            if (x2PDFPoint.X < x1PDFPoint.X)
            {
                x1PDFPoint = new PdfPoint(x1PDFPoint.Y, x1PDFPoint.X);
                x2PDFPoint = new PdfPoint(x2PDFPoint.Y, x2PDFPoint.X);
            }

            // The factors map page units times 72 to bitmap pixels. For example, a width of 600
            // and a bitmap 2400 wide give factorX = 600*72/2400 = 18.
            BitmapSource bs = Viewer.CreateBitmap(_selPosition.PageNumber, 3000);
            double factorX = ((float)pageSize.Width * 72f) / bs.Width;
            double factorY = ((float)pageSize.Height * 72f) / bs.Height;

            PointF croppedTopLeftCorner;
            float croppedWidth;
            float croppedHeight;
            if (x2PDFPoint.X > x1PDFPoint.X)
            {
                // Subtracting Y from the scaled page height flips it, because the bitmap's Y runs
                // the other way from the PDF's Y.
                croppedTopLeftCorner = new System.Drawing.PointF(Convert.ToSingle(x1PDFPoint.X / factorX), Convert.ToSingle((pageSize.Height * 72f - x1PDFPoint.Y) / factorY));
                croppedWidth = Convert.ToSingle((x2PDFPoint.X - x1PDFPoint.X) / factorX);
            }
            else
            {
                croppedTopLeftCorner = new System.Drawing.PointF(Convert.ToSingle((pageSize.Width * 72f - x1PDFPoint.X) / factorX),
                                                                Convert.ToSingle((pageSize.Height * 72f - x1PDFPoint.Y) / factorY));
                croppedWidth = Convert.ToSingle((x1PDFPoint.X - x2PDFPoint.X) / factorX);
            }
            // Takes the absolute Y difference, so dragging up or down gives the same height.
            croppedHeight = Convert.ToSingle(Math.Abs(x1PDFPoint.Y - x2PDFPoint.Y) / factorY);
            System.Drawing.RectangleF toRet = new System.Drawing.RectangleF(croppedTopLeftCorner, new System.Drawing.SizeF(croppedWidth, croppedHeight));

        }

        /// <summary>
        /// Dispatcher.Invoke runs the delegate synchronously, so tempPath and the viewer source are
        /// set when this call returns.
        /// </summary>
        public void ShowTextOnDispatcher(string path)
        {
            Action OutputAction = new Action(delegate () {
                tempPath = path;
                Viewer.DocumentSource = path;
            });

            System.Windows.Application.Current.Dispatcher.Invoke(OutputAction);
        }

        /// <summary>
        /// Returns straight after showing the non-modal side window, so the list is empty at first
        /// and grows as the user confirms selections. The side window is placed 340 units to the
        /// left.
        /// </summary>
        public List<string> ExtractTexts(string p)
        {
            searchMode = SearchMode.MultiSelection;
            finalSelection = new List<string>();
            SetDocumentPath(p);

            Action OutputAction = new Action(delegate ()
            {
                ShowTextOnDispatcher(p);
                selWin = new FolderListWindow
                {
                    Title = "",
                    Left = this.Left - 340,
                    Top = this.Top
                };
                selWin.Show();
            });

            System.Windows.Application.Current.Dispatcher.Invoke(OutputAction);
            return finalSelection;
        }

        /// <summary>
        /// ShowDialog inside Invoke blocks until the window closes, so isCancelPressed already
        /// holds its final value when it is checked below.
        /// </summary>
        public System.Windows.Forms.DialogResult PromptUser(string p)
        {
            Action OutputAction = new Action(delegate ()
            {
                ShowTextOnDispatcher(p);
                ShowDialog();
            });

            System.Windows.Application.Current.Dispatcher.Invoke(OutputAction);
            // Only OK clears the flag, so closing any other way reports Cancel.
            if (isCancelPressed)
            {
                return System.Windows.Forms.DialogResult.Cancel;
            }
            return System.Windows.Forms.DialogResult.OK;
        }

        private void pdfControl_SelectionStarted(DependencyObject dependencyObject, SelectionEventArgs selectionEventArgs)
        {
            selectionStartPosition = selectionEventArgs.DocumentPosition;
        }

        /// <summary>
        /// Builds four rectangles from the same four margins, one for each order of left/right and
        /// top/bottom. Each is applied as the absorber's search area on the viewer's current page,
        /// and every fragment found has its text set to empty. The result is saved to a relative
        /// file name, which resolves against the current working directory.
        /// </summary>
        private void UpdatePDF()
        {
            Aspose.Pdf.Document pdfToEdit = new Aspose.Pdf.Document(GetDocumentPath());
            TextFragmentAbsorber tfa = new TextFragmentAbsorber();
            tfa.TextSearchOptions.LimitToPageBounds = true;

            List<Aspose.Pdf.Rectangle> rects = new List<Aspose.Pdf.Rectangle>();
            rects.Add(new Aspose.Pdf.Rectangle(Selection.RedactMargin_Left(), Selection.RedactMargin_Top(), Selection.RedactMargin_Right(), Selection.RedactMargin_Bottom()));
            rects.Add(new Aspose.Pdf.Rectangle(Selection.RedactMargin_Left(), Selection.RedactMargin_Bottom(), Selection.RedactMargin_Right(), Selection.RedactMargin_Top()));
            rects.Add(new Aspose.Pdf.Rectangle(Selection.RedactMargin_Right(), Selection.RedactMargin_Bottom(), Selection.RedactMargin_Left(), Selection.RedactMargin_Top()));
            rects.Add(new Aspose.Pdf.Rectangle(Selection.RedactMargin_Right(), Selection.RedactMargin_Top(), Selection.RedactMargin_Left(), Selection.RedactMargin_Bottom()));

            foreach (Aspose.Pdf.Rectangle r in rects)
            {
                tfa.TextSearchOptions.Rectangle = r;
                pdfToEdit.Pages[Viewer.CurrentPageNumber].Accept(tfa);
                foreach (Aspose.Pdf.Text.TextFragment tf in tfa.TextFragments)
                {
                    tf.Text = "";
                }
            }

            // Save File Again
            pdfToEdit.Save("NewSaved.pdf");
        }

        private void pdfControl_SelectionEnded(DependencyObject dependencyObject, SelectionEventArgs selectionEventArgs)
        {
            try
            {
                // Take Positions
                selectionEndPosition = selectionEventArgs.DocumentPosition;
                // Orders the two corners into min and max. For example, start (300,100) and end
                // (100,400) give x1=100, x2=300, y1=100, y2=400.
                double _x1 = selectionStartPosition.Point.X < selectionEndPosition.Point.X ? selectionStartPosition.Point.X : selectionEndPosition.Point.X;
                double _x2 = selectionStartPosition.Point.X > selectionEndPosition.Point.X ? selectionStartPosition.Point.X : selectionEndPosition.Point.X;
                double _y1 = selectionStartPosition.Point.Y < selectionEndPosition.Point.Y ? selectionStartPosition.Point.Y : selectionEndPosition.Point.Y;
                double _y2 = selectionStartPosition.Point.Y > selectionEndPosition.Point.Y ? selectionStartPosition.Point.Y : selectionEndPosition.Point.Y;
                PdfRectangle pdfRectangle = new PdfRectangle(_x1, _y1, _x2, _y2);
                // The page number is taken from the end position.
                PdfDocumentArea _documentArea = new PdfDocumentArea(selectionEventArgs.DocumentPosition.PageNumber, pdfRectangle);
                Viewer.Select(_documentArea);

                string selectedText = Viewer.GetText(_documentArea);
                // MultiSelection asks for confirmation and then adds the text to both the returned
                // list and the side window. Area mode only shows the text.
                if (searchMode == SearchMode.MultiSelection)
                {
                    if (System.Windows.MessageBox.Show("Do you want to select the following section?\n" + selectedText, "Question", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        finalSelection.Add(selectedText);
                        selWin.FolderListBox.Items.Add(selectedText);
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("removed\n" + selectedText);
                }

                // The margins are stored in both modes, after the message box closes.
                Selection.RedactMargin_Right(_x2);
                Selection.RedactMargin_Bottom(_y2);
                Selection.RedactMargin_Left(_x1);
                Selection.RedactMargin_Top(_y1);
            }
            catch (System.Exception exp)
            {
                // Any failure is shown as a message, and state already assigned above, such as
                // selectionEndPosition, stays changed.
                System.Windows.MessageBox.Show("An exception might have occured.\n" + exp.Message);
            }
        }

        private void cancel_selection(object sender, RoutedEventArgs e)
        {
            isCancelPressed = true;
            this.Close();
        }

        private void end_selection(object sender, RoutedEventArgs e)
        {
            isCancelPressed = false;
            this.Close();
        }

        private void SizeChange(object sender, SizeChangedEventArgs e)
        {
            // Keeps the viewer matched to the window using the same sizing as the constructor.
            Viewer.Width = this.Width;
            Viewer.Height = this.Height - 80;
        }

        private void MainWinLocationChange(object sender, EventArgs e)
        {

            if (selWin != null)
            {
                // Docks the side window against the left edge of this window, overlapping it by 10
                // units.
                selWin.Left = this.Left - selWin.Width + 10;
                selWin.Top = this.Top;
            }
        }

        /// <summary>
        /// Area is the field's default value, so PromptUser runs in Area mode unless ExtractTexts
        /// has run earlier on the same instance.
        /// </summary>
        private enum SearchMode
        {
            Area,
            MultiSelection
        }

        public partial struct SelectionBounds
        {
            private double left;
            private double right;
            private double top;
            private double bottom;
        }
    }
}
