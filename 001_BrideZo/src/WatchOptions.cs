/// <summary>
/// Holds the settings of one watch entry: an Id property, plus a folder path, a filter and three
/// flags behind get and set methods. Nothing validates the values or links them, so setting one
/// never changes another. Callers decide what the enabled, active and include-subfolders flags
/// mean.
/// </summary>
public sealed class WatchOptions
{
	private bool isEnabled;

	/// <summary>
	/// Contains identity.
	/// </summary>
	private string id;

	private string folderPath;

	private bool includeSubfolders;

	private string filter;

	private bool isActive;

	/// <summary>
	/// Initializes a new instance of the WatchOptions class.
	/// </summary>
	public WatchOptions()
	{
	}

	public bool IsEnabled()
	{
		return isEnabled;
	}

	public void SetIsEnabled(bool value)
	{
		isEnabled = value;
	}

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

	public string GetFolderPath()
	{
		return folderPath;
	}

	public void SetFolderPath(string value)
	{
		folderPath = value;
	}

	public bool GetIncludeSubfolders()
	{
		return includeSubfolders;
	}

	public void SetIncludeSubfolders(bool value)
	{
		includeSubfolders = value;
	}

	public string GetFilter()
	{
		return filter;
	}

	public void SetFilter(string value)
	{
		filter = value;
	}

	public bool GetIsActive()
	{
		return isActive;
	}

	public void SetIsActive(bool value)
	{
		isActive = value;
	}
}
