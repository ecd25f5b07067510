/// <summary>
/// Holds one HTML string exactly as given, with no parsing or escaping.
/// </summary>
public sealed class HtmlFragment
{
	/// <summary>
	/// Contains HTMLString property.
	/// </summary>
	private string htmlString;

	/// <summary>
	/// Initializes a new instance of the HtmlFragment class.
	/// </summary>
	public HtmlFragment()
	{
	}

	public string HTMLString
	{
		get
		{
			return htmlString;
		}
		set
		{
			htmlString = value;
		}
	}
}
