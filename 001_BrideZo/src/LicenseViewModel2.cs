/*
 * Backs a license dialog: it loads the current license at construction, exposes bindable fields
 * and three mutually exclusive license-kind flags, and runs the matching activation path when the
 * activate command fires. Each property setter returns early on an unchanged value and otherwise
 * raises PropertyChanged, and several setters cascade into the others. A successful activation
 * writes settings to LicenseManager.Ini, saves them to disk, updates LicenseManager.LicenseType
 * and then switches the view to the licensed state before showing a message.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using System.Windows;
using MaterialDesignThemes.Wpf;
using System.Windows.Input;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using App.Windows;

internal sealed class LicenseViewModel2 : INotifyPropertyChanged
{
    private string machineId = MachineIdentity.GetMachineId();
    private string licenseCode;
    private string emailAddress;
    private string companyName;

    private bool perpertualLicense; 
    private bool subscriptionLicense; 
    private bool businessLicense;

    /// <summary>
    /// Starts in the unlicensed state. The constructor overwrites these values from the loaded
    /// license.
    /// </summary>
    private string registrationMessage = Locales.UnlicensedSoftware;
    private bool            showNagScreen = true;
    private Visibility canGetActivationOnline = Visibility.Collapsed;

    private bool isTrial = false;

    // Event for property changed Notification
    public event PropertyChangedEventHandler PropertyChanged;


    public bool ActivatedSuccessfully { get; set; }

    #region Constructor
    public LicenseViewModel2()
    {
        // The three flag assignments below run in this order, so when the loaded license has more
        // than one kind set, the last true one wins. For example, perpetual and business both true
        // gives Perpertual=true, then Business=true, which clears Perpertual.
        LicenseInfo2 license = LicenseManager.LoadTrialLicenseRemote(null);

        this.PerpertualLicense          = license.IsPerpertual;
        this.SubscriptionLicense        = license.IsSubscription;
        this.BusinessLicense            = license.IsBusinessEdition;

        this.LicenseCode                = license.licenseKey;
        this.EmailAddress               = license.LicenseEmail;
        this.CompanyName                = license.LicenseCompany;

        if (App.Windows.LicenseManager.LicenseType.GetValue() == 99) // 99 = License.TRIAL
        {
            this.RegistrationMessage = Locales.UnlicensedSoftware;
            this.ShowNagScreen = true;
            // Writes the field directly, so no IsTrial notification fires and the IsTrial setter's
            // side effect on SubscriptionLicense does not run.
            isTrial = true;
        }
        else
        {
            this.RegistrationMessage = Locales.LicensedSoftwareMsg;
            this.ShowNagScreen = false;
            // isTrial already starts false, so this setter returns early and leaves
            // SubscriptionLicense untouched.
            IsTrial = false;
        }
    }
    #endregion

    #region Properties

    public Visibility CanGetActivationOnline
    {
        get { return canGetActivationOnline; }
        set
        {
            if (value == canGetActivationOnline) return;
            canGetActivationOnline = value;
            RaisePropertyChanged("CanGetActivationOnline");
        }
    }

    /// <summary>
    /// Leaving trial selects the subscription kind, and entering trial clears it.
    /// </summary>
    public bool IsTrial
    {
        get { return isTrial; }
        set
        {
            if (value == isTrial) return;
            isTrial = value;

            SubscriptionLicense = !value;

            RaisePropertyChanged("IsTrial");
        }
    }
    public bool ShowNagScreen
    {
        get { return showNagScreen; }
        set
        {
            if (value == showNagScreen) return;
            showNagScreen = value;
            RaisePropertyChanged("ShowNagScreen");
        }
    }
    public string RegistrationMessage
    {
        get { return registrationMessage; }
        set
        {
            if (value == registrationMessage) return;
            registrationMessage = value;
            RaisePropertyChanged("RegistrationMessage");
        }
    }
    public string MachineFingerprint
    {
        get { return machineId; }
        set
        {
            if (value == machineId) return;
            machineId = value;
            RaisePropertyChanged("MachineFingerprint");
        }
    }

    /// <summary>
    /// Only a true value clears the other two flags and changes CanGetActivationOnline; setting
    /// false leaves them as they are.
    /// </summary>
    public bool PerpertualLicense
    {
        get { return perpertualLicense; }
        set
        {
            if (value == perpertualLicense) return;
            perpertualLicense = value;
            // Makes the flags act like radio buttons. Only the perpetual kind shows the
            // online-activation option.
            if (value)
            {
                // These nested setters set false, so they cannot recurse back into this setter's
                // true branch.
                SubscriptionLicense = !value;
                BusinessLicense = !value;
                CanGetActivationOnline = Visibility.Visible;
            }
            RaisePropertyChanged("PerpertualLicense");
        }
    }
    /// <summary>
    /// Selecting a subscription clears the other two flags and hides online activation.
    /// </summary>
    public bool SubscriptionLicense
    {
        get { return subscriptionLicense; }
        set
        {
            if (value == subscriptionLicense) return;
            subscriptionLicense = value;
            if (value)
            {
                PerpertualLicense = !value;
                BusinessLicense = !value;
                CanGetActivationOnline = Visibility.Collapsed;
            }
            RaisePropertyChanged("SubscriptionLicense");
        }
    }
    /// <summary>
    /// Selecting the business kind clears the other two flags and hides online activation.
    /// </summary>
    public bool BusinessLicense
    {
        get { return businessLicense; }
        set
        {
            if (value == businessLicense) return;
            businessLicense = value;
            if (value)
            {
                SubscriptionLicense = !value;
                PerpertualLicense = !value;
                CanGetActivationOnline = Visibility.Collapsed;
            }
            RaisePropertyChanged("BusinessLicense");
        }
    }
    public string LicenseCode
    {
        get { return licenseCode; }
        set
        {
            if (value == licenseCode) return;
            licenseCode = value;
            RaisePropertyChanged("LicenseCode");
        }
    }
    public string EmailAddress
    {
        get { return emailAddress; }
        set
        {
            if (value == emailAddress) return;
            emailAddress = value;
            RaisePropertyChanged("EmailAddress");
        }
    }
    public string CompanyName
    {
        get { return companyName; }
        set
        {
            if (value == companyName) return;
            companyName = value;
            RaisePropertyChanged("CompanyName");
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Copy-free check-then-invoke on the event. Handlers receive the property name as a literal
    /// string.
    /// </summary>
    protected void RaisePropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    #endregion


    #region Commands
    /// <summary>
    /// Each get builds a new DelegateCommand, so bindings receive a fresh command object.
    /// </summary>
    public ICommand ActivateOnlineClicked
    {
        get
        {
            return new DelegateCommand<object>(OnActivateOnlinePreview, CanActivateOnlineClicked);
        }
    }
    public ICommand ActivateButtonClicked
    {
        get
        {
            return new DelegateCommand<object>(OnActivatePreview, CanActivateClicked);
        }
    }
    public ICommand BuyButtonClicked
    {
        get
        {
            // Buy reuses the online-activation predicate, which always allows it.
            return new DelegateCommand<object>(OnBuyPreview, CanActivateOnlineClicked);
        }
    }
    #endregion


    #region PreviewHandlers
    void OnBuyPreview(object obj)
    {

        Process.Start(Links.Store);

    }

    void OnActivateOnlinePreview(object obj)
    {
        Process.Start(StringTable.Get(276904209));
    }

    /// <summary>
    /// async void, so exceptions from the awaited tasks are not returned to the command. If neither
    /// perpetual nor subscription is selected, the business path runs even when BusinessLicense is
    /// false.
    /// </summary>
    async void OnActivatePreview(object obj)
    {
        if (PerpertualLicense)
            await ActivatePerpetualTask();
        else if (SubscriptionLicense)
            await ActivateSubscriptionTask();
        else
            await ActivateBusinessEditionTask();
    }

    async Task ActivateBusinessEditionTask()
    {
        var request = new RegistrationRequest
        {
            CompanyName = CompanyName,
            EmailAddress = EmailAddress
        };
        request.SetMachineId(MachineFingerprint);
        // A null record means activation failed, and the else branch handles it.
        BusinessRecord record = LicenseManager.FetchLicense(request);

        if (record != null)
        {

            ActivatedSuccessfully = true;
            // Every setting is staged through SaveSetting, and SaveToDisk runs once after all of
            // them.
            App.Windows.LicenseManager.Ini.SaveSetting(INI_SECTIONS.BUSINESS_USER_EMAIL, record.EmailAddress, false);
            App.Windows.LicenseManager.Ini.SaveSetting(StringTable.Get(276899005), record.CompanyName, false);
            App.Windows.LicenseManager.Ini.SaveSetting(StringTable.Get(276904786), true, false);
            App.Windows.LicenseManager.Ini.SaveSetting(StringTable.Get(276904778), record.BusinessEdition, false);
            App.Windows.LicenseManager.Ini.SaveSetting(INI_SECTIONS.TRIAL_USER_ACTIVATION, false, false);
            App.Windows.LicenseManager.Ini.SaveSetting(INI_SECTIONS.SUBSCRIPTION_ACTIVATION, false, false);
            App.Windows.LicenseManager.Ini.SaveSetting(StringTable.Get(276904711), record.Id, false);
            App.Windows.LicenseManager.Ini.SaveToDisk();

            // The tier picks both the license type and the user limit: GOLD 100, STANDARD 20,
            // PLATINUM 1000 and DIAMOND int.MaxValue. Any other tier leaves both values unchanged.
            switch (record.BusinessEdition)
            {
                case MembershipTier.GOLD:
                    App.Windows.LicenseManager.LicenseType.SetValue((int)App.Windows.LicenseManager.LICENSE_TYPE_ENUM.BUSINESS_GOLD);
                    App.Windows.LicenseManager.UserLimit.SetValue(100);
                    break;
                case MembershipTier.STANDARD:
                    App.Windows.LicenseManager.LicenseType.SetValue((int)App.Windows.LicenseManager.LICENSE_TYPE_ENUM.BUSINESS_STANDARD);
                    App.Windows.LicenseManager.UserLimit.SetValue(20);
                    break;
                case MembershipTier.PLATINUM:
                    App.Windows.LicenseManager.LicenseType.SetValue((int)App.Windows.LicenseManager.LICENSE_TYPE_ENUM.BUSINESS_PLATINUM);
                    App.Windows.LicenseManager.UserLimit.SetValue(1000);
                    break;
                case MembershipTier.DIAMOND:
                    App.Windows.LicenseManager.LicenseType.SetValue((int)App.Windows.LicenseManager.LICENSE_TYPE_ENUM.BUSINESS_DIAMOND);
                    App.Windows.LicenseManager.UserLimit.SetValue(int.MaxValue);
                    break;
            }

            var message = new MessageControl
            {
                MessageText = { Text = Locales.UserSuccessfullyRegisteredTrial }
            };

            // The view switches to the licensed state before the dialog is awaited, so the bound
            // UI updates while the message is shown.
            IsTrial = false;
            RegistrationMessage = Locales.LicensedSoftwareMsg;
            ShowNagScreen = false;

            await DialogHost.Show(message, StringTable.Get(276899294));


        }
        else
        {
            await DialogHost.Show(new MessageControl { MessageText = { Text = StringTable.Get(276904908) } }, StringTable.Get(276899294));
            // The code is cleared only after the user dismisses the error dialog.
            LicenseCode = string.Empty;
        }
    }

    async Task ActivatePerpetualTask()
    {
        // Activation succeeds or fails on the entered LicenseCode alone.
        if (LicenseManager.ActivateLicense(LicenseCode))
        {
            ActivatedSuccessfully = true;

            var doc = new InputPromptWindow();
            // On success the result is shown in an InputPromptWindow instead of the DialogHost
            // used by the other two paths.
            doc.SetInputText(Locales.UserSuccessfullyRegisteredTrial);

            IsTrial = false;
            RegistrationMessage = Locales.LicensedSoftwareMsg;
            ShowNagScreen = false;
            doc.ShowMessage();
        }
        else
        {
            await DialogHost.Show(new MessageControl { MessageText = { Text = Locales.InvBusinessCode } }, StringTable.Get(276899294));
            LicenseCode = string.Empty;
        }
    }

    async Task ActivateSubscriptionTask()
    {
        LicenseInfo2 info = new LicenseInfo2()
        {
            LicenseEmail = EmailAddress
        };
        // Item1 reports success and Item2 carries the license type to store.
        var result = LicenseManager.CheckLicenseState(info, true);

        if (result.Item1)
        {
            ActivatedSuccessfully = true;

            App.Windows.LicenseManager.Ini.SaveSetting(INI_SECTIONS.BUSINESS_USER_EMAIL, EmailAddress, false);
            // The company setting is stored empty for a subscription.
            App.Windows.LicenseManager.Ini.SaveSetting(INI_SECTIONS.BUSINESS_USER_COMPANY, string.Empty, false);
            App.Windows.LicenseManager.Ini.SaveSetting(INI_SECTIONS.TRIAL_USER_ACTIVATION, false, false);
            App.Windows.LicenseManager.Ini.SaveSetting(INI_SECTIONS.SUBSCRIPTION_ACTIVATION, true, false);
            App.Windows.LicenseManager.Ini.SaveToDisk();

            App.Windows.LicenseManager.LICENSE_TYPE_ENUM licenseEnum = result.Item2;

            App.Windows.LicenseManager.LicenseType.SetValue((int)licenseEnum);

            var message = new MessageControl
            {
                MessageText = { Text = Locales.UserSuccessfullyRegisteredTrial }
            };

            IsTrial = false;
            RegistrationMessage = Locales.LicensedSoftwareMsg;
            ShowNagScreen = false;

            await DialogHost.Show(message, StringTable.Get(276899294));
        }
        else
        {
            // On failure no field is cleared, unlike the perpetual and business paths.
            await DialogHost.Show(new MessageControl {
                MessageText = { Text = Locales.UnableToGetLicenseInfo }
            }, StringTable.Get(276899294));

        }

    }



    /// <summary>
    /// Requires a machine fingerprint, plus the fields each selected kind needs: an email for a
    /// subscription, a code for perpetual, and both email and company for business. With no kind
    /// selected, only the fingerprint is checked.
    /// </summary>
    bool CanActivateClicked(object obj)
    {
        if (string.IsNullOrEmpty(MachineFingerprint))
            return false;

        if (SubscriptionLicense && string.IsNullOrEmpty(EmailAddress))
            return false;

        if (PerpertualLicense && string.IsNullOrEmpty(LicenseCode))
            return false;

        if (BusinessLicense && (string.IsNullOrEmpty(EmailAddress) || string.IsNullOrEmpty(CompanyName)))
            return false;

        return true;
    }
    /// <summary>
    /// Always allows the command, so the online-activation and buy buttons are never disabled by
    /// this check.
    /// </summary>
    bool CanActivateOnlineClicked(object obj)
    {
        return true;
    }
    #endregion



}
