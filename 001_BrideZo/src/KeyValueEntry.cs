/// <summary>
/// String pair whose setters store null or any other value unchecked.
/// </summary>
internal sealed class KeyValueEntry
{
	private string key;

	private string value;

	public KeyValueEntry()
	{
	}

	public string GetKey()
	{
		return key;
	}

	public void SetKey(string newKey)
	{
		key = newKey;
	}

	public string GetValue()
	{
		return value;
	}

	public void SetValue(string newValue)
	{
		value = newValue;
	}
}
