/// <summary>
/// Holds a record's type byte, declared length and body source behind getter and setter pairs. The
/// setters only assign, so nothing keeps the length consistent with the body.
/// </summary>
internal sealed class RecordHeader2
{
    private byte recordType;

    private int recordLength;

    private ByteSource recordBody;

    public byte GetRecordType()
    {
        return recordType;
    }

    public void SetRecordType(byte value)
    {
        recordType = value;
    }

    public int GetRecordLength()
    {
        return recordLength;
    }

    public void SetRecordLength(int value)
    {
        recordLength = value;
    }

    public ByteSource GetRecordBody()
    {
        return recordBody;
    }

    public void SetRecordBody(ByteSource value)
    {
        recordBody = value;
    }
}
