/*
 * Pairs a ChainableStream with a private copy of a byte range. The constructor copies the range
 * in, and CopySegment hands out a fresh copy on each call, so callers cannot change the stored
 * bytes through either array.
 */
using System;

internal sealed class ByteSegment : ChainableStream
{
    private readonly ChainableStream inner;
    private readonly byte[] data;
    public ByteSegment(ChainableStream inner, byte[] data) : this(inner, data, 0, data.Length)
    {
    }

    public ByteSegment(ChainableStream inner, byte[] data, int offset, int count)
    {
        if (inner == null)
        {
            throw new ArgumentNullException(StringTable.biy(276900692));
        }
        if (data == null)
        {
            throw new ArgumentNullException(StringTable.biy(276899197));
        }
        this.inner = inner;
        this.data = new byte[count];
        // Array.Copy throws if offset and count fall outside data.
        Array.Copy(data, offset, this.data, 0, count);
    }

    public byte[] CopySegment()
    {
        return (byte[])this.data.Clone();
    }

    public ChainableStream GetInner()
    {
        return this.inner;
    }
}
