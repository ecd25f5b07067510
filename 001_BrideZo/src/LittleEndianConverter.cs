/// <summary>
/// Static helpers that store a 32-bit unsigned value as four bytes, least significant first, and
/// read it back; for example 0x12345678 becomes 78 56 34 12 from offset onward.
/// </summary>
internal sealed class LittleEndianConverter
{
    private LittleEndianConverter()
    {
    }

    internal static void WriteUInt32(uint value, byte[] buffer, int offset)
    {
        buffer[offset] = (byte)value;
        buffer[++offset] = (byte)(value >> 8);
        buffer[++offset] = (byte)(value >> 16);
        buffer[++offset] = (byte)(value >> 24);
    }

    internal static uint ReadUInt32(byte[] buffer, int offset)
    {
        int low = buffer[offset] | (buffer[++offset] << 8);
        int lowThree = low | (buffer[++offset] << 16);
        return (uint)lowThree | ((uint)buffer[++offset] << 24);
    }
}
