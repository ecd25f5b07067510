/// <summary>
/// Stores two arrays, a name, a count, an offset and a flag byte behind plain get and set methods,
/// with no validation and no coupling between the values. Each IsFlag…Set method tests one bit of
/// the flag byte. For example, flags 6 (binary 110) passes the 2 and 4 tests but fails the 8 test.
/// </summary>
internal sealed class RecordHeader
{
	private ChunkInfo[] items;

	private byte flags;

	private string name;

	private int offset;

	private RuntimeState[] records;

	private int count;

	public RecordHeader()
	{
	}

	public ChunkInfo[] GetItems()
	{
		return items;
	}

	public void SetItems(ChunkInfo[] value)
	{
		items = value;
	}

	public RuntimeState[] GetRecords()
	{
		return records;
	}

	public void SetRecords(RuntimeState[] value)
	{
		records = value;
	}

	public string GetName()
	{
		return name;
	}

	public void SetName(string value)
	{
		name = value;
	}

	public int GetCount()
	{
		return count;
	}

	public void SetCount(int value)
	{
		count = value;
	}

	public int GetOffset()
	{
		return offset;
	}

	public void SetOffset(int value)
	{
		offset = value;
	}

	public byte GetFlags()
	{
		return flags;
	}

	public void SetFlags(byte value)
	{
		flags = value;
	}

	public bool IsFlag2Set()
	{
		return (GetFlags() & 2) != 0;
	}

	public bool IsFlag4Set()
	{
		return (GetFlags() & 4) != 0;
	}

	public bool IsFlag8Set()
	{
		return (GetFlags() & 8) != 0;
	}
}
