// Part of the Aspose.Pdf stand-in (Aspose.Pdf.LogicalStructure is named by a caller's using): the reading order of a
// page's letters as read by PdfPig, as one string with the letter behind each character (null for an added space or line
// break), each letter's line, the letters by the text-showing operation that showed them, and the way back from PdfPig's
// page-as-shown coordinates to PDF user space.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;

namespace Aspose.Pdf.LogicalStructure
{
    internal class PageText
    {
        internal string Text;
        internal readonly List<Letter> Map = new List<Letter>();
        internal readonly Dictionary<Letter, int> Line = new Dictionary<Letter, int>();
        internal Dictionary<int, List<Letter>> Shown;
        internal int Rotation;
        internal double Width, Height;

        // PdfPig turns positions with the page's /Rotate; this undoes it (Width and Height are the unturned media box's).
        internal PdfPoint User(PdfPoint p) => Rotation == 90 ? new PdfPoint(Width - p.Y, p.X) : Rotation == 180 ? new PdfPoint(Width - p.X, Height - p.Y)
            : Rotation == 270 ? new PdfPoint(p.Y, Height - p.X) : p;
    }

    internal static class PageReader
    {
        // Letters in content order. A letter goes on the line of the one before when it starts near that one's baseline,
        // ahead of it (in the text's own direction); a gap wider than a fifth of the font size is a space.
        internal static PageText Read(UglyToad.PdfPig.Content.Page page)
        {
            var t = new PageText { Rotation = page.Rotation.Value, Width = page.Rotation.SwapsAxis ? page.Height : page.Width, Height = page.Rotation.SwapsAxis ? page.Width : page.Height };
            t.Shown = page.Letters.GroupBy(l => l.TextSequence).ToDictionary(g => g.Key, g => g.ToList());
            var sb = new StringBuilder();
            Letter prev = null;
            int line = 0;
            foreach (var l in page.Letters)
            {
                string gap = "";
                if (prev != null)
                {
                    double dx = prev.EndBaseLine.X - prev.StartBaseLine.X, dy = prev.EndBaseLine.Y - prev.StartBaseLine.Y, len = Math.Sqrt(dx * dx + dy * dy);
                    if (len < 1e-6) { dx = 1; dy = 0; len = 1; }
                    double gx = l.StartBaseLine.X - prev.EndBaseLine.X, gy = l.StartBaseLine.Y - prev.EndBaseLine.Y;
                    double along = (gx * dx + gy * dy) / len, across = (gy * dx - gx * dy) / len, size = Math.Max(prev.PointSize, 1);
                    if (Math.Abs(across) > size / 2 || along < -size) { gap = Environment.NewLine; line++; }
                    else if (along > size / 5 && prev.Value != " " && l.Value != " ") gap = " ";
                }
                sb.Append(gap);
                foreach (var c in gap) t.Map.Add(null);
                sb.Append(l.Value);
                foreach (var c in l.Value) t.Map.Add(l);
                t.Line[l] = line;
                prev = l;
            }
            t.Text = sb.ToString();
            return t;
        }
    }
}
