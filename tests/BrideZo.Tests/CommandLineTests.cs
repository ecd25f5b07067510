using BrideZo.CommandLineInterface;
using Newtonsoft.Json;
using Xunit;

namespace BrideZo.Tests
{
    /// <summary>
    /// The job format of /findreplace and /findreplacewjsonfile: a job file, or the JSON a parent
    /// passes to its /findreplace children, read into the payload the controller runs.
    /// </summary>
    public class CommandLineTests
    {
        [Fact]
        public void JobJsonReadsIntoThePayloadTheControllerRuns()
        {
            var job = @"{""fileName"":""C:\\Docs\\*.pdf"",""findReplacePairs"":{""2023"":""2024""},""useRegex"":true,
                ""pageRange"":""1-3"",""underline"":true,""outputFolder"":""C:\\Out"",""findReplacePairsFile"":""C:\\Jobs\\pairs.txt"",
                ""showResult"":true,""fileNameSuffix"":""v{{##}}""}";

            var model = JsonConvert.DeserializeObject<CommandLineController.FindReplacePayloadModel>(job);

            Assert.Equal(@"C:\Docs\*.pdf", model.fileName);
            Assert.Equal("2024", model.findReplacePairs["2023"]);
            Assert.True(model.useRegex && model.underline && model.showResult);
            Assert.False(model.strikethrough);
            Assert.Equal("1-3", model.pageRange);
            Assert.Equal(@"C:\Out", model.outputFolder);
            Assert.Equal(@"C:\Jobs\pairs.txt", model.findReplacePairsFile);
            Assert.Equal("v{{##}}", model.fileNameSuffix);

            var child = JsonConvert.DeserializeObject<CommandLineController.ResultModel>(@"{""Success"":false,""ErrorMessage"":""locked""}");
            Assert.False(child.Success);
            Assert.Equal("locked", child.ErrorMessage);
        }
    }
}
