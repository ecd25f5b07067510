/*
 * Collects the settings for putting an expiry date, expiry message, passwords and permission flags
 * on a PDF, then runs the protection through PdfProcessor. Each property setter raises
 * PropertyChanged only when the value really changes. Some setters drive others: UseRelativeDate
 * and UseStaticDate keep each other opposite, the two engine flags set HTMLVisibility, and
 * ownerPassword sets showPermissions. The IDataErrorInfo indexer checks one field and then
 * recomputes areFieldsValid over the whole form. LoadSettings and SaveSettings round-trip the form
 * through DocumentProtectionOptions JSON. The expiry message is kept in a file in the data folder,
 * read at construction and written again on each protect run.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using App.Windows;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using Prism.Commands;

internal sealed class PdfSettingsViewModel : INotifyPropertyChanged, IDataErrorInfo
{
    private string _selectedFile = string.Empty;
    /// <summary>
    /// Holds the time of day as well, but only the date part is used when the expiry instant is
    /// built, combined with ExpiryTime.
    /// </summary>
    private DateTime _expiryDate = DateTime.Now;
    /// <summary>
    /// The same default text is restored in SetExpiryButtonClicked when the message is empty at run
    /// time.
    /// </summary>
    private string _expiryMessage = "This document cannot be opened as it has reached its pre-determined expiry date.";

    private bool _IsProcessing;
    private bool _UseRelativeDate;
    /// <summary>
    /// Starts opposite to _UseRelativeDate, and the two setters keep it that way.
    /// </summary>
    private bool _UseStaticDate = true;
    /// <summary>
    /// Starts true, which matches HTMLVisibility starting as Collapsed.
    /// </summary>
    private bool _UseJavaScriptEngine = true;
    private bool _UseDRMEngine;
    private bool _HideContentsNoJS = true;
    private bool _UseInternetTime;
    /// <summary>
    /// Read only when the static date is off, and then as the relative day count.
    /// </summary>
    private int _ExpiryAfterDays = 30;
    private string _userPassword;
    private string _ownerPassword;
    /// <summary>
    /// Midnight today; only its hour, minute and second are used.
    /// </summary>
    private DateTime _ExpiryTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
    private Visibility _HTMLVisibility = Visibility.Collapsed;
    private bool _canPrint;
    private bool _canCopy;
    private bool _canModifyContent;
    private bool _canModifyAnnotation;
    private bool _canFill;
    private bool _canScreenReaders;
    private bool _showPermissions;
    /// <summary>
    /// Stays false until the indexer or ValidateAll runs.
    /// </summary>
    private bool _areFieldsValid;

    /// <summary>
    /// File that keeps the last used expiry message between sessions; its name comes from the
    /// string table.
    /// </summary>
    private string exmFilePath = Path.Combine(LicenseManager.GetDataFolder(), StringTable.Get(276892540));

    public PdfSettingsViewModel()
    {
        // Restores the saved message through the setter, so the form opens with the last text
        // used.
        if (File.Exists(exmFilePath))
        {
            expiryMessage = File.ReadAllText(exmFilePath);
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public string expiryMessage
    {
        get => _expiryMessage;
        set
        {
            // Returning on an equal value avoids redundant notifications, and for the coupled
            // setters below it is what ends their mutual calls.
            if (_expiryMessage == value) return;
            _expiryMessage = value;
            OnPropertyChanged(nameof(expiryMessage));
        }
    }

    public string selectedFile
    {
        get => _selectedFile;
        set
        {
            if (_selectedFile == value) return;
            _selectedFile = value;
            OnPropertyChanged(nameof(selectedFile));
        }
    }

    public DateTime expiryDate
    {
        get => _expiryDate;
        set
        {
            if (_expiryDate == value) return;
            _expiryDate = value;
            OnPropertyChanged(nameof(expiryDate));
        }
    }

    public bool UseInternetTime
    {
        get => _UseInternetTime;
        set
        {
            if (_UseInternetTime == value) return;
            _UseInternetTime = value;
            OnPropertyChanged(nameof(UseInternetTime));
        }
    }

    public bool UseJavaScriptEngine
    {
        get => _UseJavaScriptEngine;
        set
        {
            if (_UseJavaScriptEngine == value) return;
            _UseJavaScriptEngine = value;
            // UseDRMEngine also writes HTMLVisibility, so the visibility follows whichever of the
            // two flags was set last.
            if (value)
                HTMLVisibility = Visibility.Collapsed;
            else
                HTMLVisibility = Visibility.Visible;
            OnPropertyChanged(nameof(UseJavaScriptEngine));
        }
    }

    public bool UseDRMEngine
    {
        get => _UseDRMEngine;
        set
        {
            if (_UseDRMEngine == value) return;
            _UseDRMEngine = value;
            if (value)
                HTMLVisibility = Visibility.Visible;
            else
                HTMLVisibility = Visibility.Collapsed;
            OnPropertyChanged(nameof(UseDRMEngine));
        }
    }

    public bool HideContentsNoJS
    {
        get => _HideContentsNoJS;
        set
        {
            if (_HideContentsNoJS == value) return;
            _HideContentsNoJS = value;
            OnPropertyChanged(nameof(HideContentsNoJS));
        }
    }

    public DateTime ExpiryTime
    {
        get => _ExpiryTime;
        set
        {
            if (_ExpiryTime == value) return;
            _ExpiryTime = value;
            OnPropertyChanged(nameof(ExpiryTime));
        }
    }

    public bool UseRelativeDate
    {
        get => _UseRelativeDate;
        set
        {
            if (_UseRelativeDate == value) return;
            _UseRelativeDate = value;
            // The field is assigned before the cross-set, so when UseStaticDate calls back with
            // the same value the guard returns at once. Trace for true: field true, UseStaticDate
            // set to false, its setter sets UseRelativeDate to true, which returns early, then
            // both properties notify.
            UseStaticDate = !value;
            OnPropertyChanged(nameof(UseRelativeDate));
        }
    }

    public bool UseStaticDate
    {
        get => _UseStaticDate;
        set
        {
            if (_UseStaticDate == value) return;
            _UseStaticDate = value;
            // Mirror of UseRelativeDate; the early field assignment keeps the mutual calls to one
            // round.
            UseRelativeDate = !value;
            OnPropertyChanged(nameof(UseStaticDate));
        }
    }

    public int ExpiryAfterDays
    {
        get => _ExpiryAfterDays;
        set
        {
            if (_ExpiryAfterDays == value) return;
            _ExpiryAfterDays = value;
            OnPropertyChanged(nameof(ExpiryAfterDays));
        }
    }

    public bool areFieldsValid
    {
        get => _areFieldsValid;
        set
        {
            if (_areFieldsValid == value) return;
            _areFieldsValid = value;
            OnPropertyChanged(nameof(areFieldsValid));
        }
    }

    /// <summary>
    /// Returns the error text for the named column only, yet areFieldsValid ends up reflecting the
    /// whole form, because ValidateAll runs afterwards. Example: asking for expiryMessage while no
    /// file is chosen returns an empty string, but areFieldsValid is false.
    /// </summary>
    public string this[string columnName]
    {
        get
        {
            string result = string.Empty;

            if (columnName == nameof(selectedFile))
            {
                if (string.IsNullOrEmpty(selectedFile) ||
                    (!selectedFile.Contains("http") && !selectedFile.Contains("www.") && !File.Exists(selectedFile)))
                {
                    areFieldsValid = false;
                    result = "File is not valid";
                }
            }

            if (columnName == nameof(expiryMessage))
            {
                if (string.IsNullOrEmpty(expiryMessage))
                {
                    areFieldsValid = false;
                    result = "Expiry message is not valid";
                }
            }

            if (columnName == nameof(ExpiryAfterDays))
            {
                // Only counts of -100 or lower are rejected, so -99 and 0 pass and -100 fails;
                // with a static date the count is not checked at all.
                if (UseStaticDate == false && ExpiryAfterDays <= -100)
                {
                    areFieldsValid = false;
                    result = "Expiry days are not valid";
                }
            }

            // Overwrites whatever areFieldsValid was set to above, so only the full check decides
            // the flag.
            ValidateAll();

            return result;
        }
    }

    /// <summary>
    /// A null Error means no error is reported for the object as a whole.
    /// </summary>
    public string Error => null;

    /// <summary>
    /// Runs the same three checks in the same order as the indexer and stops at the first that
    /// fails; areFieldsValid becomes true only when all three pass.
    /// </summary>
    private void ValidateAll()
    {
        if (string.IsNullOrEmpty(selectedFile) ||
            (!selectedFile.Contains("http") && !selectedFile.Contains("www.") && !File.Exists(selectedFile)))
        {
            areFieldsValid = false;
            return;
        }

        if (string.IsNullOrEmpty(expiryMessage))
        {
            areFieldsValid = false;
            return;
        }

        if (UseStaticDate == false && ExpiryAfterDays <= -100)
        {
            areFieldsValid = false;

            return;
        }

        areFieldsValid = true;
    }

    public ICommand loadSettingsButtonClicked
    {
        // Each read of the property creates a new command; EmptyBool makes every command in this
        // class always executable.
        get { return new DelegateCommand<object>(LoadSettings, EmptyBool); }
    }

    public ICommand saveSettingsButtonClicked
    {
        get { return new DelegateCommand<object>(SaveSettings, EmptyBool); }
    }

    public ICommand selectMultipleClicked
    {
        get { return new DelegateCommand<object>(SelectMultipleClicked, EmptyBool); }
    }

    private void SelectMultipleClicked(object obj)
    {
        selectedFile = AppUtilities.ResolveOutputPath(selectedFile);
    }

    public bool IsProcessing
    {
        get => _IsProcessing;
        set
        {
            if (_IsProcessing == value) return;
            _IsProcessing = value;
            OnPropertyChanged(nameof(IsProcessing));
        }
    }

    public ICommand setExpiryButtonClicked
    {
        get { return new DelegateCommand<object>(SetExpiryButtonClicked, EmptyBool); }
    }

    public ICommand htmlButtonClicked
    {
        get { return new DelegateCommand<object>(HtmlButtonClicked, EmptyBool); }
    }

    /// <summary>
    /// Any exception thrown after some properties have been assigned lands in the catch, so a
    /// failed load can leave the form partly updated.
    /// </summary>
    public void LoadSettings(object obj)
    {
        try
        {
            var culture = CultureInfo.InvariantCulture;
            OpenFileDialog ofd = new OpenFileDialog
            {
                Title = "Select JSON file",
                Filter = "JSON files (*.json)|*.json"
            };

            var f = ofd.ShowDialog();
            // Only Cancel stops the load; any other result goes on to read the chosen file.
            if (f == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            string remoteUri = ofd.FileName;
            DocumentProtectionOptions json = JsonConvert.DeserializeObject<DocumentProtectionOptions>(File.ReadAllText(remoteUri));

            ExpiryAfterDays = json.DaysAfter;
            // These two lines interact through the coupled setters, so ExpiresOnDate decides the
            // final state. Example: both true gives UseRelativeDate true then UseStaticDate true,
            // which sets UseRelativeDate back to false.
            UseRelativeDate = json.ExpiresDaysAfter;
            UseStaticDate = json.ExpiresOnDate;
            // Read under the invariant culture to match the month-first format SaveSettings
            // writes.
            expiryDate = Convert.ToDateTime(json.ExpiryDate, culture);
            expiryMessage = json.ExpiryMessage;
            // Parsed with the current culture; a time-only string gives today's date at that time,
            // and only the time part is used later.
            ExpiryTime = Convert.ToDateTime(json.ExpiryTime);
            selectedFile = json.FileToProcess;
            HideContentsNoJS = json.HideDocumentContentsAfterExpiry;
            // Going through the setter also updates showPermissions from the loaded owner
            // password.
            ownerPassword = json.OwnerPassword;
            userPassword = json.UserPassword;
            // A file without a Permissions object throws here and ends in the error box.
            canCopy = json.Permissions.canCopy;
            canFill = json.Permissions.canFill;
            canModifyAnnotation = json.Permissions.canModifyAnnotations;
            canModifyContent = json.Permissions.canModifyContent;
            canPrint = json.Permissions.canPrint;
            canScreenReaders = json.Permissions.canScreenReaders;
            System.Windows.Forms.MessageBox.Show("Settings have been loaded.", System.Windows.Forms.Application.ProductName,
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }
        catch (Exception ex)
        {
            System.Windows.Forms.MessageBox.Show("Error loading settings. {ERR: " + ex.Message,
                System.Windows.Forms.Application.ProductName,
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// The settings object is built and serialized before the save dialog opens, so cancelling the
    /// dialog discards the serialized text.
    /// </summary>
    public void SaveSettings(object obj)
    {
        try
        {
            DocumentProtectionOptions json = new DocumentProtectionOptions();
            json.DaysAfter = ExpiryAfterDays;
            json.ExpiresDaysAfter = UseRelativeDate;
            json.ExpiresOnDate = UseStaticDate;
            // Month comes first, and "/" is written as the invariant culture's date separator.
            // Loading reads the value back with Convert.ToDateTime under the invariant culture.
            json.ExpiryDate = expiryDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            json.ExpiryMessage = expiryMessage;
            // Custom format with no culture argument, so the ":" separator follows the current
            // culture, the same culture LoadSettings parses it with.
            json.ExpiryTime = ExpiryTime.ToString("HH:mm:ss");
            json.FileToProcess = selectedFile;
            json.HideDocumentContentsAfterExpiry = HideContentsNoJS;
            json.OwnerPassword = ownerPassword;
            json.UserPassword = userPassword;
            json.OutputFolder = Path.GetDirectoryName(selectedFile);
            PdfProcessor.ProtectionOptions hp = new PdfProcessor.ProtectionOptions();
            hp.canCopy = canCopy;
            hp.canFill = canFill;
            hp.canModifyAnnotations = canModifyAnnotation;
            hp.canModifyContent = canModifyContent;
            hp.canPrint = canPrint;
            hp.canScreenReaders = canScreenReaders;
            json.Permissions = hp;

            // Serialized with Json.NET's default settings, the same defaults LoadSettings reads
            // with.
            var serialised = JsonConvert.SerializeObject(json);

            SaveFileDialog svfd = new SaveFileDialog
            {
                Title = "Save settings as JSON",
                Filter = "JSON files (*.json)|*.json"
            };

            var result = svfd.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            // Overwrites an existing file at the chosen path.
            File.WriteAllText(svfd.FileName, serialised);
            System.Windows.Forms.MessageBox.Show("Settings have been saved.", System.Windows.Forms.Application.ProductName,
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }
        catch (Exception ex)
        {
            System.Windows.Forms.MessageBox.Show("Error loading settings. {ERR: " + ex.Message,
                System.Windows.Forms.Application.ProductName,
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Sets IsProcessing for the whole run; the finally block clears it whether the run succeeds,
    /// fails or throws.
    /// </summary>
    private async void SetExpiryButtonClicked(object obj)
    {
        IsProcessing = true;
        try
        {
            // The message is saved before processing and any write failure is ignored, so
            // protection still runs without a saved message.
            File.WriteAllText(exmFilePath, expiryMessage);
        }
        catch (Exception)
        {
        }

        try
        {
        var processor = new PdfProcessor(false);

        // An empty message is replaced by the default text through the setter, so the form shows
        // the text that was applied.
        if (string.IsNullOrEmpty(expiryMessage))
        {
            expiryMessage = "This document cannot be opened as it has reached its pre-determined expiry date.";
        }

        // Turns each straight apostrophe into a right single quotation mark, e.g. "can't" becomes
        // "can’t"; the file written above keeps the original apostrophes.
        expiryMessage = expiryMessage.Replace('\'', '\u2019');
        var result = false;
        var outputMessage = string.Empty;
        var localFile = string.Empty;
        // Date from expiryDate and time from ExpiryTime; e.g. the 15th at 10:42 with ExpiryTime
        // 18:30:00 gives the 15th at 18:30:00.
        var expiry = new DateTime(expiryDate.Year, expiryDate.Month, expiryDate.Day, ExpiryTime.Hour,
            ExpiryTime.Minute, ExpiryTime.Second);
        // Permissions are filled from the can flags whether or not showPermissions is true.
        var Perms = new PdfProcessor.ProtectionOptions();
        Perms.canCopy = canCopy;
        Perms.canFill = canFill;
        Perms.canModifyAnnotations = canModifyAnnotation;
        Perms.canModifyContent = canModifyContent;
        Perms.canPrint = canPrint;
        Perms.canScreenReaders = canScreenReaders;
        // A web address always uses the script method with the fixed expiry instant, whatever the
        // engine and date-mode flags say.
        if (selectedFile.Contains("http") || selectedFile.Contains("www."))
        {
            localFile = selectedFile;

            // Task.Run keeps the UI responsive; outputMessage is a local passed by ref inside the
            // lambda, so the processor's message is readable after the await.
            result = await Task.Run(() =>
                processor.ProtectWithScriptExpiry(localFile, expiry,
                    expiryMessage, UseInternetTime, userPassword, ownerPassword, ref outputMessage, Perms));
        }
        else
        {
            // For a local file the JavaScript engine picks a fixed date or a day count; otherwise
            // one method receives both date modes and decides from UseRelativeDate.
            if (UseJavaScriptEngine)
            {
                Analytics.TrackEvent(Analytics.JavaScriptEngineEvent);
                if (UseStaticDate)
                    result = await Task.Run(() => processor.ProtectWithScriptExpiry(selectedFile, expiry,
                        expiryMessage, UseInternetTime, userPassword, ownerPassword, ref outputMessage, Perms));
                else
                    result = await Task.Run(() => processor.ProtectWithScript(selectedFile, ExpiryAfterDays,
                        expiryMessage, UseInternetTime, userPassword, ownerPassword, ref outputMessage, Perms));
            }
            else
            {
                Analytics.TrackEvent(Analytics.PermissionsEngineEvent);
                // Runs on the calling thread, not through Task.Run like the other two branches.
                result = processor.ProtectWithExpiry(selectedFile, expiry, expiryMessage, UseInternetTime,
                    UseRelativeDate, ExpiryAfterDays, userPassword, ownerPassword, ref outputMessage);
            }
        }

        // Success and failure are both reported. IsProcessing is cleared either way once any
        // dialog closes.
        if (result)
        {
            // The identifier must match the DialogHost declared in the view, or Show finds no host
            // to open.
            var dialog = await DialogHost.Show(new MessageControl
            {
                MessageText =
                {
                    Text =
                        "Document expiry has successfully been enabled.",
                },
            }, "MyDIalogHost");
        }
        else
        {
            var dialog = await DialogHost.Show(new MessageControl
            {
                MessageText =
                {
                    Text = string.IsNullOrEmpty(outputMessage)
                        ? "Document expiry could not be enabled."
                        : outputMessage,
                },
            }, "MyDIalogHost");
        }
        }
        catch (Exception ex)
        {
            // Errors from building options, running the processor or showing the dialog all end
            // here.
            System.Windows.Forms.MessageBox.Show("Error setting expiry. {ERR: " + ex.Message,
                System.Windows.Forms.Application.ProductName,
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }
        finally
        {
            IsProcessing = false;
        }
    }

    public ICommand browseButtonClicked
    {
        get { return new DelegateCommand<object>(BrowseButtonClicked, EmptyBool); }
    }

    private void BrowseButtonClicked(object obj)
    {
        // A null or empty return leaves the current selection unchanged.
        string s = AppUtilities.ShowOpenFileDialog("Select a PDF file", false, "pdf", false);

        if (!string.IsNullOrEmpty(s))
        {
            selectedFile = s;
        }
    }

    /// <summary>
    /// Open Html editor and load the contents
    /// </summary>
    void HtmlButtonClicked(object obj)
    {
        // The current message is wrapped as JSON and passed to the editor as its command-line
        // argument.
        string arguments = Newtonsoft.Json.JsonConvert.SerializeObject(new HtmlFragment() { HTMLString = expiryMessage });
        // The editor executable is looked up in the folder of the running assembly.
        var editorPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
            @"InstallationLib.exe");
        Process editorProcess = new Process()
        {
            StartInfo =
            {
                FileName = editorPath, Arguments = arguments, UseShellExecute = false,
                RedirectStandardOutput = true
            }
        };
        editorProcess.Start();
        // Reading all output before WaitForExit keeps the editor from stalling on a full output
        // pipe; the UI thread is blocked until the editor exits.
        string output = editorProcess.StandardOutput.ReadToEnd();
        editorProcess.WaitForExit();

        // Keeps the text from the first "{" to the last "}" inclusive, so stray output before and
        // after is dropped. Example: log {"HTMLString":"x"} done becomes {"HTMLString":"x"}, and
        // that whole JSON text becomes the message.
        if (output.Contains("{") && output.Contains("}"))
        {
            int startIndex = output.IndexOf("{", StringComparison.Ordinal);
            int endIndex = output.LastIndexOf("}", StringComparison.Ordinal);
            string substring = output.Substring(startIndex, (endIndex - startIndex) + 1);

            expiryMessage = substring;
        }
    }

    /// <summary>
    /// Used as the can-execute check of every command, so the buttons never disable themselves
    /// through the command.
    /// </summary>
    private bool EmptyBool(Object obj)
    {
        return true;
    }

    public string ownerPassword
    {
        get => _ownerPassword;
        set
        {
            if (_ownerPassword == value) return;
            _ownerPassword = value;
            // Permission options are shown exactly when an owner password is present, and hidden
            // again when it is cleared.
            showPermissions = !string.IsNullOrEmpty(_ownerPassword);
            OnPropertyChanged(nameof(ownerPassword));
        }
    }

    public Visibility HTMLVisibility
    {
        get => _HTMLVisibility;
        set
        {
            if (_HTMLVisibility == value) return;
            _HTMLVisibility = value;
            OnPropertyChanged(nameof(HTMLVisibility));
        }
    }

    public bool showPermissions
    {
        get => _showPermissions;
        set
        {
            if (value == _showPermissions)
            {
                return;
            }

            _showPermissions = value;
            OnPropertyChanged(nameof(showPermissions));
        }
    }

    /// <summary>
    /// The can flags are copied into ProtectionOptions by SaveSettings and SetExpiryButtonClicked,
    /// and filled from the JSON by LoadSettings.
    /// </summary>
    public bool canScreenReaders
    {
        get => _canScreenReaders;
        set
        {
            if (_canScreenReaders == value)
            {
                return;
            }

            _canScreenReaders = value;
            OnPropertyChanged(nameof(canScreenReaders));
        }
    }

    public bool canFill
    {
        get => _canFill;
        set
        {
            if (_canFill == value)
            {
                return;
            }

            _canFill = value;
            OnPropertyChanged(nameof(canFill));
        }
    }

    public bool canModifyAnnotation
    {
        get => _canModifyAnnotation;
        set
        {
            if (_canModifyAnnotation == value)
            {
                return;
            }

            _canModifyAnnotation = value;
            OnPropertyChanged(nameof(canModifyAnnotation));
        }
    }

    public bool canModifyContent
    {
        get => _canModifyContent;
        set
        {
            if (_canModifyContent == value)
            {
                return;
            }

            _canModifyContent = value;
            OnPropertyChanged(nameof(canModifyContent));
        }
    }

    public bool canCopy
    {
        get => _canCopy;
        set
        {
            if (_canCopy == value)
            {
                return;
            }

            _canCopy = value;
            OnPropertyChanged(nameof(canCopy));
        }
    }

    public bool canPrint
    {
        get => _canPrint;
        set
        {
            if (_canPrint == value)
            {
                return;
            }

            _canPrint = value;
            OnPropertyChanged(nameof(canPrint));
        }
    }

    /// <summary>
    /// Unlike ownerPassword, changing this value does not affect showPermissions.
    /// </summary>
    public string userPassword
    {
        get => _userPassword;
        set
        {
            if (_userPassword == value) return;
            _userPassword = value;
            OnPropertyChanged(nameof(userPassword));
        }
    }
}
