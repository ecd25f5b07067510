using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using Prism.Commands;
using StripeBridge;
using System.ComponentModel;
using System.Windows.Input;
using DevExpress.Pdf;
using System.Security.Policy;
using CountryEntry = BrideZo.CountryModel;

/// <summary>
/// Backs the upgrade-purchase window: it holds billing and card input, validates it through
/// IDataErrorInfo, moves the user from the billing step to the card step, and charges the selected
/// staff tier through StripeCharge before recording the sale with a JSON POST.
/// </summary>
public sealed class PurchaseViewModel : INotifyPropertyChanged, IDataErrorInfo
{
    #region fields

    private String firstName;
    private String lastName;
    private String number = String.Empty;
    private String cvc = String.Empty;
    private Int32 expMonth;
    private Int32 expYear;
    private String addressLine1 = String.Empty;
    private String addressLine2 = String.Empty;
    private String addressZip = String.Empty;
    private String addressState = String.Empty;
    private String addressCity = String.Empty;
    private String chargeDescription;
    private Double chargeAmount;
    private String addressCountry = String.Empty;
    private String emailAddress = String.Empty;
    private Boolean is5Selected;
    private Boolean is15Selected;
    /// <summary>
    /// Backing store for IsBillingValid; the indexer clears it when a billing field fails, and
    /// CheckIfFieldsAreValid sets it again once every billing check passes.
    /// </summary>
    public Boolean billingValid;
    /// <summary>
    /// The three lists are created and filled once in the constructor and exposed read-only as
    /// Months, Years and Countries for the view's pickers.
    /// </summary>
    private readonly IList<String> months;
    private readonly IList<String> years;
    private readonly IList<String> countries;
    private Boolean termsAgreed;
    private Visibility showCreditCardPanel;
    /// <summary>
    /// The window that owns this view model; DoPurchase closes it after a successful charge.
    /// </summary>
    private Window purchaseWindow;
    private Boolean buyPanelEnabled;
    private Boolean _areFieldsValid;
    private Boolean isProcessing;
    private readonly String error;
    private Boolean is25Selected;
    private Boolean _isBillingExpanded;
    private Boolean _isCreditCardExpanded;
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion fields
    #region constructor

    /// <summary>
    /// Fills the picker lists, then hides the credit card panel so that the form starts on the
    /// billing step.
    /// </summary>
    public PurchaseViewModel(Window parentWindow)
    {
        purchaseWindow = parentWindow;

        months = new List<string>();
        // Produces twelve two-digit strings through the "00" format, so 1 becomes "01" and 12
        // stays "12".
        for (int index = 1; index < 13; index++)
        {
            Months.Add(index.ToString("00"));
        }

        years = new List<string>();
        // Lists thirty years as text, from the current year Y through Y+29.
        for (int year = System.DateTime.Now.Year; year < System.DateTime.Now.Year + 30; year++)
        {
            Years.Add(year.ToString());
        }           

        countries = new List<string>();

        // The country list is a JSON array read from a resource string; only each entry's
        // CountryName is kept, in the order the JSON gives.
        var countryNames = JsonConvert.DeserializeObject<List<CountryEntry>>(ResourceStrings.GetResourceManager().GetString("countries.json"));

        foreach (var country in countryNames)
        {
            Countries.Add(country.CountryName);
        }

        // The panel becomes visible only when PrePurchaseClicked runs.
        ShowCreditCardPanel = Visibility.Collapsed;
    }

    #endregion constructor
    #region properties

    /// <summary>
    /// Plain property with no notification of its own; CheckIfFieldsAreValid raises PropertyChanged
    /// for it under the name "areFieldsValid".
    /// </summary>
    public bool areFieldsValid { get { return _areFieldsValid; } set { _areFieldsValid = value; } }
    /// <summary>
    /// These two pass-through properties hold the state that IsBillingExpanded and
    /// IsCreditCardExpanded compare against and notify about.
    /// </summary>
    public bool _IsBillingExpanded { get { return _isBillingExpanded; } set { _isBillingExpanded = value; } }

    public bool _IsCreditCardExpanded { get { return _isCreditCardExpanded; } set { _isCreditCardExpanded = value; } }

    public IList<String> Months
    {
        get { return months; }
    }

    public IList<String> Years
    {
        get { return years; }
    }

    public IList<String> Countries
    {
        get { return countries; }
    }

    /// <summary>
    /// True while OnPurchaseClicked is waiting on DoPurchase.
    /// </summary>
    public Boolean IsProcessing
    {
        get { return isProcessing; }

        set
        {
            if (value == isProcessing) return;
            isProcessing = value;
            OnPropertyChanged("IsProcessing");
        }
    }

    public Boolean BuyPanelEnabled
    {
        get { return buyPanelEnabled; }

        set
        {
            if (value == buyPanelEnabled) return;
            buyPanelEnabled = value;
            OnPropertyChanged("BuyPanelEnabled");
        }
    }

    public Boolean TermsAgreed
    {
        get { return termsAgreed; }

        set
        {
            if (termsAgreed == value) return;
            termsAgreed = value;
            OnPropertyChanged("TermsAgreed");
        }
    }

    /// <summary>
    /// Together with Is15Selected and Is25Selected this acts as a radio group: setting one to true
    /// clears the other two. The equality guard ends the recursion. Example: Is15Selected is true
    /// and Is5Selected is set to true; is5Selected becomes true, and Is15Selected = false runs that
    /// setter, which stores false, skips clearing because its value is false, and calls
    /// SetChargeDescription, which already sees Is5Selected and writes the 5-staff text.
    /// </summary>
    public Boolean Is5Selected
    {
        get { return is5Selected; }

        set
        {
            if (is5Selected == value) return;
            is5Selected = value;
            if (value)
            {
                Is15Selected = false;
                Is25Selected = false;
            }
            // When all three flags end up false, SetChargeDescription falls through to the
            // 25-staff text.
            SetChargeDescription();
            OnPropertyChanged("Is5Selected");
        }
    }

    /// <summary>
    /// Same mutual exclusion as Is5Selected; a true value clears the 5 and 25 tiers.
    /// </summary>
    public Boolean Is15Selected
    {
        get { return is15Selected; }

        set
        {
            if (is15Selected == value) return;
            is15Selected = value;
            if (value)
            {
                Is5Selected = false;
                Is25Selected = false;
            }
            SetChargeDescription();
            OnPropertyChanged("Is15Selected");
        }
    }

    
    public String ChargeDescription
    {
        get { return chargeDescription; }

        set
        {
            if (chargeDescription == value) return;
            chargeDescription = value;
            OnPropertyChanged("ChargeDescription");
        }
    }

    /// <summary>
    /// Same mutual exclusion as Is5Selected; a true value clears the 5 and 15 tiers.
    /// </summary>
    public Boolean Is25Selected
    {
        get { return is25Selected; }

        set
        {
            if (is25Selected == value) return;
            is25Selected = value;
            if (value)
            {
                Is15Selected = false;
                Is5Selected = false;
            }
            SetChargeDescription();
            OnPropertyChanged("Is25Selected");
        }
    }

    public Visibility ShowCreditCardPanel
    {
        get { return showCreditCardPanel; }

        set
        {
            if (showCreditCardPanel == value) return;
            showCreditCardPanel = value;
            OnPropertyChanged("ShowCreditCardPanel");
        }
    }

    /// <summary>
    /// Set to true by SetChargeDescription whenever a tier changes, and set to false when the user
    /// moves on to the card step.
    /// </summary>
    public bool IsBillingExpanded { get { return _IsBillingExpanded; } set { if (_IsBillingExpanded == value) return; _IsBillingExpanded = value; OnPropertyChanged("IsBillingExpanded"); } }

    public bool IsBillingValid { get { return billingValid; } set { if (billingValid == value) return; billingValid = value; OnPropertyChanged("IsBillingValid"); } }

    public bool IsCreditCardExpanded { get { return _IsCreditCardExpanded; } set { if (_IsCreditCardExpanded == value) return; _IsCreditCardExpanded = value; OnPropertyChanged("IsCreditCardExpanded"); } }

    #region hook up to view


    /// <summary>
    /// The full name is stored in the firstName field; it serves as both Name and
    /// CustomerDescription in the charge request.
    /// </summary>
    public String FullName
    {
        get { return firstName; }
        set
        {
            if (value == firstName) return;
            firstName = value;
            OnPropertyChanged("FullName");
        }
    }

    /// <summary>
    /// Validation requires exactly 16 digit characters, and UpdateDatabase keeps only the last
    /// four.
    /// </summary>
    public String Number
    {
        get { return number; }
        set
        {
            if (value == number) return;
            number = value;
            OnPropertyChanged("Number");
        }
    }

    public String Cvc
    {
        get { return cvc; }
        set
        {
            if (value == cvc) return;
            cvc = value;
            OnPropertyChanged("Cvc");
        }
    }

    /// <summary>
    /// Checked for the range 1 to 12 by the indexer and combined with ExpYear in DateValid.
    /// </summary>
    public Int32 ExpMonth
    {
        get { return expMonth; }
        set
        {
            if (value == expMonth) return;
            expMonth = value;
            OnPropertyChanged("ExpMonth");
        }
    }

    public Int32 ExpYear
    {
        get { return expYear; }
        set
        {
            if (value == expYear) return;
            expYear = value;
            OnPropertyChanged("ExpYear");
        }
    }

    public String AddressLine1
    {
        get { return addressLine1; }
        set
        {
            if (value == addressLine1) return;
            addressLine1 = value;
            OnPropertyChanged("AddressLine1");
        }
    }

    public String AddressLine2
    {
        get { return addressLine2; }
        set
        {
            if (value == addressLine2) return;
            addressLine2 = value;
            OnPropertyChanged("AddressLine2");
        }
    }

    public String AddressZip
    {
        get { return addressZip; }
        set
        {
            if (value == addressZip) return;
            addressZip = value;
            OnPropertyChanged("AddressZip");
        }
    }
    public String AddressState
    {
        get { return addressState; }
        set
        {
            if (value == addressState) return;
            addressState = value;
            OnPropertyChanged("AddressState");
        }
    }

    public String AddressCity
    {
        get { return addressCity; }
        set
        {
            if (value == addressCity) return;
            addressCity = value;
            OnPropertyChanged("AddressCity");
        }
    }

    public String AddressCountry
    {
        get { return addressCountry; }
        set
        {
            if (value == addressCountry) return;
            addressCountry = value;
            OnPropertyChanged("AddressCountry");
        }
    }

    public String EmailAddress
    {
        get { return emailAddress; }
        set
        {
            if (value == emailAddress) return;
            emailAddress = value;
            OnPropertyChanged("EmailAddress");
        }
    }

    #endregion hook up to view
    
    #region validation

    /// <summary>
    /// This property is not used anywhere but is required to support the IDataErrorInfo interface.
    /// </summary>
    public String Error
    {
        get { return error; }
    }

    /// <summary>
    /// WPF calls this indexer for each bound property that validates through data errors. An empty
    /// string means the field is valid, and any other text is shown as its error. Failing billing
    /// fields clear both areFieldsValid and IsBillingValid. Failing card fields and terms clear
    /// only areFieldsValid. CheckIfFieldsAreValid then recomputes both flags for the whole form.
    /// </summary>
    public String this[String columnName]
    {
        get
        {
            var output = String.Empty;
            switch (columnName)
            {
                case nameof(AddressZip):
                    if (String.IsNullOrEmpty(AddressZip))
                    {
                        areFieldsValid = false;
                        IsBillingValid = false;
                        output = "please enter a value for the " + columnName;
                    }
                    break;

                case nameof(AddressState):
                    if (String.IsNullOrEmpty(AddressState))
                    {
                        areFieldsValid = false;
                        IsBillingValid = false;
                        output = "please enter a value for the " + columnName;
                    }
                    break;

                case nameof(AddressCity):
                    if (String.IsNullOrEmpty(AddressCity))
                    {
                        areFieldsValid = false;
                        IsBillingValid = false;
                        output = "please enter a value for the " + columnName;
                    }
                    break;

                case nameof(AddressCountry):
                    if (String.IsNullOrEmpty(AddressCountry))
                    {
                        areFieldsValid = false;
                        IsBillingValid = false;
                        output = "please enter a value for the " + columnName;
                    }
                    break;

                case nameof(AddressLine1):
                    if (String.IsNullOrEmpty(AddressLine1))
                    {
                        areFieldsValid = false;
                        IsBillingValid = false;
                        output = "please enter a value for the " + columnName;
                    }
                    break;
                // The literal matches nameof(FullName), so the FullName binding reaches this case.
                case "FullName":
                    if (String.IsNullOrEmpty(FullName))
                    {
                        areFieldsValid = false;
                        IsBillingValid = false;
                        output = "please enter a value for the " + columnName;
                    }
                    break;

                case nameof(EmailAddress):
                    // An email fails when MailAddress rejects it or normalises it into a different
                    // address; see EmailIsValid.
                    if (!EmailIsValid(EmailAddress))
                    {
                        areFieldsValid = false;
                        IsBillingValid = false;
                        output = "please enter a value for the " + columnName;
                    }
                    break;
                    

                case nameof(Number):
                    if (!CreditCardIsValid(Number))
                    {
                        areFieldsValid = false;
                        output = "please enter a value for the " + columnName;
                    }
                    break;

                case nameof(ExpMonth):
                    if (ExpMonth < 1 || ExpMonth > 12)
                    {
                        areFieldsValid = false;
                        output = "please enter a valid value";
                    }
                    break;

                case nameof(ExpYear):
                    // ExpYear is valid only when the pair forms a real date, so a bad month also
                    // fails this check.
                    if (!DateValid(ExpMonth, ExpYear))
                    {
                        areFieldsValid = false;
                        output = "please enter a valid value";

                    }
                    break;

                case nameof(Cvc):
                    if (!CvcIsValid(Cvc))
                    {
                        areFieldsValid = false;
                        output = "please enter a valid value";
                    }
                    break;

                case "TermsAgreed":
                    if (!TermsAgreed)
                    {
                        areFieldsValid = false;
                        output = "You must agree to these terms before continuing.";
                    }
                    break;

            }

            // Runs after every field query, so the overall flags follow the current state of all
            // fields, not only the one asked about.
            CheckIfFieldsAreValid();

            return output;
        }
    }

    
    /// <summary>
    /// Copies the handler into a local before invoking it, so a subscriber removed between the null
    /// check and the call cannot cause a null dereference.
    /// </summary>
    private void OnPropertyChanged(String info)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        handler?.Invoke(this, new PropertyChangedEventArgs(info));
    }

    bool EmailIsValid(String emailaddress)
    {
        try
        {
            var addr = new MailAddress(emailaddress);
            return addr.Address == emailaddress;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Requires length 16 and every character to parse as an Int32 on its own. Example:
    /// "4242424242424242" passes, while "4242 4242 4242 4242" fails on its length of 19.
    /// </summary>
    bool CreditCardIsValid(String creditCard)
    {
        if (creditCard.Length != 16) return false;

        foreach (Char character in creditCard)
        {
            var digit = 0;
            if (!Int32.TryParse(character.ToString(), out digit)) return false;
        }

        return true;
    }

    /// <summary>
    /// Builds the first day of the given month and year and treats any constructor exception as
    /// invalid. Example: month 13 or year 0 throws ArgumentOutOfRangeException, so the result is
    /// false. A month already past in the current year still passes, because only the date's
    /// existence is checked.
    /// </summary>
    bool DateValid(int month, int year)
    {
        try
        {
            var test = new System.DateTime(year, month, 1);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Passes any text that Int32.TryParse accepts with default settings; "123" passes and "12a"
    /// fails.
    /// </summary>
    bool CvcIsValid(String cvc)
    {
        var temp = 0;
        return Int32.TryParse(cvc, out temp);
    }

    /// <summary>
    /// The tiers are checked in the same order as in OnPurchaseClicked, so the description and the
    /// amount charged agree. It also expands the billing section each time a tier changes.
    /// </summary>
    private void SetChargeDescription()
    {
        if (Is5Selected)
        {
            ChargeDescription = "Upgrade all software for 5 staff";
        }
        else if (Is15Selected)
        {
            ChargeDescription = "Upgrade all software for 15 staff";
        }
        else
        {
            ChargeDescription = "Upgrade all software for 25 staff";
        }
        IsBillingExpanded = true;
    }

    #endregion validation
    
    /// <summary>
    /// IsBillingValid is only raised here and is lowered by the indexer, so it stays false until
    /// every billing check below passes. areFieldsValid becomes true only when the card number,
    /// expiry date, CVC and terms all pass and IsBillingValid is already true.
    /// </summary>
    private void CheckIfFieldsAreValid()
    {
        if (!String.IsNullOrEmpty(AddressZip) &&
             !String.IsNullOrEmpty(AddressState) &&
             !String.IsNullOrEmpty(AddressCountry) &&
             !String.IsNullOrEmpty(AddressLine1) &&
             !String.IsNullOrEmpty(FullName) &&
             EmailIsValid(EmailAddress))
        {
            IsBillingValid = true;
        }
        // Example: every card check passes but the email is invalid, so IsBillingValid stays false
        // and areFieldsValid becomes false.
        if (CreditCardIsValid(Number) &&
            DateValid(ExpMonth, ExpYear) &&
            CvcIsValid(Cvc) &&
            TermsAgreed == true)
        {
            areFieldsValid = IsBillingValid;
            OnPropertyChanged("areFieldsValid");
        }
        else
        {
            areFieldsValid = false;
            OnPropertyChanged("areFieldsValid");
        }
    }
    #endregion properties

    #region button clicks

    /// <summary>
    /// Each read returns a new DelegateCommand, and CanExecute always allows it.
    /// </summary>
    public ICommand nextButtonClicked { get { return new DelegateCommand<Object>(PrePurchaseClicked, CanExecute); } }
    /// <summary>
    /// Moves from the billing step to the card step by collapsing billing, showing and expanding
    /// the card panel, and enabling the buy panel.
    /// </summary>
    private void PrePurchaseClicked(Object obj)
    {
        IsBillingExpanded = false;
        ShowCreditCardPanel = Visibility.Visible;
        IsCreditCardExpanded = true;
        BuyPanelEnabled = true;
    }

    /// <summary>
    /// Like nextButtonClicked, a new command is created on each read.
    /// </summary>
    public ICommand PurchaseClicked { get { return new DelegateCommand<Object>(OnPurchaseClicked, CanExecute); } }
    /// <summary>
    /// User has submitted their payment information
    /// Charge their card
    /// </summary>
    private async void OnPurchaseClicked(object obj)
    {
        // The buy panel is disabled and the processing flag raised before the charge starts. Both
        // are restored after DoPurchase returns, whether the user confirmed or cancelled.
        BuyPanelEnabled = false;
        IsProcessing = true;
        if (Is5Selected)
        {
            // The second argument is the amount charged; the three tiers charge 1.00, 2.00 and
            // 2.50. With no tier selected, the else branch charges the 25-staff tier.
            await DoPurchase(5, 1.00, "Upgrade for 5 staff members");
        }
        else if (Is15Selected)
        {
            await DoPurchase(15, 2.00, "Upgrade for 15 staff members");
        }
        else
        {
            await DoPurchase(25, 2.50, "Upgrade for 25 staff members");
        }
        BuyPanelEnabled = true;
        IsProcessing = false;
    }
    #endregion button clicks

    #region paymentProcess

    #region do the payment

    #region SetCardInfo
    /// <summary>
    /// Reads the stored key value and shows a message on the UI thread if it is null or empty,
    /// returning an empty string. Otherwise it strips at most one leading and one trailing double
    /// quote, so "\"abc\"" becomes "abc", and returns the AES-decrypted result.
    /// </summary>
    private string GetKeyAndSetCard()
    {
        string APIKey = AppUtilities.GetRequest("brideZo", "LicenseKey", default(KeyValuePair<string, string>), null);
        if (String.IsNullOrEmpty(APIKey))
        {
            Application.Current.Dispatcher.Invoke(() => MessageBox.Show(MyResources.messages.GetString("quitThisProgramMessage4")));
            return string.Empty;
        }
        if (APIKey.StartsWith("\""))
        {
            APIKey = APIKey.Remove(0, 1);
        }

        if (APIKey.EndsWith("\""))
        {
            APIKey = APIKey.Remove(APIKey.Length - 1, 1);
        }
        APIKey = SimpleEncryption.encryption.DecryptStringAES(APIKey);
        return APIKey;
    }
    #endregion SetCardInfo

    /// <summary>
    /// Asks for confirmation first; choosing No returns at once without a charge. The charge runs
    /// on a thread-pool task, and ConfigureAwait(false) lets the rest of the method continue off
    /// the UI thread. For that reason the window close and the error message go through the
    /// Dispatcher.
    /// </summary>
    private async Task DoPurchase(int chargeValue, double chargeAmount, string description)
    {
        if (MessageBox.Show(description, "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
        {
            StripeCharge stripeCharge = new StripeCharge(GetKeyAndSetCard());

            // Every value in the request is copied from the current bound properties, except the
            // amount and the description, which come from the tier chosen by the caller.
            ResultModel chargeResult = await Task.Run(() => stripeCharge.ChargeTheCard(new CreditCardChargeModel
            {
                AddressCountry = AddressCountry,
                AddressLine1 = AddressLine1,
                AddressLine2 = AddressLine2,
                AddressState = AddressState,
                AddressZip = AddressZip,
                ChargeAmount = chargeAmount,
                ChargeDescription = description,
                CustomerDescription = FullName,
                Cvc = Cvc,
                EmailAddress = EmailAddress,
                ExpMonth = ExpMonth,
                ExpYear = ExpYear,
                Name = FullName,
                Number = Number
            })).ConfigureAwait(false);

            if (chargeResult.Success)
            {
                // The Message of a successful result is recorded as the transaction id.
                UpdateDatabase(chargeResult.Message, chargeAmount);
                Application.Current.Dispatcher.Invoke(()=> { this.purchaseWindow.Close(); });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    System.Windows.MessageBox.Show(chargeResult.Message);
                });
            }
        }
    }
    #endregion do the payment

    #region update database
    /// <summary>
    /// Sends a snapshot of the order as JSON. Any exception, including one from building the
    /// values, is caught and discarded, so the caller never sees it.
    /// </summary>
    private async Task UpdateDatabase(string transactionId, double chargeAmount)
    {
        try
        {
            Dictionary<string, string> values = new Dictionary<string, String>
            {
                {"transactionId",  transactionId },
                {"description",  ChargeDescription},
                {"cardChargedDate", AppUtilities.ToUnixTime(DateTime.Now, false).ToString()},
                {"FullName",  FullName},
                {"addressLine1",  AddressLine1},
                {"addressLine2",  AddressLine2},
                {"addressCity",  AddressCity},
                {"addressState",  AddressState},
                {"addressCountry",  AddressCountry},
                {"creditCardLast4",  Number.Substring(Number.Length - 4, 4) },
                {"EmailAddress",  EmailAddress},
                {"zipCode",  AddressZip },
                {"amountCharged",  chargeAmount.ToString()}
            };
            
            // The target URL is the "processUpgrade" resource string followed by the output of
            // WrappedKey.MakeKey(), and the body is the serialized dictionary.
            await Task.Run(() => System.Net.WebRequest.Create(MyResources.urls.GetString("processUpgrade") + WrappedKey.MakeKey()).RequestJsonPost(JsonConvert.SerializeObject(values))).ConfigureAwait(false);
            
        }
        catch (Exception)
        {
        }
    }
    #endregion update database
    #endregion paymentProcess

    #region helper
    /// <summary>
    /// Always returns true, so neither command is ever disabled through CanExecute.
    /// </summary>
    private Boolean CanExecute(object _object)
    {
        return true;
    }
    #endregion helper
}
