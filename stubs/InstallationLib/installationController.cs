// Stand-in for InstallationLib, the usage-telemetry client (its server can't be had here):
// each feature use is recorded in a log file in the folder it is given, not sent anywhere.
using System;
using System.IO;

namespace InstallationLib
{
    public class installationController
    {
        private readonly string folder;

        public installationController(string folder)
        {
            this.folder = folder;
        }

        public bool logFeatureUsage(string feature, string fingerPrint)
        {
            try
            {
                File.AppendAllText(Path.Combine(folder, "featureusage.log"), DateTime.Now.ToString("o") + "\t" + feature + "\t" + fingerPrint + Environment.NewLine);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
