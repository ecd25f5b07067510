/// <summary>
/// An abstract source that yields one byte for each NextByte call.
/// </summary>
internal abstract class ByteSource
{
    protected ByteSource()
    {
    }

    public abstract byte NextByte();
}
