using System;

internal abstract partial class BlockTransformBase : ICipher
{
    /// <summary>
    /// Subclasses supply the core transforms. The virtual overloads below adapt them to whole
    /// arrays and caller-supplied output buffers.
    /// </summary>
    public abstract void Configure(bool enabled, ChainableStream stream);


    public abstract int Encrypt(int length);


    public abstract int Decrypt(int length);


    public abstract byte[] Encrypt(byte[] input, int offset, int length);


    public abstract byte[] Decrypt(byte[] input, int offset, int length);


    protected BlockTransformBase()
    {
    }


    /// <summary>
    /// Shared zero-length array that subclasses can return instead of allocating.
    /// </summary>
    protected static readonly byte[] EmptyBytes = new byte[0];


    public virtual byte[] Encrypt(byte[] input)
    {
        return this.Encrypt(input, 0, input.Length);
    }


    public virtual int Encrypt(byte[] input, byte[] output, int outOffset)
    {
        return this.Encrypt(input, 0, input.Length, output, outOffset);
    }


    /// <summary>
    /// A null result writes nothing and returns 0. Otherwise the result must fit at outOffset, or
    /// ProcessingException is thrown before any byte is copied; for example, 16 bytes at offset 8
    /// need output.Length of at least 24.
    /// </summary>
    public virtual int Encrypt(byte[] input, int offset, int length, byte[] output, int outOffset)
    {
        byte[] array = this.Encrypt(input, offset, length);
        if (array == null)
        {
            return 0;
        }
        if (outOffset + array.Length > output.Length)
        {
            throw new ProcessingException(StringTable.biy(276898039));
        }
        Array.Copy(array, 0, output, outOffset, array.Length);
        return array.Length;
    }


    public virtual byte[] Decrypt(byte[] input)
    {
        return this.Decrypt(input, 0, input.Length);
    }


    /// <summary>
    /// Uses the same bounds rule for the parameterless Encrypt result and returns the count
    /// written.
    /// </summary>
    public virtual int Encrypt(byte[] output, int outOffset)
    {
        byte[] array = this.Encrypt();
        if (outOffset + array.Length > output.Length)
        {
            throw new ProcessingException(StringTable.biy(276898039));
        }
        Array.Copy(array, 0, output, outOffset, array.Length);
        return array.Length;
    }


    public virtual int Decrypt(byte[] input, byte[] output, int outOffset)
    {
        return this.Decrypt(input, 0, input.Length, output, outOffset);
    }


    public virtual int Decrypt(byte[] input, int offset, int length, byte[] output, int outOffset)
    {
        int num = this.Encrypt(input, offset, length, output, outOffset);
        num += this.Encrypt(output, outOffset + num);
        return num;
    }
}
