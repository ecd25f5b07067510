/*
 * Adapts an ICryptoTransform to the BlockTransform base by passing each call and property through
 * unchanged. Dispose disposes the wrapped transform, so the adapter owns it and the transform must
 * not be used after the adapter is disposed.
 */
using System.Security.Cryptography;

internal sealed class TransformAdapter : BlockTransform
{
    private ICryptoTransform transform;

    public TransformAdapter(ICryptoTransform transform)
    {
        this.transform = transform;
    }

    public override void Dispose()
    {
        this.transform.Dispose();
    }

    public bool CanReuseTransform()
    {
        return this.transform.CanReuseTransform;
    }

    public int InputBlockSize()
    {
        return this.transform.InputBlockSize;
    }

    public override int TransformBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset)
    {
        return this.transform.TransformBlock(input, inputOffset, inputCount, output, outputOffset);
    }

    public override byte[] TransformFinalBlock(byte[] input, int inputOffset, int inputCount)
    {
        return this.transform.TransformFinalBlock(input, inputOffset, inputCount);
    }
}
