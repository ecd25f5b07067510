using System.Collections.Generic;
using System.IO;
using BrideZo.CommandLineInterface;
using Xunit;

namespace BrideZo.Tests
{
    /// <summary>
    /// /findreplacewjsonfile: App.Main hands the job file's JSON to PreProcessFindReplaceJsonCommand,
    /// which names MessageBox (a WPF type) and so can't run under Mono; the test enters at the step it
    /// runs for each file, ProcessFindReplaceCommand(model). The find and replace after it fails under
    /// Mono (PDFUtility.preprocessPDF names WPF types); the pairs are read in before it.
    /// </summary>
    public class CommandLineTests
    {
        [Fact]
        public void PairsFileAddsItsPairsToTheJobsOwnWhichWin()
        {
            var folder = TestFiles.NewFolder();
            var pairsFile = Path.Combine(folder, "pairs.txt");
            File.WriteAllLines(pairsFile, new[] { "2023 => 1999", " Draft=>Final ", "a => b => c", "no arrow" });
            // A wildcard job's files all share the job's pairs, so they see what the file added.
            var pairs = new Dictionary<string, string> { { "2023", "2024" } };

            new CommandLineController().ProcessFindReplaceCommand(new CommandLineController.FindReplacePayloadModel
            {
                fileName = TestFiles.WritePdf(folder),
                findReplacePairs = pairs,
                findReplacePairsFile = pairsFile
            });

            Assert.Equal(new Dictionary<string, string> { { "2023", "2024" }, { "Draft", "Final" }, { "a", "b" } }, pairs);
        }
    }
}
