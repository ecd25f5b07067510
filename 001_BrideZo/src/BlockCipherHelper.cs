/*
 * Turns a value and a key into big-endian bytes, pads the data to whole input blocks, scrambles
 * the padded buffer in place with the key, then runs each block through an IRandomSource. Block
 * sizes come from that source: NextNumber is bytes read per block and GetCounter is bytes written
 * per block. The output is therefore GetCounter times the block count long, and can be larger than
 * the input.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;

internal static class BlockCipherHelper
{
    public static byte[] Encrypt(object data, ulong key, IRandomSource transform, RandomNumberGenerator random)
    {
        // The ulong key becomes 8 big-endian bytes, so the derivation and scrambling below always
        // get an 8-byte key from this overload.
        return BlockCipherHelper.Encrypt(BlockCipherHelper.ToBytes(data), BlockCipherHelper.ToBytes(key), transform, random);
    }

    public static byte[] Encrypt(byte[] data, byte[] key, IRandomSource transform, RandomNumberGenerator random)
    {
        int length = data.Length;
        // Empty input is rejected before any block size is read, so zero blocks can never be
        // produced.
        if (length == 0)
            throw new ArgumentException();
        int inputBlockSize = transform.NextNumber();
        int outputBlockSize = transform.GetCounter();
        int remainder = length % inputBlockSize;
        // Ceiling division, for example length 10 with inputBlockSize 4 gives remainder 2 and
        // blockCount 3.
        int blockCount = (length + (inputBlockSize - 1)) / inputBlockSize;
        byte[] padded;
        if (remainder == 0)
        {
            padded = new byte[length];
            Buffer.BlockCopy(data, 0, padded, 0, length);
        }
        else
        {
            int paddingLength = BlockCipherHelper.GetPaddingLength(remainder);
            // One full input block of padding is derived from the data, the key and the
            // GetPaddingLength value.
            byte[] padding = new FallbackDeriveBytes(data, key, paddingLength).GetBytes(inputBlockSize);
            // With a single block, the padding array is itself the buffer, and the data copied
            // over its start at the end leaves its trailing bytes as padding.
            if (blockCount == 1)
            {
                padded = padding;
            }
            else
            {
                padded = new byte[inputBlockSize * blockCount];
                // Padding fills only the last block; for length 10 and block 4 it lands at bytes 8
                // to 11, and the data copy then overwrites bytes 8 and 9, leaving 10 and 11 from
                // padding.
                Buffer.BlockCopy(padding, 0, padded, inputBlockSize * (blockCount - 1), inputBlockSize);
            }

            Buffer.BlockCopy(data, 0, padded, 0, data.Length);
        }

        // Only whole 4-byte groups are scrambled; a 13-byte buffer scrambles 12 bytes and leaves
        // the last one as is.
        BufferScrambler.Scramble(padded, 0, padded.Length / 4 * 4, key);
        byte[] result = new byte[transform.GetCounter() * blockCount];
        for (int block = 0; block < blockCount; ++block)
            transform.FillRandomBytes(padded, inputBlockSize * block, inputBlockSize, result, outputBlockSize * block, random);
        return result;
    }

    private static int GetPaddingLength(int remainder)
    {
        if (remainder >= 8)
            return 1;
        else
            return 200;
    }

    /// <summary>
    /// Matches run in order, so byte[] and string are handled before the general IEnumerable case
    /// that would also match them. A byte[] comes back as the same array, strings become UTF-16
    /// little-endian, enumerables are flattened recursively, and anything else throws.
    /// </summary>
    public static byte[] ToBytes(object value)
    {
        switch (value)
        {
            case sbyte signedByte:
                return new byte[1]{ (byte)signedByte };
            case byte unsignedByte:
                return new byte[1]{ unsignedByte };
            case short shortValue:
                return BlockCipherHelper.ToBytes(shortValue);
            case ushort ushortValue:
                return BlockCipherHelper.ToBytes(ushortValue);
            case int intValue:
                return BlockCipherHelper.ToBytes(intValue);
            case uint uintValue:
                return BlockCipherHelper.ToBytes(uintValue);
            case long longValue:
                return BlockCipherHelper.ToBytes(longValue);
            case ulong ulongValue:
                return BlockCipherHelper.ToBytes(ulongValue);
            case byte[] bytes:
                return bytes;
            case string text:
                return Encoding.Unicode.GetBytes(text);
            case IEnumerable items:
                MemoryStream stream = new MemoryStream();
                foreach (object item in items)
                {
                    byte[] itemBytes = BlockCipherHelper.ToBytes(item);
                    stream.Write(itemBytes, 0, itemBytes.Length);
                }

                return stream.ToArray();
            default:
                throw new ArgumentOutOfRangeException(StringTable.Get(276898480));
        }
    }

    private static byte[] ToBytes(short value)
    {
        // Signed values reuse the unsigned layout, so -2 becomes 0xFFFE and then the bytes 0xFF,
        // 0xFE.
        return BlockCipherHelper.ToBytes((ushort)value);
    }

    private static byte[] ToBytes(ushort value)
    {
        byte[] bytes = new byte[2];
        bytes[1] = (byte)value;
        bytes[0] = (byte)(value >> 8);
        return bytes;
    }

    private static byte[] ToBytes(int value)
    {
        return BlockCipherHelper.ToBytes((uint)value);
    }

    private static byte[] ToBytes(uint value)
    {
        byte[] bytes = new byte[4];
        bytes[3] = (byte)value;
        bytes[2] = (byte)(value >> 8);
        bytes[1] = (byte)(value >> 16);
        bytes[0] = (byte)(value >> 24);
        return bytes;
    }

    private static byte[] ToBytes(long value)
    {
        return BlockCipherHelper.ToBytes((ulong)value);
    }

    /// <summary>
    /// Most significant byte first, so 0x0102 ends with bytes 0x01, 0x02 at indexes 6 and 7.
    /// </summary>
    private static byte[] ToBytes(ulong value)
    {
        byte[] bytes = new byte[8];
        bytes[7] = (byte)value;
        bytes[6] = (byte)(value >> 8);
        bytes[5] = (byte)(value >> 16);
        bytes[4] = (byte)(value >> 24);
        bytes[3] = (byte)(value >> 32);
        bytes[2] = (byte)(value >> 40);
        bytes[1] = (byte)(value >> 48);
        bytes[0] = (byte)(value >> 56);
        return bytes;
    }
}
