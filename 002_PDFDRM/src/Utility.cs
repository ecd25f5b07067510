/*
 * Helpers for a settings folder, an update check and an administrator test. AppDataSettingsFolder
 * gets a base data folder from AppData, which depends on isUserAdmin, and returns a fixed
 * subfolder of it, creating it when missing.
 */
namespace PDFDRM
{
    using System;
    using System.IO;
    using System.Management;
    using System.Reflection;
    using System.Security.Principal;
    using System.Threading.Tasks;
    using RestSharp;

    public class Utility
    {
        public static string AppDataSettingsFolder()
        {
            var dataPath = AppData();
            var path = Path.Combine(dataPath, "BrideZo");
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Administrators get the machine-wide application data folder and other users their
        /// roaming one. The subfolder is created here too, but the base folder is returned, so
        /// AppDataSettingsFolder adds the same subfolder name itself.
        /// </summary>
        static string AppData()
        {
            string s;

            if (isUserAdmin())
            {
                s = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
            else
            {
                s = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }

            var path = Path.Combine(s, "BrideZo");
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            return s;
        }

        /// <summary>
        /// Asks the update server for the latest build number; true, with that number, when it is
        /// above the build of the running program. An unreachable server means no update.
        /// </summary>
        public async Task<Tuple<bool, string>> isUpdateAvailable()
        {
            try
            {
                var response = await new RestClient("https://updates.example/version.xml").ExecuteAsync(new RestRequest(Method.GET));
                // Content that is not a plain integer leaves latest at 0 for the comparison below.
                int.TryParse(response.Content, out int latest);
                var current = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.Build;
                return Tuple.Create(latest > current, response.Content);
            }
            catch (Exception)
            {
                return Tuple.Create(false, "");
            }
        }

        /// <summary>
        /// Any failure while reading the current Windows identity yields false, which sends AppData
        /// to the per-user folder.
        /// </summary>
        public static bool isUserAdmin()
        {
            try
            {
                var user = WindowsIdentity.GetCurrent();
                var principal = new WindowsPrincipal(user);
                bool result = principal.IsInRole(WindowsBuiltInRole.Administrator);
                return result;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
