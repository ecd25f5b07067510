/// <summary>
/// Adds a private string field and an empty constructor to ByteSource.
/// </summary>
internal sealed class ProfileEntry : ByteSource
{
	private string value;

	public ProfileEntry()
	{
	}
}
