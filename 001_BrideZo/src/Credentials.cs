/// <summary>
/// Holds a user name and password as plain strings; the accessors store and return them without
/// checks.
/// </summary>
public sealed class Credentials
{
	private string userName;

	private string password;

	public string GetUserName()
	{
		return userName;
	}

	public void SetUserName(string value)
	{
		userName = value;
	}

	public string GetPassword()
	{
		return password;
	}

	public void SetPassword(string value)
	{
		password = value;
	}
}
