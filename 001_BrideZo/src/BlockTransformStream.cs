/*
 * Splits input into cipher-block-sized pieces, passes complete blocks to the cipher, and deals
 * with padding at the end. Init sets the direction and clears state. ProcessBytes transforms every
 * complete block except the latest one, which stays in buffer. DoFinal then pads and transforms
 * that tail when encrypting, or transforms and unpads the final block when decrypting. The two
 * size methods predict output lengths from the same buffered count.
 */
using System;

internal sealed class BlockTransformStream : BufferedCipherStream
{
    private readonly IHashProvider padding;

    public BlockTransformStream(IBlockCipher cipher, IHashProvider padding)
    {
        this.cipher = cipher;
        this.padding = padding;
        // The buffer is one block long. bufferOffset counts the bytes held in it, from 0 up to
        // buffer.Length.
        buffer = new byte[cipher.GetBlockSize()];
        bufferOffset = 0;
    }

    public BlockTransformStream(IBlockCipher cipher)
        : this(cipher, new PkcsPaddingStrategy())
    { }

    public override void Init(bool forEncryption, ChainableStream parameters)
    {
        this.forEncryption = forEncryption;
        Reset();
        padding.Init();
        cipher.Init(forEncryption, parameters);
    }

    /// <summary>
    /// Sizes a final call for length more bytes: buffered plus new bytes are rounded up to a whole
    /// block, and one extra block is added when encrypting an exact multiple, because padding then
    /// needs a block of its own. With 16-byte blocks and 5 bytes buffered, 27 more gives 32, so 48
    /// when encrypting and 32 when decrypting. 15 more gives 20, rounded up to 32.
    /// </summary>
    public override int GetOutputSize(int length)
    {
        int total = length + bufferOffset;
        int leftOver = total % buffer.Length;
        if (leftOver == 0)
        {
            if (forEncryption)
            {
                return total + buffer.Length;
            }

            return total;
        }

        return total - leftOver + buffer.Length;
    }

    /// <summary>
    /// Counts what ProcessBytes will emit: whole blocks of buffered plus new bytes, less one block
    /// when the total is an exact multiple, since that last block is held back for DoFinal. With
    /// 16-byte blocks, totals of 32 and 20 both give 16. A total of 0 gives -16, which the check
    /// below ignores because it only tests positive sizes.
    /// </summary>
    public override int GetUpdateOutputSize(int length)
    {
        int total = length + bufferOffset;
        int leftOver = total % buffer.Length;
        if (leftOver == 0)
        {
            return total - buffer.Length;
        }

        return total - leftOver;
    }

    public override int ProcessBytes(byte[] input, int inOff, int length, byte[] output, int outOff)
    {
        if (length < 0)
        {
            throw new ArgumentException(StringTable.biy(276897933));
        }

        int blockSize = cipher.GetBlockSize();
        int outLength = GetUpdateOutputSize(length);
        if (outLength > 0 && outOff + outLength > output.Length)
        {
            throw new ProcessingException(StringTable.biy(276898039));
        }

        int resultLength = 0;
        int gapLength = buffer.Length - bufferOffset;
        // Nothing reaches the cipher unless the input more than fills the gap; input that fills it
        // exactly stays buffered.
        if (length > gapLength)
        {
            Array.Copy(input, inOff, buffer, bufferOffset, gapLength);
            resultLength += cipher.Transform(buffer, 0, output, outOff);
            bufferOffset = 0;
            length = length - gapLength;
            inOff += gapLength;
            // Loops while more than one block remains, so between 1 and a full block is always
            // left over for the buffer; earlier blocks are transformed straight from input without
            // copying.
            while (length > buffer.Length)
            {
                resultLength += cipher.Transform(input, inOff, output, outOff + resultLength);
                length = length - blockSize;
                inOff += blockSize;
            }
        }

        // When length fits the gap this is the only step, and bufferOffset may reach buffer.Length
        // without a transform.
        Array.Copy(input, inOff, buffer, bufferOffset, length);
        bufferOffset += length;
        return resultLength;
    }

    public override int DoFinal(byte[] output, int outOff)
    {
        int blockSize = cipher.GetBlockSize();
        int resultLength = 0;
        if (forEncryption)
        {
            // A held-back full block must go out before the padding block, so room for two blocks
            // is checked and state is cleared before throwing.
            if (bufferOffset == blockSize)
            {
                if (outOff + 2 * blockSize > output.Length)
                {
                    Reset();
                    throw new ProcessingException(StringTable.biy(276898039));
                }

                resultLength = cipher.Transform(buffer, 0, output, outOff);
                bufferOffset = 0;
            }

            // Padding fills the buffer from bufferOffset up to the block end, so the last block
            // is always transformed, even when it is empty.
            padding.AddPadding(buffer, bufferOffset);
            resultLength += cipher.Transform(buffer, 0, output, outOff + resultLength);
            Reset();
        }
        else
        {
            // Decryption accepts only a complete final block; a partial tail clears state and
            // throws.
            if (bufferOffset == blockSize)
            {
                // The block is transformed in place, so its padding can be read and stripped
                // before any bytes are copied out.
                resultLength = cipher.Transform(buffer, 0, buffer, 0);
                bufferOffset = 0;
            }
            else
            {
                Reset();
                throw new ProcessingException(StringTable.biy(276899553));
            }

            try
            {
                // The count from PadCount is subtracted so only unpadded bytes are copied; the
                // finally clears state even if this step throws.
                resultLength -= padding.PadCount(buffer);
                Array.Copy(buffer, 0, output, outOff, resultLength);
            }
            finally
            {
                Reset();
            }
        }

        return resultLength;
    }
}
