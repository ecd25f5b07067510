/*
 * Asks a server whether a newer build exists and, if so, offers to open the download link.
 * checkForUpdates calls isUpdateAvailable, which sends a GET request for the version endpoint,
 * takes the response body as the latest version, and compares it as an integer with the local
 * build number. If the user answers Yes, downloadUpdate opens the configured update link.
 * Exceptions in the check and the launch are caught and not shown.
 */
using RestSharp;
using System;
using System.Windows;

namespace BrideZo
{
    class versionChecker
    {
        /// <summary>
        /// Method to check the server for the latest version.
        /// </summary>
        /// <param name="newVersion">the latest version available</param>
        /// <returns>true if update was available, else false</returns>
        public bool isUpdateAvailable(out string newVersion)
        {
            try
            {
                RestClient client = new RestClient(baseUrl);
                var request = new RestRequest(endpoint, Method.GET);

                //execute the request
                var iResponse = client.Execute(request);
                string response = iResponse.Content;

                //set the out parameter
                newVersion = response;

                int existingVersion;
                if (!Int32.TryParse(Utility.GetBuildNumber(), out existingVersion))
                {
                    existingVersion = 0;
                }

                int latestVersion;
                // Either side that fails to parse counts as 0. For example, a local build "57" and
                // a body "58" gives true, while an empty body gives 0 and false against 57.
                if (!Int32.TryParse(newVersion, out latestVersion))
                {
                    latestVersion = 0;
                }

                //compare and return the result
                if (latestVersion > existingVersion) { return true; }
                else { return false; }
            }
            catch (Exception e)
            {
                // On an exception, the out parameter is still assigned, and the method reports no
                // update.
                newVersion = "";
                return false;
            }
        }

        public void downloadUpdate()
        {
            try
            {
                // The link is handed to the shell, which opens it with its default handler, so no
                // file is downloaded here.
                System.Diagnostics.Process.Start(Properties.Settings.Default.UpdateLink);
            }
            catch (Exception ex)
            {
            }
        }

        public void checkForUpdates(bool showNoUpdatesMessage = false)
        {
            string newVersion="";
            if (isUpdateAvailable(out newVersion))
            {
                if (MessageBox.Show("A new version (" + newVersion + ") of BrideZo is available. Would you like to download it now?", "BrideZo", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    downloadUpdate();
                }
            }
            else
            {
                // The message only appears when the caller asks for it, so a check that finds
                // nothing stays silent by default.
                if (showNoUpdatesMessage)
                {
                    MessageBox.Show("You have the latest version of BrideZo and no updates are available at this time.", "BrideZo", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        private string baseUrl = "https://updates.example/";
        private string endpoint = "version.xml";
    }
}
