/*
 * Holds the options for protecting one PDF: expiry on a date or after a number of days, locks to
 * countries, IP addresses, emails or a device count, print limits, passwords, cloud validation,
 * web viewing and the output folder. Each property reads and writes its own backing field with no
 * validation or cross-checks, so a flag and the value it goes with (for example LockToXDevices and
 * MaxDevices) stay in step only if the caller sets both.
 */
using System.Collections.Generic;

public sealed class PdfProtectionSettings
{
    // Class Constructor
    public PdfProtectionSettings()
    {
    }

    private string fileToProcess;

    public string FileToProcess
    {
        get { return fileToProcess; }
        set { fileToProcess = value; }
    }

    private bool setPdfToExpire;

    public bool SetPDFToExpire
    {
        get { return setPdfToExpire; }
        set { setPdfToExpire = value; }
    }

    private bool expireOnDate;

    public bool ExpireOnDate
    {
        get { return expireOnDate; }
        set { expireOnDate = value; }
    }

    private bool expireAfterXdays;

    public bool ExpireAfterXdays
    {
        get { return expireAfterXdays; }
        set { expireAfterXdays = value; }
    }

    /// <summary>
    /// Expiry date and time are raw strings; nothing here parses them or checks a format, so any
    /// text is accepted.
    /// </summary>
    private string expiryDate;

    public string ExpiryDate
    {
        get { return expiryDate; }
        set { expiryDate = value; }
    }

    private string expiryTime;

    public string ExpiryTime
    {
        get { return expiryTime; }
        set { expiryTime = value; }
    }

    /// <summary>
    /// The default expiry message comes from the StringTable lookup and stays in place until
    /// replaced.
    /// </summary>
    private string expiryMessage = StringTable.biy(276890536);

    public string ExpiryMessage
    {
        get { return expiryMessage; }
        set { expiryMessage = value; }
    }

    /// <summary>
    /// Day count used with ExpireAfterXdays; it starts at zero and the setter accepts any int,
    /// negatives included.
    /// </summary>
    private int xdays;

    public int Xdays
    {
        get { return xdays; }
        set { xdays = value; }
    }

    private bool lockPdfToCountries;

    public bool LockPDFToCountries
    {
        get { return lockPdfToCountries; }
        set { lockPdfToCountries = value; }
    }

    /// <summary>
    /// Starts null, unlike AllowedEmails, so reading it before it is assigned gives null even when
    /// LockPDFToCountries is true.
    /// </summary>
    private Dictionary<string, string> allowedCountries;

    public Dictionary<string, string> AllowedCountries
    {
        get { return allowedCountries; }
        set { allowedCountries = value; }
    }

    private bool lockToIPAddresses;

    public bool LockToIPAddresses
    {
        get { return lockToIPAddresses; }
        set { lockToIPAddresses = value; }
    }

    /// <summary>
    /// Also starts null until a list is assigned.
    /// </summary>
    private List<string> allowedIPAddresses;

    public List<string> AllowedIPAddresses
    {
        get { return allowedIPAddresses; }
        set { allowedIPAddresses = value; }
    }

    private bool allowPrinting;

    public bool AllowPrinting
    {
        get { return allowPrinting; }
        set { allowPrinting = value; }
    }

    /// <summary>
    /// The print limit starts at zero and is stored separately from AllowPrinting, which starts
    /// false.
    /// </summary>
    private int maximumNumberOfPrints;

    public int MaximumNumberOfPrints
    {
        get { return maximumNumberOfPrints; }
        set { maximumNumberOfPrints = value; }
    }

    /// <summary>
    /// Both passwords start as empty strings rather than null.
    /// </summary>
    private string pdfUserPassword = string.Empty;

    public string PDFUserPassword
    {
        get { return pdfUserPassword; }
        set { pdfUserPassword = value; }
    }

    private string pdfOwnerPassword = string.Empty;

    public string PDFOwnerPassword
    {
        get { return pdfOwnerPassword; }
        set { pdfOwnerPassword = value; }
    }

    private bool useCloudValidation;

    //Field to check whether cloud validation is checked
    public bool UseCloudValidation
    {
        get { return useCloudValidation; }
        set { useCloudValidation = value; }
    }

    private bool lockToXDevices;

    //Fiels to check whether lock to X devices is checked
    public bool LockToXDevices
    {
        get { return lockToXDevices; }
        set { lockToXDevices = value; }
    }

    /// <summary>
    /// Starts at -1 rather than zero, so a device limit that was never set can be told apart from
    /// an explicit limit of zero.
    /// </summary>
    private int maxDevices = -1;

    //Max number of allowed devices
    public int MaxDevices
    {
        get { return maxDevices; }
        set { maxDevices = value; }
    }

    private string outputFolder = string.Empty;

    //Path where processed PDFs will be saved to
    public string OutputFolder
    {
        get { return outputFolder; }
        set { outputFolder = value; }
    }

    private bool lockToEmails;

    //Lock to specific email addresses
    public bool LockToEmails
    {
        get { return lockToEmails; }
        set { lockToEmails = value; }
    }

    /// <summary>
    /// Starts as an empty list, so addresses can be added without assigning one first; the setter
    /// replaces the whole list and accepts null.
    /// </summary>
    private List<string> allowedEmails = new List<string>();

    //List of email addresses allowed to view PDFs
    public List<string> AllowedEmails
    {
        get { return allowedEmails; }
        set { allowedEmails = value; }
    }

    /// <summary>
    /// The only flag here that starts true; every other bool starts false.
    /// </summary>
    private bool allowWebAccess = true;

    //Allow View online
    public bool AllowWebAccess
    {
        get { return allowWebAccess; }
        set { allowWebAccess = value; }
    }

    private bool embedInHtml;

    //Embed DRM online
    public bool EmbedinHTML
    {
        get { return embedInHtml; }
        set { embedInHtml = value; }
    }
}
