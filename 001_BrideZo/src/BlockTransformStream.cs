using System;

/// <summary>
/// Block-buffered transform over an IBlockCipher with a pluggable padding step. It holds back at
/// most one block between calls so the final call can add padding or strip it.
/// </summary>
internal sealed class BlockTransformStream : BufferedCipherStream
{
    private readonly IHashProvider padding;

    public BlockTransformStream(IBlockCipher cipher, IHashProvider padding)
    {
        inner = cipher;
        this.padding = padding;
        // The buffer is one block long. bufferPosition counts the bytes held in it, from 0 up to
        // buffer.Length.
        buffer = new byte[cipher.__ne03a5ca4eb4d36dfd9cb4ee4()];
        bufferPosition = 0;
    }

    public BlockTransformStream(IBlockCipher cipher)
        : this(cipher, new PkcsPaddingStrategy())
    { }

    public override void Configure(bool forEncryption, ChainableStream parameters)
    {
        // The direction must be recorded before the final call runs, because that call branches on
        // it. The padding and the cipher are set up after it.
        encrypting = forEncryption;
        __n433a6eac7a1c8e7eba7723dd();
        padding.__n1c5b529b68f75f48fcd2bf1c();
        inner.Configure(forEncryption, parameters);
    }

    /// <summary>
    /// Output size bound when padding is still to come. With a 16-byte block and 4 bytes buffered,
    /// length 12 gives 16, an exact multiple, so encrypting returns 32. Length 16 gives 20, which
    /// rounds up to 32.
    /// </summary>
    public override int Encrypt(int length)
    {
        int total = length + bufferPosition;
        int leftOver = total % buffer.Length;
        if (leftOver == 0)
        {
            if (encrypting)
            {
                return total + buffer.Length;
            }

            return total;
        }

        return total - leftOver + buffer.Length;
    }

    /// <summary>
    /// Size of the whole-block output the update call can emit. An exact multiple keeps one block
    /// back, so 32 yields 16. A remainder is dropped, so 20 yields 16.
    /// </summary>
    public override int Decrypt(int length)
    {
        int total = length + bufferPosition;
        int leftOver = total % buffer.Length;
        if (leftOver == 0)
        {
            return total - buffer.Length;
        }

        return total - leftOver;
    }

    public override int Encrypt(byte[] input, int inOff, int length, byte[] output, int outOff)
    {
        if (length < 0)
        {
            throw new ArgumentException(StringTable.biy(276897933));
        }

        int blockSize = inner.__ne03a5ca4eb4d36dfd9cb4ee4();
        int outLength = Decrypt(length);
        // The space check uses the update size rather than the padded size, since no padding is
        // written here.
        if (outLength > 0 && outOff + outLength > output.Length)
        {
            throw new ProcessingException(StringTable.biy(276898039));
        }

        int resultLength = 0;
        int gapLength = buffer.Length - bufferPosition;
        // Strictly greater: input that only fills the buffer exactly stays buffered rather than
        // being transformed.
        if (length > gapLength)
        {
            Array.Copy(input, inOff, buffer, bufferPosition, gapLength);
            resultLength += inner.Transform(buffer, 0, output, outOff);
            bufferPosition = 0;
            length = length - gapLength;
            inOff += gapLength;
            // Strict comparison again, so at least one full block is always left for the final
            // call.
            while (length > buffer.Length)
            {
                resultLength += inner.Transform(input, inOff, output, outOff + resultLength);
                length = length - blockSize;
                inOff += blockSize;
            }
        }

        Array.Copy(input, inOff, buffer, bufferPosition, length);
        bufferPosition += length;
        return resultLength;
    }

    public override int Encrypt(byte[] output, int outOff)
    {
        int blockSize = inner.__ne03a5ca4eb4d36dfd9cb4ee4();
        int resultLength = 0;
        if (encrypting)
        {
            // A full held-back block plus a padding block needs two blocks of output space.
            if (bufferPosition == blockSize)
            {
                if (outOff + 2 * blockSize > output.Length)
                {
                    __n433a6eac7a1c8e7eba7723dd();
                    throw new ProcessingException(StringTable.biy(276898039));
                }

                resultLength = inner.Transform(buffer, 0, output, outOff);
                bufferPosition = 0;
            }

            // Padding fills the buffer from bufferPosition up to the block end, so the last block
            // is always transformed, even when it is empty.
            padding.ComputeHash(buffer, bufferPosition);
            resultLength += inner.Transform(buffer, 0, output, outOff + resultLength);
            __n433a6eac7a1c8e7eba7723dd();
        }
        else
        {
            // Decryption needs exactly one whole block held back. Anything else cannot be
            // unpadded, so it throws.
            if (bufferPosition == blockSize)
            {
                resultLength = inner.Transform(buffer, 0, buffer, 0);
                bufferPosition = 0;
            }
            else
            {
                __n433a6eac7a1c8e7eba7723dd();
                throw new ProcessingException(StringTable.biy(276899553));
            }

            try
            {
                // The block is decrypted in place. The padding step returns the pad count, which
                // is subtracted before copying out.
                resultLength -= padding.ComputeHash(buffer);
                Array.Copy(buffer, 0, output, outOff, resultLength);
            }
            finally
            {
                __n433a6eac7a1c8e7eba7723dd();
            }
        }

        return resultLength;
    }
}
