/*
 * Exposes application settings to WPF bindings, with most properties reading and writing through
 * LicenseManager.cyl rather than fields. Each setter returns early when the value matches the
 * stored one; otherwise it saves, applies any visual change, and calls OnPropertyChanged. That
 * method saves the settings object, raises the event, and then turns on the snackbar for every
 * change except the snackbar's own. The palette list comes from the available swatches, sorted by
 * name. The commands are always executable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using App.Windows;
using MaterialDesignColors;
using MaterialDesignThemes.Wpf;

internal sealed class SettingsViewModel : INotifyPropertyChanged
{
    private string colorPalette;

    private readonly IList<string> paletteNames;

    /// <summary>
    /// Writing this field directly skips the notification that the showSnackbar setter raises.
    /// </summary>
    public bool snackbarShown;

    private bool customBackground;

    public SettingsViewModel()
    {
        // The list is assigned first because palettes returns it and the loop below adds to it
        // through that property.
        paletteNames = new List<string>();
        foreach (Swatch swatch in new SwatchesProvider().Swatches)
        {
            palettes.Add(swatch.Name);
        }

        // Replaces the filled list with a name-sorted copy; palettes then returns the sorted one.
        paletteNames = Enumerable.ToList(Enumerable.OrderBy(palettes, cp => cp));
        // Runs the full setter, which applies the swatch and saves the value. No handler is
        // attached yet, so OnPropertyChanged neither raises the event nor shows the snackbar.
        selectedColorPalette = LicenseManager.cyl.GetSetting(StringTable.biy(276895858), StringTable.biy(276895840), false, true).ToString();
    }

    public IList<string> palettes => paletteNames;

    public bool useCustomBackground
    {
        get
        {
            // Each read fetches the stored value again and caches it in customBackground.
            customBackground = Convert.ToBoolean(LicenseManager.cyl.GetSetting(StringTable.biy(276895853), false, false, true));
            return customBackground;
        }

        set
        {
            // A value equal to the stored setting returns here, so nothing is saved and no
            // notification is raised.
            if (value == Convert.ToBoolean(LicenseManager.cyl.GetSetting(StringTable.biy(276895853), true, false, false)))
            {
                return;
            }

            customBackground = value;
            LicenseManager.cyl.SaveSetting(StringTable.biy(276895853), value, false);
            OnPropertyChanged(StringTable.biy(276895853));
        }
    }

    public string backgroundImage
    {
        get { return (string)LicenseManager.cyl.GetSetting(StringTable.biy(276896393), string.Empty, false, true); }

        set
        {
            if (value == (string)LicenseManager.cyl.GetSetting(StringTable.biy(276896393), true, false, false))
            {
                return;
            }

            LicenseManager.cyl.SaveSetting(StringTable.biy(276896393), value, false);
            OnPropertyChanged(StringTable.biy(276896393));
        }
    }

    public bool autoCheckUpdates
    {
        get { return Convert.ToBoolean(LicenseManager.cyl.GetSetting(StringTable.biy(276920109), true, false, true)); }

        set
        {
            if (value == Convert.ToBoolean(LicenseManager.cyl.GetSetting(StringTable.biy(276920109), true, false, false)))
            {
                return;
            }

            LicenseManager.cyl.SaveSetting(StringTable.biy(276920109), value, false);
            OnPropertyChanged(StringTable.biy(276908412));
        }
    }

    public bool showSnackbar
    {
        get { return snackbarShown; }

        set
        {
            if (value == snackbarShown)
            {
                return;
            }

            snackbarShown = value;
            OnPropertyChanged(StringTable.biy(276919371));
        }
    }

    public bool isDarkMode
    {
        get { return Convert.ToBoolean(LicenseManager.cyl.GetSetting(StringTable.biy(276895751), false, false, true)); }

        set
        {
            if (value == Convert.ToBoolean(LicenseManager.cyl.GetSetting(StringTable.biy(276895751), false, false, false)))
            {
                return;
            }

            LicenseManager.cyl.SaveSetting(StringTable.biy(276895751), value, false);
            // The theme is switched right after saving, so the visible mode follows the stored
            // value.
            new PaletteHelper().SetLightDark(value);
            OnPropertyChanged(StringTable.biy(276908307));
        }
    }

    public bool openPDFAfterProcessing
    {
        get { return Convert.ToBoolean(LicenseManager.cyl.GetSetting(StringTable.biy(276918584), false, false, true)); }

        set
        {
            if (value == Convert.ToBoolean(LicenseManager.cyl.GetSetting(StringTable.biy(276918584), true, false, false)))
            {
                return;
            }

            LicenseManager.cyl.SaveSetting(StringTable.biy(276918584), value, false);
            OnPropertyChanged(StringTable.biy(276908292));
        }
    }

    public string selectedColorPalette
    {
        get { return colorPalette; }

        set
        {
            if (colorPalette == value)
            {
                return;
            }

            colorPalette = value;

            // Only the first swatch with a matching name is applied; with no match the primary
            // colour stays unchanged, but the name is still saved.
            foreach (Swatch swatch in new SwatchesProvider().Swatches)
            {
                if (swatch.Name == colorPalette)
                {
                    new PaletteHelper().ReplacePrimaryColor(swatch);
                    break;
                }
            }

            LicenseManager.cyl.SaveSetting(StringTable.biy(276895858), value, false);
            OnPropertyChanged(StringTable.biy(276908321));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string info)
    {
        // With no handler attached nothing happens, not even the settings save.
        if (PropertyChanged != null)
        {
            BrideZo.Properties.Settings.GetInstance().Save();
            PropertyChanged(this, new PropertyChangedEventArgs(info));
            // This re-enters OnPropertyChanged through the showSnackbar setter. A change to
            // showSnackbar itself does not set the flag again, which ends the recursion.
            if (info != StringTable.biy(276919371))
            {
                showSnackbar = true;
            }
        }
    }

    public System.Windows.Input.ICommand hideButtonClicked
    {
        // Each read builds a new command object; CanExecute always returns true.
        get { return new Prism.Commands.DelegateCommand<object>(HideSnackbar, CanExecute); }
    }

    public System.Windows.Input.ICommand showEmailSettingsCommand
    {
        get { return new Prism.Commands.DelegateCommand<object>(ShowEmailSettings, CanExecute); }
    }

    private void ShowEmailSettings(object parameter)
    {
        // ShowDialog blocks until the window closes.
        LoginWindow window = new LoginWindow();
        window.ShowDialog();
    }

    private void HideSnackbar(object parameter)
    {
        showSnackbar = false;
    }

    private bool CanExecute(object parameter)
    {
        return true;
    }
}
