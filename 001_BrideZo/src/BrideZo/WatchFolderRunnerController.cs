/*
 * Starts, stops and registers for startup the WatchFolderRunner.exe found in the application's
 * base directory. By default StartWatcher first kills every process id that
 * FolderWatcherService.HasOtherInstance reports. It then launches the runner with the arguments
 * "user desktop" and makes sure a Startup-folder shortcut with the same target and arguments
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using IWshRuntimeLibrary;
using Microsoft.Win32;

namespace BrideZo
{
    public class WatchFolderRunnerController
    {
        private string strWatchFolder;
        public WatchFolderRunnerController()
        {
            // The path comes from the running application's base directory, not from the current
            // working directory.
            strWatchFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WatchFolderRunner.exe");
        }

        public void RestartWatcher()
        {
            StartWatcher(true);
        }

        /// <summary>
        /// Process.Start does not wait for the runner to exit, so the shortcut step runs right
        /// after the launch.
        /// </summary>
        public void StartWatcher(bool terminateIfRunning = true)
        {
            if (terminateIfRunning)
                StopWatcher();
            Process p = new Process();
            var info = new ProcessStartInfo { FileName = strWatchFolder, Arguments = "user desktop" };
            p.StartInfo = info;
            p.Start();

            CreateShortCut();
        }

        /// <summary>
        /// Only the process ids reported by HasOtherInstance are killed; when it returns false,
        /// nothing is stopped.
        /// </summary>
        public void StopWatcher()
        {
            var pw = new FolderWatcherService();
            var runningInstances = new List<int>();
            if (pw.HasOtherInstance(out runningInstances))
            {
                foreach (var pid in runningInstances)
                {
                    Process toKill = Process.GetProcessById(pid);
                    if (toKill != null)
                        toKill.Kill();
                }
            }
        }

        /// <summary>
        /// Deletes any WatchFolderRunner.lnk from the user's Startup folder, then creates
        /// BrideZo-WatchDog.lnk there only if it is missing, so an existing shortcut is kept as it
        /// is; any exception makes the method return false instead of propagating.
        /// </summary>
        public bool CreateShortCut()
        {
            try
            {
                string shortcutAddress = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup),
                    "WatchFolderRunner.lnk");

                //first remove the lnk
                if (System.IO.File.Exists(shortcutAddress))
                    System.IO.File.Delete(shortcutAddress);

                string startupPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup),
                    "BrideZo-WatchDog.lnk");

                if (System.IO.File.Exists(startupPath))
                    return true;

                WshShell shell = new WshShell();
                IWshShortcut_Class myShortcut = (IWshShortcut_Class)shell.CreateShortcut(startupPath);

                myShortcut.Description = "shortcut to watch folder";
                myShortcut.TargetPath = strWatchFolder;
                myShortcut.Arguments = "user desktop";
                myShortcut.IconLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WatchFolderRunner.exe");
                myShortcut.WindowStyle = 4;
                myShortcut.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;// path to exe file folder
                myShortcut.Save();

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}
