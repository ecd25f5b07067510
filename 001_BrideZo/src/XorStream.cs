/*
 * Wraps another stream and XORs each byte with the low byte of key ^ position, so the mask depends
 * only on where the byte sits. The same step encodes on Write and decodes on Read. Length, seeking
 * and flushing pass straight to the base stream.
 */
using System;
using System.IO;

internal sealed class XorStream : StreamBase
{
	private readonly int key;

	private readonly Stream baseStream;

	public XorStream(Stream stream, int seed)
	{
		baseStream = stream;
		// Mixes the caller's seed with a fixed constant, so data written with one seed reads back
		// only with the same seed.
		key = seed ^ -559030707;
	}

	public Stream GetBaseStream()
	{
		return baseStream;
	}

	public override bool CanRead()
	{
		return GetBaseStream().CanRead;
	}

	public override bool CanSeek()
	{
		return GetBaseStream().CanSeek;
	}

	public override bool CanWrite()
	{
		return GetBaseStream().CanWrite;
	}

	public override void Flush()
	{
		GetBaseStream().Flush();
	}

	public override long Length()
	{
		return GetBaseStream().Length;
	}

	public override long Position()
	{
		return GetBaseStream().Position;
	}

	public override void SetPosition(long position)
	{
		GetBaseStream().Position = position;
	}

	private byte Transform(byte value, uint position)
	{
		// Only the low byte of the mask is used, so positions 256 apart share a mask. For example,
		// a key whose low byte is 0x10 masks the byte at position 3 with 0x13.
		byte mask = (byte)(key ^ (int)position);
		return (byte)(value ^ mask);
	}

	public override void Write(byte[] buffer, int offset, int count)
	{
		// Position is read before each write and read, so the base stream must support Position.
		// Positions past 4 GiB wrap in the uint.
		uint position = (uint)Position();
		byte[] encoded = new byte[count];
		for (uint index = 0u; index < count; index++)
		{
			encoded[(int)index] = Transform(buffer[index + offset], position + index);
		}
		GetBaseStream().Write(encoded, 0, count);
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		uint position = (uint)Position();
		int bytesRead = GetBaseStream().Read(buffer, offset, count);
		int end = offset + bytesRead;
		for (int index = offset; index < end; index++)
		{
			buffer[index] = Transform(buffer[index], position++);
		}
		return bytesRead;
	}

	public override long Seek(long offset, int origin)
	{
		SeekOrigin seekOrigin;
		switch (origin)
		{
		case (int)SeekOrigin.Begin:
			seekOrigin = SeekOrigin.Begin;
			break;
		case (int)SeekOrigin.Current:
			seekOrigin = SeekOrigin.Current;
			break;
		case (int)SeekOrigin.End:
			seekOrigin = SeekOrigin.End;
			break;
		default:
			throw new ArgumentException();
		}
		return GetBaseStream().Seek(offset, seekOrigin);
	}

	public override void SetLength(long length)
	{
		GetBaseStream().SetLength(length);
	}
}
