/*
 * Backs an email-composing view whose bound properties hold the To, Cc and Bcc fields, subject and
 * message, each raising PropertyChanged only on a real change. The constructor loads a JSON list
 * of previously used addresses from a cache file into CachedEmailList and ignores any read or
 * parse failure. Running sendEmailCommand calls SendEmail. SendEmail first merges the current
 * recipient fields into that cache file, then loads SMTP settings through LicenseManager.cyl,
 * splits each recipient field on commas and awaits MailSender.SendMailAsync. isProcessing is true
 * while a send runs, and a success prompt or the exception text is shown in an InputPromptWindow.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using App.Windows;
using Newtonsoft.Json;
using Prism.Commands;

public sealed partial class EmailViewModel : INotifyPropertyChanged, IDataErrorInfo
{
	private string sendToValue = string.Empty;

	private string sendCcValue = string.Empty;

	private string sendBccValue = string.Empty;

	private string subjectValue;

	private string messageValue;

	private bool settingsValidValue;

	private bool isProcessingValue;

	private List<string> cachedEmails;

	private List<string> attachmentList;

	private readonly string error;

	/// <summary>
	/// The path is built once per instance from LicenseManager.cyo() and a string-table entry; the
	/// constructor reads from it and SaveRecentAddresses writes to it.
	/// </summary>
	private string cacheFilePath = Path.Combine(App.Windows.LicenseManager.cyo(), StringTable.biy(276919995));

	public EmailViewModel()
	{
		this.cachedEmails = new List<string>();
		// Any failure reading or parsing the cache is swallowed, leaving the empty list created
		// just above.
		try
		{
			if (File.Exists(this.cacheFilePath))
			{
				List<string> addresses = JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(this.cacheFilePath));
				this.cachedEmails = addresses;
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Plain pass-through with no change notification; SendEmail hands this list to SendMailAsync
	/// as the attachments, and the constructor does not initialise it.
	/// </summary>
	public List<string> attachments
	{
		get
		{
			return this.attachmentList;
		}
		set
		{
			this.attachmentList = value;
		}
	}

	public List<string> CachedEmailList
	{
		get
		{
			return this.cachedEmails;
		}
		set
		{
			// This is a reference comparison, so assigning a different list with the same contents
			// still raises the notification.
			if (this.cachedEmails == value)
			{
				return;
			}
			this.cachedEmails = value;
			this.RaisePropertyChanged(StringTable.biy(276919633));
		}
	}

	public bool settingsValid
	{
		get
		{
			return this.settingsValidValue;
		}
		set
		{
			// Each setter in this class returns early when the value is unchanged, so bindings
			// only receive PropertyChanged for real changes.
			if (value == this.settingsValidValue)
			{
				return;
			}
			this.settingsValidValue = value;
			this.RaisePropertyChanged(StringTable.biy(276919623));
		}
	}

	public bool isProcessing
	{
		get
		{
			return this.isProcessingValue;
		}
		set
		{
			if (value == this.isProcessingValue)
			{
				return;
			}
			this.isProcessingValue = value;
			this.RaisePropertyChanged(StringTable.biy(276919675));
		}
	}

	public string sendTo
	{
		get
		{
			return this.sendToValue;
		}
		set
		{
			if (value == this.sendToValue)
			{
				return;
			}
			this.sendToValue = value;
			this.RaisePropertyChanged(StringTable.biy(276919662));
		}
	}

	public string sendCc
	{
		get
		{
			return this.sendCcValue;
		}
		set
		{
			if (value == this.sendCcValue)
			{
				return;
			}
			this.sendCcValue = value;
			this.RaisePropertyChanged(StringTable.biy(276919579));
		}
	}

	public string sendBcc
	{
		get
		{
			return this.sendBccValue;
		}
		set
		{
			if (value == this.sendBccValue)
			{
				return;
			}
			this.sendBccValue = value;
			this.RaisePropertyChanged(StringTable.biy(276919560));
		}
	}

	public string subject
	{
		get
		{
			return this.subjectValue;
		}
		set
		{
			if (value == this.subjectValue)
			{
				return;
			}
			this.subjectValue = value;
			this.RaisePropertyChanged(StringTable.biy(276893989));
		}
	}

	public string message
	{
		get
		{
			return this.messageValue;
		}
		set
		{
			if (value == this.messageValue)
			{
				return;
			}
			this.messageValue = value;
			this.RaisePropertyChanged(StringTable.biy(276919606));
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	protected void RaisePropertyChanged(string propertyName)
	{
		if (this.PropertyChanged != null)
		{
			this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	private bool CanSend(object parameter)
	{
		return true;
	}

	public string Error
	{
		get
		{
			return this.error;
		}
	}

	/// <summary>
	/// IDataErrorInfo lookup that reports no error for any column; every lookup also sets
	/// settingsValid to true as a side effect.
	/// </summary>
	public string this[string columnName]
	{
		get
		{
			string result = string.Empty;
			this.settingsValid = true;
			return result;
		}
	}

	public ICommand sendEmailCommand
	{
		get
		{
			// A new DelegateCommand is built on each read of the property, and because CanSend
			// always returns true the command is never disabled.
			return new DelegateCommand<object>(new Action<object>(this.SendEmail), new Func<object, bool>(this.CanSend));
		}
	}

	private List<TextPair> ParseAddresses(string addresses)
	{
		EmailViewModel.AddressCollector collector = new EmailViewModel.AddressCollector();
		char[] separators = new char[1];
		separators[0] = ',';
		collector.Addresses = new List<TextPair>();
		addresses.Split(separators, StringSplitOptions.RemoveEmptyEntries).ToList<string>().ForEach(new Action<string>(collector.AddAddress));
		return collector.Addresses;
	}

	private void SaveRecentAddresses()
	{
		try
		{
			if (File.Exists(this.cacheFilePath))
			{
				string json = File.ReadAllText(this.cacheFilePath);
				List<string> addresses = JsonConvert.DeserializeObject<List<string>>(json);
				if (!string.IsNullOrEmpty(this.sendTo) && !addresses.Contains(this.sendTo))
				{
					addresses.Add(this.sendTo);
				}
				if (!string.IsNullOrEmpty(this.sendCc) && !addresses.Contains(this.sendCc))
				{
					addresses.Add(this.sendCc);
				}
				if (!string.IsNullOrEmpty(this.sendBcc) && !addresses.Contains(this.sendBcc))
				{
					addresses.Add(this.sendBcc);
				}
				json = JsonConvert.SerializeObject(addresses);
				File.WriteAllText(this.cacheFilePath, json);
			}
			else
			{
				// The list starts empty, so To needs no duplicate check, while Cc and Bcc are
				// compared against what was already added.
				List<string> newAddresses = new List<string>();
				if (!string.IsNullOrEmpty(this.sendTo))
				{
					newAddresses.Add(this.sendTo);
				}
				if (!string.IsNullOrEmpty(this.sendCc) && !newAddresses.Contains(this.sendCc))
				{
					newAddresses.Add(this.sendCc);
				}
				if (!string.IsNullOrEmpty(this.sendBcc) && !newAddresses.Contains(this.sendBcc))
				{
					newAddresses.Add(this.sendBcc);
				}
				string newJson = JsonConvert.SerializeObject(newAddresses);
				File.WriteAllText(this.cacheFilePath, newJson);
			}
		}
		catch (Exception)
		{
		}
	}

	private async void SendEmail(object parameter)
	{
		// The flag is set before any work so the view can show progress; it is cleared after
		// SendMailAsync returns or throws.
		this.isProcessing = true;
		MailSender sender = new MailSender();
		// These defaults are the fallback passed to GetSetting below: port 587, a timeout of 60,
		// AlwaysBcc off and empty credentials and server.
		SmtpSettings settings = new SmtpSettings
		{
			Password = string.Empty,
			Port = 587,
			SenderAddress = string.Empty,
			SenderName = string.Empty,
			SmtpServer = string.Empty,
			UserName = string.Empty,
			Timeout = 60,
			AlwaysBcc = false
		};
		// Recipients are cached before sending, so they are saved even if the send later fails.
		this.SaveRecentAddresses();
		string defaults = JsonConvert.SerializeObject(settings);
		// The defaults are serialized to JSON and passed as GetSetting's second argument; the
		// returned value is turned back into SmtpSettings through ToString and deserialization,
		// replacing the defaults object.
		settings = JsonConvert.DeserializeObject<SmtpSettings>(App.Windows.LicenseManager.cyl.GetSetting(StringTable.biy(276919953), defaults, true, false).ToString());
		List<TextPair> toList = this.ParseAddresses(this.sendTo);
		List<TextPair> ccList = this.ParseAddresses(this.sendCc);
		List<TextPair> bccList = this.ParseAddresses(this.sendBcc);
		// With AlwaysBcc on, a TextPair carrying the configured sender address and name is
		// appended to the Bcc list.
		if (settings.AlwaysBcc)
		{
			TextPair sender2 = new TextPair();
			sender2.Second(settings.SenderAddress);
			sender2.First(settings.SenderName);
			bccList.Add(sender2);
		}
		try
		{
			bool sent = await sender.SendMailAsync(settings, this.message, this.subject, false, toList, ccList, bccList, this.attachments);
			this.isProcessing = false;
			// A false result shows nothing; only a successful send opens the confirmation prompt.
			if (sent)
			{
				InputPromptWindow prompt = new InputPromptWindow();
				prompt.SetInputText(StringTable.biy(276919964));
				prompt.ShowMessage();
			}
		}
		catch (Exception ex)
		{
			// Exceptions raised inside the try block, including those from SendMailAsync, end up
			// here; the flag is reset and the exception message is shown.
			this.isProcessing = false;
			InputPromptWindow prompt = new InputPromptWindow();
			prompt.SetInputText(ex.Message);
			prompt.ShowMessage();
		}
	}

	private sealed partial class AddressCollector
	{
		/// <summary>
		/// Filled by AddAddress during ParseAddresses, which creates this list before splitting.
		/// </summary>
		public List<TextPair> Addresses;
	}
}
