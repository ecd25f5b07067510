/*
 * Adapts a cipher contract that returns fresh byte arrays into overloads that write into a
 * caller's buffer. Derived classes supply Init, the size queries and the array-returning
 * ProcessBytes and DoFinal. The overloads here pass whole arrays as offset 0 and full length,
 * check that the result fits at outOffset, and copy it in. The combined DoFinal writes the
 * processed bytes first and then the final bytes directly after them.
 */
using System;

internal abstract partial class BlockTransformBase : ICipher
{
    public abstract void Init(bool enabled, ChainableStream stream);


    public abstract int GetOutputSize(int length);


    public abstract int GetUpdateOutputSize(int length);


    public abstract byte[] ProcessBytes(byte[] input, int offset, int length);


    public abstract byte[] DoFinal(byte[] input, int offset, int length);


    protected BlockTransformBase()
    {
    }


    /// <summary>
    /// Zero-length array shared by all instances and subclasses.
    /// </summary>
    protected static readonly byte[] EmptyBytes = new byte[0];


    public virtual byte[] ProcessBytes(byte[] input)
    {
        return this.ProcessBytes(input, 0, input.Length);
    }


    public virtual int ProcessBytes(byte[] input, byte[] output, int outOffset)
    {
        return this.ProcessBytes(input, 0, input.Length, output, outOffset);
    }


    public virtual int ProcessBytes(byte[] input, int offset, int length, byte[] output, int outOffset)
    {
        byte[] array = this.ProcessBytes(input, offset, length);
        // A null result counts as nothing produced, so 0 bytes are reported and output stays
        // untouched.
        if (array == null)
        {
            return 0;
        }
        // The check runs before copying, so output is never partly written. Example: outOffset 10
        // and 8 result bytes need 18 slots, so a 16-byte output throws.
        if (outOffset + array.Length > output.Length)
        {
            throw new ProcessingException(StringTable.biy(276898039));
        }
        Array.Copy(array, 0, output, outOffset, array.Length);
        return array.Length;
    }


    public virtual byte[] DoFinal(byte[] input)
    {
        return this.DoFinal(input, 0, input.Length);
    }


    /// <summary>
    /// Uses the same bounds rule for the parameterless DoFinal result and returns the count
    /// written.
    /// </summary>
    public virtual int DoFinal(byte[] output, int outOffset)
    {
        byte[] array = this.DoFinal();
        if (outOffset + array.Length > output.Length)
        {
            throw new ProcessingException(StringTable.biy(276898039));
        }
        Array.Copy(array, 0, output, outOffset, array.Length);
        return array.Length;
    }


    public virtual int DoFinal(byte[] input, byte[] output, int outOffset)
    {
        return this.DoFinal(input, 0, input.Length, output, outOffset);
    }


    public virtual int DoFinal(byte[] input, int offset, int length, byte[] output, int outOffset)
    {
        int num = this.ProcessBytes(input, offset, length, output, outOffset);
        // The final bytes go right after the ones already written, and the returned total covers
        // both.
        num += this.DoFinal(output, outOffset + num);
        return num;
    }
}
