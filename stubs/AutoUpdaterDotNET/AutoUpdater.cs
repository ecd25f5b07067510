// Stand-in for AutoUpdater.NET (not available here): reads the update XML at the given URL
// (<item><version>..</version><url>..</url></item>) in the background; when it names a newer version
// than the installed one it asks the user and opens the download link. An unreachable or bad file does nothing.
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static Version InstalledVersion { get; set; }

        public static void Start(string appCast) => Task.Run(() =>
        {
            try
            {
                XDocument xml;
                using (var web = new WebClient()) xml = XDocument.Parse(web.DownloadString(appCast));
                var latest = new Version(xml.Descendants("version").First().Value.Trim());
                var installed = InstalledVersion ?? Assembly.GetEntryAssembly().GetName().Version;
                if (latest > installed && MessageBox.Show($"Version {latest} is available (installed: {installed}). Download it now?", "Update available",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    Process.Start(xml.Descendants("url").First().Value.Trim());
            }
            catch (Exception) { }
        });
    }
}
