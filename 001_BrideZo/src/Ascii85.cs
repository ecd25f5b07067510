/*
 * Decodes an Ascii85 string into bytes. Decode adds up each group of five base-85 digits into a
 * 32-bit value that WritePartialInt writes out big-endian, then pads a short final group and cuts
 * it down to the bytes it actually encodes.
 */
using System;
using System.IO;
using System.Linq;

static class Ascii85 {
    /// <summary>
    /// Powers of 85, from 85^4 down to 1, indexed by a digit's position within its five-character
    /// group.
    /// </summary>
    private static readonly uint[] fourTo85DecodeArray = {52200625, 614125, 7225, 85, 1};
    public static byte[] Decode(string cInputStr) {
        if (cInputStr == null) {
            throw new Exception();
        }
        using (MemoryStream outputStream = new MemoryStream(cInputStr.Length * 4 / 5)) {
            int index = 0;
            uint i32 = 0;
            foreach (char c in cInputStr) {
                // 'z' counts only at the start of a group, where i32 is still zero, so it writes
                // four zero bytes.
                if (c == 'z' && index == 0) {
                    WritePartialInt(outputStream, i32, 0);
                } else {
                    if (c < '!' || c > 'u') {
                        throw new Exception();
                    }
                    // Any character outside '!'..'u' has already thrown, so whitespace and
                    // delimiters are rejected. A group whose total does not fit in a uint throws
                    // OverflowException here.
                    i32 = checked(i32 + (uint)(fourTo85DecodeArray[index] * (c - '!')));
                    index++;
                    if (index == 5) {
                        WritePartialInt(outputStream, i32, 0);
                        index = 0;
                        i32 = 0;
                    }
                }
            }
            if (index == 1) {
                throw new Exception();
            }
            // Missing digits are padded with the highest digit, 84, and only index-1 bytes are
            // kept. For example, three characters are padded with two digits and yield two bytes.
            if (index > 1) {
                for (int k = index; k < 5; k++) {
                    i32 = checked(i32 + (84 * fourTo85DecodeArray[k]));
                }
                WritePartialInt(outputStream, i32, 5 - index);
            }
            return outputStream.ToArray();
        }
    }
    private static void WritePartialInt(Stream cStream, uint cValue, int cBytesToIgnore) {
        cStream.WriteByte((byte)(cValue >> 24));
        if (cBytesToIgnore == 3) {
            return;
        }
        cStream.WriteByte((byte)(cValue >> 16));
        if (cBytesToIgnore == 2) {
            return;
        }
        cStream.WriteByte((byte)(cValue >> 8));
        if (cBytesToIgnore == 1) {
            return;
        }
        cStream.WriteByte((byte)cValue);
    }
}
