/// <summary>
/// Plain record holding an index, a byte array, a timestamp and a length; each value is read and
/// written through its own Get/Set pair with no checks.
/// </summary>
internal sealed class ValuePayload : RecordBase
{
    private int index;

    [System.Runtime.CompilerServices.SpecialName]
    public int GetIndex()
    {
        return this.index;
    }

    public void SetIndex(int value)
    {
        this.index = value;
    }

    /// <summary>
    /// The array reference is stored and returned as is, so the caller and this record share the
    /// same bytes.
    /// </summary>
    private byte[] data;

    [System.Runtime.CompilerServices.SpecialName]
    public byte[] GetData()
    {
        return this.data;
    }

    public void SetData(byte[] value)
    {
        this.data = value;
    }

    private long timestamp;

    [System.Runtime.CompilerServices.SpecialName]
    public long GetTimestamp()
    {
        return this.timestamp;
    }

    public void SetTimestamp(long ts)
    {
        this.timestamp = ts;
    }

    /// <summary>
    /// Length is stored separately from data and is not tied to the array's size.
    /// </summary>
    private int length;

    public int GetLength()
    {
        return this.length;
    }

    public void SetLength(int value)
    {
        this.length = value;
    }
}
