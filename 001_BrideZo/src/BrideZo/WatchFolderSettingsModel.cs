// The list and settings screens name this job WatchFolderSettingsModel; the settings database and the runner name it FolderWatchJob.
global using WatchFolderSettingsModel = BrideZo.FolderWatchJob;

namespace BrideZo
{
    /// <summary>
    /// One watch-folder rule. Id stays the same when a rule is edited, so saving reuses it.
    /// </summary>
    public class FolderWatchJob
    {
        public string Id { get; set; }
        
        public string folderToWatch { get; set; }
        public string fileMask { get; set; }
        
        public bool convertToWord { get; set; }
        public bool convertToExcel { get; set; }
        public bool convertToPowerPoint { get; set; }
        public bool convertToHTML { get; set; }
        public bool convertToJPG { get; set; }
        public string outputFolder { get; set; }
        public bool deleteOriginal { get; set; }
        public bool overwriteExisting { get; set; }
    }
}
