/// <summary>
/// Holds the settings for protecting one document: the file to read and the folder to write to, the
/// user and owner passwords, the permissions, and an expiry that is either a fixed date or a number
/// of days after some start, with an optional message and hiding of contents. Each property only
/// reads or writes its own backing field, with no checks and no links between properties, so
/// ExpiresOnDate and ExpiresDaysAfter can both be true at once. Date and time stay as unparsed
/// strings. ExpiryTime and ExpiryMessage start from StringTable texts, while the other strings
/// start null, the flags start false and DaysAfter starts at zero.
/// </summary>
public sealed class DocumentProtectionOptions {
    private string mFileToProcess;
    private bool mExpiresOnDate;
    private bool mExpiresDaysAfter;
    private string mExpiryDate;
    private string mExpiryTime = StringTable.GetText(276896378);
    private int mDaysAfter;
    private bool mHideDocumentContentsAfterExpiry;
    private string mExpiryMessage = StringTable.GetText(276896358);
    private string mUserPassword;
    private string mOwnerPassword;
    private BrideZo.PDFUtility.PDFPermissions mPermissions;
    private string mOutputFolder;
    public DocumentProtectionOptions() { }
    public string FileToProcess {
        get { return mFileToProcess; }
        set { mFileToProcess = value; }
    }
    public bool ExpiresOnDate {
        get { return mExpiresOnDate; }
        set { mExpiresOnDate = value; }
    }
    public bool ExpiresDaysAfter {
        get { return mExpiresDaysAfter; }
        set { mExpiresDaysAfter = value; }
    }
    public string ExpiryDate {
        get { return mExpiryDate; }
        set { mExpiryDate = value; }
    }
    public string ExpiryTime {
        get { return mExpiryTime; }
        set { mExpiryTime = value; }
    }
    public int DaysAfter {
        get { return mDaysAfter; }
        set { mDaysAfter = value; }
    }
    public bool HideDocumentContentsAfterExpiry {
        get { return mHideDocumentContentsAfterExpiry; }
        set { mHideDocumentContentsAfterExpiry = value; }
    }
    public string ExpiryMessage {
        get { return mExpiryMessage; }
        set { mExpiryMessage = value; }
    }
    public string UserPassword {
        get { return mUserPassword; }
        set { mUserPassword = value; }
    }
    public string OwnerPassword {
        get { return mOwnerPassword; }
        set { mOwnerPassword = value; }
    }
    public BrideZo.PDFUtility.PDFPermissions Permissions {
        get { return mPermissions; }
        set { mPermissions = value; }
    }
    public string OutputFolder {
        get { return mOutputFolder; }
        set { mOutputFolder = value; }
    }
}
