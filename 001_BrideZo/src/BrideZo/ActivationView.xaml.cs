using BrideZo.Models;
using DevExpress.Mvvm;
using MaterialDesignColors.WpfExample.Domain;
using MaterialDesignThemes.Wpf;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace BrideZo
{


    /// <summary>
    /// Interaction logic for ActivationView.xaml
    /// </summary>
    /// 
    public partial class ActivationView : Window
    {
        public ActivationView()
        {
            InitializeComponent();
            // TrialExpiredFlow casts DataContext back to ActivationViewModel, so it must stay that
            // type.
            DataContext = new ActivationViewModel();
        }

        //
        // Summary:
        //     A utility function that force opens the activation dialog when a user must activate the app.
        //     The function will load the activation-pitch once activation fails of if the user closes the dialog.
        //     This function should be used if the trial has expired, or if the user has installed the app and the
        //     trial has expired. No other cases..
        public bool TrialExpiredFlow()
        {
            // ShowDialog blocks until the window closes, so ActivatedSuccessfully reflects any
            // activation made while it was open.
            ShowDialog();
            if (((ActivationViewModel)DataContext).ActivatedSuccessfully)
            {
                MessageBox.Show("Thank you for your support! You are awesome!", "BrideZo", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return true;
            }

            // Reached both when activation failed and when the user closed the window without
            // activating.
            ExpiryPitchView nagScreen = new ExpiryPitchView();
            nagScreen.ShowPitch();

            return false;
        }

    }


    /// <summary>
    /// The three license flags stay mutually exclusive: setting one true clears the other two.
    /// Setting one false clears nothing, so all three can be false at once.
    /// </summary>
    class ActivationViewModel : INotifyPropertyChanged
    {
        private bool _PerpertualLicense;
        private bool _SubscriptionLicense;
        private bool _BusinessLicense;
        private string _LicenseCode;
        private string _EmailAddress;
        private string _CompanyName;
        private bool _IsTrial;


        public bool ActivatedSuccessfully { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Read once at construction. CanActivate keeps activation disabled while this is null or
        /// empty.
        /// </summary>
        private string _MachineFingerprint = fingerPrintController.getRawMachineFingerPrint();
        private string _RegistrationMessage = "BrideZo is not registered.";
        private bool _ShowNagScreen = true;

        // We need to try and bind the UI if there's already a license.

        public ActivationViewModel()
        {
            // Flags are applied Perpetual, Subscription, then Business. Each true value clears the
            // others, so the last true one wins. For example, a license with IsPerpertual and
            // IsBusinessEdition both true ends with only BusinessLicense set.
            licenseModel license = licenseController.GetLicense();

            PerpertualLicense = license.IsPerpertual;
            SubscriptionLicense = license.IsSubscription;
            BusinessLicense = license.IsBusinessEdition;
            LicenseCode = license.licenseKey;
            EmailAddress = license.LicenseEmail;
            CompanyName = license.LicenseCompany;

            if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
            {
                // Registration message
                RegistrationMessage = "BrideZo is not registered.";
                // ShowNagScreen already starts true, so this set changes nothing and leaves the
                // license flags alone.
                ShowNagScreen = true;
                // Assigns the field directly, so the IsTrial setter's change to
                // SubscriptionLicense does not run here.
                _IsTrial = true;
            }
            else
            {
                RegistrationMessage = "You are awesome! BrideZo is registered!";
                // This setter sets SubscriptionLicense true, which clears the Perpetual and
                // Business flags loaded above.
                ShowNagScreen = false;
                // _IsTrial starts false, so this set changes nothing.
                IsTrial = false;
            }

        }

        /// <summary>
        /// Changing IsTrial sets SubscriptionLicense to its opposite. Turning trial off therefore
        /// selects subscription and clears the other license flags.
        /// </summary>
        public bool IsTrial
        {
            get => _IsTrial;
            set
            {
                if (value == _IsTrial)
                {
                    return;
                }

                _IsTrial = value;
                SubscriptionLicense = !value;
                OnPropertyChanged(nameof(IsTrial));
            }
        }


        /// <summary>
        /// Like IsTrial, a change here sets SubscriptionLicense to the opposite value.
        /// </summary>
        public bool ShowNagScreen
        {
            get => _ShowNagScreen;
            set
            {
                if (value == _ShowNagScreen)
                {
                    return;
                }

                _ShowNagScreen = value;
                SubscriptionLicense = !value;
                OnPropertyChanged(nameof(ShowNagScreen));
            }
        }

        public string RegistrationMessage
        {
            get => _RegistrationMessage;
            set
            {
                if (value == _RegistrationMessage)
                {
                    return;
                }

                _RegistrationMessage = value;
                OnPropertyChanged(nameof(RegistrationMessage));
            }
        }

        public string MachineFingerprint
        {
            get => _MachineFingerprint;
            set
            {
                if (value == _MachineFingerprint)
                {
                    return;
                }

                _MachineFingerprint = value;
                OnPropertyChanged(nameof(MachineFingerprint));
            }
        }

        /// <summary>
        /// The equality guard plus clearing only on true makes the mutual setters stop after one
        /// step. Each cleared flag is set to false and triggers nothing further.
        /// </summary>
        public bool PerpertualLicense
        {
            get => _PerpertualLicense;
            set
            {
                if (value == _PerpertualLicense)
                {
                    return;
                }

                _PerpertualLicense = value;
                if (value)
                {
                    SubscriptionLicense = !value;
                    BusinessLicense = !value;
                }
                OnPropertyChanged(nameof(PerpertualLicense));
            }
        }

        public bool SubscriptionLicense
        {
            get => _SubscriptionLicense;
            set
            {
                if (value == _SubscriptionLicense)
                {
                    return;
                }
                _SubscriptionLicense = value;
                if (value)
                {
                    PerpertualLicense = !value;
                    BusinessLicense = !value;
                }
                OnPropertyChanged(nameof(SubscriptionLicense));
            }
        }

        public bool BusinessLicense
        {
            get => _BusinessLicense;
            set
            {
                if (value == _BusinessLicense)
                {
                    return;
                }
                _BusinessLicense = value;
                if (value)
                {
                    SubscriptionLicense = !value;
                    PerpertualLicense = !value;
                }
                OnPropertyChanged(nameof(BusinessLicense));
            }
        }

        public string LicenseCode
        {
            get => _LicenseCode;
            set
            {
                if (value == _LicenseCode)
                {
                    return;
                }
                _LicenseCode = value;
                OnPropertyChanged(nameof(LicenseCode));
            }
        }

        public string EmailAddress
        {
            get => _EmailAddress;
            set
            {
                if (value == _EmailAddress)
                {
                    return;
                }
                _EmailAddress = value;
                OnPropertyChanged(nameof(EmailAddress));
            }
        }

        public string CompanyName
        {
            get => _CompanyName;
            set
            {
                if (value == _CompanyName)
                {
                    return;
                }
                _CompanyName = value;
                OnPropertyChanged(nameof(CompanyName));
            }
        }


        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ICommand ActivateButtonClicked
        {
            get
            {
                return new DelegateCommand<Object>(DoActivate, CanActivate);
            }

        }

        public ICommand BuyButtonClicked
        {
            get
            {
                return new DelegateCommand<Object>(GoToBuyPage, FuncToEvaluate);
            }
        }

        private void GoToBuyPage(object context)
        {
            Process.Start(@"https://shop.example/buynow");
        }


        /// <summary>
        /// Perpetual is checked first, then Subscription. Everything else, including all flags
        /// false, takes the business path.
        /// </summary>
        private async void DoActivate(object context)
        {
            if (PerpertualLicense)
            {
                await ActivatePerpetualLicense();
            }
            else if (SubscriptionLicense)
            {
                await ValidateSubscriptionLicense();
            }
            else
            {
                await ActivateBusinessLicense();
            }

        }

        private async Task ValidateSubscriptionLicense()
        {
            licenseModel m = new licenseModel();
            m.LicenseEmail = EmailAddress;

            if (licenseController.IsSubscriptionValid(m, true))
            {
                ActivatedSuccessfully = true;
                App.gApplicationSettings.SaveSetting("licenseEmail", EmailAddress, false);
                App.gApplicationSettings.SaveSetting("license", "", false); // Clear just in case
                App.gApplicationSettings.SaveSetting("IsPerpetual", false, false);
                App.gApplicationSettings.SaveSetting("IsSubscription", true, false);

                App.gApplicationSettings.SaveToDisk();
                // Subscription and perpetual activations both map to the STANDARD edition.
                App.gApplicationEdition = App.LICENSE_TYPE_ENUM.STANDARD;

                SampleMessageDialog d = new SampleMessageDialog();
                d.Message.Text = "License Applied Successfully!";
                // The registered state is set before awaiting the dialog, so the window already
                // shows it while the dialog is open.
                IsTrial = false;
                RegistrationMessage = "You are awesome! BrideZo is registered!";
                ShowNagScreen = false;
                // "RootDialog" must match the Identifier of a DialogHost in the window, or Show
                // has no host to open in.
                await DialogHost.Show(d, "RootDialog");
            }
            else
            {
                SampleMessageDialog d = new SampleMessageDialog();
                d.Message.Text = "Sorry, email address could not be validated!";
                await DialogHost.Show(d, "RootDialog");
            }


        }

        private async Task ActivateBusinessLicense()
        {
            BusinessActivationModel model = new BusinessActivationModel();

            model.CompanyName = CompanyName;
            model.EmailAddress = EmailAddress;
            model.MachineName = MachineFingerprint;

            BusinessAccountModel result = licenseController.ActivateBusinessInstallation(model);

            // A null result is the only failure signal from ActivateBusinessInstallation.
            if (result != null)
            {
                ActivatedSuccessfully = true;
                App.gApplicationSettings.SaveSetting("licenseEmail", result.EmailAddress, false);
                App.gApplicationSettings.SaveSetting("licenseCompany", result.CompanyName, false);
                App.gApplicationSettings.SaveSetting("IsBusinessEdition", true, false);
                App.gApplicationSettings.SaveSetting("BusinessEdition", result.BusinessEdition, false);
                App.gApplicationSettings.SaveSetting("IsPerpetual", false, false);
                App.gApplicationSettings.SaveSetting("IsSubscription", false, false);
                App.gApplicationSettings.SaveSetting("BusinessId", result.Id, false);


                App.gApplicationSettings.SaveToDisk();

                // PDF limits by edition: STANDARD 20, GOLD 100, PLATINUM 1000, DIAMOND
                // int.MaxValue. Any other edition leaves both globals unchanged, even though the
                // settings above were already saved.
                switch (result.BusinessEdition)
                {
                    case BusinessAccountEditionEnum.GOLD:
                        App.gApplicationEdition = App.LICENSE_TYPE_ENUM.BUSINESS_GOLD;
                        App.gTotalPDFsAllowed = 100;
                        break;
                    case BusinessAccountEditionEnum.STANDARD:
                        App.gApplicationEdition = App.LICENSE_TYPE_ENUM.BUSINESS_STANDARD;
                        App.gTotalPDFsAllowed = 20;
                        break;
                    case BusinessAccountEditionEnum.PLATINUM:
                        App.gApplicationEdition = App.LICENSE_TYPE_ENUM.BUSINESS_PLATINUM;
                        App.gTotalPDFsAllowed = 1000;
                        break;
                    case BusinessAccountEditionEnum.DIAMOND:
                        App.gApplicationEdition = App.LICENSE_TYPE_ENUM.BUSINESS_DIAMOND;
                        App.gTotalPDFsAllowed = int.MaxValue;
                        break;
                }
                SampleMessageDialog d = new SampleMessageDialog();
                d.Message.Text = "License Applied Successfully!";
                IsTrial = false;
                RegistrationMessage = "You are awesome! BrideZo is registered!";
                ShowNagScreen = false;
                await DialogHost.Show(d, "RootDialog");
            }
            else
            {
                SampleMessageDialog d = new SampleMessageDialog();
                d.Message.Text = "Could not activate BrideZo with the specified email address and company name!";
                await DialogHost.Show(d, "RootDialog");
                // The code is cleared only after the dialog is dismissed.
                LicenseCode = "";
                return;
            }

        }

        private async Task ActivatePerpetualLicense()
        {
            // The key must equal this machine's encrypted fingerprint exactly. String == is an
            // ordinal, case-sensitive comparison.
            if (fingerPrintController.getEncMachineFingerPrint() == LicenseCode)
            {
                ActivatedSuccessfully = true;
                App.gApplicationSettings.SaveSetting("license", LicenseCode, false);
                App.gApplicationSettings.SaveSetting("licenseEmail", "", false); // Clear just in case
                App.gApplicationSettings.SaveSetting("IsPerpetual", true, false);
                App.gApplicationSettings.SaveSetting("IsSubscription", false, false);

                App.gApplicationSettings.SaveToDisk();
                App.gApplicationEdition = App.LICENSE_TYPE_ENUM.STANDARD;

                SampleMessageDialog d = new SampleMessageDialog();
                d.Message.Text = "License Applied Successfully!";
                IsTrial = false;
                RegistrationMessage = "You are awesome! BrideZo is registered!";
                ShowNagScreen = false;
                await DialogHost.Show(d, "RootDialog");
            }
            else
            {
                SampleMessageDialog d = new SampleMessageDialog();
                d.Message.Text = "Invalid license!";
                await DialogHost.Show(d, "RootDialog");
                // With the code empty, CanActivate disables Activate for a perpetual license until
                // a new code is entered.
                LicenseCode = "";
                return;
            }
        }

        /// <summary>
        /// Only checks that required fields are present, not their format. Subscription needs an
        /// email, perpetual a code, business an email and company. With no flag set, only the
        /// fingerprint is required.
        /// </summary>
        private bool CanActivate(object context)
        {
            // Loose validation
            if (string.IsNullOrEmpty(MachineFingerprint))
            {
                return false;
            }

            if (SubscriptionLicense && string.IsNullOrEmpty(EmailAddress))
            {
                return false;
            }

            if (PerpertualLicense && string.IsNullOrEmpty(LicenseCode))
            {
                return false;
            }

            if (BusinessLicense && (string.IsNullOrEmpty(EmailAddress) | string.IsNullOrEmpty(CompanyName)))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Keeps the Buy command always enabled.
        /// </summary>
        private Boolean FuncToEvaluate(object context)
        {
            return true;
        }
    }
}
