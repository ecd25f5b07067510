using System.Collections.Generic;

namespace PDFDRM
{
    public class ExtendedDRMProps
    {
        public bool IsGeolocked { get; set; }
        public List<string> AllowedCountryCodes { get; set; }
        public bool IsDomainLocked { get; set; }
        public List<string> AllowedDomains { get; set; }
        public bool IsDeviceLocked { get; set; }
        public int MaxDevices { get; set; }
        public bool LimitNumberOfPrintsAllowed { get; set; }
        public int MaxPrintsAllowed { get; set; }
        /// <summary>
        /// PdfViewerControlEx.Print raises this before each print of a protected document.
        /// </summary>
        public int PrintCount { get; set; }
        public bool IsEmailLocked { get; set; }
        public List<string> AllowedEmails { get; set; }
    }
}
