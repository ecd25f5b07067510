/// <summary>
/// Holds the settings of one job as plain values: four strings and seven flags, each property
/// reading or writing its own private field. Nothing validates or links them, so null or empty
/// strings and any flag combination, including every conversion flag false, are stored as given.
/// The constructor does nothing, so strings start null and flags false. No change notification is
/// raised, so a binding sees new values only if it reads again.
/// </summary>
public sealed class FolderWatchJob
{
    public FolderWatchJob()
    {
    }

    public string Id
    {
        get { return id; }

        set { id = value; }
    }

    public string folderToWatch
    {
        get { return watchedFolder; }

        set { watchedFolder = value; }
    }

    public string fileMask
    {
        get { return mask; }

        set { mask = value; }
    }

    public bool convertToWord
    {
        get { return toWord; }

        set { toWord = value; }
    }

    public bool convertToExcel
    {
        get { return toExcel; }

        set { toExcel = value; }
    }

    public bool convertToPowerPoint
    {
        get { return toPowerPoint; }

        set { toPowerPoint = value; }
    }

    public bool convertToHTML
    {
        get { return toHtml; }

        set { toHtml = value; }
    }

    public bool convertToJPG
    {
        get { return toJpg; }

        set { toJpg = value; }
    }

    public string outputFolder
    {
        get { return outputDirectory; }

        set { outputDirectory = value; }
    }

    public bool deleteOriginal
    {
        get { return removeOriginal; }

        set { removeOriginal = value; }
    }

    public bool overwriteExisting
    {
        get { return overwrite; }

        set { overwrite = value; }
    }

    private string id;

    private string watchedFolder;

    private string mask;

    private bool toWord;

    private bool toExcel;

    private bool toPowerPoint;

    private bool toHtml;

    private bool toJpg;

    private string outputDirectory;

    private bool removeOriginal;

    private bool overwrite;
}
