// Stand-in for Aspose.Pdf.Optimization (not available here): OptimizeResources done with PDFsharp. Duplicate streams are
// linked to one copy, uncompressed streams are Flate-compressed, RGB JPEG images are re-encoded at ImageQuality when that
// is smaller (System.Drawing); unused objects are left out by PDFsharp whenever it writes a document.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;

namespace Aspose.Pdf.Optimization
{
    public class OptimizationOptions
    {
        public bool LinkDuplcateStreams { get; set; }
        /// <summary>
        /// RemoveUnusedObjects and RemoveUnusedStreams are never read in this stub, unlike Aspose,
        /// where they decide whether unused objects and streams are removed.
        /// </summary>
        public bool RemoveUnusedObjects { get; set; }
        public bool RemoveUnusedStreams { get; set; }
        public bool CompressImages { get; set; }
        public int ImageQuality { get; set; } = 100;

        internal void Run(PdfDocument pdf)
        {
            var streams = pdf.Internals.GetAllObjects().OfType<PdfDictionary>().Where(d => d.Stream != null && d.Reference != null).ToList();
            if (CompressImages)
                foreach (var d in streams.Where(d => d.Elements.GetName("/Subtype") == "/Image" && d.Elements.GetName("/Filter") == "/DCTDecode" && d.Elements.GetName("/ColorSpace") == "/DeviceRGB"))
                    using (var img = System.Drawing.Image.FromStream(new MemoryStream(d.Stream.Value)))
                    {
                        var ms = new MemoryStream();
                        var p = new EncoderParameters(1) { Param = { [0] = new EncoderParameter(Encoder.Quality, (long)Math.Max(1, Math.Min(100, ImageQuality))) } };
                        img.Save(ms, ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid), p);
                        if (ms.Length < d.Stream.Length) d.Stream.Value = ms.ToArray();
                    }
            if (LinkDuplcateStreams)
            {
                var first = new Dictionary<string, PdfReference>();
                var map = new Dictionary<PdfReference, PdfReference>();
                using (var sha = SHA256.Create())
                    foreach (var d in streams)
                    {
                        var key = Convert.ToBase64String(sha.ComputeHash(d.Stream.Value)) + string.Join(";", d.Elements.Where(e => e.Key != "/Length").Select(e => e.Key + "=" + e.Value));
                        if (first.TryGetValue(key, out var r)) map[d.Reference] = r; else first[key] = d.Reference;
                    }
                foreach (var o in pdf.Internals.GetAllObjects()) Relink(o, map);
                foreach (var dup in map.Keys) pdf.Internals.RemoveObject(dup.Value);
            }
            pdf.Options.NoCompression = false;
            pdf.Options.CompressContentStreams = true;
            var kept = new HashSet<PdfObject>(pdf.Internals.GetAllObjects());
            foreach (var d in streams.Where(d => !d.Elements.ContainsKey("/Filter") && kept.Contains(d))) d.Stream.Zip();
        }

        static void Relink(PdfItem item, Dictionary<PdfReference, PdfReference> map)
        {
            if (item is PdfDictionary d)
                foreach (var k in d.Elements.Keys.ToList())
                {
                    var v = d.Elements[k];
                    if (v is PdfReference r && map.TryGetValue(r, out var to)) d.Elements[k] = to;
                    else if (v is PdfObject o && !o.IsIndirect) Relink(o, map);
                }
            else if (item is PdfArray a)
                for (int i = 0; i < a.Elements.Count; i++)
                {
                    var v = a.Elements[i];
                    if (v is PdfReference r && map.TryGetValue(r, out var to)) a.Elements[i] = to;
                    else if (v is PdfObject o && !o.IsIndirect) Relink(o, map);
                }
        }
    }
}
