using System;
using System.ComponentModel;
using System.Windows.Input;

/// <summary>
/// Model for view about
/// </summary>
public sealed class LicenseViewModel : INotifyPropertyChanged, IDataErrorInfo
{
	/// <summary>
	/// Indicates whether the license is valid.
	/// </summary>
	private bool isLicenseValid;

	private readonly string error;

	/// <summary>
	/// Contains versionInfo string.
	/// </summary>
	private string versionText = string.Concat(StringTable.biy(276899302), AppUtilities.DefaultFileName());

	/// <summary>
	/// Contains license string.
	/// </summary>
	private string licenseKey = App.Windows.LicenseManager.cyl.GetSetting(StringTable.biy(276899202), string.Empty, isGlobalSetting: false, updateXml: false).ToString();

	/// <summary>
	/// Contains MachineFP string.
	/// </summary>
	private string machineFingerprint = MachineIdentity.GetMachineId();

	/// <summary>
	/// Field initializers run before the constructor, so the stored license key and machine ids are
	/// read once per instance.
	/// </summary>
	private string encryptedMachineId = MachineIdentity.GetEncryptedMachineId();

	/// <summary>
	/// Indicates whether the buy button is visible.
	/// </summary>
	private bool isBuyButtonVisible = true;

	/// <summary>
	/// Initializes a new instance of the LicenseViewModel class.
	/// </summary>
	public LicenseViewModel()
	{
		// The buy button is hidden only when bgp returns 1.
		if (App.Windows.LicenseManager.cyk.bgp() == 1)
		{
			buyButtonVisible = false;
		}
		else
		{
			buyButtonVisible = true;
		}
	}

	public bool buyButtonVisible
	{
		get
		{
			return isBuyButtonVisible;
		}
		set
		{
			if (isBuyButtonVisible != value)
			{
				isBuyButtonVisible = value;
				// Notifications fire only when the value actually changes.
				RaisePropertyChanged(StringTable.biy(276899248));
			}
		}
	}

	/// <summary>
	/// IDataErrorInfo indexer. Validating sets licenseValid as a side effect: false on a bad
	/// license, true for every other column.
	/// </summary>
	public string this[string columnName]
	{
		get
		{
			string result = string.Empty;
			// The key passes only when it is non-empty and equals the encrypted machine id once
			// both are trimmed.
			if (columnName == StringTable.biy(276899202) && (string.IsNullOrEmpty(license) || license.Trim() != encryptedMachineId.Trim()))
			{
				licenseValid = false;
				return StringTable.biy(276899239);
			}
			licenseValid = true;
			return result;
		}
	}

	public string Error
	{
		get
		{
			return error;
		}
	}

	public bool licenseValid
	{
		get
		{
			return isLicenseValid;
		}
		set
		{
			if (isLicenseValid != value)
			{
				isLicenseValid = value;
				RaisePropertyChanged(StringTable.biy(276898890));
			}
		}
	}

	public string machineFP
	{
		get
		{
			return machineFingerprint;
		}
		set
		{
			if (machineFingerprint != value)
			{
				machineFingerprint = value;
				RaisePropertyChanged(StringTable.biy(276898941));
			}
		}
	}

	/// <summary>
	/// Gets or sets the version info.
	/// </summary>
	public string versionInfo
	{
		get
		{
			return versionText;
		}
		set
		{
			if (!(value == versionText))
			{
				versionText = value;
				RaisePropertyChanged(StringTable.biy(276898925));
			}
		}
	}

	/// <summary>
	/// Gets or sets the license key.
	/// </summary>
	public string license
	{
		get
		{
			return licenseKey;
		}
		set
		{
			if (licenseKey != value)
			{
				licenseKey = value;
				RaisePropertyChanged(StringTable.biy(276899202));
			}
		}
	}

	/// <summary>
	/// Gets the apply button clicked.
	/// </summary>
	public ICommand applyButtonClicked
	{
		get
		{
			// Each get builds a new command. CanExecute always returns true, so the button is
			// never disabled.
			return new Prism.Commands.DelegateCommand<object>(ApplyLicense, CanExecute);
		}
	}

	/// <summary>
	/// Gets the buy button clicked.
	/// </summary>
	public ICommand buyButtonClicked
	{
		get
		{
			return new Prism.Commands.DelegateCommand<object>(OpenPurchasePage, CanExecute);
		}
	}

	private void OpenPurchasePage(object parameter)
	{
		// A failure to open the page is ignored.
		try
		{
			System.Diagnostics.Process.Start(StringTable.biy(276898847));
		}
		catch (Exception)
		{
		}
	}

	private async void ApplyLicense(object parameter)
	{
		// On success the buy button is hidden before the dialog. On failure the key is cleared
		// only after the awaited dialog closes.
		if (LicenseManager.ActivateLicense(license))
		{
			buyButtonVisible = false;
			await MaterialDesignThemes.Wpf.DialogHost.Show(new App.Windows.MessageControl
			{
				MessageText = 
				{
					Text = StringTable.biy(276899130)
				}
			}, StringTable.biy(276899294));
			return;
		}
		await MaterialDesignThemes.Wpf.DialogHost.Show(new App.Windows.MessageControl
		{
			MessageText = 
			{
				Text = StringTable.biy(276899279)
			}
		}, StringTable.biy(276899294));
		license = string.Empty;
	}

	/// <summary>
	/// Determines whether this instance can apply.
	/// </summary>
	/// <returns>
	///   <c>true</c> if this instance can apply; otherwise, <c>false</c>.
	/// </returns>
	private bool CanExecute(object parameter)
	{
		return true;
	}

	/// <summary>
	/// Occurs when a property value changes.
	/// </summary>
	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// Raises the <see cref="E:PropertyChanged" /> event.
	/// </summary>
	protected void RaisePropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
