// Stand-in for Gnostice.PDFOne (not available here): PDFDocument with load, open-action JavaScript,
// document info (the Producer set is the one read back), compression and save, done with iTextSharp.LGPLv2.Core
// (PdfReader/PdfStamper).
using System;
using System.IO;
using System.Linq;
using System.Text;
using iTextSharp.text.pdf;
using System.util;

namespace Gnostice.PDFOne
{
    public enum PDFCompressionLevel { Best = 1 }

    public class PDFDocInfo
    {
        public string Producer { get; set; }
        public string Creator { get; set; }
    }

    public class PDFDocument : IDisposable
    {
        private PdfReader reader;
        private string file, openJs;
        private byte[] pwd;

        public PDFDocument(string licenseKey) { }

        public PDFDocInfo DocInfo { get; } = new PDFDocInfo();
        public PDFCompressionLevel CompressionLevel { get; set; }

        public void Load(string fileName, string password = null)
        {
            Close();
            file = fileName;
            pwd = string.IsNullOrEmpty(password) ? null : Encoding.UTF8.GetBytes(password);
            reader = new PdfReader(File.ReadAllBytes(fileName), pwd);
        }

        public void AddOpenActionJavaScript(string script) => openJs = openJs == null ? script : openJs + "\n" + script;

        public void Save() => Save(file);

        public void Save(string fileName)
        {
            var ms = new MemoryStream();
            var stamper = new PdfStamper(reader, ms);
            bool encrypted = reader.IsEncrypted();
            if (encrypted) // keep the input's protection
                stamper.SetEncryption(reader.ComputeUserPassword(), pwd, reader.Permissions, reader.GetCryptoMode());
            if (openJs != null)
                stamper.Writer.SetOpenAction(PdfAction.JavaScript(openJs, stamper.Writer));
            if (DocInfo.Creator != null) stamper.MoreInfo = new NullValueDictionary<string, string> { ["Creator"] = DocInfo.Creator };
            if (DocInfo.Producer != null)
            {
                // iTextSharp ignores a Producer in MoreInfo but keeps the input's, adding "; modified using iTextSharp..." (see PutProducer)
                var info = reader.Trailer.GetAsDict(PdfName.Info);
                if (info == null) reader.Trailer.Put(PdfName.Info, info = new PdfDictionary());
                info.Put(PdfName.Producer, new PdfString(DocInfo.Producer, PdfObject.TEXT_UNICODE));
            }
            if (CompressionLevel == PDFCompressionLevel.Best)
            {
                reader.RemoveUnusedObjects();
                for (int i = 1; i <= reader.NumberOfPages; i++)
                    reader.SetPageContent(i, reader.GetPageContent(i), PdfStream.BEST_COMPRESSION);
                stamper.Writer.CompressionLevel = PdfStream.BEST_COMPRESSION;
                stamper.SetFullCompression();
            }
            stamper.Close();
            var bytes = ms.ToArray();
            if (DocInfo.Producer != null && !encrypted) PutProducer(bytes, DocInfo.Producer);
            File.WriteAllBytes(fileName, bytes);
        }

        // The Producer string iTextSharp wrote is put back to the one asked for, followed by spaces up to its length, so that no
        // offset in the file moves. (In an encrypted file the string is encrypted: there it stays as iTextSharp wrote it.)
        static void PutProducer(byte[] pdf, string producer)
        {
            byte[] Literal(string s, string encoding) { var o = new MemoryStream(); new PdfString(s, encoding).ToPdf(null, o); return o.ToArray(); }
            string written;
            using (var r = new PdfReader(pdf)) written = r.Info.TryGetValue("Producer", out var p) ? p : null;
            if (written == null || written == producer) return;
            bool plain = PdfEncodings.ConvertToString(PdfEncodings.ConvertToBytes(producer, PdfObject.TEXT_PDFDOCENCODING), PdfObject.TEXT_PDFDOCENCODING) == producer;
            byte[] from = Literal(written, PdfObject.TEXT_PDFDOCENCODING), to = Literal(producer, plain ? PdfObject.TEXT_PDFDOCENCODING : PdfObject.TEXT_UNICODE);
            for (int at = pdf.Length - from.Length; at >= 0 && to.Length <= from.Length; at--)
                if (pdf[at] == from[0] && new ArraySegment<byte>(pdf, at, from.Length).SequenceEqual(from))
                {
                    Array.Copy(to, 0, pdf, at, to.Length);
                    for (int i = at + to.Length; i < at + from.Length; i++) pdf[i] = (byte)' ';
                    return;
                }
        }

        public void Close()
        {
            reader?.Close();
            reader = null;
        }

        public void Dispose() => Close();
    }
}
