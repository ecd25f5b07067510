/*
 * Lets callers feed a block cipher data of any length. ProcessBytes collects bytes in a one-block
 * buffer and passes each complete block to the wrapped IBlockCipher. DoFinal flushes whatever
 * remains and then resets. Init has to run before any processing, because it sets the direction
 * and initialises the wrapped cipher. The buffer and its offset are the only state kept between
 * calls, and after every ProcessBytes call fewer than one block's bytes remain buffered.
 */
using System;

internal class BufferedCipherStream : BlockTransformBase {
    internal byte[] buffer;
    internal int bufferOffset;
    internal bool forEncryption;
    internal IBlockCipher cipher;
    /// <summary>
    /// Leaves cipher and buffer unassigned, so a subclass using this constructor has to set both
    /// before any other member is called.
    /// </summary>
    protected BufferedCipherStream() {
    }

    public BufferedCipherStream(IBlockCipher blockCipher) {
        if (blockCipher == null) {
            throw new System.ArgumentNullException(StringTable.Get(276897941));
        }
        cipher = blockCipher;
        // The buffer holds exactly one block, and its length serves as the block size in the
        // checks below.
        buffer = new byte[blockCipher.GetBlockSize()];
        bufferOffset = 0;
    }

    public override string AlgorithmName {
        get {
            return cipher.AlgorithmName;
        }
    }

    public override void Init(bool forEncryption, ChainableStream parameters) {
        this.forEncryption = forEncryption;
        // Clears leftover buffered bytes and resets the wrapped cipher before it is initialised
        // again with the new direction and parameters.
        Reset();
        cipher.Init(forEncryption, parameters);
    }

    public override int GetBlockSize() {
        return cipher.GetBlockSize();
    }

    /// <summary>
    /// Counts only the whole blocks one ProcessBytes call would emit. With a 16-byte block, 5 bytes
    /// buffered and length 40: total is 45, leftover is 13, result is 32.
    /// </summary>
    public override int GetUpdateOutputSize(int length) {
        int total = length + bufferOffset;
        int leftOver = total % buffer.Length;
        return total - leftOver;
    }

    /// <summary>
    /// Bound for a final call: all pending bytes plus the new ones, because DoFinal emits the tail
    /// without padding.
    /// </summary>
    public override int GetOutputSize(int length) {
        return length + bufferOffset;
    }

    public override byte[] ProcessBytes(byte[] input, int inOff, int length) {
        if (input == null) {
            throw new System.ArgumentNullException(StringTable.Get(276897922));
        }
        if (length < 1) {
            return null;
        }
        int outLength = GetUpdateOutputSize(length);
        // The array is sized for whole blocks only. When no block completes, null is passed as
        // output and the call only buffers input.
        byte[] output = outLength > 0 ? new byte[outLength] : null;
        int written = ProcessBytes(input, inOff, length, output, 0);
        // Trims the array in case the cipher reported fewer bytes than the block count predicted.
        if (outLength > 0 && written < outLength) {
            byte[] trimmed = new byte[written];
            System.Array.Copy(output, 0, trimmed, 0, written);
            output = trimmed;
        }
        return output;
    }

    public override int ProcessBytes(byte[] input, int inOff, int length, byte[] output, int outOff) {
        if (length < 1) {
            if (length < 0) {
                throw new System.ArgumentException(StringTable.Get(276897933));
            }
            return 0;
        }
        int blockSize = GetBlockSize();
        int outLength = GetUpdateOutputSize(length);
        // Fails before any state changes if the caller's array cannot hold every block this call
        // will emit.
        if (outLength > 0 && outOff + outLength > output.Length) {
            throw new ProcessingException(StringTable.Get(276898039));
        }
        int resultLength = 0;
        // gapLength is the room left in the buffer. In the example above the gap is 11: those 11
        // bytes complete the buffered block (16 out), one full block goes straight from input (32
        // out), and the last 13 bytes are buffered.
        int gapLength = buffer.Length - bufferOffset;
        if (length > gapLength) {
            System.Array.Copy(input, inOff, buffer, bufferOffset, gapLength);
            resultLength += cipher.Transform(buffer, 0, output, outOff);
            bufferOffset = 0;
            length -= gapLength;
            inOff += gapLength;
            // The strict > keeps an exact final full block out of this loop. That block is copied
            // into the buffer below and flushed there, so the buffer never stays full.
            while (length > buffer.Length) {
                resultLength += cipher.Transform(input, inOff, output, outOff + resultLength);
                length -= blockSize;
                inOff += blockSize;
            }
        }
        System.Array.Copy(input, inOff, buffer, bufferOffset, length);
        bufferOffset += length;
        if (bufferOffset == buffer.Length) {
            resultLength += cipher.Transform(buffer, 0, output, outOff + resultLength);
            bufferOffset = 0;
        }
        return resultLength;
    }

    public override byte[] DoFinal() {
        // With nothing buffered, the method returns the shared empty array and still resets.
        byte[] output = BlockTransformBase.EmptyBytes;
        int length = GetOutputSize(0);
        if (length > 0) {
            output = new byte[length];
            int written = DoFinal(output, 0);
            if (written < output.Length) {
                byte[] trimmed = new byte[written];
                System.Array.Copy(output, 0, trimmed, 0, written);
                output = trimmed;
            }
        } else {
            Reset();
        }
        return output;
    }

    public override byte[] DoFinal(byte[] input, int inOff, int length) {
        if (input == null) {
            throw new System.ArgumentNullException(StringTable.Get(276899671));
        }
        int outLength = GetOutputSize(length);
        byte[] output = BlockTransformBase.EmptyBytes;
        if (outLength > 0) {
            output = new byte[outLength];
            // Processes the input first, then appends the flushed tail at the index where the
            // processed bytes end.
            int written = length > 0 ? ProcessBytes(input, inOff, length, output, 0) : 0;
            written += DoFinal(output, written);
            if (written < output.Length) {
                byte[] trimmed = new byte[written];
                System.Array.Copy(output, 0, trimmed, 0, written);
                output = trimmed;
            }
        } else {
            Reset();
        }
        return output;
    }

    /// <summary>
    /// Emits any buffered tail. Only a cipher reporting IsPartialBlockOkay accepts one. The tail is
    /// transformed in place in the buffer, then its first bufferOffset bytes are copied out.
    /// </summary>
    public override int DoFinal(byte[] output, int outOff) {
        try {
            if (bufferOffset != 0) {
                if (!cipher.IsPartialBlockOkay) {
                    throw new ProcessingException(StringTable.Get(276899650));
                }
                if (outOff + bufferOffset > output.Length) {
                    throw new ProcessingException(StringTable.Get(276899684));
                }
                cipher.Transform(buffer, 0, buffer, 0);
                System.Array.Copy(buffer, 0, output, outOff, bufferOffset);
            }
            // The return value is read before the finally block runs, so the caller gets the tail
            // length even though Reset then zeroes it. The reset also runs when an exception is
            // thrown.
            return bufferOffset;
        } finally {
            Reset();
        }
    }

    public override void Reset() {
        // Zeroes the buffered bytes as well as the offset, then resets the wrapped cipher.
        System.Array.Clear(buffer, 0, buffer.Length);
        bufferOffset = 0;
        cipher.Reset();
    }
}
