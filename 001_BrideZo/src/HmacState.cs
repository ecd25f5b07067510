/*
 * Computes HMAC on top of Sha1Hasher. Initialize builds the key pads and saves hasher snapshots
 * primed with each pad, and it must run before HashCore feeds message data. HashFinal finishes the
 * outer hash, then restores the inner snapshot so the same key can hash the next message.
 */
using System;

internal sealed class HmacState
{
	private readonly int hashSize;

	private readonly int blockSize;

	private Sha1Hasher innerState;

	private Sha1Hasher outerState;

	private readonly byte[] innerPad;

	private readonly byte[] outerPad;

	private readonly Sha1Hasher hasher = new Sha1Hasher();

	public HmacState()
	{
		hashSize = hasher.GetHashSize();
		blockSize = hasher.GetBlockSize();
		innerPad = new byte[blockSize];
		// The extra hashSize bytes of outerPad hold the inner digest between the two hash passes.
		outerPad = new byte[blockSize + hashSize];
	}

	public void Initialize(byte[] key)
	{
		hasher.Reset();
		int length = key.Length;
		// A key longer than one block is first hashed down to hashSize bytes, then zero-padded
		// like a short key.
		if (length > blockSize)
		{
			hasher.AddBytes(key, 0, length);
			hasher.ComputeHash(innerPad, 0);
			length = hashSize;
		}
		else
		{
			Array.Copy(key, 0, innerPad, 0, length);
		}
		Array.Clear(innerPad, length, blockSize - length);
		Array.Copy(innerPad, 0, outerPad, 0, blockSize);
		// 54 and 92 are the HMAC ipad and opad bytes, 0x36 and 0x5C.
		XorPad(innerPad, blockSize, 54);
		XorPad(outerPad, blockSize, 92);
		outerState = hasher.Clone();
		outerState.AddBytes(outerPad, 0, blockSize);
		hasher.AddBytes(innerPad, 0, innerPad.Length);
		innerState = hasher.Clone();
	}

	public int HashSize()
	{
		return hashSize;
	}

	public void HashCore(byte[] data, int offset, int count)
	{
		hasher.AddBytes(data, offset, count);
	}

	public int HashFinal(byte[] output, int offset)
	{
		hasher.ComputeHash(outerPad, blockSize);
		hasher.Assign(outerState);
		hasher.AddBytes(outerPad, blockSize, hasher.GetHashSize());
		int written = hasher.ComputeHash(output, offset);
		Array.Clear(outerPad, blockSize, hashSize);
		hasher.Assign(innerState);
		return written;
	}

	private static void XorPad(byte[] pad, int length, byte value)
	{
		for (int index = 0; index < length; index++)
		{
			pad[index] ^= value;
		}
	}
}
