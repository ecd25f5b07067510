/*
 * View model for a trial reminder window that keeps the proceed action locked behind a countdown.
 * The constructor turns the days since install into a countdown length in seconds, capped at 30,
 * and starts a one-second timer. Each tick updates the remaining percentage and the proceed label
 * until the time runs out, and then proceeding is enabled. Usage text and percentages are read on
 * demand from the current month's usage record and App.gTotalPDFsAllowed. A buy command passes the
 * purchase address to Process.Start.
 */
using Prism.Commands;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Timers;
using System.Windows;
using System.Windows.Input;

namespace BrideZo
{
    class TrialWindowModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _buyMessage = "Thank you for using BrideZo.";
        private string _proceedIn = "PROCEED ";
        private bool _isProceedEnabled;
        /// <summary>
        /// Starts at 100, so the progress value reads as full before the first tick.
        /// </summary>
        private double _timeToUnlock = 100;
        private DateTime _proceedTime;
        private double _totalDays;
        private string _usageMessage = "";
        /// <summary>
        /// Starts true and the constructor does not change it, so the countdown timer is started on
        /// construction.
        /// </summary>
        private bool _trialValid = true;
        private int _totalProcessed;

        private string _trialMessage = "We hope you’ve been enjoying your trial, and we hope you love BrideZo. Buy BrideZo today to ensure your work isn’t interrupted.\r\n\r\nAs a paying user, you will receive a registration key that removes this prompt.";

        /// <summary>
        /// Computed from TrialValid on each read: visible only when TrialValid is false, while
        /// labelVisibility is its exact opposite.
        /// </summary>
        public Visibility exitVisibility
        {
            get
            {
                if (TrialValid)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public Visibility labelVisibility
        {
            get
            {
                if (TrialValid)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Created only when TrialValid is true; System.Timers.Timer raises Elapsed on a
        /// thread-pool thread, so the property changes from Timer_Elapsed are raised off the UI
        /// thread.
        /// </summary>
        System.Timers.Timer timer = null;

        public TrialWindowModel()
        {
            
            _totalDays = App.gTotalDaysInstalled;
            
            // Days installed become countdown seconds: 0 becomes 0.5, anything above 30 becomes
            // 30, and other values up to 30 are used as is. Example: 7 days gives a 7-second wait,
            // and 120 days gives 30.
            if (_totalDays >= 90)
            {
                _totalDays = 30;
            }
            else if (_totalDays > 30)
            {
                _totalDays = 30;
            }
            else if (_totalDays == 0)
            {
                _totalDays = 0.5;
            }

            // Uses the raw install count, not the clamped value, so 45 days still reads "for 45
            // days".
            if (App.gTotalDaysInstalled == 0)
                buyMessage = "Thank You for using BrideZo.";
            else if (App.gTotalDaysInstalled == 1)
                buyMessage = String.Format("Thank You for using BrideZo for {0} day.", App.gTotalDaysInstalled); 
            else
                buyMessage = String.Format("Thank You for using BrideZo for {0} days.", App.gTotalDaysInstalled);

            if (this.TrialValid)
            {
                // Ticks every 1000 ms; _proceedTime is fixed once, so each tick recomputes the
                // remaining time from the clock rather than counting ticks.
                timer = new System.Timers.Timer(1000);
                timer.Elapsed += Timer_Elapsed;
                _proceedTime = DateTime.Now.AddSeconds(_totalDays);
                timer.Start();
            }
            
        }
        public double timeToUnlock
        {
            get => _timeToUnlock;
            set
            {
                if (value == _timeToUnlock) return;
                _timeToUnlock = value;
                OnPropertyChanged(nameof(timeToUnlock));
            }
        }

        public string proceedIn
        {
            get => _proceedIn;
            set
            {
                if (value == _proceedIn) return;
                _proceedIn = value;
                OnPropertyChanged(nameof(proceedIn));
            }
        }

        public string buyMessage
        {
            get => _buyMessage;
            set
            {
                if (value == _buyMessage) return;
                _buyMessage = value;
                OnPropertyChanged(nameof(buyMessage));
            }
        }

        public string trialMessage
        {
            get => _trialMessage;
            set
            {
                if (value == _trialMessage) return;
                _trialMessage = value;
                OnPropertyChanged(nameof(trialMessage));
            }
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Convert.ToInt16 rounds the remaining seconds to the nearest whole number, with ties
            // going to even.
            Int16 secondsLeft = Convert.ToInt16(_proceedTime.Subtract(DateTime.Now).TotalSeconds);
            // Percentage of the wait still remaining. Example: a 30-second wait with 15 seconds
            // left gives 15 / 30 * 100 = 50. With the 0.5-second wait, the first tick sees about
            // -0.5 seconds, which rounds to 0 and unlocks at once.
            timeToUnlock = ((double)secondsLeft / _totalDays) * 100;
            // Below one second the timer stops, proceeding is enabled and the label drops the
            // countdown.
            if (secondsLeft < 1)
            {
                timer.Stop();
                this.isProceedEnabled = true;
                this.proceedIn = "PROCEED";                
                return;
            }
            // Reached only while at least one second remains, e.g. "PROCEED IN 12".
            this.proceedIn = String.Format("PROCEED IN {0}", secondsLeft);
        }

        public bool isProceedEnabled
        {
            get => _isProceedEnabled;
            set
            {
                if (value == _isProceedEnabled) return;
                _isProceedEnabled = value;
                OnPropertyChanged(nameof(isProceedEnabled));
            }
        }
        /// <summary>
        /// Represents the command that should be executed when the Buy Now Button is clicked
        /// </summary>
        public ICommand BuyButtonClicked
        {
            get
            {
                // A new command on each read; FuncToEvaluate always returns true, so buying is
                // always available.
                return new DelegateCommand<object>(this.BuyNowPressed, this.FuncToEvaluate);
            }
        }

        public bool TrialValid
        {
            get => _trialValid;
            set
            {
                if (value == _trialValid) return;
                _trialValid = value;
                OnPropertyChanged(nameof(TrialValid));
            }
        }
        public double TotalProcessedPercent
        {
            get
            {
                // Usage as a percentage of the monthly allowance, e.g. 25 of 100 gives 25. Both
                // values are doubles, so an allowance of 0 gives Infinity, or NaN when nothing has
                // been processed, instead of throwing.
                double i = System.Convert.ToDouble(TotalProcessed);
                double j = System.Convert.ToDouble(App.gTotalPDFsAllowed);
                return (i / j) * 100;
            }
            set
            {
                MonthlyUsageController monthlyUsageController = new MonthlyUsageController();
                MonthlyUsageModel monthlyUsage = monthlyUsageController.GetCurrentMonthlyUsage();
                _totalProcessed = monthlyUsage.TotalProcessed;
            }
        }

        public int TotalProcessed
        {
            get
            {
                // Each read queries the current month's usage anew; nothing is cached.
                MonthlyUsageController monthlyUsageController = new MonthlyUsageController();
                MonthlyUsageModel monthlyUsage = monthlyUsageController.GetCurrentMonthlyUsage();
                return monthlyUsage.TotalProcessed;
            }
            set
            {
                MonthlyUsageController monthlyUsageController = new MonthlyUsageController();
                MonthlyUsageModel monthlyUsage = monthlyUsageController.GetCurrentMonthlyUsage();
                _totalProcessed = monthlyUsage.TotalProcessed;
            }
        }
        public string UsageMessage
        {
            // Built from a fresh TotalProcessed read, so it reflects usage at the moment it is
            // read.
            get => String.Format("You have processed {0} of your allowed maximum of {1} PDF files per month", TotalProcessed,App.gTotalPDFsAllowed);
            set => _usageMessage = value;
        }

        /// <summary>
        /// for future
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        private bool FuncToEvaluate(object context)
        {
            return true;
        }

        /// <summary>
        /// shows Buy Now Browser
        /// </summary>
        /// <param name="context"></param>
        private void BuyNowPressed(object context)
        {
            // Hands the purchase address to Process.Start to open it outside the app.
            System.Diagnostics.Process.Start("https://app-vendor.example/buynow");
        }
    }

}
