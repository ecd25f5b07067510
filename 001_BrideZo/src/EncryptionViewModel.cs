/*
 * Holds a selected file path and an owner password for a view, validates both through
 * IDataErrorInfo and exposes the combined result as areFieldsValid. The browse and select commands
 * update selectedFile. After a license check through LicenseManager, the unlock command runs a
 * ProcessContext holding a PdfProcessor on a background task. IsProcessing is set around that work
 * and cleared once the completion dialog is dismissed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using App.Windows;
using MaterialDesignThemes.Wpf;
using Prism.Commands;

internal sealed partial class EncryptionViewModel : INotifyPropertyChanged, IDataErrorInfo
{
	private string selectedFilePath;

	private string ownerPasswordValue;

	private bool isProcessingValue;

	private bool fieldsValid;

	private readonly string error;

	public EncryptionViewModel()
	{
	}

	public bool IsProcessing
	{
		get
		{
			return this.isProcessingValue;
		}
		set
		{
			if (this.isProcessingValue == value)
			{
				return;
			}
			this.isProcessingValue = value;
			this.RaisePropertyChanged(StringTable.biy(276902428));
		}
	}

	public bool areFieldsValid
	{
		get
		{
			return this.fieldsValid;
		}
		set
		{
			if (this.fieldsValid == value)
			{
				return;
			}
			this.fieldsValid = value;
			this.RaisePropertyChanged(StringTable.biy(276901895));
		}
	}

	/// <summary>
	/// Checks the named column, then ValidateFields recomputes areFieldsValid from both fields. The
	/// flag therefore reflects the whole form, while the returned message covers only this column.
	/// For example, a valid file with an empty password returns an empty message for the file
	/// column but leaves areFieldsValid false.
	/// </summary>
	public string this[string columnName]
	{
		get
		{
			string message = string.Empty;
			if (columnName == StringTable.biy(276894033))
			{
				// && binds tighter than ||, so the path fails when it is empty, or when it
				// contains neither string-table marker and no such file exists. A path containing
				// either marker passes without an existence check.
				if (string.IsNullOrEmpty(selectedFile) || !selectedFile.Contains(StringTable.biy(276898554)) && !selectedFile.Contains(StringTable.biy(276903872)) && !File.Exists(selectedFile))
				{
					areFieldsValid = false;
					message = StringTable.biy(276920906);
				}
			}
			else if (columnName == StringTable.biy(276917876))
			{
				if (string.IsNullOrEmpty(ownerPassword))
				{
					areFieldsValid = false;
					message = StringTable.biy(276920849);
				}
			}
			ValidateFields();
			return message;
		}
	}

	/// <summary>
	/// Applies the indexer's rules to both fields at once; true requires a passing path and a
	/// non-empty password.
	/// </summary>
	private void ValidateFields()
	{
		if (string.IsNullOrEmpty(selectedFile) || !selectedFile.Contains(StringTable.biy(276898554)) && !selectedFile.Contains(StringTable.biy(276903872)) && !File.Exists(selectedFile))
		{
			areFieldsValid = false;
		}
		else if (string.IsNullOrEmpty(ownerPassword))
		{
			areFieldsValid = false;
		}
		else
		{
			areFieldsValid = true;
		}
	}

	public string Error
	{
		get
		{
			return this.error;
		}
	}

	public string ownerPassword
	{
		get
		{
			return this.ownerPasswordValue;
		}
		set
		{
			if (this.ownerPasswordValue == value)
			{
				return;
			}
			this.ownerPasswordValue = value;
			this.RaisePropertyChanged(StringTable.biy(276917876));
		}
	}

	public string selectedFile
	{
		get
		{
			return this.selectedFilePath;
		}
		set
		{
			if (this.selectedFilePath == value)
			{
				return;
			}
			this.selectedFilePath = value;
			this.RaisePropertyChanged(StringTable.biy(276894033));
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

	public ICommand selectMultipleClicked
	{
		get
		{
			return new DelegateCommand<object>(new Action<object>(this.OnSelectMultiple), new Func<object, bool>(this.CanExecute));
		}
	}

	private void OnSelectMultiple(object parameter)
	{
		// Routes the current path through AppUtilities.ResolveOutputPath and assigns the result
		// through the property so the change notification fires.
		selectedFile = AppUtilities.ResolveOutputPath(selectedFile);
	}

	public ICommand browseButtonClicked
	{
		get
		{
			return new DelegateCommand<object>(new Action<object>(this.OnBrowse), new Func<object, bool>(this.CanExecute));
		}
	}

	private void OnBrowse(object parameter)
	{
		string path = AppUtilities.ShowOpenFileDialog(StringTable.biy(276920889), false, StringTable.biy(276896052), false);
		// An empty result, such as from a cancelled dialog, keeps the previous selection.
		if (!string.IsNullOrEmpty(path))
		{
			selectedFile = path;
		}
	}

	public ICommand unlockButtonClicked
	{
		get
		{
			return new DelegateCommand<object>(new Action<object>(this.OnUnlock), new Func<object, bool>(this.CanExecute));
		}
	}

	private async void OnUnlock(object parameter)
	{
		EncryptionViewModel.ProcessContext context = new EncryptionViewModel.ProcessContext();
		context.Owner = this;
		// When cyk's value is 7, or 99 with cyj's value above 14, a yes/no box naming the license
		// type appears, and Yes calls Process.Start with a string-table entry. Either way the
		// method returns before any processing starts.
		if (LicenseManager.cyk.GetValue() == 7 || (LicenseManager.cyk.GetValue() == 99 && LicenseManager.cyj.GetValue() > 14))
		{
			string prefix = StringTable.biy(276894654);
			if (MessageBox.Show(prefix + ((LicenseManager.LICENSE_TYPE_ENUM)LicenseManager.cyk.GetValue()).ToString() + StringTable.biy(276894281), StringTable.biy(276904255), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				Process.Start(StringTable.biy(276898847));
			}
			return;
		}
		this.IsProcessing = true;
		context.Options = new PdfProcessor(false);
		context.OutputPath = string.Empty;
		// context.Run executes on a thread-pool thread so the UI stays responsive; the context
		// carries this view model, a PdfProcessor built with false and an empty output path.
		await Task.Run(new Action(context.Run));
		await DialogHost.Show(new MessageControl
		{
			MessageText =
			{
				Text = StringTable.biy(276921279)
			}
		}, StringTable.biy(276899294));
		// DialogHost.Show is awaited, so IsProcessing is cleared only after the completion dialog
		// closes.
		this.IsProcessing = false;
	}

	/// <summary>
	/// Always true, so none of the three commands is ever disabled by its can-execute check.
	/// </summary>
	private bool CanExecute(object parameter)
	{
		return true;
	}

	private sealed partial class ProcessContext
	{
		/// <summary>
		/// State handed to Run on the background thread; OnUnlock sets these fields before Task.Run
		/// starts it.
		/// </summary>
		public EncryptionViewModel Owner;

		public PdfProcessor Options;

		public string OutputPath;
	}
}
