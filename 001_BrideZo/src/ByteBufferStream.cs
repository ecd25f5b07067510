/*
 * Keeps a byte array as an in-memory stream whose data runs from origin to length. Position and
 * capacity are absolute indices into that array, while Length, Position and GetCapacity report
 * values relative to origin. The stream either owns a growable array (parameterless and capacity
 * constructors) or wraps a caller's array at a fixed size. Growth goes through EnsureCapacity and
 * SetCapacity, which reallocate and copy, and writes past the end zero-fill any gap left by
 * seeking beyond it. Dispose only clears the open, writable and expandable flags, after which
 * reads, writes, seeks and position queries throw, while GetBuffer and ToArray still work.
 */
using System;
using System.IO;

internal sealed class ByteBufferStream : StreamBase, IDisposable
{
    /// <summary>
    /// Backing array. It may be the caller's own array, so writes go straight into it. It becomes
    /// null when the capacity is set to zero.
    /// </summary>
    private byte[] buffer;
    /// <summary>
    /// Absolute index where the stream's data begins. It is nonzero only through the segment
    /// constructor, and it is subtracted in Length, Position and GetCapacity.
    /// </summary>
    private int origin;
    private int position;
    /// <summary>
    /// Absolute end index of the data, not a count: for a segment starting at index 4 with 8 bytes
    /// it is 12.
    /// </summary>
    private int length;
    /// <summary>
    /// Usable end index of buffer. For a wrapped segment this is index + count rather than the
    /// array's size, so writes cannot run past the segment.
    /// </summary>
    private int capacity;
    /// <summary>
    /// Only the parameterless and capacity constructors set this. A wrapped array leaves it false,
    /// so any capacity change throws in SetCapacity.
    /// </summary>
    private bool expandable;
    private bool writable;
    private bool isOpen;
    private bool disposed;

    public ByteBufferStream()
        : this(0)
    {
    }

    /// <summary>
    /// Starts empty, with length and position zero. A capacity of 0 still creates a zero-length
    /// array; the first write then grows it to 256 bytes through EnsureCapacity.
    /// </summary>
    public ByteBufferStream(int capacity)
    {
        if (capacity < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        this.buffer = new byte[capacity];
        this.capacity = capacity;
        this.expandable = true;
        this.writable = true;
        this.origin = 0;
        this.isOpen = true;
    }

    public ByteBufferStream(byte[] autoArray)
        : this(autoArray, true)
    {
    }

    /// <summary>
    /// Wraps the whole array with length equal to its size and position 0. expandable keeps its
    /// default false, so the contents can be overwritten but the stream cannot grow past the array.
    /// </summary>
    public ByteBufferStream(byte[] autoArray, bool writable)
    {
        if (autoArray == null)
        {
            throw new ArgumentNullException();
        }

        this.buffer = autoArray;
        this.length = this.capacity = autoArray.Length;
        this.writable = writable;
        this.origin = 0;
        this.isOpen = true;
    }

    public ByteBufferStream(byte[] buffer, int index, int count)
        : this(buffer, index, count, true)
    {
    }

    /// <summary>
    /// Exposes buffer[index..index+count) as the stream. For example, a 16-byte array with index 4
    /// and count 8 gives origin and position 4 and length and capacity 12, so Length() reports 8
    /// and Position() reports 0.
    /// </summary>
    public ByteBufferStream(byte[] buffer, int index, int count, bool writable)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException();
        }

        if (index < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        // Written as a subtraction so index + count cannot overflow int before the comparison.
        if (buffer.Length - index < count)
        {
            throw new ArgumentException();
        }

        this.buffer = buffer;
        this.origin = this.position = index;
        this.length = this.capacity = index + count;
        this.writable = writable;
        this.expandable = false;
        this.isOpen = true;
    }

    public override bool CanRead()
    {
        return this.isOpen;
    }

    public override bool CanSeek()
    {
        return this.isOpen;
    }

    public override bool CanWrite()
    {
        return this.writable;
    }

    /// <summary>
    /// Only the flags change; the array is neither released nor cleared. The disposed check makes
    /// repeat calls do nothing.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            if (disposing)
            {
                this.isOpen = false;
                this.writable = false;
                this.expandable = false;
            }

            this.disposed = true;
        }
    }

    /// <summary>
    /// Grows only when value exceeds capacity, to the largest of value, 256 and twice the current
    /// capacity. It returns true when it reallocated, so callers know the new tail is already zero.
    /// Example: capacity 100 and value 150 give 256, and capacity 300 and value 310 give 600. On a
    /// wrapped array the SetCapacity call throws.
    /// </summary>
    private bool EnsureCapacity(int value)
    {
        if (value < 0)
        {
            throw new System.IO.IOException();
        }

        if (value > this.capacity)
        {
            int newCapacity = value;
            if (newCapacity < 256)
            {
                newCapacity = 256;
            }

            if (newCapacity < this.capacity * 2)
            {
                newCapacity = this.capacity * 2;
            }

            this.SetCapacity(newCapacity);
            return true;
        }

        return false;
    }

    public override void Flush()
    {
    }

    /// <summary>
    /// Returns the whole backing array, including bytes before origin and spare space after length;
    /// GetSegment gives the valid range.
    /// </summary>
    internal byte[] GetBuffer()
    {
        return this.buffer;
    }

    /// <summary>
    /// Both outputs are absolute indices into GetBuffer(): start is origin and end is length, an
    /// exclusive end rather than a count.
    /// </summary>
    internal void GetSegment(out int start, out int end)
    {
        if (!this.isOpen)
        {
            throw new Exception();
        }

        start = this.origin;
        end = this.length;
    }

    /// <summary>
    /// Absolute index including origin, unlike Position(), which subtracts it.
    /// </summary>
    internal int GetPosition()
    {
        if (!this.isOpen)
        {
            throw new Exception();
        }

        return this.position;
    }

    /// <summary>
    /// Skips up to count bytes without copying, clamped to the bytes left. With length 10 and
    /// position 7, Advance(5) moves 3 and returns 3. A position past length, or a negative count,
    /// clamps n to 0, so nothing moves.
    /// </summary>
    public int Advance(int count)
    {
        if (!this.isOpen)
        {
            throw new Exception();
        }

        int n = this.length - this.position;

        if (n > count)
        {
            n = count;
        }

        if (n < 0)
        {
            n = 0;
        }

        this.position += n;
        return n;
    }

    /// <summary>
    /// Capacity counted from origin; for a wrapped segment this equals its count.
    /// </summary>
    public int GetCapacity()
    {
        if (!this.isOpen)
        {
            throw new Exception();
        }

        return this.capacity - this.origin;
    }

    /// <summary>
    /// Reallocates to exactly value bytes and copies buffer[0..length), which includes any bytes
    /// before origin; bytes past length in the new array start at zero. Passing the current
    /// capacity does nothing even on a non-expandable stream. Any other value throws there, values
    /// below length throw ArgumentOutOfRangeException, and zero sets the array to null.
    /// </summary>
    public void SetCapacity(int value)
    {
        if (!this.isOpen)
        {
            throw new Exception();
        }

        if (value != this.capacity)
        {
            if (!this.expandable)
            {
                throw new Exception();
            }

            if (value < this.length)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (value > 0)
            {
                byte[] newBuffer = new byte[value];
                if (this.length > 0)
                {
                    System.Buffer.BlockCopy(this.buffer, 0, newBuffer, 0, this.length);
                }

                this.buffer = newBuffer;
            }
            else
            {
                this.buffer = null;
            }

            this.capacity = value;
        }
    }

    public override long Length()
    {
        if (!this.isOpen)
        {
            throw new Exception();
        }

        return this.length - this.origin;
    }

    public override long Position()
    {
        if (!this.isOpen)
        {
            throw new Exception();
        }

        return this.position - this.origin;
    }

    /// <summary>
    /// Any nonnegative value is accepted, even past length. Reads then return nothing, and the next
    /// write zero-fills the gap.
    /// </summary>
    public override void SetPosition(long value)
    {
        if (!this.isOpen)
        {
            throw new Exception();
        }

        if (value < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        if (value > int.MaxValue)
        {
            throw new ArgumentOutOfRangeException();
        }

        this.position = this.origin + (int)value;
    }

    /// <summary>
    /// Copies min(count, length - position) bytes into the caller's array and advances position by
    /// that many. It returns 0 at or past the end.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
        if (!this.isOpen)
        {
            throw new Exception();
        }

        if (buffer == null)
        {
            throw new ArgumentNullException();
        }

        if (offset < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        if (buffer.Length - offset < count)
        {
            throw new ArgumentException();
        }

        int n = this.length - this.position;

        if (n > count)
        {
            n = count;
        }

        if (n <= 0)
        {
            return 0;
        }

        // Eight bytes or fewer are copied in a loop from last to first; longer runs use
        // Buffer.BlockCopy.
        if (n <= 8)
        {
            int byteCount = n;
            while (--byteCount >= 0)
            {
                buffer[offset + byteCount] = this.buffer[this.position + byteCount];
            }
        }
        else
        {
            System.Buffer.BlockCopy(this.buffer, this.position, buffer, offset, n);
        }

        this.position += n;
        return n;
    }

    /// <summary>
    /// Returns -1 at or past the end; otherwise it returns the byte as 0 to 255 and advances one.
    /// </summary>
    public override int ReadByte()
    {
        if (!this.isOpen)
        {
            throw new Exception();
        }

        if (this.position >= this.length)
        {
            return -1;
        }

        return this.buffer[this.position++];
    }

    /// <summary>
    /// loc takes SeekOrigin values as ints. Begin and End offsets are measured from origin and from
    /// length. A result before origin throws IOException, while a result past length is allowed.
    /// The return value is the absolute index: with origin 4, Seek(2, Begin) returns 6 while
    /// Position() reports 2.
    /// </summary>
    public override long Seek(long offset, int loc)
    {
        if (!this.isOpen)
        {
            throw new Exception();
        }

        if (offset > int.MaxValue)
        {
            throw new ArgumentOutOfRangeException();
        }

        switch (loc)
        {
            case (int)System.IO.SeekOrigin.Begin:
                if (offset < 0)
                    throw new System.IO.IOException();
                this.position = this.origin + (int)offset;
                break;
            case (int)System.IO.SeekOrigin.Current:
                if (offset + this.position < this.origin)
                    throw new System.IO.IOException();
                this.position += (int)offset;
                break;
            case (int)System.IO.SeekOrigin.End:
                if (this.length + offset < this.origin)
                    throw new System.IO.IOException();
                this.position = this.length + (int)offset;
                break;
            default:
                throw new ArgumentException();
        }

        return this.position;
    }

    /// <summary>
    /// value is relative to origin. When the array already has room, growing clears the old bytes
    /// between the previous and new length, because an earlier shrink only lowered length and left
    /// stale data there. When EnsureCapacity reallocates, the new tail is already zero. Position is
    /// pulled back if it lies past the new end.
    /// </summary>
    public override void SetLength(long value)
    {
        if (!this.writable)
        {
            throw new Exception();
        }

        if (value > int.MaxValue)
        {
            throw new ArgumentOutOfRangeException();
        }

        if (value < 0 || value > int.MaxValue - this.origin)
        {
            throw new ArgumentOutOfRangeException();
        }

        int newLength = this.origin + (int)value;
        if (!this.EnsureCapacity(newLength))
        {
            if (newLength > this.length)
            {
                System.Array.Clear(this.buffer, this.length, newLength - this.length);
            }
        }

        this.length = newLength;
        if (this.position > newLength)
        {
            this.position = newLength;
        }
    }

    /// <summary>
    /// Copies origin..length into a new array, so the result does not change with later writes to
    /// the stream.
    /// </summary>
    public byte[] ToArray()
    {
        int count = this.length - this.origin;
        byte[] outBuffer = new byte[count];
        System.Buffer.BlockCopy(this.buffer, this.origin, outBuffer, 0, count);
        return outBuffer;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (!this.isOpen)
        {
            throw new Exception();
        }

        if (!this.writable)
        {
            throw new Exception();
        }

        if (buffer == null)
        {
            throw new ArgumentNullException();
        }

        if (offset < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }

        if (buffer.Length - offset < count)
        {
            throw new ArgumentException();
        }

        // Absolute end after the write; a negative value means position + count overflowed int.
        int i = this.position + count;

        if (i < 0)
        {
            throw new System.IO.IOException();
        }

        // Extending past length: if position had been moved beyond length, the stale gap from the
        // old length must be zeroed. The exception is when EnsureCapacity just reallocated,
        // because the new array's tail is already zero. The clear runs up to i, including bytes
        // that are overwritten next.
        if (i > this.length)
        {
            bool mustZero = this.position > this.length;
            if (i > this.capacity && this.EnsureCapacity(i))
            {
                mustZero = false;
            }

            if (mustZero)
            {
                System.Array.Clear(this.buffer, this.length, i - this.length);
            }

            this.length = i;
        }

        if (count <= 8)
        {
            int byteCount = count;
            while (--byteCount >= 0)
            {
                this.buffer[this.position + byteCount] = buffer[offset + byteCount];
            }
        }
        else
        {
            System.Buffer.BlockCopy(buffer, offset, this.buffer, this.position, count);
        }

        // Position ends at the new absolute end, after the written bytes.
        this.position = i;
    }

    public override void WriteByte(byte value)
    {
        if (!this.isOpen)
        {
            throw new Exception();
        }

        if (!this.writable)
        {
            throw new Exception();
        }

        if (this.position >= this.length) //reach the EoF
        {
            // Same gap handling as Write, but the clear stops at position because the byte there
            // is written next. EnsureCapacity grows only when newSize exceeds capacity. So with
            // capacity 256 and position 255, newSize 256 passes the >= test, but the method
            // returns false and reallocates nothing.
            int newSize = this.position + 1;
            bool mustZero = this.position > this.length;
            if (newSize >= this.capacity
                && this.EnsureCapacity(newSize))
            {
                mustZero = false;
            }

            if (mustZero)
            {
                System.Array.Clear(this.buffer, this.length, this.position - this.length);
            }

            this.length = newSize;
        }

        this.buffer[this.position++] = value;
    }

    /// <summary>
    /// Writes origin..length regardless of the current position, and leaves position unchanged.
    /// </summary>
    public void WriteTo(System.IO.Stream stream)
    {
        if (!this.isOpen)
        {
            throw new Exception();
        }

        if (stream == null)
        {
            throw new ArgumentNullException();
        }

        stream.Write(this.buffer, this.origin, this.length - this.origin);
    }

    /// <summary>
    /// Moves position forward 4 before the bounds check. If fewer than 4 bytes remained, position
    /// is set to length and the exception is thrown. Bytes b0 b1 b2 b3 are combined as b0&lt;&lt;24
    /// | b3&lt;&lt;16 | b2&lt;&lt;8 | b1, so bytes 01 02 03 04 give 0x01040302.
    /// </summary>
    internal int ReadInt32()
    {
        if (!this.isOpen)
        {
            throw new Exception();
        }

        int pos;
        this.position = pos = this.position + 4;
        int i = pos;
        if (i > this.length)
        {
            this.position = this.length;
            throw new Exception();
        }

        return this.buffer[i - 1] << 16 | this.buffer[i - 2] << 8
            | this.buffer[i - 3] | this.buffer[i - 4] << 24;
    }
}
