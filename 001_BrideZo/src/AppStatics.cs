// Other versions' statics holder, joined to BrideZo.App's statics: deriving from BrideZo.App gives it
// LICENSE_TYPE_ENUM and the g* fields; the hidden-name members forward to the same fields.
namespace App.Windows
{
    using System;

    public abstract class LicenseManager : global::BrideZo.App
    {
        public sealed class Cell
        {
            private readonly Func<int> get;
            public Cell(Func<int> get) { this.get = get; }
            public int GetValue() => get();
        }

        public static readonly Cell LicenseKind = new Cell(() => (int)gApplicationEdition);
        public static readonly Cell DaysUsed = new Cell(() => gTotalDaysInstalled);
        public static global::SettingsProvider.Settings cyl => gApplicationSettings;
        public static string cyo() => gAppDataSettingsFolder;
    }
}
