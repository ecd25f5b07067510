using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CountryEntry = BrideZo.CountryModel;

namespace BrideZo
{
    // Bodies of the closures that DRMOptionsView (the other version's MainWindow3) calls.
    public sealed partial class DRMOptionsView
    {
        // The first commit's ProtectButton (disabled while its files are locked) is the PROTECT button here.
        private Button ProtectButton => ShowDialogButton;

        private sealed partial class DelegateCache
        {
            internal void NotifyLimitReached() => new BuyMorePDFProcessingView().ShowDialog();

            internal bool IsRejected(KeyValuePair<string, bool> scanned) => !scanned.Value;

            // The upload prompt's action button hands over the link it shows; it goes to the clipboard.
            internal bool IsExpectedInput(string link)
            {
                Clipboard.SetText(link);
                return true;
            }
        }

        private sealed partial class ProtectionContext
        {
            internal void ProcessCountryLogEntry(CountryEntry country) => Log.Write(country.CountryCode + " " + country.CountryName, true);
        }

        private sealed partial class FileScanContext
        {
            /// <summary>
            /// Locks one file of a wildcard batch with the options on screen. Scanned records
            /// whether it was locked; the .pdfe goes to the output folder, else beside the file.
            /// </summary>
            internal void ProcessMultipleFile(string file)
            {
                var c = Context;
                var w = c.Owner;
                string folder = string.IsNullOrEmpty(w.OutputFolderBox.Text) ? Path.GetDirectoryName(file) : w.OutputFolderBox.Text;
                string output = Path.Combine(folder, Path.GetFileNameWithoutExtension(file) + ".pdfe");
                bool res = false;
                try
                {
                    res = c.Engine.AddDRMToPDF(file, output, w.ExpiryCheck.IsChecked.GetValueOrDefault(), w.GeoLockCheck.IsChecked.GetValueOrDefault(),
                        w.DomainLockCheck.IsChecked.GetValueOrDefault(), w.ExpireOnDateRadio.IsChecked.GetValueOrDefault(), c.ExpiryDate,
                        w.ExpireAfterDaysRadio.IsChecked.GetValueOrDefault(), c.ExpireDays, c.Countries, c.Domains,
                        w.UseCloudValidationCheck.IsChecked.GetValueOrDefault(false), w.UserPasswordBox.Password, w.OwnerPasswordBox.Password,
                        c.PrintLimited, c.MaxPrints);
                }
                catch (Exception ex)
                {
                    c.Log.Write(file + ": " + ex.Message, true);
                }
                Scanned[file] = res;
                if (res)
                    c.ResultPaths.Add(output);
            }
        }

        private sealed partial class ErrorCollector
        {
            internal void CollectName(KeyValuePair<string, bool> scanned) => Errors.Add(Path.GetFileName(scanned.Key));
        }
    }

    /// <summary>Appends lines to a log file in the temp folder; a failed write is ignored.</summary>
    internal class ActivityLog
    {
        private readonly string path;

        public ActivityLog(string fileName) => path = Path.Combine(Path.GetTempPath(), fileName);

        public void Write(string text, bool withTime)
        {
            try { File.AppendAllText(path, (withTime ? DateTime.Now.ToString("s") + " " : "") + text + Environment.NewLine); }
            catch (Exception) { }
        }
    }

    /// <summary>Country names for ISO 3166 two-letter codes, from the framework's region data.</summary>
    internal class CountryLookup
    {
        public static List<CountryEntry> All() => CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Select(c => { try { return new RegionInfo(c.Name); } catch (ArgumentException) { return null; } })
            .Where(r => r != null && r.TwoLetterISORegionName.Length == 2)
            .GroupBy(r => r.TwoLetterISORegionName)
            .Select(g => new CountryEntry { CountryCode = g.Key, CountryName = g.First().EnglishName })
            .OrderBy(c => c.CountryName).ToList();

        public string GetCountryName(string code)
        {
            try { return new RegionInfo(code).EnglishName; }
            catch (ArgumentException) { return string.Empty; }
        }
    }

    /// <summary>Lets the user tick countries; those already chosen start ticked.</summary>
    internal class CountryPickerDialog : Window
    {
        public List<CountryEntry> SelectedCountries = new List<CountryEntry>();

        public System.Windows.Forms.DialogResult ShowPicker(List<CountryEntry> current)
        {
            Title = "Select countries";
            Width = 320;
            Height = 480;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var list = new ListBox { SelectionMode = SelectionMode.Multiple, DisplayMemberPath = "CountryName" };
            var ok = new Button { Content = "OK", IsDefault = true, Margin = new Thickness(8) };
            ok.Click += (s, e) => DialogResult = true;
            var panel = new DockPanel();
            DockPanel.SetDock(ok, Dock.Bottom);
            panel.Children.Add(ok);
            panel.Children.Add(list);
            Content = panel;
            foreach (var country in CountryLookup.All())
            {
                list.Items.Add(country);
                if (current.Exists(c => c.CountryCode == country.CountryCode))
                    list.SelectedItems.Add(country);
            }
            if (ShowDialog() != true)
                return System.Windows.Forms.DialogResult.Cancel;
            foreach (CountryEntry country in list.SelectedItems)
            {
                country.isSelected = true;
                SelectedCountries.Add(country);
            }
            return System.Windows.Forms.DialogResult.OK;
        }
    }
}
