/*
 * Derives key bytes by PBKDF2 with HmacState as the PRF, and copies the password and salt on
 * construction. GetBytes keys the HMAC once, then DeriveBlock fills each hashSize block by hashing
 * the salt plus a counter and XOR-ing in every later iteration. The counter starts afresh on each
 * call, so repeated calls return the same prefix.
 */
using System;
using System.Security.Cryptography;

internal sealed class Pbkdf2DeriveBytes : DeriveBytes
{
	private byte[] password;

	private byte[] salt;

	private int iterations;

	private readonly byte[] blockBuffer;

	private readonly HmacState hmac = new HmacState();

	public Pbkdf2DeriveBytes(byte[] passwordBytes, byte[] saltBytes, int iterationCount)
	{
		if (passwordBytes == null)
		{
			throw new ArgumentNullException(StringTable.biy(276900647));
		}
		if (saltBytes == null)
		{
			throw new ArgumentNullException(StringTable.biy(276900818));
		}
		if (iterationCount < 1)
		{
			throw new ArgumentException(StringTable.biy(276900829));
		}
		password = (byte[])passwordBytes.Clone();
		salt = (byte[])saltBytes.Clone();
		iterations = iterationCount;
		blockBuffer = new byte[hmac.HashSize()];
	}

	private void DeriveBlock(byte[] saltBytes, int iterationCount, byte[] counter, byte[] output, int offset)
	{
		if (saltBytes != null)
		{
			hmac.HashCore(saltBytes, 0, saltBytes.Length);
		}
		hmac.HashCore(counter, 0, counter.Length);
		hmac.HashFinal(blockBuffer, 0);
		Buffer.BlockCopy(blockBuffer, 0, output, offset, blockBuffer.Length);
		// The copy above is iteration 1. Each later iteration hashes the previous output and XORs
		// it into the block.
		for (int iteration = 1; iteration < iterationCount; iteration++)
		{
			hmac.HashCore(blockBuffer, 0, blockBuffer.Length);
			hmac.HashFinal(blockBuffer, 0);
			for (int index = 0; index < blockBuffer.Length; index++)
			{
				output[offset + index] ^= blockBuffer[index];
			}
		}
	}

	public override byte[] GetBytes(int cb)
	{
		byte[] result;
		int hashSize = hmac.HashSize();
		int offset, block, index;
		// Rounds up: with a 20-byte hash, cb = 32 gives 2 blocks of 40 bytes, which are trimmed to
		// 32 below.
		int blockCount = (cb + hashSize - 1) / hashSize;
		byte[] counter = new byte[4];
		result = new byte[blockCount * hashSize];
		offset = 0;
		hmac.Initialize(password);
		for (block = 1; block <= blockCount; block++)
		{
			index = 3;
			// Increments the 4-byte counter as a big-endian number with carry, so block 1 uses 00
			// 00 00 01.
			while (++counter[index] == 0)
			{
				index--;
			}
			DeriveBlock(salt, iterations, counter, result, offset);
			offset += hashSize;
		}
		if (cb < result.Length)
		{
			byte[] trimmed = new byte[cb];
			Buffer.BlockCopy(result, 0, trimmed, 0, cb);
			result = trimmed;
		}
		return result;
	}

	public override void Reset()
	{
		throw new NotSupportedException();
	}
}
