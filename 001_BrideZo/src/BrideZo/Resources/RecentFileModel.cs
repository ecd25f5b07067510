namespace BrideZo.Resources.Base
{
    /// <summary>A file the reader opened, and when (epoch seconds).</summary>
    public class RecentFileModel
    {
        public string FilePath { get; set; }
        public double EpochDateLastOpened { get; set; }
    }
}
