/*
 * Builds a sample payload, then opens a fixed archive path through ExtractPDF with default
 * arguments. As a result no progress events fire, the payload is read from the archive, and the
 * reader version is 0.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace PDFDRM
{
    class Program
    {
        static void Main(string[] args)
        {
            string file = @"C:\Users\user\Desktop\Demo Results\Top 20 Companies.pdf";
            PayloadModel payload = new PayloadModel
            {
                DateCreated = 0,
                ExpiryDate = 0,
                ExpiryMessage = "This document has expired",
                FileNameV2 = Path.GetFileName(file),
                Identifier = Guid.NewGuid().ToString(),
                UseInternetTime = false
            };

            var pdfDrm = new PayLoadController();
            var output = pdfDrm.ExtractPDF(@"C:\Users\user\Desktop\Demo Results\Top 20 Companies_DRM.zip");
        }
    }
}
