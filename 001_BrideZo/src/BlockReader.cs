/*
 * Unpacks one block produced by a FallbackTransform that must not be encrypting. The transform
 * fills a buffer sized to its block size, and ReadBlock checks the leading marker and padding
 * before it copies out the bytes that follow them. NextNumber and the reduced counter are read
 * once in the constructor and then returned unchanged. Dispose releases the transform and clears
 * the field.
 */
using System;
using System.Security.Cryptography;

internal sealed class BlockReader : IRandomSource, IDisposable
{
    private FallbackTransform transform;
    private byte[] buffer;
    private readonly int number;
    private readonly int counter;

    public BlockReader(FallbackTransform source)
    {
        if (source == null)
        {
            throw new ArgumentNullException();
        }
        if (source.IsEncrypting())
        {
            throw new NotSupportedException();
        }
        this.transform = source;
        this.buffer = new byte[source.GetCounter()];
        this.number = this.ReadNumber();
        this.counter = this.ReadCounter();
    }

    private int ReadNumber()
    {
        return this.transform.NextNumber();
    }

    private int ReadCounter()
    {
        // The counter reported to callers is the block size minus 10, because ReadBlock needs a
        // prefix of at least 10 bytes before the data.
        return this.transform.GetCounter() - 10;
    }

    public int NextNumber()
    {
        return this.number;
    }

    public int GetCounter()
    {
        return this.counter;
    }

    public int FillRandomBytes(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        return this.ReadBlock(input, inputOffset, inputCount, output, outputOffset, random);
    }

    private int ReadBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        int blockSize = this.transform.GetCounter();
        // The same buffer is reused on every call, so each result has to be copied out before the
        // next call, as Buffer.BlockCopy does below.
        byte[] array = this.buffer;
        this.transform.FillRandomBytes(input, inputOffset, inputCount, array, 0, random);
        byte marker = array[0];
        bool invalid = marker != 2;
        int start = BlockReader.FindZero(marker, array, 0, blockSize);
        start++;
        // The block must start with byte 2, and its first zero after index 0 must be at index 9 or
        // later. For example, with a 128-byte block whose first zero is at index 20, start becomes
        // 21 and 107 bytes are copied. If there is no zero, FindZero returns -1, start becomes 0
        // and the block is rejected.
        if (invalid | start < 10)
        {
            throw new InvalidOperationException(StringTable.biy(276900658));
        }
        int length = blockSize - start;
        Buffer.BlockCopy(array, start, output, outputOffset, length);
        return length;
    }

    private static int FindZero(byte marker, byte[] data, int offset, int count)
    {
        // The scan starts one byte past offset, so the leading marker byte is never matched.
        int first = offset + 1;
        int end = offset + count;
        for (int i = first; i <= end - 1; i++)
        {
            if (data[i] == 0)
            {
                return i;
            }
        }
        return -1;
    }

    public void Dispose()
    {
        if (this.transform != null)
        {
            this.transform.Dispose();
            this.transform = null;
        }
    }
}
