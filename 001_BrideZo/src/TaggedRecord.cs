/// <summary>
/// A ByteSource that carries a RecordHeader2, a tag string and a marked flag through plain
/// accessors. Its NextByte override returns 1 on every call and reads nothing.
/// </summary>
internal sealed class TaggedRecord : ByteSource
{
    private RecordHeader2 header;

    private string tag;

    private bool marked;

    public RecordHeader2 GetHeader()
    {
        return header;
    }

    public void SetHeader(RecordHeader2 value)
    {
        header = value;
    }

    public string GetTag()
    {
        return tag;
    }

    public void SetTag(string value)
    {
        tag = value;
    }

    public bool IsMarked()
    {
        return marked;
    }

    public void SetMarked(bool value)
    {
        marked = value;
    }

    public override byte NextByte()
    {
        return 1;
    }
}
