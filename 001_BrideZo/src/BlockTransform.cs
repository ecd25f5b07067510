/*
 * Abstract base for transforms that process buffer ranges block by block and then a final block.
 * Dispose does nothing here.
 */
using System;

internal abstract class BlockTransform : IDisposable
{
	public abstract int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

	public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);

	protected BlockTransform()
	{
	}

	public virtual void Dispose()
	{
	}
}
