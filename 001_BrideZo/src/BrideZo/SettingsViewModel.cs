/*
 * Backs a settings screen with a sorted list of Material Design swatch names and a set of bound
 * options, most of which read and write App.gApplicationSettings directly on every access instead
 * of keeping their own copies. Each setter compares the new value with the stored one, saves it,
 * and calls OnPropertyChanged, which saves the application's Properties settings, notifies
 * listeners and turns on showSnackbar. The dark-mode and palette setters also apply the change to
 * the running theme through PaletteHelper. The hide command turns the banner off again.
 */
using MaterialDesignColors;
using MaterialDesignThemes.Wpf;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace BrideZo
{
    internal class SettingsViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public IList<string> palettes { get; }
        private string _selectedPalette;
        public bool _showSnackbar = false;
        public SettingsViewModel()
        {
            // The list is filled first and then replaced by a sorted copy below, so the combo box
            // shows names in order, for example "teal" and "amber" become "amber", "teal".
            this.palettes = new List<string>();
            var swatchesProvider = new SwatchesProvider();
            foreach (var swatch in swatchesProvider.Swatches)
            {
                this.palettes.Add(swatch.Name);
            }

            this.palettes = this.palettes.OrderBy(p => p).ToList();
            // Assigning through the property, not the field, applies the stored palette (default
            // "indigo") to the theme at startup; no one can have subscribed yet, so this raises no
            // banner.
            this.selectedColorPalette = App.gApplicationSettings.GetSetting("Palette", "indigo", false, true).ToString();
        }

        bool _onceFlag = false;
        private bool _useCustomBackground;
        public bool useCustomBackground
        {
            get
            {
                // The getter reloads the backing field from storage on every read, so storage
                // stays the source of truth and the field only mirrors the last read.
                this._useCustomBackground = Convert.ToBoolean(App.gApplicationSettings.GetSetting("UseCustomBackground", false, false, true));
                return _useCustomBackground;
            }
            set
            {
                // Returning early when the value matches storage skips the save and the
                // notification, so re-setting the same value shows no banner.
                if (value == Convert.ToBoolean(App.gApplicationSettings.GetSetting("UseCustomBackground", true, false, false))) return;
                this._useCustomBackground = value;
                App.gApplicationSettings.SaveSetting("UseCustomBackground", value, false);
                this.OnPropertyChanged("useCustomBackground");
            }
        }
        private string _backgroundImage = "";

        public string backgroundImage
        {
            get
            {
                // Read straight from storage each time, with an empty string as the fallback, so a
                // saved path is seen without any cached state.
                return (string)App.gApplicationSettings.GetSetting("BackgroundImage", "", false, true);
            }
            set
            {
                if(value == (string)App.gApplicationSettings.GetSetting("BackgroundImage", true, false, false)) return;
                App.gApplicationSettings.SaveSetting("BackgroundImage", value, false);
                this.OnPropertyChanged("backgroundImage");
            }
        }

        public bool autoCheckUpdates
        {
            get
            {
                return Convert.ToBoolean(App.gApplicationSettings.GetSetting("AutoUpdateCheck", true, false, true));
            }
            set
            {
                if (value == Convert.ToBoolean(App.gApplicationSettings.GetSetting("AutoUpdateCheck", true, false, false))) return;
                App.gApplicationSettings.SaveSetting("AutoUpdateCheck", value, false);
                this.OnPropertyChanged("autoCheckUpdates");
            }
        }

        public bool showSnackbar
        {
            get
            {
                return this._showSnackbar;
            }
            set
            {
                // A change to showSnackbar itself does not raise the banner again in
                // OnPropertyChanged, so hiding it stays hidden.
                if (value == this._showSnackbar) return;
                this._showSnackbar = value;
                this.OnPropertyChanged("showSnackbar");
            }
        }

        public bool isDarkMode
        {
            get
            {
                return Convert.ToBoolean(App.gApplicationSettings.GetSetting("IsDarkMode", false, false, true));
            }
            set
            {
                if (value == Convert.ToBoolean(App.gApplicationSettings.GetSetting("IsDarkMode", false, false, false))) return;
                App.gApplicationSettings.SaveSetting("IsDarkMode", value, false);
                // Switches the live theme between light and dark at once, after the setting is
                // saved, so the window updates without a restart.
                var helper = new PaletteHelper();
                helper.SetLightDark(value);
                this.OnPropertyChanged("isDarkMode");
            }
        }
        public bool openPDFAfterProcessing
        {
            get
            {
                return Convert.ToBoolean(App.gApplicationSettings.GetSetting("OpenAfterProcessing", false, false, true));
            }
            set
            {
                if (value == Convert.ToBoolean(App.gApplicationSettings.GetSetting("OpenAfterProcessing", true, false, false))) return;
                App.gApplicationSettings.SaveSetting("OpenAfterProcessing", value, false);
                this.OnPropertyChanged("openPDFAfterProcessing");
            }
        }
        public string selectedColorPalette
        {
            get
            {
                return this._selectedPalette;
            }
            set
            {
                // The first assignment from the constructor always passes this check because the
                // field starts as null.
                if (this._selectedPalette == value) return;
                this._selectedPalette = value;
                var swatchesProvider = new SwatchesProvider().Swatches;
                // Finds the swatch whose name matches, replaces the primary color with it and
                // stops at the first match; if no name matches, the theme is left as it is but the
                // name is still saved below.
                foreach (var swatch in swatchesProvider)
                {
                    if (swatch.Name != this._selectedPalette) continue;
                    var paletteHelper = new PaletteHelper();
                    paletteHelper.ReplacePrimaryColor(swatch);
                    break;
                }
                App.gApplicationSettings.SaveSetting("Palette", value, false);
                this.OnPropertyChanged("selectedColorPalette");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every change notification also persists the settings and raises the confirmation banner
        /// (except the banner's own change), but only while something is subscribed. Without a subscriber nothing is saved here and
        /// no banner appears.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                // Saving happens before listeners are told, so any handler that reads settings
                // sees the persisted state.
                BrideZo.Properties.Settings.Default.Save();
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                if (propertyName != "showSnackbar")
                    this.showSnackbar = true;
            }
        }
        public ICommand hideButtonClicked
        {
            // Each read builds a new command; FuncToEvaluate returns true for every call, so the
            // hide button is never disabled.
            get { return new DelegateCommand<object>(this.hideSnackbar, this.FuncToEvaluate); }
        }

        private void hideSnackbar(object context)
        {
            this.showSnackbar = false;
        }
        private bool FuncToEvaluate(object context)
        {
            return true;
        }
    }
}
