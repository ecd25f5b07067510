namespace PDFDRM
{
    using System;
    using System.IO;
    using System.Management;
    using System.Security.Principal;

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
