using System;
using System.IO;
using Aap.Security;
using Xunit;

namespace BrideZo.Tests
{
    /// <summary>
    /// The settings file and the encryption that BrideZo's start, licence and trial checks rest on.
    /// </summary>
    public class SettingsAndLicenceTests
    {
        private readonly string file = Path.Combine(TestFiles.NewFolder(), "settings.aap");

        [Fact]
        public void SettingsWrittenByOneRunAreReadBackByTheNextWithTheirTypes()
        {
            var install = Utility.toEpochDate(DateTime.Now);
            var first = new SettingsProvider.Settings(file);
            first.SaveSetting("IsDarkMode", true, false);
            first.SaveSetting("Maxthreads", 3, false);
            first.SaveSetting("license", "KEY-1", false);
            first.SaveSetting("PostMan", install, true);
            first.SaveToDisk();

            var next = new SettingsProvider.Settings(file);

            Assert.True(Convert.ToBoolean(next.GetSetting("IsDarkMode", false, false, true)));
            // PDFConverter unboxes this setting as an int.
            Assert.Equal(3, (int)next.GetSetting("Maxthreads", 1, false, true));
            Assert.Equal("KEY-1", next.GetSetting("license", "", false, true).ToString());
            Assert.Equal(install, Convert.ToDouble(next.GetSetting("PostMan", 0, true)));
            Assert.DoesNotContain(install.ToString("R"), File.ReadAllText(file));
            Assert.Equal("indigo", next.GetSetting("Palette", "indigo"));
        }

        [Fact]
        public void EncryptedFingerprintComparesEqualOnlyForTheSameFingerprint()
        {
            var key = new encryption().EncryptString("CPU-1234" + "VOL-5678");

            Assert.Equal(key, new encryption().EncryptString("CPU-1234" + "VOL-5678"));
            Assert.NotEqual(key, new encryption().EncryptString("CPU-1234" + "VOL-5679"));
            Assert.Equal("CPU-1234VOL-5678", new encryption().DecryptString(key));
        }

        [Fact]
        public void DefaultInstallDateIsTheSentinelThatStartsTheTrialClockAtFirstRun()
        {
            var settings = typeof(Utility).Assembly.GetType("BrideZo.Properties.Settings");
            var defaults = (System.Configuration.SettingsBase)settings.GetProperty("Default").GetValue(null);

            var epoch = double.Parse(new encryption().DecryptString((string)defaults["ID"]));

            Assert.Equal(new DateTime(1977, 2, 27), Utility.fromEpochDate(epoch).Date);
            Assert.Equal("", defaults["license"]);
        }
    }
}
