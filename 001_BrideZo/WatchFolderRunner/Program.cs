using System.Threading;

/// <summary>
/// WatchFolderRunner.exe "user desktop": watches the folders of every saved watch-folder job and
/// converts the PDFs that appear there, until the process is ended.
/// </summary>
static class Program
{
    static void Main()
    {
        // Settings and edition as BrideZo.App.Main reads them, so the trial quota applies here too.
        BrideZo.App.gApplicationSettings = BrideZo.Settings.SettingsController.InitializeSettings();
        BrideZo.App.ReadEdition();
        new FolderWatcherService().StartWatching();
        Thread.Sleep(Timeout.Infinite);
    }
}
