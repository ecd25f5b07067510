// Stand-in for BetterFolderBrowser (WK.Libraries.BetterFolderBrowserNS, not available here): picks one
// folder with WinForms' FolderBrowserDialog. RootFolder is a folder path or an Environment.SpecialFolder name.
using System;
using System.IO;
using System.Windows.Forms;

namespace WK.Libraries.BetterFolderBrowserNS
{
    public class BetterFolderBrowser
    {
        public string Title { get; set; }
        public string RootFolder { get; set; }
        public bool Multiselect { get; set; }
        public string SelectedFolder { get; private set; }

        public DialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = Title })
            {
                if (Directory.Exists(RootFolder)) dialog.SelectedPath = RootFolder;
                else if (Enum.TryParse(RootFolder, out Environment.SpecialFolder folder)) dialog.RootFolder = folder;
                var result = dialog.ShowDialog();
                if (result == DialogResult.OK) SelectedFolder = dialog.SelectedPath;
                return result;
            }
        }
    }
}
