/*
 * Overwrites values and array ranges with zero. The scalar overloads copy a volatile field that
 * this class never assigns, so its value is zero, into the target. They then store the target into
 * a second volatile field, which gives the write an observable use the JIT cannot drop as dead.
 */
using System;

internal static class MemoryWiper
{
    private static volatile int shadowInt;
    private static volatile int shadowInt2;

    public static void Zero(ref byte target)
    {
        target = (byte)shadowInt;
        shadowInt2 = target;
    }

    public static void Zero(ref int target)
    {
        target = shadowInt;
        shadowInt2 = target;
    }

    public static void Zero(ref long target)
    {
        target = shadowInt;
        shadowInt2 = (int)target;
    }

    public static void Zero(ref char target)
    {
        target = (char)shadowInt;
        shadowInt2 = target;
    }


    public static void ZeroRange(Array array, int index, int count)
    {
        Array.Clear(array, index, count);
    }

    public static void ZeroAll(Array array)
    {
        // Clears GetLength(0) elements from index 0, which covers the whole of a one-dimensional
        // array.
        MemoryWiper.ZeroRange(array, 0, array.GetLength(0));
    }
}
