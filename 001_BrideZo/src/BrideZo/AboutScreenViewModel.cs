/*
 * Holds the state of an about/license screen for WPF data binding: version text, the raw machine
 * fingerprint, the license entered, and whether the buy button shows. Field initializers read the
 * saved license setting and both fingerprint forms when an instance is built, and the constructor
 * then sets button visibility from the current application edition. Validation compares the
 * entered license with the encrypted fingerprint each time it is queried, and updates licenseValid
 * as a side effect. The apply command repeats that check and, on a match, saves the setting,
 * switches the edition to STANDARD and hides the buy button.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;
using DevExpress.Mvvm.Native;
using MaterialDesignColors.WpfExample.Domain;
using MaterialDesignThemes.Wpf;
using Prism.Commands;

namespace BrideZo
{
    public class AboutScreenViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private bool _licenseValid;
        public bool buyButtonVisible
        {
            get { return _buyButtonVisible; }
            set
            {
                if (_buyButtonVisible == value) return;
                _buyButtonVisible = value;
                OnPropertyChanged("buyButtonVisible");
            }
        }

        /// <summary>
        /// Validation indexer queried per bound property. For "license", a null or empty value, or
        /// one that differs from the encrypted fingerprint after both are trimmed, sets
        /// licenseValid false and returns the message. Any other column name, or a match, sets
        /// licenseValid true and returns an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                var result = string.Empty;
                if (columnName == "license")
                    if (string.IsNullOrEmpty(license) || license.Trim() != _encMachineFP.Trim())
                    {
                        licenseValid = false;
                        return "Please enter a valid license";
                    }
                licenseValid = true;
                return result;
            }
        }

        /// <summary>
        /// Has no setter and is not assigned here, so it stays null.
        /// </summary>
        public string Error { get; }

        public bool licenseValid
        {
            get { return _licenseValid; }
            set
            {
                if (_licenseValid == value) return;
                _licenseValid = value;
                OnPropertyChanged("licenseValid");
            }
        }
        public string machineFP
        {
            get { return _machineFP; }
            set
            {
                if (_machineFP == value) return;
                _machineFP = value;
                OnPropertyChanged("machineFP");
            }
        }

        /// <summary>
        /// Built once per instance, so a build number of 1234 gives "BrideZo v3.1234".
        /// </summary>
        string _versionInfo = "BrideZo v3." + Utility.GetBuildNumber();
        public string versionInfo
        {
            get { return _versionInfo; }
            set
            {
                if (value == _versionInfo) return;
                _versionInfo = value;
                OnPropertyChanged("versionInfo");
            }
        }

        string _license = App.gApplicationSettings.GetSetting("license", "").ToString();
        public string license
        {
            get { return _license; }
            set
            {
                if (_license == value) return;
                _license = value;
                OnPropertyChanged("license");
            }
        }
        /// <summary>
        /// Field initializers run in textual order before the constructor body, so the saved
        /// license and both fingerprint forms are already set when the constructor runs.
        /// </summary>
        string _machineFP = fingerPrintController.getRawMachineFingerPrint();
        private string _encMachineFP = fingerPrintController.getEncMachineFingerPrint();
        private bool _buyButtonVisible = true;

        /// <summary>
        /// Expression-bodied, so each read builds a new DelegateCommand; FuncToEvaluate returns
        /// true, so the command is always enabled.
        /// </summary>
        public ICommand applyButtonClicked => new DelegateCommand<object>(applyLicense, FuncToEvaluate);

        public ICommand buyButtonClicked => new DelegateCommand<object>(buyButton, FuncToEvaluate);

        /// <summary>
        /// Opens the purchase page through the shell; any exception is caught and nothing is shown.
        /// </summary>
        private void buyButton(object context)
        {
            try
            {
                System.Diagnostics.Process.Start("https://shop.example/buynow");
            }
            catch (Exception buybuttonException)
            {
                
            }
        }

        private async void applyLicense(object context)
        {

            // Compares exactly, without the trimming the validation indexer applies, against a
            // freshly fetched encrypted fingerprint.
            if (fingerPrintController.getEncMachineFingerPrint() == license)
            {
                App.gApplicationSettings.SaveSetting("license", license);
                App.gApplicationEdition = App.LICENSE_TYPE_ENUM.STANDARD;
                buyButtonVisible = false;
                await DialogHost.Show(new SampleMessageDialog {Message = {Text = "License Applied Successfully!"}},
                    "RootDialog");
            }
            else
            {
                await DialogHost.Show(new SampleMessageDialog {Message = {Text = "Invalid license!"}}, "RootDialog");
                // Clears the entered license after the invalid-license dialog closes, so the user
                // starts again from an empty box.
                license = "";
            }
        }

        private bool FuncToEvaluate(object context)
        {
            return true;
        }

        public AboutScreenViewModel()
        {
            // The buy button field starts true; only the STANDARD edition turns it off here.
            if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.STANDARD)
            {
                buyButtonVisible = false;
            }
            else
            {
                buyButtonVisible = true;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when there are subscribers.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
