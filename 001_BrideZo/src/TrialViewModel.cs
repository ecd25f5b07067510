/*
 * Backs a WPF trial window. The constructor reads the trial day count, picks a wait time and a buy
 * message, and checks a remote day limit and enforcement flag through AppUtilities.GetRequest. If
 * the trial is still valid, it starts a one-second System.Timers.Timer that counts down to
 * unlockTime, lowers the progress value and finally enables Proceed. Usage figures are read fresh
 * from UsageTracker on every access. Bindable setters raise PropertyChanged with names taken from
 * StringTable, only when the value changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using App.Windows;
using Prism.Commands;

internal sealed class TrialViewModel : INotifyPropertyChanged
{
    private string buyMessageValue = StringTable.Get(276906842);
    private string proceedInValue = StringTable.Get(276906851);
    /// <summary>
    /// Progress starts full at 100 and falls toward 0 as the countdown runs.
    /// </summary>
    private double timeToUnlockValue = 100.0;
    private bool isProceedEnabledValue;
    private DateTime unlockTime;
    private double trialDays;
    private double waitSeconds;
    private int totalProcessedValue;
    private string usageMessageValue = string.Empty;
    private Timer countdownTimer;
    private bool trialValidValue = true;
    private string trialMessageValue = StringTable.Get(276906770);

    public TrialViewModel()
    {
        this.trialDays = LicenseManager.TrialDays.Get();
        // A day count above 30 gives a 30-second wait and exactly 0 gives half a second; any other
        // value leaves waitSeconds at its default of zero.
        if (this.trialDays >= 90.0)
            this.waitSeconds = 30.0;
        else if (this.trialDays > 30.0)
            this.waitSeconds = 30.0;
        else if (this.trialDays == 0.0)
            this.waitSeconds = 0.5;
        // The buy text has separate variants for 0 days and 1 day, and one for any other count
        // that is formatted with the count.
        if (LicenseManager.TrialDays.Get() == 0)
            this.buyMessage = StringTable.Get(276906698);
        else if (LicenseManager.TrialDays.Get() == 1)
            this.buyMessage = string.Format(StringTable.Get(276906643), (object)LicenseManager.TrialDays.Get());
        else
            this.buyMessage = string.Format(StringTable.Get(276906664), (object)LicenseManager.TrialDays.Get());
        int dayLimit = this.GetTrialDayLimit();
        // Lockout needs both a day count above the remote limit and a remote enforcement flag.
        // IsTrialLimitEnforced returns false on any error, so a failed request never locks out;
        // for example, 20 days against the default limit of 14 locks out only when enforcement
        // reads true.
        if ((double)dayLimit < this.trialDays && this.IsTrialLimitEnforced())
        {
            this.buyMessage = StringTable.Get(276906366);
            this.trialMessage = StringTable.Get(276906282);
            this.TrialValid = false;
        }

        // An invalid trial never starts the timer, so isProceedEnabled stays false and only the
        // exit control is shown.
        if (!this.TrialValid)
            return;
        this.countdownTimer = new Timer(1000.0);
        this.countdownTimer.Elapsed += new ElapsedEventHandler(this.OnCountdownElapsed);
        // The deadline is taken just before the timer starts, so the first tick comes about one
        // second into the wait.
        this.unlockTime = DateTime.Now.AddSeconds(this.waitSeconds);
        this.countdownTimer.Start();
    }

    /// <summary>
    /// Always the inverse of labelVisibility, both following TrialValid.
    /// </summary>
    public Visibility exitVisibility
    {
        get
        {
            if (this.TrialValid)
                return Visibility.Collapsed;
            return Visibility.Visible;
        }
    }

    public Visibility labelVisibility
    {
        get
        {
            if (this.TrialValid)
                return Visibility.Visible;
            return Visibility.Collapsed;
        }
    }

    public double timeToUnlock
    {
        get
        {
            return this.timeToUnlockValue;
        }
        set
        {
            if (value == this.timeToUnlockValue)
                return;
            this.timeToUnlockValue = value;
            this.RaisePropertyChanged(StringTable.Get(276906477));
        }
    }

    public string trialMessage
    {
        get
        {
            return this.trialMessageValue;
        }
        set
        {
            if (value == this.trialMessageValue)
                return;
            this.trialMessageValue = value;
            this.RaisePropertyChanged(StringTable.Get(276906368));
        }
    }

    public bool TrialValid
    {
        get
        {
            return this.trialValidValue;
        }
        set
        {
            if (value == this.trialValidValue)
                return;
            this.trialValidValue = value;
            this.RaisePropertyChanged(StringTable.Get(276906419));
        }
    }

    public double TotalProcessedPercent
    {
        get
        {
            // For example, 25 processed against a limit of 200 gives 12.5.
            return Convert.ToDouble(this.TotalProcessed) / Convert.ToDouble(LicenseManager.ProcessingLimit.Get()) * 100.0;
        }
        set
        {
            this.totalProcessedValue = new UsageTracker().GetStatistics().TotalProcessed;
        }
    }

    public int TotalProcessed
    {
        get
        {
            // A new UsageTracker is created on every read, so bindings always see current
            // statistics.
            return new UsageTracker().GetStatistics().TotalProcessed;
        }
        set
        {
            this.totalProcessedValue = new UsageTracker().GetStatistics().TotalProcessed;
        }
    }

    public string UsageMessage
    {
        get
        {
            return string.Format(StringTable.Get(276906404), (object)this.TotalProcessed, (object)LicenseManager.ProcessingLimit.Get());
        }
        set
        {
            this.usageMessageValue = value;
        }
    }

    private bool IsTrialLimitEnforced()
    {
        try
        {
            return Convert.ToBoolean(AppUtilities.GetRequest(StringTable.Get(276906004), StringTable.Get(276906019), new KeyValuePair<string, string>(), (Dictionary<string, object>)null));
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Any failure of the request or of the conversion falls back to a 14-day limit.
    /// </summary>
    private int GetTrialDayLimit()
    {
        try
        {
            return Convert.ToInt32(AppUtilities.GetRequest(StringTable.Get(276906004), StringTable.Get(276906199), new KeyValuePair<string, string>(), (Dictionary<string, object>)null));
        }
        catch (Exception)
        {
            return 14;
        }
    }

    public string proceedIn
    {
        get
        {
            return this.proceedInValue;
        }
        set
        {
            if (value == this.proceedInValue)
                return;
            this.proceedInValue = value;
            this.RaisePropertyChanged(StringTable.Get(276906228));
        }
    }

    public string buyMessage
    {
        get
        {
            return this.buyMessageValue;
        }
        set
        {
            if (value == this.buyMessageValue)
                return;
            this.buyMessageValue = value;
            this.RaisePropertyChanged(StringTable.Get(276906212));
        }
    }

    /// <summary>
    /// System.Timers.Timer raises Elapsed on a thread-pool thread, so these property changes are
    /// raised off the UI thread.
    /// </summary>
    private void OnCountdownElapsed(object sender, ElapsedEventArgs e)
    {
        // Convert.ToInt16 rounds the remaining seconds; with a 30-second wait and 12.4 seconds
        // left this gives 12, and timeToUnlock becomes 40.
        short secondsLeft = Convert.ToInt16(this.unlockTime.Subtract(DateTime.Now).TotalSeconds);
        this.timeToUnlock = secondsLeft / this.waitSeconds * 100.0;
        // Once under one second remains, the timer stops, so Proceed is enabled exactly once.
        if (secondsLeft < 1)
        {
            this.countdownTimer.Stop();
            this.isProceedEnabled = true;
            this.proceedIn = StringTable.Get(276906133);
        }
        else
            this.proceedIn = string.Format(StringTable.Get(276906115), (object)secondsLeft);
    }

    public bool isProceedEnabled
    {
        get
        {
            return this.isProceedEnabledValue;
        }
        set
        {
            if (value == this.isProceedEnabledValue)
                return;
            this.isProceedEnabledValue = value;
            this.RaisePropertyChanged(StringTable.Get(276906168));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        // The handler is copied to a local so an unsubscribe between the null check and the call
        // cannot leave a null delegate to call.
        PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
        if (propertyChanged == null)
            return;
        propertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// A new command is built on each read, and CanExecute always allows it.
    /// </summary>
    public ICommand BuyButtonClicked
    {
        get
        {
            return new DelegateCommand<object>(new Action<object>(this.Buy), new Func<object, bool>(this.CanExecute));
        }
    }

    public ICommand ActivateButtonClicked
    {
        get
        {
            return new DelegateCommand<object>(new Action<object>(this.Activate), new Func<object, bool>(this.CanExecute));
        }
    }

    private bool CanExecute(object parameter)
    {
        return true;
    }

    private void Activate(object parameter)
    {
        new ActivationWindow().TryActivate();
    }

    private void Buy(object parameter)
    {
        // Hands the StringTable entry to Process.Start, which lets the shell open it.
        Process.Start(StringTable.Get(276898847));
    }
}
