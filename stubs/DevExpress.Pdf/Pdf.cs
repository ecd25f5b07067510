// Stand-in for DevExpress.Pdf (DevExpress.Pdf.Core, not available here): page geometry types shared
// with the viewer stand-in, and PdfDocumentProcessor, whose area text is read with PdfPig.
// Coordinates are PDF page units, origin bottom left; page numbers start at 1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.DocumentLayoutAnalysis.WordExtractor;

namespace DevExpress.Pdf
{
    public enum PdfPageLayout { SinglePage, OneColumn, TwoColumnLeft, TwoPageLeft }

    public struct PdfPoint
    {
        public PdfPoint(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
    }

    public class PdfRectangle
    {
        public PdfRectangle(double left, double bottom, double right, double top) { Left = left; Bottom = bottom; Right = right; Top = top; }
        public double Left { get; }
        public double Bottom { get; }
        public double Right { get; }
        public double Top { get; }
    }

    public class PdfDocumentPosition
    {
        public PdfDocumentPosition(int pageNumber, PdfPoint point) { PageNumber = pageNumber; Point = point; }
        public int PageNumber { get; }
        public PdfPoint Point { get; }
    }

    public class PdfDocumentArea
    {
        public PdfDocumentArea(int pageNumber, PdfRectangle area) { PageNumber = pageNumber; Area = area; }
        public int PageNumber { get; }
        public PdfRectangle Area { get; }
    }

    public class PdfDocumentProcessor
    {
        private byte[] data;

        public void LoadDocument(string path) => data = File.ReadAllBytes(path);

        // Letters whose centre lies in the area, made into words; lines top to bottom joined by CR LF.
        public string GetText(PdfDocumentArea area)
        {
            using (var doc = PdfDocument.Open(data))
            {
                var r = area.Area;
                var letters = doc.GetPage(area.PageNumber).Letters.Where(l =>
                {
                    var c = l.GlyphRectangle.Centroid;
                    return c.X >= r.Left && c.X <= r.Right && c.Y >= r.Bottom && c.Y <= r.Top;
                }).ToList();
                var lines = new List<List<Word>>();
                foreach (var w in NearestNeighbourWordExtractor.Instance.GetWords(letters).Where(w => !string.IsNullOrWhiteSpace(w.Text))
                    .OrderByDescending(w => w.Letters[0].StartBaseLine.Y))
                {
                    var last = lines.LastOrDefault();
                    if (last != null && last[0].Letters[0].StartBaseLine.Y - w.Letters[0].StartBaseLine.Y < last[0].BoundingBox.Height / 2) last.Add(w);
                    else lines.Add(new List<Word> { w });
                }
                return string.Join("\r\n", lines.Select(l => string.Join(" ", l.OrderBy(w => w.BoundingBox.Left).Select(w => w.Text))));
            }
        }
    }
}
