/*
 * Converts 32- and 64-bit integers to and from little-endian bytes, and reads little-endian floats
 * and doubles, whatever the host byte order. Each method takes BitConverter's fast path when the
 * host is little-endian, and for floating point only when a layout check also passes. Otherwise it
 * splits or assembles the value with shifts, or reads it with a BinaryReader, which always reads
 * little-endian.
 */
using System;
using System.Text;
using System.IO;

/// <summary>
/// 缺省情况下 Little Endian 将会被使用
/// </summary>
internal static class EndianConverter
{
    #region 转换为字节数组
    /// <summary>
    /// Writes the least significant byte first, whatever the host order: 0x12345678 becomes 78 56
    /// 34 12 at dest[offset..offset+3]. The caller must leave four bytes of room.
    /// </summary>
    public static void WriteInt32(int val, byte[] dest, int offset)
    {
        dest[offset] = (byte)val;
        dest[offset + 1] = (byte)(val >> 8);
        dest[offset + 2] = (byte)(val >> 16);
        dest[offset + 3] = (byte)(val >> 24);
    }

    /// <summary>
    /// Follows the same pattern over eight bytes, and each byte cast keeps only the low eight bits
    /// of its shift.
    /// </summary>
    public static void WriteInt64(long val, byte[] dest, int offset)
    {
        dest[offset] = (byte)val;
        dest[offset + 1] = (byte)(val >> 8);
        dest[offset + 2] = (byte)(val >> 16);
        dest[offset + 3] = (byte)(val >> 24);
        dest[offset + 4] = (byte)(val >> 32);
        dest[offset + 5] = (byte)(val >> 40);
        dest[offset + 6] = (byte)(val >> 48);
        dest[offset + 7] = (byte)(val >> 56);
    }

    public static byte[] GetBytesInt32(int val)
    {
        // On a little-endian host BitConverter already gives the required order; on any other host
        // the manual writer produces it.
        if (BitConverter.IsLittleEndian)
            return BitConverter.GetBytes(val);

        byte[] rv = new byte[4];
        EndianConverter.WriteInt32(val, rv, 0);
        return rv;
    }

    public static byte[] GetBytesInt64(long val)
    {
        if (BitConverter.IsLittleEndian)
            return BitConverter.GetBytes(val);

        byte[] rv = new byte[8];
        EndianConverter.WriteInt64(val, rv, 0);
        return rv;
    }
    #endregion


    #region 从字节数组获得值

    public static int ReadInt32(byte[] val, int offset)
    {
        if (BitConverter.IsLittleEndian)
            return BitConverter.ToInt32(val, offset);

        // Reassembles the value from the least significant byte up. For example, bytes 78 56 34 12
        // give 0x78 | 0x5600 | 0x340000 | 0x12000000 = 0x12345678.
        return val[offset + 0]
            | ((int)val[offset + 1] << 8)
            | ((int)val[offset + 2] << 16)
            | ((int)val[offset + 3] << 24);
    }

    public static long ReadInt64(byte[] val, int offset)
    {
        if (BitConverter.IsLittleEndian)
            return BitConverter.ToInt64(val, offset);

        // Each byte is cast to long before shifting. An int shift count of 32 or more is masked to
        // five bits, so without the cast the upper four bytes would fold onto the lower ones.
        return val[offset + 0]
            | ((long)val[offset + 1] << 8)
            | ((long)val[offset + 2] << 16)
            | ((long)val[offset + 3] << 24)
            | ((long)val[offset + 4] << 32)
            | ((long)val[offset + 5] << 40)
            | ((long)val[offset + 6] << 48)
            | ((long)val[offset + 7] << 56);
    }

    public static float ReadSingle(byte[] val, int offset)
    {
        // BitConverter is used only when both the byte order and the probed float layout match.
        // Otherwise a BinaryReader over exactly four bytes at offset decodes the value in
        // little-endian order.
        if (BitConverter.IsLittleEndian && FloatLayoutProbe.FloatLayoutOk)
            return BitConverter.ToSingle(val, offset);

        BinaryReader br = new BinaryReader(new MemoryStream(val, offset, 4, false));
        float v = br.ReadSingle();
        br.Close();
        return v;
    }

    public static double ReadDouble(byte[] val, int offset)
    {
        // Uses the same fallback as ReadSingle, gated on the double probe below.
        if (BitConverter.IsLittleEndian && RuntimeCapabilities.DoubleLayoutOk)
            return BitConverter.ToDouble(val, offset);

        BinaryReader br = new BinaryReader(new MemoryStream(val, offset, 8, false));
        double v = br.ReadDouble();
        br.Close();
        return v;
    }
    #endregion
}

/// <summary>True when BitConverter reads a little-endian IEEE double as written (1.0 = 00 .. F0 3F).</summary>
internal static class RuntimeCapabilities
{
    /// <summary>
    /// Because this is a static readonly initializer, the probe runs once when the class is first
    /// used, and ReadDouble reads the cached result on every call.
    /// </summary>
    public static readonly bool DoubleLayoutOk = BitConverter.ToDouble(new byte[] { 0, 0, 0, 0, 0, 0, 0xF0, 0x3F }, 0) == 1.0;
}
