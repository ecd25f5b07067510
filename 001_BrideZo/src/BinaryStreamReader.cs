/*
 * Reads typed values, characters and strings from a StreamBase. Decoding uses a UTF-8 Decoder that
 * keeps its state from one call to the next, and there is a direct path when the stream is a
 * ByteBufferStream. Numeric readers first pull an exact byte count into _buffer through FillBuffer
 * and then build the value from those bytes in a fixed order. Floating-point and decimal values
 * are rearranged into a scratch array and decoded from there. Close or Dispose closes the stream
 * and drops every buffer, and EnsureOpen makes later reads throw.
 */
using System;
using System.IO;
using System.Text;

internal sealed class BinaryStreamReader : IDisposable
{
    #region Private Fields

    /// <summary>
    /// Owned by this reader: Dispose closes it and sets it to null, and EnsureOpen tests that null
    /// to detect use after close.
    /// </summary>
    private StreamBase _stream;

    /// <summary>
    /// Holds the bytes of the current fixed-size read. The constructor makes it at least 16 bytes
    /// so that ReadDecimal's 16-byte fill fits.
    /// </summary>
    private byte[] _buffer;

    /// <summary>
    /// Shared by every character read, so a multi-byte sequence split across two reads is completed
    /// on the next GetChars call.
    /// </summary>
    private Decoder _decoder;

    /// <summary>
    /// Staging area of 128 bytes for character and string reads, created on first use.
    /// </summary>
    private byte[] _charBytes;

    private char[] _singleChar;

    /// <summary>
    /// Created lazily with _maxCharsSize entries, enough to hold everything decoded from one
    /// 128-byte chunk in ReadString.
    /// </summary>
    private char[] _charBuffer;

    private int _maxCharsSize;

    /// <summary>
    /// True only for UnicodeEncoding. Through the public constructor the encoding is always
    /// UTF8Encoding, so this stays false there.
    /// </summary>
    private bool _is2BytesPerChar;

    /// <summary>
    /// Chosen once at construction. It switches InternalReadChars and ReadInt32 to the
    /// ByteBufferStream methods.
    /// </summary>
    private bool _isByteBufferStream;

    /// <summary>
    /// The scratch trio is shared by ReadSingle, ReadDouble and ReadDecimal, which rearrange bytes
    /// here before decoding them.
    /// </summary>
    private byte[] _scratchBytes;

    private MemoryStream _scratchStream;

    private System.IO.BinaryReader _scratchReader;

    #endregion Private Fields

    #region Public Constructors

    /// <summary>
    /// Always reads text as UTF-8.
    /// </summary>
    public BinaryStreamReader(StreamBase stream) : this(stream, new UTF8Encoding())
    {
    }

    #endregion Public Constructors

    #region Private Constructors

    /// <summary>
    /// Rejects a null stream or encoding and a stream that cannot read, before any field is set.
    /// </summary>
    private BinaryStreamReader(StreamBase stream, Encoding encoding)
    {
        if (stream == null)
        {
            throw new ArgumentNullException();
        }
        if (encoding == null)
        {
            throw new ArgumentNullException();
        }
        if (!stream.CanRead())
        {
            throw new ArgumentException();
        }
        _stream = stream;
        _decoder = encoding.GetDecoder();
        // Sizes _charBuffer so that decoding one 128-byte chunk always fits in it.
        _maxCharsSize = encoding.GetMaxCharCount(128);
        int maxByteCount = encoding.GetMaxByteCount(1);
        // The floor of 16 comes from ReadDecimal, the largest fixed read, which needs 16 bytes in
        // _buffer.
        if (maxByteCount < 16)
        {
            maxByteCount = 16;
        }
        _buffer = new byte[maxByteCount];
        _charBuffer = null;
        _charBytes = null;
        _is2BytesPerChar = encoding is UnicodeEncoding;
        _isByteBufferStream = _stream is ByteBufferStream;
    }

    #endregion Private Constructors

    #region Public Methods

    public StreamBase BaseStream()
    {
        return _stream;
    }

    #endregion Public Methods

    #region Private Methods

    void IDisposable.Dispose()
    {
        Dispose(true);
    }

    /// <summary>
    /// Clears _stream before calling Close, so the reader already counts as closed if Close throws.
    /// The buffers are released whatever the value of disposing.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            StreamBase stream = _stream;
            _stream = null;
            if (stream != null)
            {
                stream.Close();
            }
        }
        _stream = null;
        _buffer = null;
        _decoder = null;
        _charBytes = null;
        _singleChar = null;
        _charBuffer = null;
    }

    #endregion Private Methods

    #region Public Methods

    public void Close()
    {
        Dispose(true);
    }

    /// <summary>
    /// Returns -1 when the stream cannot seek, even if data remains. Otherwise it reads one
    /// character and restores the saved position.
    /// </summary>
    public int PeekChar()
    {
        EnsureOpen();
        if (!_stream.CanSeek())
        {
            return -1;
        }
        long position = _stream.Position();
        int result = ReadChar();
        _stream.SetPosition(position);
        return result;
    }

    public int ReadChar()
    {
        EnsureOpen();
        return InternalReadOneChar();
    }

    /// <summary>
    /// A value of true means any nonzero byte, not only 1.
    /// </summary>
    public bool ReadBoolean()
    {
        FillBuffer(1);
        return _buffer[0] != 0;
    }

    /// <summary>
    /// Reads straight from the stream instead of through _buffer. Read7BitEncodedInt relies on it
    /// and throws at end of stream.
    /// </summary>
    public byte ReadByte()
    {
        EnsureOpen();
        int num = _stream.ReadByte();
        if (num == -1)
        {
            throw new Exception();
        }
        return (byte)num;
    }

    public sbyte ReadSByte()
    {
        FillBuffer(1);
        return (sbyte)_buffer[0];
    }

    /// <summary>
    /// Unlike ReadChar, throws at end of stream instead of returning -1.
    /// </summary>
    public char ReadCharacter()
    {
        int num = ReadChar();
        if (num == -1)
        {
            throw new Exception();
        }
        return (char)num;
    }

    /// <summary>
    /// Bit 31 of flags gives the sign, and bits 16 to 23 give the scale. Example: flags 0x80020000
    /// gives a negative value with scale 2, so lo = 12345 yields -123.45.
    /// </summary>
    private static decimal DecimalFromParts(int lo, int mid, int hi, int flags)
    {
        bool isNegative = (flags & int.MinValue) != 0;
        byte scale = (byte)(flags >> 16);
        return new decimal(lo, mid, hi, isNegative, scale);
    }

    /// <summary>
    /// Reads four little-endian ints in the order lo, mid, hi, flags from bytes 0 to 15. The array
    /// needs at least 16 entries.
    /// </summary>
    internal static decimal DecimalFromBytes(byte[] bytes)
    {
        int lo = (int)bytes[0] | (int)bytes[1] << 8 | (int)bytes[2] << 16 | (int)bytes[3] << 24;
        int mid = (int)bytes[4] | (int)bytes[5] << 8 | (int)bytes[6] << 16 | (int)bytes[7] << 24;
        int hi = (int)bytes[8] | (int)bytes[9] << 8 | (int)bytes[10] << 16 | (int)bytes[11] << 24;
        int flags = (int)bytes[12] | (int)bytes[13] << 8 | (int)bytes[14] << 16 | (int)bytes[15] << 24;
        return DecimalFromParts(lo, mid, hi, flags);
    }

    /// <summary>
    /// The string is stored as a 7-bit encoded byte length followed by that many encoded bytes, not
    /// a character count.
    /// </summary>
    public string ReadString()
    {
        int length;
        int num = 0;
        EnsureOpen();
        length = Read7BitEncodedInt();
        if (length < 0)
        {
            throw new IOException();
        }
        if (length == 0)
        {
            return string.Empty;
        }
        // These buffers are allocated only once, on the first non-empty string.
        if (_charBytes == null)
        {
            _charBytes = new byte[128];
        }
        if (_charBuffer == null)
        {
            _charBuffer = new char[_maxCharsSize];
        }
        StringBuilder stringBuilder = null;
        do
        {
            // Reads at most 128 bytes per pass. A length of 300 is read as 128, 128 and then 44
            // bytes, or in more passes if the stream returns less.
            int num2 = length - num;
            num2 = ((num2 <= 128) ? num2 : 128);
            int num3 = _stream.Read(_charBytes, 0, num2);
            if (num3 == 0)
            {
                throw new Exception();
            }
            // The decoder keeps any trailing partial character for the next pass, so num4 can be
            // smaller than the number of bytes read.
            int num4 = _decoder.GetChars(_charBytes, 0, num3, _charBuffer, 0);
            // Fast path with no StringBuilder: it is taken only when the first read returned the
            // whole string, which needs a length of 128 or less.
            if (num == 0 && num3 == length)
            {
                return new string(_charBuffer, 0, num4);
            }
            if (stringBuilder == null)
            {
                stringBuilder = new StringBuilder(length);
            }
            stringBuilder.Append(_charBuffer, 0, num4);
            num += num3;
        }
        while (num < length);
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Checks the arguments first, so invalid arguments throw ArgumentException even on a closed
    /// reader.
    /// </summary>
    public int ReadChars(char[] buffer, int index, int count)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException("buffer", "Buffer cannot be null");
        }
        if (index < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (buffer.Length - index < count)
        {
            throw new ArgumentException();
        }
        EnsureOpen();
        return InternalReadChars(buffer, index, count);
    }

    /// <summary>
    /// Fills up to count characters and returns how many were produced. It returns a smaller number
    /// only when the stream runs out.
    /// </summary>
    private int InternalReadChars(char[] buffer, int index, int count)
    {
        int num = 0;
        int num2 = 0;
        int num3 = count;
        if (_charBytes == null)
        {
            _charBytes = new byte[128];
        }
        while (num3 > 0)
        {
            num2 = num3;
            // Asks for about one byte per wanted character, or two for UnicodeEncoding, capped at
            // 128. With UTF-8, multi-byte characters make the loop run again for the remainder.
            if (_is2BytesPerChar)
            {
                num2 <<= 1;
            }
            num2 = ((num2 <= 128) ? num2 : 128);
            // Advances the ByteBufferStream and decodes straight from its buffer, starting at the
            // position it had before the advance, instead of reading into _charBytes.
            if (_isByteBufferStream)
            {
                ByteBufferStream bufferStream = (ByteBufferStream)_stream;
                int num4 = bufferStream.GetPosition();
                num2 = bufferStream.Advance(num2);
                if (num2 == 0)
                {
                    // End of data: count - num3 is the number of characters already written.
                    return count - num3;
                }
                num = _decoder.GetChars(bufferStream.GetBuffer(), num4, num2, buffer, index);
            }
            else
            {
                num2 = _stream.Read(_charBytes, 0, num2);
                if (num2 == 0)
                {
                    return count - num3;
                }
                num = _decoder.GetChars(_charBytes, 0, num2, buffer, index);
            }
            num3 -= num;
            index += num;
        }
        return count;
    }

    /// <summary>
    /// Returns the next character, or -1 at end of stream. The start position is saved only when
    /// the stream can seek.
    /// </summary>
    private int InternalReadOneChar()
    {
        int num = 0;
        int num2 = 0;
        long num3 = 0L;
        if (_stream.CanSeek())
        {
            num3 = _stream.Position();
        }
        if (_charBytes == null)
        {
            _charBytes = new byte[128];
        }
        if (_singleChar == null)
        {
            _singleChar = new char[1];
        }
        // Feeds one byte at a time, or two for UnicodeEncoding, until the decoder emits a
        // character. A three-byte UTF-8 character takes three passes.
        while (num == 0)
        {
            num2 = ((!_is2BytesPerChar) ? 1 : 2);
            int num4 = _stream.ReadByte();
            _charBytes[0] = (byte)num4;
            if (num4 == -1)
            {
                num2 = 0;
            }
            if (num2 == 2)
            {
                num4 = _stream.ReadByte();
                _charBytes[1] = (byte)num4;
                if (num4 == -1)
                {
                    num2 = 1;
                }
            }
            if (num2 == 0)
            {
                return -1;
            }
            try
            {
                num = _decoder.GetChars(_charBytes, 0, num2, _singleChar, 0);
            }
            catch
            {
                // Seeks back by the bytes consumed in this call, so the stream is where it was
                // before the failed read, then rethrows.
                if (_stream.CanSeek())
                {
                    _stream.Seek(num3 - _stream.Position(), (int)SeekOrigin.Current);
                }
                throw;
            }
        }
        if (num == 0)
        {
            return -1;
        }
        return _singleChar[0];
    }

    public char[] ReadCharArray(int count)
    {
        EnsureOpen();
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        char[] array = new char[count];
        int num = InternalReadChars(array, 0, count);
        if (num != count)
        {
            char[] array2 = new char[num];
            // The copy length is in bytes, and each char takes 2 bytes, hence 2 * num.
            Buffer.BlockCopy(array, 0, array2, 0, 2 * num);
            array = array2;
        }
        return array;
    }

    public int ReadBytesInto(byte[] buffer, int index, int count)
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
        if (buffer.Length - index < count)
        {
            throw new ArgumentException();
        }
        EnsureOpen();
        return _stream.Read(buffer, index, count);
    }

    private void EnsureOpen()
    {
        if (_stream == null)
        {
            throw new Exception();
        }
    }

    /// <summary>
    /// Reads repeatedly until count bytes arrive or the stream returns 0. At end of stream it
    /// returns a shorter array rather than throwing.
    /// </summary>
    public byte[] ReadBytes(int count)
    {
        if (count < 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        EnsureOpen();
        byte[] array = new byte[count];
        int num = 0;
        do
        {
            // count is decremented as bytes arrive, so it always holds the number of bytes still
            // missing.
            int num2 = _stream.Read(array, num, count);
            if (num2 == 0)
            {
                break;
            }
            num += num2;
            count -= num2;
        }
        while (count > 0);
        if (num != array.Length)
        {
            byte[] array2 = new byte[num];
            Buffer.BlockCopy(array, 0, array2, 0, num);
            array = array2;
        }
        return array;
    }

    /// <summary>
    /// Fills _buffer[0..numBytes) completely or throws. A one-byte request takes the ReadByte
    /// shortcut.
    /// </summary>
    private void FillBuffer(int numBytes)
    {
        EnsureOpen();
        int num = 0;
        int num2 = 0;
        if (numBytes == 1)
        {
            num2 = _stream.ReadByte();
            if (num2 == -1)
            {
                throw new Exception();
            }
            _buffer[0] = (byte)num2;
            return;
        }
        do
        {
            num2 = _stream.Read(_buffer, num, numBytes - num);
            if (num2 == 0)
            {
                throw new Exception();
            }
            num += num2;
        }
        while (num < numBytes);
    }

    /// <summary>
    /// Each byte adds 7 bits, low group first, while its high bit is set. Example: 0x96 0x01 gives
    /// 0x16 | (1 &lt;&lt; 7) = 150. A fifth byte with the high bit still set throws
    /// FormatException.
    /// </summary>
    internal int Read7BitEncodedInt()
    {
        int num = 0;
        int num2 = 0;
        byte b;
        do
        {
            if (num2 == 35)
            {
                throw new FormatException();
            }
            b = ReadByte();
            num |= (b & 0x7F) << num2;
            num2 += 7;
        }
        while ((b & 0x80) != 0);
        return num;
    }

    /// <summary>
    /// A ByteBufferStream decodes the value itself. Other streams use the byte order below.
    /// </summary>
    public int ReadInt32()
    {
        if (_isByteBufferStream)
        {
            return ((ByteBufferStream)_stream).ReadInt32();
        }
        FillBuffer(4);
        // Bytes 01 02 03 04 give 0x01040302: byte 0 is the top byte, then byte 3, byte 2 and byte
        // 1.
        return ((int)_buffer[2] << 8) | ((int)_buffer[3] << 16) | (int)_buffer[1] | ((int)_buffer[0] << 24);
    }

    public uint ReadUInt32()
    {
        FillBuffer(4);
        // Bytes 01 02 03 04 give 0x01030204: the order is bytes 0, 2, 1 and 3 from high to low.
        return (uint)_buffer[0] << 24 | (uint)_buffer[2] << 16 | (uint)_buffer[1] << 8 | _buffer[3];
    }

    public long ReadInt64()
    {
        FillBuffer(8);
        byte[] array = _buffer;
        // The low half comes from bytes 1, 0, 2 and 4, cast to uint so it is not sign-extended.
        // The high half comes from bytes 7, 3, 5 and 6, shifted up 32 bits.
        return (uint)(array[0] << 16 | array[1] << 24 | array[4] | array[2] << 8) | (long)(array[6] | array[3] << 16 | array[5] << 8 | array[7] << 24) << 32;
    }

    public ulong ReadUInt64()
    {
        FillBuffer(8);
        byte[] array = _buffer;
        // The low half comes from bytes 0, 6, 4 and 7, and the high half from bytes 2, 5, 1 and 3,
        // each listed from high to low.
        return (uint)(array[6] << 16 | array[0] << 24 | array[7] | array[4] << 8) | (ulong)(array[2] << 24 | array[1] << 8 | array[5] << 16 | array[3]) << 32;
    }

    public short ReadInt16()
    {
        FillBuffer(2);
        byte[] array = _buffer;
        // Little-endian: bytes 01 02 give 0x0201.
        return (short)((array[1] << 8) | array[0]);
    }

    public ushort ReadUInt16()
    {
        FillBuffer(2);
        byte[] array = _buffer;
        // Big-endian, unlike ReadInt16: bytes 01 02 give 0x0102.
        return (ushort)((array[0] << 8) | array[1]);
    }

    /// <summary>
    /// Returns one shared 16-byte array. Every call overwrites what the previous caller left in it.
    /// </summary>
    private byte[] GetScratchBytes()
    {
        byte[] result = _scratchBytes;
        if (result == null)
        {
            _scratchBytes = (result = new byte[16]);
        }
        return result;
    }

    public float ReadSingle()
    {
        FillBuffer(4);
        byte[] array = _buffer;
        byte[] array2 = GetScratchBytes();
        array2[2] = array[0];
        array2[0] = array[3];
        array2[3] = array[2];
        array2[1] = array[1];
        // The scratch array takes buffer bytes 3, 1, 0 and 2 in positions 0 to 3, and the
        // framework reader then decodes them as a little-endian float.
        return GetScratchReader(array2).ReadSingle();
    }

    public double ReadDouble()
    {
        FillBuffer(8);
        byte[] array = _buffer;
        byte[] array2 = GetScratchBytes();
        array2[0] = array[5];
        array2[5] = array[4];
        array2[6] = array[2];
        array2[7] = array[3];
        array2[3] = array[0];
        array2[4] = array[1];
        array2[1] = array[6];
        array2[2] = array[7];
        // Rearranges the 8 bytes into the scratch array by a fixed mapping, then decodes them as a
        // little-endian double.
        return GetScratchReader(array2).ReadDouble();
    }

    public decimal ReadDecimal()
    {
        FillBuffer(16);
        byte[] array = _buffer;
        byte[] array2 = GetScratchBytes();
        array2[6] = array[5];
        array2[12] = array[9];
        array2[1] = array[7];
        array2[3] = array[4];
        array2[11] = array[11];
        array2[9] = array[1];
        array2[7] = array[2];
        array2[4] = array[0];
        array2[13] = array[8];
        array2[10] = array[15];
        array2[15] = array[14];
        array2[2] = array[12];
        array2[8] = array[13];
        array2[5] = array[6];
        array2[0] = array[3];
        array2[14] = array[10];
        // Rearranges all 16 bytes by a fixed mapping, then decodes them through DecimalFromBytes.
        return DecimalFromBytes(array2);
    }

    /// <summary>
    /// Reuses one MemoryStream and one BinaryReader. Each call rewinds the stream, writes all of
    /// the bytes and rewinds again, so the caller reads from offset 0.
    /// </summary>
    private System.IO.BinaryReader GetScratchReader(byte[] bytes)
    {
        MemoryStream memoryStream = _scratchStream;
        System.IO.BinaryReader binaryReader = _scratchReader;
        if (memoryStream == null)
        {
            _scratchStream = (memoryStream = new MemoryStream(8));
            _scratchReader = (binaryReader = new System.IO.BinaryReader(memoryStream));
        }
        else
        {
            binaryReader.BaseStream.Position = 0L;
        }
        // Writes the whole 16-byte scratch array, which grows the stream from its starting
        // capacity of 8. The readers use only the leading 4 or 8 bytes.
        memoryStream.Write(bytes, 0, bytes.Length);
        memoryStream.Position = 0L;
        return binaryReader;
    }

    #endregion Public Methods
}
