// Part of the Aspose.Pdf stand-in: fonts for PDFsharp's drawing. On Windows PDFsharp uses the installed Windows fonts; where
// it finds none (Linux/Mono) this resolver picks a TrueType/OpenType file by family name from the usual font folders
// (else Arial, Liberation Sans or DejaVu Sans, else the Segoe WP font that PDFsharp ships).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace Aspose.Pdf
{
    internal sealed class Fonts : IFontResolver
    {
        static readonly Dictionary<string, string> files = new Dictionary<string, string>();

        static Fonts()
        {
            var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            foreach (var dir in new[] { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(home, ".fonts"), Path.Combine(home, ".local/share/fonts") })
                if (dir != "" && Directory.Exists(dir))
                    foreach (var f in Directory.EnumerateFiles(dir, "*.*", SearchOption.AllDirectories).OrderBy(f => f))
                        if (Regex.IsMatch(f, @"\.(ttf|otf)$", RegexOptions.IgnoreCase) && !files.ContainsKey(Key(Path.GetFileNameWithoutExtension(f))))
                            files[Key(Path.GetFileNameWithoutExtension(f))] = f;
            try
            {
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;
                if (GlobalFontSettings.FallbackFontResolver == null) GlobalFontSettings.FallbackFontResolver = new Fonts();
            }
            catch (InvalidOperationException) { } // fonts were already set up by their first use
        }

        static string Key(string s) => new string(s.ToLowerInvariant().Where(char.IsLetterOrDigit).ToArray());

        internal static XFont Get(string family, double size, XFontStyleEx style) => new XFont(family, size > 0 ? size : 12, style);

        public FontResolverInfo ResolveTypeface(string family, bool bold, bool italic)
        {
            var k = Key(family);
            string[] styles = { bold ? italic ? "bolditalic" : "bold" : italic ? "italic" : "regular", bold ? italic ? "bi" : "bd" : italic ? "i" : "", bold ? italic ? "boldoblique" : "bold" : italic ? "oblique" : "" };
            foreach (var name in new[] { k, Regex.Replace(k, "(psmt|mt|ps)$", ""), "arial", "liberationsans", "dejavusans" })
            {
                foreach (var s in styles) if (files.ContainsKey(name + s)) return new FontResolverInfo(name + s);
                if (files.ContainsKey(name)) return new FontResolverInfo(name, bold, italic);
            }
            return new FontResolverInfo(files.Keys.FirstOrDefault() ?? "segoewp", bold, italic);
        }

        public byte[] GetFont(string face) => files.TryGetValue(face, out var f) ? File.ReadAllBytes(f) : PdfSharp.WPFonts.FontDataHelper.SegoeWP;
    }
}
