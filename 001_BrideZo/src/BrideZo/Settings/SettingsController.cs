/*
 * Creates the application's settings store and prepares its folders. InitializeSettings makes sure
 * the app-data settings folder exists and starts a background task that gives the current user
 * full control on that folder and on the application folder. It then seeds a new settings.aap with
 * defaults when none exists. The same settings object is returned whether seeding succeeds or
 * throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Threading.Tasks;
using System.Windows;

namespace BrideZo.Settings
{
    public class SettingsModel
    {
        public Boolean IsDarkMode { get; set; }
        public String Id { get; set; }
        public String License { get; set; }
        public Boolean OpenAfterProcessing { get; set; }
        public String Palette { get; set; }
        public Boolean AutoUpdateCheck { get; set; }
    }
    public class SettingsController
    {
        /// <summary>
        /// These paths are read once, when the class is first used, so App.gAppDataSettingsFolder
        /// must already be set by then.
        /// </summary>
        static string AppDataFolder = App.gAppDataSettingsFolder;
        private static string settingsFile = Path.Combine(App.gAppDataSettingsFolder, "settings.aap");
        private static string ApplicationFolder = AppDomain.CurrentDomain.BaseDirectory;

        public static SettingsProvider.Settings InitializeSettings()
        {
            SettingsProvider.Settings settings = new SettingsProvider.Settings(settingsFile);
            if (!Directory.Exists(AppDataFolder))
            {
                Directory.CreateDirectory(AppDataFolder);


            }

            // Fire-and-forget: InitializeSettings returns without waiting, and the bool results of
            // SetFolderPermission are not observed.
            Task.Run(() =>
            {
                SetFolderPermission(AppDataFolder);
                SetFolderPermission(ApplicationFolder);
            });

            try
            {
                // Defaults are written only when the file is missing, so an existing file is left
                // untouched and keys added here later never reach it. Maxthreads is seeded as 1.
                // SaveToDisk is called once, after all seven values.
                if (!File.Exists(settingsFile))
                {
                    settings.SaveSetting("AutoUpdateCheck", BrideZo.Properties.Settings.Default.AutoUpdateCheck, false);
                    settings.SaveSetting("ID", BrideZo.Properties.Settings.Default.ID, false);
                    settings.SaveSetting("IsDarkMode", BrideZo.Properties.Settings.Default.IsDarkMode, false);
                    settings.SaveSetting("license", BrideZo.Properties.Settings.Default.license, false);
                    settings.SaveSetting("OpenAfterProcessing", BrideZo.Properties.Settings.Default.OpenAfterProcessing, false);
                    settings.SaveSetting("Palette", BrideZo.Properties.Settings.Default.Palette, false);
                    settings.SaveSetting("Maxthreads", 1, false);
                    settings.SaveToDisk();
                }

                return settings;
            }
            catch (Exception)
            {
                return settings;
            }
        }

        private static bool SetFolderPermission(string folder)
        {
            try
            {
                FileSystemRights Rights = FileSystemRights.FullControl;

                LogToFile("Setting users");

                var identities = new List<string>();
                identities.Add(Environment.UserDomainName + "\\" + Environment.UserName);

                bool isModified = false;

                foreach (var identity in identities)
                {

                    LogToFile("Setting permissions for '" + identity + "' to '" + folder + "'");
                    var fsAccessRule = new FileSystemAccessRule(identity, Rights, InheritanceFlags.None, PropagationFlags.NoPropagateInherit, AccessControlType.Allow);

                    //the reference to the directory that we are manipulating
                    DirectoryInfo dInfo = new DirectoryInfo(folder);

                    //get the ACL. This is not the security permissions, but the ACCESS permissions.
                    DirectorySecurity dSecurity = dInfo.GetAccessControl(AccessControlSections.Access);

                    // add the new ACL entry
                    dSecurity.ModifyAccessRule(AccessControlModification.Set, fsAccessRule, out isModified);
                    if (!isModified)
                        LogToFile("Security.ModifyAccessRule 1 failed");

                    LogToFile("Setting inheritance");
                    InheritanceFlags oInherit = InheritanceFlags.ObjectInherit;


                    oInherit = (InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit);

                    fsAccessRule = new FileSystemAccessRule(identity, Rights, oInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    dSecurity.ModifyAccessRule(AccessControlModification.Add, fsAccessRule, out isModified);

                    // The ACL is written back only when the inherit-only rule was added, so the
                    // first rule alone is never saved.
                    if (isModified)
                    {
                        //
                        // Apply new rules
                        //
                        dInfo.SetAccessControl(dSecurity);
                    }
                    else
                    if (!isModified)
                        LogToFile("Security.ModifyAccessRule 2 failed");
                    LogToFile("Settimg Folder permissions by command");
                }

                return true;
            }
            catch (Exception ex)
            {
                LogToFile("Error " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// The body is empty, so every message passed here is dropped.
        /// </summary>
        private static void LogToFile(string message)
        {
        }
    }
}
