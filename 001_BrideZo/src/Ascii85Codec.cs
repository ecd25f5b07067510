/*
 * Decodes an Ascii85 string into bytes. Decode reads each group of five characters, subtracts 33
 * from each and sums them as base-85 digits into a 32-bit tuple. WriteBlock then writes that tuple
 * as big-endian bytes, dropping as many trailing bytes as the last group was short.
 */
using System;
using System.IO;

internal static class Ascii85Codec
{
	/// <summary>
	/// Place values 85^4 down to 85^0, one for each digit position in a group.
	/// </summary>
	private static readonly uint[] powers = new uint[5] { 52200625u, 614125u, 7225u, 85u, 1u };

	public static byte[] Decode(string encoded)
	{
		if (encoded == null)
		{
			throw new Exception();
		}
		int count;
		uint tuple;
		MemoryStream output = new MemoryStream(encoded.Length * 4 / 5);
		try
		{
			count = 0;
			tuple = 0u;
			string text = encoded;
			int num;
			for (num = 0; num < text.Length; num++)
			{
				char c = text[num];
				// A 'z' between groups stands for four zero bytes, and tuple is still zero at that
				// point.
				if (c == 'z' && count == 0)
				{
					WriteBlock(output, tuple, 0);
					continue;
				}
				if (c < '!' || c > 'u')
				{
					throw new Exception();
				}
				// Inside checked, a group whose value does not fit in 32 bits throws
				// OverflowException.
				tuple = checked(tuple + (uint)((long)(ulong)powers[count] * (c - 33)));
				count++;
				if (count == 5)
				{
					WriteBlock(output, tuple, 0);
					count = 0;
					tuple = 0u;
				}
			}
			// A single leftover character holds less than one byte and is rejected. A shorter
			// final group is padded with 84 ('u') digits and yields count minus one bytes, so
			// three characters give two bytes.
			if (count == 1)
			{
				throw new Exception();
			}
			if (count > 1)
			{
				for (int index = count; index < 5; index++)
				{
					tuple = checked(tuple + 84u * powers[index]);
				}
				WriteBlock(output, tuple, 5 - count);
			}
			return output.ToArray();
		}
		finally
		{
			output.Dispose();
		}
	}

	private static void WriteBlock(Stream stream, uint tuple, int padding)
	{
		stream.WriteByte((byte)(tuple >> 24));
		if (padding != 3)
		{
			stream.WriteByte((byte)(tuple >> 16));
			if (padding != 2)
			{
				stream.WriteByte((byte)(tuple >> 8));
				if (padding != 1)
				{
					stream.WriteByte((byte)tuple);
				}
			}
		}
	}
}
