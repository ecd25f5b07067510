/*
 * Handles licensing: activating a key, fetching trial and business records from a server, killing
 * other processes with a given name, and deciding whether the app may be used. Results are stored
 * through App.Windows.LicenseManager: the license type goes to cyk, a tier limit goes to cym, and
 * string and flag settings go to cyl, which SaveToDisk persists after a batch of SaveSetting
 * calls. Several methods only forward their arguments to DynamicInvoker and cast the object it
 * returns. Network, parsing and file failures are caught and turned into null or false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Aap.Security;
using Newtonsoft.Json;

internal sealed class LicenseManager
{
    public static int QueryTrialState() {
        // The cast throws if the dynamic call returns anything other than a boxed int.
        return (int)DynamicInvoker.cko().ego(DynamicInvoker.ckq(), "(`??nnf8bn", null);
    }

    public static bool KillDuplicateProcesses() {
        try {
            var currentProcess = Process.GetCurrentProcess();
            var id = currentProcess.Id;
            var processesByName = Process.GetProcessesByName(StringTable.biy(276913337));
            foreach (var process in processesByName) {
                // Comparing Ids keeps the running process alive, so only other processes with that
                // name are killed.
                if (process.Id != id) {
                    process.Kill();
                }
            }
        }
        catch (Exception) {
            // Any failure to list or kill a process, such as access being denied, shows a message
            // and returns false before any setting is written.
            MessageBox.Show(StringTable.biy(276913325), StringTable.biy(276904255), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return false;
        }

        // These settings are written and saved only after every matching process was killed.
        App.Windows.LicenseManager.cyl.SaveSetting(StringTable.biy(276899202), (object)StringTable.biy(276910958), true);
        App.Windows.LicenseManager.cyl.SaveSetting(StringTable.biy(276910848), (object)StringTable.biy(276910958), true);
        App.Windows.LicenseManager.cyl.SaveToDisk();
        return true;
    }

    public static LicenseInfo2 LoadTrialLicense(LicenseInfo logger) {
        LicenseInfo2 result;
        try {
            // The cache file sits in the same folder as the executing assembly.
            var filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), StringTable.biy(276910896));
            var text = string.Empty;
            if (File.Exists(filePath)) {
                var fileInfo = new FileInfo(filePath);
                // A cache file created more than 7 days ago is deleted rather than read, which
                // leaves text empty and forces a new request. For example, a file created 8 days
                // ago is dropped, while one created 6.5 days ago is decrypted.
                if (DateTime.Now.Subtract(fileInfo.CreationTime).TotalDays > 7.0) {
                    File.Delete(filePath);
                }
                else {
                    text = SimpleEncryption.encryption.DecryptStringAES(File.ReadAllText(filePath));
                }
            }

            if (string.IsNullOrEmpty(text)) {
                // Each request carries a new random GUID as its value.
                var keyValuePair = new KeyValuePair<string, string>(StringTable.biy(276894479), Guid.NewGuid().ToString());
                text = AppUtilities.GetRequest(StringTable.biy(276910890), StringTable.biy(276911052), keyValuePair, null);
            }

            if (!string.IsNullOrEmpty(text)) {
                // The text is re-encrypted and rewritten every time, even when it was just read
                // from the cache.
                File.WriteAllText(filePath, SimpleEncryption.encryption.EncryptStringAES(text));
                // Only entries with IsTrial set are kept, and the first one becomes the license.
                // If the JSON is the literal null, FindAll throws and the catch returns null. An
                // empty list or one with no trial entries also yields null.
                var list = JsonConvert.DeserializeObject<List<LicenseRequest>>(text).FindAll(_ => _.IsTrial).ToList();
                if (list?.Count > 0) {
                    var trial = list[0];
                    // Only the email and edition come from the server. The fingerprint is this
                    // machine's id, and all other fields are fixed values, including
                    // LicenseVersion 2.
                    result = new LicenseInfo2 {
                        BusinessId = string.Empty,
                        daysInTrial = 0,
                        FingerPrint = MachineIdentity.GetMachineId(),
                        IsBusinessEdition = false,
                        IsPerpertual = true,
                        IsSubscription = false,
                        LicenseCompany = string.Empty,
                        LicenseDate = 0.0,
                        LicenseEmail = trial.EmailAddress,
                        licenseKey = string.Empty,
                        licenseType = trial.Edition,
                        LicenseVersion = 2
                    };
                }
                else {
                    result = null;
                }
            }
            else {
                result = null;
            }
        }
        catch (Exception ex) {
            // The logger is optional; with null, the error is dropped and null is still returned.
            if (logger != null) {
                logger.bsb(StringTable.biy(276910994) + ex.ToString(), true);
            }

            result = null;
        }

        return result;
    }

    public static LicenseInfo2 LoadTrialLicenseRemote(LicenseInfo logger) {
        return (LicenseInfo2)DynamicInvoker.cko().ego(DynamicInvoker.ckq(), "", new object[]
            { logger });
    }

    public static BusinessRecord FetchLicense(RegistrationRequest request) {
        var fileLocation = StringTable.biy(276905599);
        var postValue = StringTable.biy(276910557);
        var dictionary = new Dictionary<string, string>();
        dictionary.Add(StringTable.biy(276905680), request.CompanyName);
        dictionary.Add(StringTable.biy(276905666), request.EmailAddress);
        dictionary.Add(StringTable.biy(276910588), request.apl());
        BusinessRecord result;
        try {
            // Sends company, email and request.apl() as form fields. Any exception from posting or
            // parsing yields null instead of propagating.
            result = JsonConvert.DeserializeObject<BusinessRecord>(AppUtilities.PostForm(fileLocation, postValue, dictionary, default(KeyValuePair<string, string>)));
        }
        catch (Exception) {
            result = null;
        }

        return result;
    }

    public static BusinessRecord FetchLicenseRemote(RegistrationRequest request) {
        return (BusinessRecord)DynamicInvoker.cko().ego(DynamicInvoker.ckq(), "", new object[]
            { request });
    }

    public static Tuple<bool, App.Windows.LicenseManager.LICENSE_TYPE_ENUM> CheckLicenseState(LicenseInfo2 license, bool flag) {
        return (Tuple<bool, App.Windows.LicenseManager.LICENSE_TYPE_ENUM>)DynamicInvoker.cko().ego(DynamicInvoker.ckq(), "", new object[]
            { license, flag });
    }

    public static App.Windows.LicenseManager.LICENSE_TYPE_ENUM GetLicenseType() {
        return (App.Windows.LicenseManager.LICENSE_TYPE_ENUM)DynamicInvoker.cko().ego(DynamicInvoker.ckq(), "(`=\\?Y8nZ+", null);
    }

    /// <summary>
    /// Maps a tier to a license type and also passes that tier's limit to cym: 20 for STANDARD, 100
    /// for GOLD, 1000 for PLATINUM and int.MaxValue for DIAMOND.
    /// </summary>
    private static App.Windows.LicenseManager.LICENSE_TYPE_ENUM TierToLicenseType(MembershipTier tier) {
        App.Windows.LicenseManager.LICENSE_TYPE_ENUM result;
        switch (tier) {
            case MembershipTier.GOLD: {
                var limit = 100;
                App.Windows.LicenseManager.cym.bgp(limit);
                result = App.Windows.LicenseManager.LICENSE_TYPE_ENUM.BUSINESS_GOLD;
                break;
            }

            case MembershipTier.PLATINUM: {
                var limit2 = 1000;
                App.Windows.LicenseManager.cym.bgp(limit2);
                result = App.Windows.LicenseManager.LICENSE_TYPE_ENUM.BUSINESS_PLATINUM;
                break;
            }

            case MembershipTier.STANDARD: {
                var limit3 = 20;
                App.Windows.LicenseManager.cym.bgp(limit3);
                result = App.Windows.LicenseManager.LICENSE_TYPE_ENUM.STANDARD;
                break;
            }

            case MembershipTier.DIAMOND: {
                var limit4 = int.MaxValue;
                App.Windows.LicenseManager.cym.bgp(limit4);
                result = App.Windows.LicenseManager.LICENSE_TYPE_ENUM.BUSINESS_DIAMOND;
                break;
            }

            // Any other tier falls back to the STANDARD type and a limit of 20.
            default: {
                var limit5 = 20;
                App.Windows.LicenseManager.cym.bgp(limit5);
                result = App.Windows.LicenseManager.LICENSE_TYPE_ENUM.STANDARD;
                break;
            }
        }

        return result;
    }

    public static bool CanUseApp() {
        bool result;
        // Type code 1 blocks use outright. Code 99 blocks use only once cyj exceeds 14, so 14
        // still passes and 15 fails. Every other code allows use.
        if (App.Windows.LicenseManager.cyk.bgp() == 1) {
            result = false;
        }
        else if (App.Windows.LicenseManager.cyk.bgp() == 99 && App.Windows.LicenseManager.cyj.bgp() > 14) {
            result = false;
        }
        else {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Decrypts the key into a LicenseInfo2 and accepts it only if its fingerprint equals this
    /// machine's id. If any step in the try throws, the key is instead compared with the encrypted
    /// machine id, and a match activates with the STANDARD type.
    /// </summary>
    public static bool ActivateLicense(string licenseKey) {
        var activated = false;
        var decryptFailed = false;
        var logger = new LicenseInfo(StringTable.biy(276911643));
        logger.bsb(StringTable.biy(276911664), false);
        try {
            var fingerPrint = MachineIdentity.GetMachineId();
            logger.bsb(StringTable.biy(276911837) + fingerPrint, true);
            var json = new encryption().DecryptString(licenseKey);
            logger.bsb(StringTable.biy(276911865), true);
            var jsonLicArray = JsonConvert.DeserializeObject<LicenseInfo2>(json);
            // A null deserialization result throws here and takes the same path as a failed
            // decryption.
            if (jsonLicArray.FingerPrint == fingerPrint) {
                activated = true;
            }

            // These lines run whether or not the fingerprint matched, so the type and key are
            // stored in settings before activation is decided.
            var licenseType = jsonLicArray.licenseType;
            App.Windows.LicenseManager.cyk.bgp((int)licenseType);
            App.Windows.LicenseManager.cyl.SaveSetting(StringTable.biy(276910848), (object)licenseKey, false);
            logger.bsb(StringTable.biy(276911855), true);
        }
        catch (Exception ex) {
            logger.bsb(string.Format(StringTable.biy(276911755), ex), true);
            decryptFailed = true;
        }

        // decryptFailed is set by any exception in the try, not only by a failed decryption.
        if (decryptFailed && MachineIdentity.GetEncryptedMachineId() == licenseKey) {
            activated = true;
            var standard = App.Windows.LicenseManager.LICENSE_TYPE_ENUM.STANDARD;
            App.Windows.LicenseManager.cyk.bgp((int)standard);
        }

        // Success writes four settings and then calls SaveToDisk. Failure only logs, and it calls
        // no further SaveSetting or SaveToDisk.
        if (activated) {
            App.Windows.LicenseManager.cyl.SaveSetting(StringTable.biy(276899202), (object)licenseKey, false);
            App.Windows.LicenseManager.cyl.SaveSetting(StringTable.biy(276898954), (object)string.Empty, false);
            App.Windows.LicenseManager.cyl.SaveSetting(StringTable.biy(276904800), (object)true, false);
            App.Windows.LicenseManager.cyl.SaveSetting(StringTable.biy(276904722), (object)false, false);
            App.Windows.LicenseManager.cyl.SaveToDisk();
            return true;
        }

        logger.bsb(StringTable.biy(276911790), true);
        return false;
    }
}
