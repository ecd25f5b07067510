/*
 * Builds the settings object backed by a file in the license data folder and, when that file does
 * not exist yet, seeds it from the application's property settings and writes it out. LoadSettings
 * creates the folder before anything is written, starts SettingsInitializer's cached Initialize
 * delegate on a background task, stores seven values and then flushes them once with SaveToDisk.
 * GrantFullAccess works separately on any given directory: for three accounts it sets a
 * full-control rule on the directory and adds an inheritable one for its contents. Its progress
 * messages go through Log, whose body is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Threading.Tasks;
using App.Windows;

public sealed partial class AppSettingsStore
{
    private static string SettingsFolder = LicenseManager.GetDataFolder();
    /// <summary>
    /// Static initializers run once, on first use of the type; the folder is fetched by a second
    /// GetDataFolder call and joined with a file name from the string table.
    /// </summary>
    private static string SettingsFilePath = Path.Combine(LicenseManager.GetDataFolder(), StringTable.Get(276908979));
    private static string ApplicationFolder = AppDomain.CurrentDomain.BaseDirectory;

    public static SettingsProvider.Settings LoadSettings()
    {
        // The object is created before any disk work so it can be returned even if seeding below
        // fails.
        var settings = new SettingsProvider.Settings(SettingsFilePath);
        // The folder must exist before SaveToDisk can write the file into it.
        if (!Directory.Exists(SettingsFolder))
        {
            Directory.CreateDirectory(SettingsFolder);
        }
        // Any exception while seeding is swallowed, so the caller still gets the settings object,
        // possibly never written to disk.
        try
        {
            // Seeding happens only on first run; an existing file is left untouched here.
            if (!File.Exists(SettingsFilePath))
            {
                // The ?? stores the delegate in StartupAction on first use so later calls reuse
                // it; the task is not awaited, so Initialize runs alongside the saves below.
                Task.Run(SettingsInitializer.StartupAction ?? (SettingsInitializer.StartupAction = new Action(SettingsInitializer.Instance.Initialize)));
                // Every SaveSetting call passes false, and the single SaveToDisk at the end writes
                // the file once.
                settings.SaveSetting(StringTable.Get(276920109), BrideZo.Properties.Settings.GetInstance().AutoUpdateCheck, false);
                settings.SaveSetting(StringTable.Get(276905620), BrideZo.Properties.Settings.GetInstance().ID, false);
                settings.SaveSetting(StringTable.Get(276895751), BrideZo.Properties.Settings.GetInstance().IsDarkMode, false);
                settings.SaveSetting(StringTable.Get(276908966), BrideZo.Properties.Settings.GetInstance().license, false);
                settings.SaveSetting(StringTable.Get(276918584), BrideZo.Properties.Settings.GetInstance().OpenAfterProcessing, false);
                settings.SaveSetting(StringTable.Get(276895858), BrideZo.Properties.Settings.GetInstance().Palette, false);
                // This entry is seeded with the literal 1 rather than a property value.
                settings.SaveSetting(StringTable.Get(276895206), 1, false);
                settings.SaveToDisk();
            }
        }
        catch (Exception)
        {
        }
        return settings;
    }

    /// <summary>
    /// Returns true once every account has been processed, even if some rule changes reported
    /// nothing modified; any exception ends the loop at that account and returns false, and changes
    /// already written for earlier accounts stay in place.
    /// </summary>
    private static bool GrantFullAccess(string path)
    {
        try
        {
            FileSystemRights rights = FileSystemRights.FullControl;
            Log(StringTable.Get(276908628));
            var accounts = new List<string>();
            accounts.Add(StringTable.Get(276908616));
            accounts.Add(StringTable.Get(276908660));
            // The third account is the current user, built from domain name, a string-table
            // separator and user name.
            accounts.Add(Environment.UserDomainName + StringTable.Get(276891425) + Environment.UserName);
            bool modified = false;
            foreach (string account in accounts)
            {
                Log(StringTable.Get(276908643) + account + StringTable.Get(276908547) + path + StringTable.Get(276901483));
                // The first rule covers the directory itself only, with no inheritance; Set
                // replaces whatever access rule the account already has.
                var rule = new FileSystemAccessRule(account, rights, InheritanceFlags.None, PropagationFlags.NoPropagateInherit, AccessControlType.Allow);
                var directory = new DirectoryInfo(path);
                // Security is read again for each account, so each pass starts from what the
                // previous pass wrote.
                DirectorySecurity security = directory.GetAccessControl(AccessControlSections.Access);
                security.ModifyAccessRule(AccessControlModification.Set, rule, out modified);
                if (!modified)
                {
                    Log(StringTable.Get(276908592));
                }
                Log(StringTable.Get(276908761));
                InheritanceFlags inheritance = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
                // The second rule is inherit-only: it applies to child folders and files but not
                // to the directory itself.
                rule = new FileSystemAccessRule(account, rights, inheritance, PropagationFlags.InheritOnly, AccessControlType.Allow);
                security.ModifyAccessRule(AccessControlModification.Add, rule, out modified);
                // SetAccessControl writes both the Set and the Add changes held in security, so
                // when the Add reports no change the Set change for this account is not written
                // either.
                if (modified)
                {
                    directory.SetAccessControl(security);
                }
                else
                {
                    Log(StringTable.Get(276908698));
                }
                Log(StringTable.Get(276908707));
            }
            return true;
        }
        catch (Exception ex)
        {
            Log(StringTable.Get(276908367) + ex.ToString());
            return false;
        }
    }

    /// <summary>
    /// The body is empty, so every message built for Log is discarded.
    /// </summary>
    private static void Log(string message)
    {
    }

    [Serializable]
    private sealed partial class SettingsInitializer
    {
        /// <summary>
        /// Holds the Initialize delegate after LoadSettings first creates it; Instance is created
        /// eagerly with the type.
        /// </summary>
        public static Action StartupAction;
        public static readonly SettingsInitializer Instance = new SettingsInitializer();
    }
}
