/*
 * Byte buffer slice with a UTC last-used time set at construction.
 */
using System;

internal sealed class DataBlock
{
    public byte[] Data;
    public int Offset;
    public int Length;
    public DateTime LastUsed = DateTime.UtcNow.AddTicks(1L);
    public DataBlock()
    {
    }
}
