// Stand-in for Aspose.Pdf.Text (not available here): text of pages (TextAbsorber), search with positions
// (TextFragmentAbsorber, plain or regular expression) read with PdfPig. When the document is saved, a changed fragment's
// letters are taken out of the page (TextRemover.cs), then covered with a box and its new text drawn in its place with
// PDFsharp (a redaction is a box in the given colour).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Aspose.Pdf.LogicalStructure;
using PdfSharp.Drawing;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;

namespace Aspose.Pdf.Text
{
    [Flags] public enum FontStyles { Regular = 0, Bold = 1, Italic = 2 }

    public class Font
    {
        internal Font(string name) { FontName = name; }
        public string FontName { get; }
        public bool IsEmbedded { get; set; }
    }

    // Any family name is accepted: PDFsharp's font resolver (see Fonts.cs) picks the nearest installed font at drawing time.
    public static class FontRepository { public static Font FindFont(string name) => new Font(name); }

    public class TextState
    {
        public Font Font { get; set; }
        public float FontSize { get; set; } = 12;
        public FontStyles FontStyle { get; set; }
        public Color ForegroundColor { get; set; } = Color.Black;
        public Color BackgroundColor { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public bool Underline { get; set; }
        public bool StrikeOut { get; set; }
        internal XFont XFont() => Fonts.Get(Font?.FontName ?? "Times New Roman", FontSize,
            (FontStyle.HasFlag(FontStyles.Bold) ? XFontStyleEx.Bold : 0) | (FontStyle.HasFlag(FontStyles.Italic) ? XFontStyleEx.Italic : 0)
            | (Underline ? XFontStyleEx.Underline : 0) | (StrikeOut ? XFontStyleEx.Strikeout : 0));
    }

    public class TextFragment
    {
        internal Page Page;
        internal List<Letter> Letters;
        PageText source;
        string text;
        public TextFragment(string text) { this.text = text; }
        public TextState TextState { get; } = new TextState();
        public int WrapLinesCount { get; set; }

        public string Text
        {
            get => text;
            set
            {
                text = value;
                if (Page != null && !Page.Doc.Edits.Contains(this)) { Page.Doc.Edits.Add(this); Page.Doc.Touch(); }
            }
        }

        internal TextFragment(Page page, string text, List<Letter> letters, PageText source) : this(text)
        {
            Page = page;
            Letters = letters;
            this.source = source;
            var l = letters[0];
            var name = l.FontName ?? "";
            name = name.Substring(name.IndexOf('+') + 1);
            TextState.Font = new Font(name.Split(',', '-')[0]);
            TextState.FontSize = (float)l.PointSize;
            TextState.FontStyle = (name.Contains("Bold") ? FontStyles.Bold : 0) | (name.Contains("Italic") || name.Contains("Oblique") ? FontStyles.Italic : 0);
            TextState.ForegroundColor = Color.FromPig(l.Color);
        }

        // Each line of the fragment in PDF user space: where its baseline starts, its direction (degrees), length and font size.
        internal IEnumerable<(PdfPoint start, double angle, double length, double size)> Lines => Letters.GroupBy(l => source.Line[l]).Select(g =>
        {
            PdfPoint s = source.User(g.First().StartBaseLine), e = source.User(g.Last().EndBaseLine);
            double dx = e.X - s.X, dy = e.Y - s.Y;
            return (s, Math.Atan2(dy, dx) * 180 / Math.PI, Math.Sqrt(dx * dx + dy * dy), g.Max(l => l.PointSize));
        });

        // Takes the changed fragments' letters out of each page, then draws them: cover each line (background colour, else
        // white) from below the baseline to above the letters, then the new text on the first line's baseline, turned with the text.
        internal static void Apply(Document doc)
        {
            foreach (var page in doc.Edits.GroupBy(f => f.Page.Number))
            {
                TextRemover.Remove(doc.Pdf.Pages[page.Key - 1], page.First().source.Shown,
                    new HashSet<(int, int)>(page.SelectMany(f => f.Letters.Select(l => (l.TextSequence, f.source.Shown[l.TextSequence].IndexOf(l))))));
                using (var g = XGraphics.FromPdfPage(doc.Pdf.Pages[page.Key - 1]))
                {
                    double h = g.PageSize.Height;
                    foreach (var f in page)
                    {
                        var cover = new XSolidBrush(f.TextState.BackgroundColor?.X ?? XColors.White);
                        bool first = true;
                        foreach (var (s, angle, length, size) in f.Lines)
                        {
                            var state = g.Save();
                            g.TranslateTransform(s.X, h - s.Y);
                            g.RotateTransform(-angle);
                            var box = new XRect(-0.5, -0.95 * size, length + 1, 1.25 * size);
                            g.DrawRectangle(cover, box);
                            if (first && !string.IsNullOrEmpty(f.text))
                            {
                                if (f.TextState.BackgroundColor != null) g.IntersectClip(box); // a redaction's text stays inside its box
                                g.DrawString(f.text, f.TextState.XFont(), new XSolidBrush(f.TextState.ForegroundColor.X), 0, 0, XStringFormats.BaseLineLeft);
                            }
                            g.Restore(state);
                            first = false;
                        }
                    }
                }
            }
            doc.Edits.Clear();
        }
    }

    public class TextFragmentCollection : List<TextFragment> { }

    public class TextSearchOptions
    {
        public bool IsRegularExpressionUsed { get; set; }
    }

    public abstract class Absorber
    {
        internal virtual void Begin() { }
        internal abstract void Visit(Page page, PageText text);
    }

    // Text holds what the last Accept read: one page, or all pages of a collection.
    public class TextAbsorber : Absorber
    {
        public string Text { get; private set; } = "";
        internal override void Begin() => Text = "";
        internal override void Visit(Page page, PageText text) => Text += (Text.Length > 0 ? Environment.NewLine : "") + text.Text;
    }

    // Found fragments gather over every Accept; without a phrase each word is a fragment.
    public class TextFragmentAbsorber : Absorber
    {
        readonly string phrase;
        public TextFragmentAbsorber() { }
        public TextFragmentAbsorber(string phrase) { this.phrase = phrase; }
        public TextSearchOptions TextSearchOptions { get; set; } = new TextSearchOptions();
        public TextFragmentCollection TextFragments { get; } = new TextFragmentCollection();

        internal override void Visit(Page page, PageText text)
        {
            var o = TextSearchOptions;
            var pattern = phrase == null ? @"\S+" : o.IsRegularExpressionUsed ? phrase : Regex.Escape(phrase);
            if (pattern.Length == 0) return;
            foreach (Match m in Regex.Matches(text.Text, pattern))
            {
                var letters = text.Map.Skip(m.Index).Take(m.Length).Where(l => l != null).Distinct().ToList();
                if (letters.Count == 0) continue;
                var f = new TextFragment(page, m.Value, letters, text);
                TextFragments.Add(f);
            }
        }
    }
}
