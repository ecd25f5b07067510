using System;
using System.IO;
using PDFDRM;
using Xunit;

namespace BrideZo.Tests
{
    public class PayLoadControllerTests
    {
        private readonly string folder = TestFiles.NewFolder();

        /// <summary>
        /// Every test protects a file, so the archive key must be in place before any
        /// PayLoadController runs.
        /// </summary>
        public PayLoadControllerTests() => TestFiles.LoadArchiveKey();

        private PayloadModel Payload(double expiry) => new PayloadModel
        {
            Identifier = Guid.NewGuid().ToString(),
            FileNameV2 = "sample.pdf",
            ExpiryMessage = "This document has expired",
            ExpiryDate = expiry,
            DateCreated = PayLoadController.DateToEpoch(DateTime.Now),
            AllowPrinting = true
        };

        private string Protect(PayloadModel payload)
        {
            var pdf = TestFiles.WritePdf(folder);
            var pdfe = Path.Combine(folder, "sample.pdfe");
            var result = new PayLoadController().ProtectPDF(pdf, payload, pdfe);
            Assert.True(result.Item1);
            return pdfe;
        }

        [Fact]
        public void ProtectedPdfOpensAgainWithItsBytesAndPayload()
        {
            var payload = Payload(PayLoadController.DateToEpoch(DateTime.Now.AddDays(1)));
            var pdfe = Protect(payload);

            var result = new PayLoadController().ExtractPDF(pdfe, Path.Combine(folder, "out"));

            Assert.True(result.Success, result.Reason);
            // Extraction gives back the very bytes that were protected, not a rewritten PDF.
            Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "sample.pdf")), File.ReadAllBytes(result.ResultFile));
            Assert.Equal(payload.Identifier, result.Payload.Identifier);
            // The payload can also be read without extracting the PDF.
            Assert.Equal(payload.Identifier, new PayLoadController().GetPayloadFromPDFe(pdfe).Identifier);
        }

        [Fact]
        public void ProtectedPdfEntriesAreAesEncrypted()
        {
            var pdfe = Protect(Payload(PayLoadController.DateToEpoch(DateTime.Now.AddDays(1))));

            using (var zip = new Ionic.Zip.ZipFile(pdfe))
                Assert.All(zip.Entries, entry => Assert.Equal(Ionic.Zip.EncryptionAlgorithm.WinZipAes256, entry.Encryption));
        }

        [Fact]
        public void ExpiredDocumentIsRefusedWithItsMessage()
        {
            var pdfe = Protect(Payload(PayLoadController.DateToEpoch(DateTime.Now.AddDays(-1))));

            var result = new PayLoadController().ExtractPDF(pdfe);

            Assert.False(result.Success);
            Assert.Equal("This document has expired", result.Reason);
            // A refused extraction names no output file: ResultFile is empty, not null.
            Assert.Equal("", result.ResultFile);
        }

        [Fact]
        public void DocumentForNewerReaderIsRefused()
        {
            var payload = Payload(PayLoadController.DateToEpoch(DateTime.Now.AddDays(1)));
            payload.MinimumReaderVersion = 3;
            var pdfe = Protect(payload);

            // A reader below the minimum version is refused; one exactly at it is accepted.
            Assert.False(new PayLoadController().ExtractPDF(pdfe, ReaderVersion: 2).Success);
            Assert.True(new PayLoadController().ExtractPDF(pdfe, ReaderVersion: 3).Success);
        }

        [Fact]
        public void DaysAfterFirstOpenTakesExpiryFromFirstOpeningAndKeepsIt()
        {
            // Expiry 0 with ExpireDaysAfterFirstOpen leaves the date to be set at the first
            // opening.
            var payload = Payload(0);
            payload.ExpireDaysAfterFirstOpen = true;
            payload.ExpireDaysAfterOpeningNum = 5;
            var pdfe = Protect(payload);
            // A fresh device id, so no expiry stored by an earlier run applies.
            var device = Guid.NewGuid().ToString();

            var first = new PayLoadController().ExtractPDF(pdfe, DeviceId: device);
            var second = new PayLoadController().ExtractPDF(pdfe, DeviceId: device);

            Assert.True(first.Success, first.Reason);
            var expiry = PayLoadController.EpochToDate(first.Payload.ExpiryDate);
            // Five days from the first opening, give or take 0.1 day (2.4 hours).
            Assert.InRange((expiry - DateTime.UtcNow).TotalDays, 4.9, 5.1);
            // A second opening on the same device keeps the first expiry rather than moving it
            // five days on.
            Assert.Equal(first.Payload.ExpiryDate, second.Payload.ExpiryDate);

            var keys = new SettingsProvider.Settings(Path.Combine(Path.GetTempPath(), "BrideZo", "pdfdrm.keys"));
            // The expiry is stored per document and device under
            // DocumentExpiry_{Identifier}_{device}. Setting it to yesterday makes the next opening
            // refuse, so that stored date is what gets checked.
            keys.SaveSetting("DocumentExpiry_" + payload.Identifier + "_" + device, PayLoadController.DateToEpoch(DateTime.Now.AddDays(-1)), false);
            keys.SaveToDisk();
            var third = new PayLoadController().ExtractPDF(pdfe, DeviceId: device);
            Assert.False(third.Success);
            Assert.Equal("This document has expired", third.Reason);
        }
    }
}
