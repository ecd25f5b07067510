// Part of the Aspose.Pdf stand-in: takes found letters out of a page's content, leaving every other byte as it was.
// PdfPig numbers the text-showing operations (Tj, TJ, ', ") in content order, those of forms drawn with Do included,
// and gives each letter the number of the one that showed it. The page's content is read with a small content lexer;
// in each operation that showed a removed letter, the letter's bytes are taken out of its string and a TJ shift of its
// advance put in their place, so the rest of the line stays where it was.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Pdf;
using UglyToad.PdfPig.Content;

namespace Aspose.Pdf.Text
{
    internal static class TextRemover
    {
        class Token
        {
            public char Kind; // n number, / name, s string, [ array, d dictionary, o operator
            public int Start, End;
            public string Text;
            public byte[] Bytes;
            public List<Token> Items;
            public double Number => double.Parse(Text, CultureInfo.InvariantCulture);
        }

        class State
        {
            public double[] Ctm = { 1, 0, 0, 1, 0, 0 }, Tm = { 1, 0, 0, 1, 0, 0 };
            public double Size, Scale = 1, CharSpacing, WordSpacing;
            public State Copy() => (State)MemberwiseClone();
        }

        // shown: the page's letters by the number of the operation that showed them, in order; removed: number and index.
        internal static void Remove(PdfPage page, Dictionary<int, List<Letter>> shown, ISet<(int, int)> removed)
        {
            var run = new Run { Shown = shown, Removed = removed, Owner = page.Owner };
            var bytes = run.Rewrite(page.Contents.CreateSingleContent().Stream.UnfilteredValue, page.Elements.GetDictionary("/Resources"), new State(), 0);
            if (run.Done < removed.Count) throw new NotSupportedException("The text could not be taken out of the page.");
            page.Contents.Elements.Clear();
            page.Contents.AppendContent().CreateStream(bytes);
        }

        class Run
        {
            public Dictionary<int, List<Letter>> Shown;
            public ISet<(int, int)> Removed;
            public PdfDocument Owner;
            public int Number, Done;

            // A content stream with the removed letters taken out. A form that shows one is drawn from a changed copy.
            public byte[] Rewrite(byte[] bytes, PdfDictionary resources, State state, int depth)
            {
                var output = new MemoryStream();
                int copied = 0;
                var saved = new Stack<State>();
                foreach (var (op, args, start, end) in Operations(bytes))
                {
                    string text = null;
                    switch (op)
                    {
                        case "q": saved.Push(state.Copy()); break;
                        case "Q": if (saved.Count > 0) state = saved.Pop(); break;
                        case "cm": state.Ctm = Multiply(args.Select(a => a.Number).ToArray(), state.Ctm); break;
                        case "BT": state.Tm = new double[] { 1, 0, 0, 1, 0, 0 }; break;
                        case "Tm": state.Tm = args.Select(a => a.Number).ToArray(); break;
                        case "Tf": state.Size = args[1].Number; break;
                        case "Tz": state.Scale = args[0].Number / 100; break;
                        case "Tc": state.CharSpacing = args[0].Number; break;
                        case "Tw": state.WordSpacing = args[0].Number; break;
                        case "Do":
                            // The form is read for its text-showing operations either way; a changed one is drawn from a copy.
                            var form = Form(resources, args);
                            if (form == null || depth >= 20) break;
                            var inner = state.Copy();
                            var matrix = form.Elements.GetArray("/Matrix");
                            if (matrix != null) inner.Ctm = Multiply(Enumerable.Range(0, 6).Select(i => matrix.Elements.GetReal(i)).ToArray(), state.Ctm);
                            int done = Done;
                            var changed = Rewrite(form.Stream.UnfilteredValue, form.Elements.GetDictionary("/Resources") ?? resources, inner, depth + 1);
                            if (Done == done) break;
                            var copy = form.Clone();
                            copy.Stream.Value = changed;
                            copy.Elements.Remove("/Filter");
                            copy.Elements.Remove("/DecodeParms");
                            Owner.Internals.AddObject(copy);
                            var name = args.Last().Text + "_" + Guid.NewGuid().ToString("N");
                            resources.Elements.GetDictionary("/XObject").Elements.SetReference(name, copy);
                            text = name + " Do";
                            break;
                        case "Tj":
                        case "TJ":
                        case "'":
                        case "\"":
                            Number++;
                            if (op == "\"") { state.WordSpacing = args[0].Number; state.CharSpacing = args[1].Number; }
                            if (Removed.Any(r => r.Item1 == Number))
                                text = (op == "\"" ? args[0].Text + " Tw " + args[1].Text + " Tc T* " : op == "'" ? "T* " : "")
                                    + Shift(op == "TJ" ? args[0].Items : new List<Token> { args.Last() }, state) + " TJ";
                            break;
                    }
                    if (text == null) continue;
                    output.Write(bytes, copied, start - copied);
                    var b = Encoding.ASCII.GetBytes(" " + text + " ");
                    output.Write(b, 0, b.Length);
                    copied = end;
                }
                output.Write(bytes, copied, bytes.Length - copied);
                return output.ToArray();
            }

            // The operation's strings and shifts as a TJ array, each removed letter's bytes replaced with the shift of its
            // advance: its glyph's width (its baseline's length in text space) with the character and word spacing that
            // showing it added.
            string Shift(List<Token> items, State s)
            {
                var letters = Shown.TryGetValue(Number, out var l) ? l : new List<Letter>();
                int total = items.Where(t => t.Kind == 's').Sum(t => t.Bytes.Length), glyph = 0;
                if (letters.Count == 0 || total % letters.Count != 0) throw new NotSupportedException("The text could not be taken out of the page.");
                int size = total / letters.Count;
                double a = s.Tm[0] * s.Ctm[0] + s.Tm[1] * s.Ctm[2], b = s.Tm[0] * s.Ctm[1] + s.Tm[1] * s.Ctm[3];
                double unit = s.Size * s.Scale * Math.Sqrt(a * a + b * b);
                var sb = new StringBuilder("[");
                var kept = new List<byte>();
                void Flush() { if (kept.Count > 0) sb.Append('<').Append(BitConverter.ToString(kept.ToArray()).Replace("-", "")).Append('>'); kept.Clear(); }
                foreach (var t in items)
                {
                    if (t.Kind == 'n') { Flush(); sb.Append(' ').Append(t.Text).Append(' '); continue; }
                    if (t.Kind != 's') continue;
                    for (int i = 0; i < t.Bytes.Length; i += size, glyph++)
                    {
                        if (!Removed.Contains((Number, glyph))) { kept.AddRange(t.Bytes.Skip(i).Take(size)); continue; }
                        var g = letters[glyph];
                        double dx = g.EndBaseLine.X - g.StartBaseLine.X, dy = g.EndBaseLine.Y - g.StartBaseLine.Y;
                        double width = unit == 0 ? 0 : Math.Sqrt(dx * dx + dy * dy) / unit;
                        double spacing = s.CharSpacing + (size == 1 && t.Bytes[i] == 32 ? s.WordSpacing : 0);
                        Flush();
                        sb.Append(' ').Append((-1000 * (width + (s.Size == 0 ? 0 : spacing / s.Size))).ToString("0.###", CultureInfo.InvariantCulture)).Append(' ');
                        Done++;
                    }
                }
                Flush();
                return sb.Append(']').ToString();
            }
        }

        static double[] Multiply(double[] m, double[] n) => new[]
        {
            m[0] * n[0] + m[1] * n[2], m[0] * n[1] + m[1] * n[3], m[2] * n[0] + m[3] * n[2], m[2] * n[1] + m[3] * n[3],
            m[4] * n[0] + m[5] * n[2] + n[4], m[4] * n[1] + m[5] * n[3] + n[5]
        };

        static PdfDictionary Form(PdfDictionary resources, List<Token> args)
        {
            var x = resources?.Elements.GetDictionary("/XObject")?.Elements.GetDictionary(args.LastOrDefault()?.Text ?? "");
            return x?.Elements.GetName("/Subtype") == "/Form" && x.Stream != null ? x : null;
        }

        // Each operator with its operands and where they stand; an inline image (BI ... ID data EI) is one operation.
        static IEnumerable<(string op, List<Token> args, int start, int end)> Operations(byte[] b)
        {
            var args = new List<Token>();
            int i = 0;
            for (var t = Next(b, ref i); t != null; t = Next(b, ref i))
            {
                if (t.Kind != 'o') { args.Add(t); continue; }
                if (t.Text == "ID")
                {
                    i++;
                    while (i + 2 <= b.Length && !(White(b[i - 1]) && b[i] == 'E' && b[i + 1] == 'I' && (i + 2 == b.Length || White(b[i + 2])))) i++;
                    i = Math.Min(i + 2, b.Length);
                    args.Clear();
                    continue;
                }
                yield return (t.Text, args, args.Count > 0 ? args[0].Start : t.Start, t.End);
                args = new List<Token>();
            }
        }

        static bool White(byte c) => c == 0 || c == 9 || c == 10 || c == 12 || c == 13 || c == 32;
        static bool Delimiter(byte c) => White(c) || "()<>[]{}/%".IndexOf((char)c) >= 0;

        static Token Next(byte[] b, ref int i)
        {
            while (i < b.Length && (White(b[i]) || b[i] == '%'))
                if (b[i++] == '%') while (i < b.Length && b[i] != 10 && b[i] != 13) i++;
            if (i >= b.Length) return null;
            var t = new Token { Start = i };
            byte c = b[i];
            if (c == '(') { t.Kind = 's'; t.Bytes = Literal(b, ref i); }
            else if (c == '<' && i + 1 < b.Length && b[i + 1] == '<') { t.Kind = 'd'; i += 2; Items(b, ref i, '>'); i++; }
            else if (c == '<') { t.Kind = 's'; t.Bytes = Hex(b, ref i); }
            else if (c == '[') { t.Kind = '['; i++; t.Items = Items(b, ref i, ']'); }
            else
            {
                int s = i++;
                if (c == '/') while (i < b.Length && !Delimiter(b[i])) i++;
                else if (Delimiter(c)) { }
                else while (i < b.Length && !Delimiter(b[i])) i++;
                t.Text = Encoding.ASCII.GetString(b, s, i - s);
                t.Kind = c == '/' ? '/' : double.TryParse(t.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? 'n' : 'o';
            }
            t.End = i;
            return t;
        }

        // Tokens up to the closing character (']', or the first '>' of '>>'), which is passed over.
        static List<Token> Items(byte[] b, ref int i, char close)
        {
            var items = new List<Token>();
            while (true)
            {
                while (i < b.Length && White(b[i])) i++;
                if (i >= b.Length) return items;
                if (b[i] == close) { i++; return items; }
                items.Add(Next(b, ref i));
            }
        }

        static byte[] Literal(byte[] b, ref int i)
        {
            var o = new List<byte>();
            int depth = 1;
            for (i++; i < b.Length;)
            {
                byte c = b[i++];
                if (c == '\\' && i < b.Length)
                {
                    c = b[i++];
                    int n = "nrtbf".IndexOf((char)c);
                    if (n >= 0) o.Add((byte)"\n\r\t\b\f"[n]);
                    else if (c == 13) { if (i < b.Length && b[i] == 10) i++; }
                    else if (c == 10) { }
                    else if (c >= '0' && c <= '7')
                    {
                        int v = c - '0';
                        for (int k = 0; k < 2 && i < b.Length && b[i] >= '0' && b[i] <= '7'; k++) v = v * 8 + b[i++] - '0';
                        o.Add((byte)v);
                    }
                    else o.Add(c);
                }
                else if (c == ')' && --depth == 0) break;
                else if (c == 13) { o.Add(10); if (i < b.Length && b[i] == 10) i++; }
                else { if (c == '(') depth++; o.Add(c); }
            }
            return o.ToArray();
        }

        static byte[] Hex(byte[] b, ref int i)
        {
            var digits = new StringBuilder();
            for (i++; i < b.Length && b[i] != '>'; i++) if (Uri.IsHexDigit((char)b[i])) digits.Append((char)b[i]);
            i++;
            if (digits.Length % 2 == 1) digits.Append('0');
            return Enumerable.Range(0, digits.Length / 2).Select(k => Convert.ToByte(digits.ToString(k * 2, 2), 16)).ToArray();
        }
    }
}
