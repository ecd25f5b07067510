/// <summary>
/// Stores an id string and an integer priority, exposed through a property and unchecked get/set
/// methods.
/// </summary>
public sealed class ItemRecord2
{
	private string id;

	private int priority;

	public string Id
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}

	public int GetPriority()
	{
		return priority;
	}

	public void SetPriority(int value)
	{
		priority = value;
	}
}
