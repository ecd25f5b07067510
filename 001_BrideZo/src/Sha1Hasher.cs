/*
 * Computes a SHA-1 digest incrementally. Bytes collect in a 4-byte buffer, each full buffer
 * becomes a big-endian entry in words, and every 16 words trigger ProcessBlock, which expands them
 * to 80 and folds them into h1 to h5. ComputeHash pads with 0x80, zero bytes and the 64-bit bit
 * length, writes the 20-byte digest big-endian into the caller's array, and resets, so one
 * instance can hash several messages in turn. CopyFrom, Clone and Assign copy the full
 * intermediate state, so a hash can be forked midway.
 */
using System;

internal sealed class Sha1Hasher
{
    public Sha1Hasher() {
        this.wordBuffer = new byte[4];
        this.Reset();
    }

    public Sha1Hasher(Sha1Hasher other) {
        this.CopyFrom(other);
    }

    /// <summary>
    /// On the fourth buffered byte the word is passed to AddWord and the buffer restarts at 0.
    /// byteCount counts bytes and is turned into bits in Finish.
    /// </summary>
    public void AddByte(byte value) {
        this.wordBuffer[this.wordBufferOffset++] = value;
        if (this.wordBufferOffset == this.wordBuffer.Length) {
            this.AddWord(this.wordBuffer, 0);
            this.wordBufferOffset = 0;
        }

        this.byteCount += 1L;
    }

    public void AddBytes(byte[] input, int offset, int length) {
        // A negative length is treated as 0, so nothing is read.
        length = Math.Max(0, length);
        var index = 0;
        // First tops up a partly filled wordBuffer. For example, with 3 bytes buffered and length
        // 10, one byte completes the word and index becomes 1.
        if (this.wordBufferOffset != 0) {
            while (index < length) {
                this.wordBuffer[this.wordBufferOffset++] = input[offset + index++];
                if (this.wordBufferOffset != 4) {
                    continue;
                }

                this.AddWord(this.wordBuffer, 0);
                this.wordBufferOffset = 0;
                break;
            }
        }

        // Rounds the remaining count down to a multiple of 4. Continuing the example, (9 & -4) + 1
        // = 9, so two whole words are read straight from input and the last byte is buffered.
        var limit = (length - index & -4) + index;
        while (index < limit) {
            this.AddWord(input, offset + index);
            index += 4;
        }

        while (index < length) {
            this.wordBuffer[this.wordBufferOffset++] = input[offset + index++];
        }

        // byteCount grows by the clamped length, which equals the number of bytes consumed.
        this.byteCount += length;
    }

    public void Finish() {
        // bitLength is captured before padding, because the padding AddByte calls also raise
        // byteCount. With 3 bytes hashed it is 24: 0x80 completes the word, no zero bytes follow,
        // and 24 lands in words 14 and 15.
        var bitLength = this.byteCount << 3;
        this.AddByte(128);
        // Zero bytes only finish the current word. Zero words are not needed, because words is
        // cleared after each block.
        while (this.wordBufferOffset != 0) {
            this.AddByte(0);
        }

        this.SetLength(bitLength);
        this.ProcessBlock();
    }

    public int GetBlockSize() {
        return 64;
    }

    private void CopyFrom(Sha1Hasher other) {
        this.wordBuffer = new byte[other.wordBuffer.Length];
        Buffer.BlockCopy(other.wordBuffer, 0, this.wordBuffer, 0, other.wordBuffer.Length);
        this.wordBufferOffset = other.wordBufferOffset;
        this.byteCount = other.byteCount;
        this.h1 = other.h1;
        this.h2 = other.h2;
        this.h3 = other.h3;
        this.h4 = other.h4;
        this.h5 = other.h5;
        Array.Copy(other.words, 0, this.words, 0, other.words.Length);
        this.wordOffset = other.wordOffset;
    }

    public int GetHashSize() {
        return 20;
    }

    public void AddWord(byte[] input, int offset) {
        this.words[this.wordOffset++] = Sha1Hasher.ReadUInt32BigEndian(input, offset);
        if (this.wordOffset == 16) {
            this.ProcessBlock();
        }
    }

    public void SetLength(long bitLength) {
        // The length needs words 14 and 15 free. With 15 words used, the block is processed first
        // and the length goes into a fresh, zeroed block.
        if (this.wordOffset > 14) {
            this.ProcessBlock();
        }

        this.words[14] = (uint)(bitLength >> 32);
        this.words[15] = (uint)bitLength;
    }

    /// <summary>
    /// Finalizes, writes h1 to h5 as 20 big-endian bytes starting at offset, resets the hasher, and
    /// returns 20. output needs 20 bytes of room from offset.
    /// </summary>
    public int ComputeHash(byte[] output, int offset) {
        this.Finish();
        Sha1Hasher.WriteUInt32BigEndian(this.h1, output, offset);
        Sha1Hasher.WriteUInt32BigEndian(this.h2, output, offset + 4);
        Sha1Hasher.WriteUInt32BigEndian(this.h3, output, offset + 8);
        Sha1Hasher.WriteUInt32BigEndian(this.h4, output, offset + 12);
        Sha1Hasher.WriteUInt32BigEndian(this.h5, output, offset + 16);
        this.Reset();
        return 20;
    }

    public void Reset() {
        this.byteCount = 0L;
        this.wordBufferOffset = 0;
        Array.Clear(this.wordBuffer, 0, this.wordBuffer.Length);
        // These are the standard SHA-1 initial values for the five state words.
        this.h1 = 1732584193U;
        this.h2 = 4023233417U;
        this.h3 = 2562383102U;
        this.h4 = 271733878U;
        this.h5 = 3285377520U;
        this.wordOffset = 0;
        Array.Clear(this.words, 0, this.words.Length);
    }

    private static uint Choose(uint x, uint y, uint z) {
        return x & y | (~x & z);
    }

    private static uint Parity(uint x, uint y, uint z) {
        return x ^ y ^ z;
    }

    private static uint Majority(uint x, uint y, uint z) {
        return (x & y) | (x & z) | (y & z);
    }

    private void ProcessBlock() {
        uint va = this.h1;
        uint vb = this.h2;
        uint vc = this.h3;
        uint vd = this.h4;
        uint ve = this.h5;
        var index = 0;
        // Words 16 to 79 are the message schedule; each is the XOR of four earlier words rotated
        // left by 1.
        for (var i = 16; i < 80; i++) {
            var temp = this.words[i - 3] ^ this.words[i - 8] ^ this.words[i - 14] ^ this.words[i - 16];
            this.words[i] = temp << 1 | temp >> 31;
        }

        // Each pass does five steps while the roles of va to ve rotate, so four passes give the 20
        // steps of one stage. The four stages use Choose, Parity, Majority and Parity, each with
        // its own constant.
        for (var round = 0; round < 4; round++) {
            ve += (va << 5 | va >> 27) + Sha1Hasher.Choose(vb, vc, vd) + this.words[index++] + 1518500249U;
            vb = (vb << 30 | vb >> 2);
            vd += (ve << 5 | ve >> 27) + Sha1Hasher.Choose(va, vb, vc) + this.words[index++] + 1518500249U;
            va = (va << 30 | va >> 2);
            vc += (vd << 5 | vd >> 27) + Sha1Hasher.Choose(ve, va, vb) + this.words[index++] + 1518500249U;
            ve = (ve << 30 | ve >> 2);
            vb += (vc << 5 | vc >> 27) + Sha1Hasher.Choose(vd, ve, va) + this.words[index++] + 1518500249U;
            vd = (vd << 30 | vd >> 2);
            va += (vb << 5 | vb >> 27) + Sha1Hasher.Choose(vc, vd, ve) + this.words[index++] + 1518500249U;
            vc = (vc << 30 | vc >> 2);
        }

        for (var round = 0; round < 4; round++) {
            ve += (va << 5 | va >> 27) + Sha1Hasher.Parity(vb, vc, vd) + this.words[index++] + 1859775393U;
            vb = (vb << 30 | vb >> 2);
            vd += (ve << 5 | ve >> 27) + Sha1Hasher.Parity(va, vb, vc) + this.words[index++] + 1859775393U;
            va = (va << 30 | va >> 2);
            vc += (vd << 5 | vd >> 27) + Sha1Hasher.Parity(ve, va, vb) + this.words[index++] + 1859775393U;
            ve = (ve << 30 | ve >> 2);
            vb += (vc << 5 | vc >> 27) + Sha1Hasher.Parity(vd, ve, va) + this.words[index++] + 1859775393U;
            vd = (vd << 30 | vd >> 2);
            va += (vb << 5 | vb >> 27) + Sha1Hasher.Parity(vc, vd, ve) + this.words[index++] + 1859775393U;
            vc = (vc << 30 | vc >> 2);
        }

        for (var round = 0; round < 4; round++) {
            ve += (va << 5 | va >> 27) + Sha1Hasher.Majority(vb, vc, vd) + this.words[index++] + 2400959708U;
            vb = (vb << 30 | vb >> 2);
            vd += (ve << 5 | ve >> 27) + Sha1Hasher.Majority(va, vb, vc) + this.words[index++] + 2400959708U;
            va = (va << 30 | va >> 2);
            vc += (vd << 5 | vd >> 27) + Sha1Hasher.Majority(ve, va, vb) + this.words[index++] + 2400959708U;
            ve = (ve << 30 | ve >> 2);
            vb += (vc << 5 | vc >> 27) + Sha1Hasher.Majority(vd, ve, va) + this.words[index++] + 2400959708U;
            vd = (vd << 30 | vd >> 2);
            va += (vb << 5 | vb >> 27) + Sha1Hasher.Majority(vc, vd, ve) + this.words[index++] + 2400959708U;
            vc = (vc << 30 | vc >> 2);
        }

        for (var round = 0; round < 4; round++) {
            ve += (va << 5 | va >> 27) + Sha1Hasher.Parity(vb, vc, vd) + this.words[index++] + 3395469782U;
            vb = (vb << 30 | vb >> 2);
            vd += (ve << 5 | ve >> 27) + Sha1Hasher.Parity(va, vb, vc) + this.words[index++] + 3395469782U;
            va = (va << 30 | va >> 2);
            vc += (vd << 5 | vd >> 27) + Sha1Hasher.Parity(ve, va, vb) + this.words[index++] + 3395469782U;
            ve = (ve << 30 | ve >> 2);
            vb += (vc << 5 | vc >> 27) + Sha1Hasher.Parity(vd, ve, va) + this.words[index++] + 3395469782U;
            vd = (vd << 30 | vd >> 2);
            va += (vb << 5 | vb >> 27) + Sha1Hasher.Parity(vc, vd, ve) + this.words[index++] + 3395469782U;
            vc = (vc << 30 | vc >> 2);
        }

        // Adds the block result into the running state. Only words 0 to 15 are cleared, since
        // words 16 to 79 are recomputed for every block.
        this.h1 += va;
        this.h2 += vb;
        this.h3 += vc;
        this.h4 += vd;
        this.h5 += ve;
        this.wordOffset = 0;
        Array.Clear(this.words, 0, 16);
    }

    private static void WriteUInt32BigEndian(uint value, byte[] output, int offset) {
        output[offset] = (byte)(value >> 24);
        output[offset + 1] = (byte)(value >> 16);
        output[offset + 2] = (byte)(value >> 8);
        output[offset + 3] = (byte)value;
    }

    private static uint ReadUInt32BigEndian(byte[] input, int offset) {
        // Reads four bytes as one word, with the first byte most significant.
        return (uint)(input[offset] << 24 | (input[offset + 1] << 16) | (input[offset + 2] << 8) | input[offset + 3]);
    }

    public Sha1Hasher Clone() {
        return new Sha1Hasher(this);
    }

    /// <summary>
    /// Replaces this instance's entire state with other's. wordBuffer is reallocated, while words
    /// is copied in place.
    /// </summary>
    public void Assign(Sha1Hasher other) {
        this.CopyFrom(other);
    }

    private byte[] wordBuffer;

    private int wordBufferOffset;

    private long byteCount;

    private uint h1;

    private uint h2;

    private uint h3;

    private uint h4;

    private uint h5;

    /// <summary>
    /// Holds the 16 input words of the current block followed by the 64 schedule words.
    /// </summary>
    private readonly uint[] words = new uint[80];

    private int wordOffset;
}
