/*
 * Settings stored as payload.json inside each protected archive and read back by ExtractPDF to
 * decide expiry, version, location, address and device rules before the PDF is released.
 */
namespace PDFDRM
{
    public class PayloadModel
    {
        public string Identifier { get; set; }
        public string FileNameV2 { get; set; }
        public string ExpiryMessage { get; set; }
        /// <summary>
        /// Expiry moment in milliseconds since the Unix epoch, UTC, on the scale produced by
        /// DateToEpoch. ExtractPDF overwrites it for first-open documents.
        /// </summary>
        public double ExpiryDate { get; set; }
        public double DateCreated { get; set; }
        public bool UseInternetTime { get; set; }
        public bool AllowPrinting { get; set; }
        public bool AllowSaveAs { get; set; }
        public bool ExpireDaysAfterFirstOpen { get; set; }
        public int ExpireDaysAfterOpeningNum { get; set; }
        public bool HasBeenOpened { get; set; }
        public bool HasOpenPassword { get; set; } = false;
        public string OpenPassword { get; set; }
        public bool IsRemoteKilled { get; set; } = false;
        public bool CloudValidation { get; set; } = false;
        public ExtendedDRMProps ExtendedProp { get; set; }
        public int MinimumReaderVersion { get; set; } = 0;
        public string OwnerPassword { get; set; } = "";
        public bool AllowWebAccess { get; set; } = true;
    }
}
