using System;
using System.Configuration;
using System.IO;
using System.Text;

namespace BrideZo.Tests
{
    /// <summary>Scratch folders and a one-page PDF written by hand for the tests.</summary>
    static class TestFiles
    {
        /// <summary>
        /// Mono reads a library's applicationSettings from the config of the exe that hosts it, but
        /// not under the test runner; hand PDFDRM the archive key that this project's config holds.
        /// </summary>
        public static void LoadArchiveKey()
        {
            var section = (ClientSettingsSection)ConfigurationManager.GetSection("applicationSettings/PDFDRM.Properties.Settings");
            var settings = (SettingsBase)typeof(PDFDRM.PayLoadController).Assembly.GetType("PDFDRM.Properties.Settings").GetProperty("Default").GetValue(null);
            // The value is the inner text of the setting's ValueXml, as the config file serialises
            // it.
            settings["Key"] = section.Settings.Get("Key").Value.ValueXml.InnerText;
        }

        public static string NewFolder()
        {
            // A new GUID folder per call, so tests never share files.
            var folder = Path.Combine(Path.GetTempPath(), "BrideZoTests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string WritePdf(string folder, string name = "sample.pdf", string text = "Hello BrideZo", string title = null)
        {
            // Objects are numbered from 1 in this order: catalog 1, pages 2, page 3, contents 4,
            // font 5, info 6. References such as "4 0 R" and "/Info 6 0 R" depend on it. Text and
            // title go into PDF literal strings unescaped, so they must not hold unbalanced
            // parentheses or backslashes.
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                null,
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                "<< /Title (" + title + ") /Author (BrideZo Tests) >>"
            };
            var content = "BT /F1 24 Tf 72 700 Td (" + text + ") Tj ET";
            // /Length counts characters, which equals bytes only while the text is ASCII.
            objects[3] = "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream";
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new int[objects.Length];
            for (int i = 0; i < objects.Length; i++)
            {
                // The StringBuilder length is the byte offset only because the file is all ASCII.
                offsets[i] = pdf.Length;
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            // Object 0 is the free entry, so 6 objects give 7 entries. Each entry is exactly 20
            // bytes: a 10-digit offset, a space, a 5-digit generation, a space, n or f, a space
            // and a newline.
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            // startxref gives the byte offset of the "xref" keyword.
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R /Info 6 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
            return path;
        }
    }
}
