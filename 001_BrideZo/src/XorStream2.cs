/*
 * Wraps another stream and XORs every byte passing through Read or Write with the low byte of the
 * key ORed with that byte's position in the inner stream. Because XOR undoes itself, the same
 * transform encodes on write and decodes on read, as long as both happen at the same positions.
 * Seeking, length, flushing and the capability flags pass straight to the inner stream.
 */
using System;
using System.IO;

internal sealed class XorStream2 : Stream
{
    private readonly int _xorKey;
    private Stream _sourceStream;

    public XorStream2(Stream stream, int xorKey)
    {
        this.SetBaseStream(stream);
        this._xorKey = xorKey;
    }

    public Stream GetInner()
    {
        return this._sourceStream;
    }

    private void SetBaseStream(Stream sourceStream)
    {
        this._sourceStream = sourceStream;
    }

    public override bool CanRead
    {
        get { return this.GetInner().CanRead; }
    }

    public override bool CanSeek
    {
        get { return this.GetInner().CanSeek; }
    }

    public override bool CanWrite
    {
        get { return this.GetInner().CanWrite; }
    }

    public override void Flush()
    {
        this.GetInner().Flush();
    }

    public override long Length
    {
        get { return this.GetInner().Length; }
    }

    public override long Position
    {
        get { return this.GetInner().Position; }
        set { this.GetInner().Position = value; }
    }

    /// <summary>
    /// The mask is (key | position) cut to its low 8 bits. Key 0x5A at position 3 gives 0x5B, so
    /// data 0x10 becomes 0x4B. Positions 256 apart share a mask.
    /// </summary>
    private byte TransformByte(byte data, long position)
    {
        byte pos = (byte)((uint)this._xorKey | position);
        return (byte)(data ^ pos);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        // Works on a copy so the caller's buffer stays unchanged. Position is read from the inner
        // stream before writing, so the inner stream must support Position.
        byte[] data = new byte[count];
        System.Buffer.BlockCopy(buffer, offset, data, 0, count);
        long pos = this.Position;
        for (int i = 0; i < count; ++i)
        {
            data[i] = this.TransformByte(data[i], pos + i);
        }

        this.GetInner().Write(data, 0, count);
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        // Position is taken before the read, and only the ret bytes actually read are transformed,
        // each with its own offset from that start.
        long pos = this.Position;
        byte[] data = new byte[count];
        int ret = this.GetInner().Read(data, 0, count);
        for (int i = 0; i < ret; ++i)
        {
            buffer[i + offset] = this.TransformByte(data[i], pos + i);
        }

        return ret;
    }

    public override long Seek(long offset, System.IO.SeekOrigin loc)
    {
        return this.GetInner().Seek(offset, loc);
    }

    public override void SetLength(long value)
    {
        this.GetInner().SetLength(value);
    }
}
