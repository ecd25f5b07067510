// Stand-in for Gnostice.PDFOne (not available here): PDFDocument with load, open-action JavaScript,
// document info, compression and save, done with iTextSharp.LGPLv2.Core (PdfReader/PdfStamper).
using System;
using System.IO;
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
            if (reader.IsEncrypted()) // keep the input's protection
                stamper.SetEncryption(reader.ComputeUserPassword(), pwd, reader.Permissions, reader.GetCryptoMode());
            if (openJs != null)
                stamper.Writer.SetOpenAction(PdfAction.JavaScript(openJs, stamper.Writer));
            if (DocInfo.Creator != null) stamper.MoreInfo = new NullValueDictionary<string, string> { ["Creator"] = DocInfo.Creator };
            if (DocInfo.Producer != null)
            {
                // iTextSharp ignores a Producer in MoreInfo but keeps the input's, adding "; modified using iTextSharp..."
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
            File.WriteAllBytes(fileName, ms.ToArray());
        }

        public void Close()
        {
            reader?.Close();
            reader = null;
        }

        public void Dispose() => Close();
    }
}
