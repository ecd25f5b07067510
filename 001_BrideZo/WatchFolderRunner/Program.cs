using System.Threading;

/// <summary>
/// WatchFolderRunner.exe "user desktop": watches the folders of every saved watch-folder job and
/// converts the PDFs that appear there, until the process is ended.
/// </summary>
static class Program
{
    static void Main()
    {
        new FolderWatcherService().StartWatching();
        Thread.Sleep(Timeout.Infinite);
    }
}
