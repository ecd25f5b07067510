/*
 * Checks license data and decrypts protected payloads. VerifyLicense lazily builds one shared
 * transform from a stored modulus and exponent 65537. It then encrypts the data with a seed and
 * compares the result to the expected bytes. UnlockPayload joins its parts into a key and decrypts
 * the payload with a seed.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;

internal static class KeyVerifier
{
	private static FallbackTransform transform;

	private static bool initialized;

	private static readonly BigNumber exponent = BigNumber.ValueOf(65537uL);

	private static readonly byte[] modulus = GetModulus();

	private static readonly object syncLock = new object();

	/// <summary>
	/// Checks the flag outside the lock and again inside it, so only the first caller builds the
	/// transform; initialized is set last, after transform is assigned.
	/// </summary>
	private static void EnsureInitialized()
	{
		if (initialized)
		{
			return;
		}
		object syncRoot = syncLock;
		Monitor.Enter(syncRoot);
		try
		{
			if (initialized)
			{
				return;
			}
			BigNumber parameters = new BigNumber(1, modulus);
			CipherSettings publicKey = new CipherSettings(false, parameters, exponent);
			transform = new FallbackTransform(true, publicKey, false);
			initialized = true;
		}
		finally
		{
			Monitor.Exit(syncRoot);
		}
	}

	private static byte[] GetModulus()
	{
		// Placeholder: the licensing public key modulus (256 bytes) goes here.
		return new byte[256];
	}

	public static bool VerifyLicense(object data, byte[] expected, ulong seed, bool throwIfEmpty)
	{
		if (expected == null)
		{
			return false;
		}
		// Null data, or a collection holding an empty item, counts as empty; throwIfEmpty chooses
		// between throwing and returning false.
		if (IsEmpty(data))
		{
			if (!throwIfEmpty)
			{
				return false;
			}
			throw new ArgumentNullException(StringTable.Get(276900217));
		}
		EnsureInitialized();
		byte[] input = BlockCipherHelper.Encrypt(data, seed, transform, null);
		return BytesEqual(expected, input);
	}

	/// <summary>
	/// Returns false at the first length or byte mismatch.
	/// </summary>
	private static bool BytesEqual(byte[] first, byte[] second)
	{
		if (first.Length != second.Length)
		{
			return false;
		}
		for (int index = 0; index < first.Length; index++)
		{
			if (first[index] != second[index])
			{
				return false;
			}
		}
		return true;
	}

	public static byte[] UnlockPayload(object[] parts, byte[] payload, ulong seed)
	{
		if (parts == null)
		{
			throw new ArgumentNullException(StringTable.Get(276900196));
		}
		if (payload == null)
		{
			throw new ArgumentNullException(StringTable.Get(276900207));
		}
		MemoryStream memoryStream = new MemoryStream();
		// Parts are appended in array order, so reordering them changes the key.
		foreach (object part in parts)
		{
			byte[] partBytes = BlockCipherHelper.ToBytes(part);
			memoryStream.Write(partBytes, 0, partBytes.Length);
		}
		byte[] keyBytes = memoryStream.ToArray();
		memoryStream.Close();
		Cipher cipher = new Cipher(keyBytes, (long)seed);
		return cipher.Decrypt(payload);
	}

	internal static bool IsEmpty(object value)
	{
		if (value == null)
		{
			return true;
		}
		// Strings never count as empty, even "". An enumerable is empty only if some item, checked
		// recursively, is empty, so an empty list is not. Example: { "a", null } is empty.
		if (!(value is string))
		{
			if (value is IEnumerable enumerable)
			{
				foreach (object item in enumerable)
				{
					if (IsEmpty(item))
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}
		return false;
	}
}
