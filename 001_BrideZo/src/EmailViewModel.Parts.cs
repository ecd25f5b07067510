// Parts the first commit lacks: the per-address step of ParseAddresses and the stored SMTP account.
public sealed partial class EmailViewModel
{
	private sealed partial class AddressCollector
	{
		/// <summary>
		/// One comma-separated piece, as typed, becomes a recipient address with no display name.
		/// </summary>
		public void AddAddress(string address)
		{
			Addresses.Add(new TextPair(string.Empty, address));
		}
	}
}

/// <summary>
/// SMTP account that MailSender uses; stored in the settings as JSON.
/// </summary>
public sealed class SmtpSettings
{
	public string SmtpServer { get; set; }
	public int Port { get; set; }
	public string UserName { get; set; }
	public string Password { get; set; }
	public string SenderName { get; set; }
	public string SenderAddress { get; set; }
	/// <summary>Seconds.</summary>
	public int Timeout { get; set; }
	public bool AlwaysBcc { get; set; }
}
