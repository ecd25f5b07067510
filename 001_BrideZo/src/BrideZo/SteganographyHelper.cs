using System;
using System.Drawing;
using System.Text;

namespace BrideZo
{
    /// <summary>
    /// Hides a text in the lowest bit of each colour channel of a bitmap: a 32-bit length, then
    /// the UTF-8 bytes.
    /// </summary>
    public static class SteganographyHelper
    {
        public static Bitmap embedText(string text, Bitmap bmp)
        {
            var data = Encoding.UTF8.GetBytes(text);
            // Each payload byte gives 8 bits, lowest bit first; 5 text bytes need (4 + 5) * 8 = 72
            // bits.
            var bits = new bool[(4 + data.Length) * 8];
            var payload = new byte[4 + data.Length];
            // The length prefix is in this machine's byte order, and extractText reads it back
            // with BitConverter as well.
            BitConverter.GetBytes(data.Length).CopyTo(payload, 0);
            data.CopyTo(payload, 4);
            for (int i = 0; i < bits.Length; i++)
                bits[i] = (payload[i / 8] >> (i % 8) & 1) == 1;
            // Three bits per pixel (R, G, B), with alpha left as it is; 72 bits need 24 pixels.
            if (bits.Length > bmp.Width * bmp.Height * 3)
                throw new ArgumentException("The bitmap is too small for the text");

            var result = new Bitmap(bmp);
            // Pixels fill row by row. The last pixel may take fewer than three bits, and Bit
            // leaves its remaining channels unchanged.
            for (int i = 0; i < bits.Length; i += 3)
            {
                int x = i / 3 % bmp.Width, y = i / 3 / bmp.Width;
                var c = result.GetPixel(x, y);
                result.SetPixel(x, y, Color.FromArgb(c.A, Bit(c.R, bits, i), Bit(c.G, bits, i + 1), Bit(c.B, bits, i + 2)));
            }
            return result;
        }

        public static string extractText(Bitmap bmp)
        {
            Func<int, byte[]> read = count =>
            {
                var bytes = new byte[count];
                for (int i = 0; i < count * 8; i++)
                {
                    bytes[i / 8] |= (byte)(Channel(bmp, i) << (i % 8));
                }
                return bytes;
            };
            int length = BitConverter.ToInt32(read(4), 0);
            // A negative length, or one needing more bits than the bitmap holds, is taken to mean
            // no embedded text.
            if (length < 0 || (4 + length) * 8 > bmp.Width * bmp.Height * 3)
                throw new FormatException("No text is hidden in the bitmap");
            // The 4 prefix bytes are read again along with the text, then skipped.
            return Encoding.UTF8.GetString(read(4 + length), 4, length);
        }

        private static int Bit(byte value, bool[] bits, int index)
        {
            // Channels past the end of the payload keep their original value.
            return index < bits.Length ? (value & 0xFE) | (bits[index] ? 1 : 0) : value;
        }

        private static int Channel(Bitmap bmp, int index)
        {
            var c = bmp.GetPixel(index / 3 % bmp.Width, index / 3 / bmp.Width);
            return (index % 3 == 0 ? c.R : index % 3 == 1 ? c.G : c.B) & 1;
        }
    }
}
