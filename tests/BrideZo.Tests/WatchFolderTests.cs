using System;
using System.IO;
using System.Threading;
using BrideZo.Data_Access;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

namespace BrideZo.Tests
{
    /// <summary>
    /// Watch folders: jobs kept in the settings database, and FolderWatcherService (what
    /// WatchFolderRunner.exe runs) acting on a PDF dropped into a watched folder.
    /// </summary>
    public class WatchFolderTests
    {
        private readonly string folder = TestFiles.NewFolder();

        // Each test has a database of its own.
        public WatchFolderTests() => MainData.DataFolder = folder;

        private FolderWatchJob Job(string watched) => new FolderWatchJob
        {
            Id = Guid.NewGuid().ToString(),
            folderToWatch = watched,
            fileMask = "*.pdf",
            convertToWord = true,
            convertToHTML = true,
            outputFolder = Directory.CreateDirectory(Path.Combine(folder, "out")).FullName,
            overwriteExisting = true
        };

        private static void AssertSameJob(FolderWatchJob expected, FolderWatchJob actual)
        {
            foreach (var property in typeof(FolderWatchJob).GetProperties())
                Assert.Equal(property.GetValue(expected), property.GetValue(actual));
        }

        [Fact]
        public void SavedJobIsReadBackWholeByIdAndByFolderThenDeleted()
        {
            var controller = new WatchFolderSettingsController();
            // The quote in the folder's name must survive the SQL's quoting.
            var job = Job(@"C:\Owner's scans\");

            Assert.True(controller.SaveSettings(job).Result);

            AssertSameJob(job, controller.GetSettings(job.Id).Result);
            AssertSameJob(job, Assert.Single(controller.GetAllSettingsForFolder(job.folderToWatch).Result));
            // Saving it again replaces its row.
            job.convertToJPG = job.deleteOriginal = true;
            controller.SaveSettings(job).Wait();
            AssertSameJob(job, Assert.Single(controller.GetAllSettings().Result));
            Assert.True(controller.DeleteSetting(job.Id).Result);
            Assert.Null(controller.GetSettings(job.Id).Result);
            Assert.Empty(controller.GetAllSettings().Result);
        }

        /// <summary>
        /// Saves the job for a new watched folder, starts the watcher and drops a PDF there. The
        /// watcher looks a file's folder up with the hidden folder suffix (StringTable.biy(276891425))
        /// appended unless the folder's name ends with it, so the folder's name does.
        /// </summary>
        private string Drop(Action<FolderWatchJob> setUp)
        {
            var job = Job(Directory.CreateDirectory(Path.Combine(folder, "in" + StringTable.biy(276891425))).FullName);
            job.convertToHTML = false;
            setUp(job);
            new WatchFolderSettingsController().SaveSettings(job).Wait();
            new FolderWatcherService().StartWatching();
            return TestFiles.WritePdf(job.folderToWatch);
        }

        private static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 300; i++, Thread.Sleep(100))
            {
                try { if (done()) return true; }
                catch (IOException) { }
            }
            return false;
        }

        [Fact]
        public void RunnerKeepsAnOutputAlreadyThereUnlessTheJobOverwrites()
        {
            var docx = Path.Combine(folder, "out", "sample.docx");
            var pdf = Drop(job =>
            {
                job.overwriteExisting = false;
                job.deleteOriginal = true;
                File.WriteAllText(docx, "earlier");
            });

            Assert.True(WaitFor(() => !File.Exists(pdf)));
            Assert.Equal("earlier", File.ReadAllText(docx));
        }

        [WpfFact]
        public void RunnerConvertsADroppedPdfAndKeepsTheOriginal()
        {
            var pdf = Drop(job => { });

            Assert.True(WaitFor(() =>
            {
                using (var word = WordprocessingDocument.Open(Path.Combine(folder, "out", "sample.docx"), false))
                    return word.MainDocumentPart.Document.Body.InnerText.Contains("Hello BrideZo");
            }));
            Assert.True(File.Exists(pdf));
        }
    }

    /// <summary>
    /// A test that Mono cannot run: PDFConverter.convertPDFsToFormat reads BrideZo.App, a WPF type
    /// (its settings, and its edition through PDFUtility.preprocessPDF).
    /// </summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (Type.GetType("Mono.Runtime") != null)
                Skip = "needs WPF (PDFConverter.convertPDFsToFormat reads BrideZo.App)";
        }
    }
}
