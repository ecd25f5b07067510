/*
 * Collects DRM options for a PDF and writes a protected .pdfe through PDFUtility.AddDRMToPDF. The
 * options are expiry, country, IP address and email lists, a print limit, a device limit and
 * passwords. A .pdfe whose owner password is confirmed goes through OpenFile, which refills the
 * controls from its payload and marks it as existing so its output replaces the old file.
 * Countries, IP addresses and emails live as Chip items in three panels, and each country chip
 * carries a CountryEntry in Tag that later code casts back. Every action button runs
 * PerformLocking, which validates through IsAllOK, fills a ProtectionContext and locks either one
 * file or a wildcard batch. The same controls can be saved to and loaded from JSON .config files.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MaterialDesignThemes.Wpf;
using Newtonsoft.Json;
using PDFDRM;
using CountryEntry = BrideZo.CountryModel;
using ProtectionSettings = PdfProtectionSettings;
using HtmlMessage = HtmlFragment;
using AttachmentsWindow = App.Windows.AttachmentsWindow;
using InputPromptWindow = App.Windows.InputPromptWindow;
using MessageControl = App.Windows.MessageControl;

namespace BrideZo
{
    public sealed partial class DRMOptionsView : Window
    {
        /// <summary>
        /// Set only at the end of the constructor. cbShowHelp_Checked and cbShowHelp_Unchecked save
        /// nothing until it is true, so controls filled in while the window is still being built do
        /// not write their values back to the application settings.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// True after OpenFile has loaded a .pdfe, false after a plain PDF is picked.
        /// PerformLocking reads it: when the output file already exists, true deletes that file and
        /// false picks a new numbered name instead.
        /// </summary>
        private bool isExistingFile;

        /// <summary>
        /// Remembers the last expiry message between sessions. The constructor reads it back if the
        /// file exists, and PerformLocking rewrites it each time validation passes.
        /// </summary>
        private string fileOfHTMLText = Path.Combine(App.gAppDataSettingsFolder, "lastHTML.txt");
        /// <summary>
        /// Holds the payload Identifier of the .pdfe that OpenFile loaded; it stays empty for a
        /// plain PDF.
        /// </summary>
        private string identifier = string.Empty;

        /// <summary>
        /// Sets default values for a new PDF. OpenFile, btnLoadSettings_Click and the user can
        /// overwrite these later.
        /// </summary>
        public DRMOptionsView()
        {
            InitializeComponent();

            // The print limit starts at 0, the expiry time at the current moment and the device
            // limit at 3. IsAllOK rejects a device limit below 1, so 3 lets device locking be
            // ticked without editing the box.
            MaxPrintsBox.Text = 0.ToString();
            ExpiryTimePicker.SelectedTime = DateTime.Now;
            MaxDevicesBox.Text = "3";

            // Restores the message saved by the last successful locking run; with no saved file
            // the box keeps whatever the XAML gives it.
            if(File.Exists(fileOfHTMLText))
                ExpiryMessageBox.Text = File.ReadAllText(fileOfHTMLText);

            // The setting is stored as an integer and converted to a boolean, so any non-zero
            // value ticks the box. cbShowHelp_Checked and cbShowHelp_Unchecked write 1 or 0 under
            // the same key.
            WebAccessCheck.IsChecked = Convert.ToBoolean(Convert.ToInt32(App.gApplicationSettings.GetSetting(StringResources.Get(276892445), 1, false, true)));


            // Only from here on do the settings-saving handlers act on checkbox changes.
            isInitialized = true;
        }

        /// <summary>
        /// Fills the form from an existing .pdfe so it can be re-locked. The payload supplies
        /// expiry, country, email and IP lists, print and device limits, owner password and web
        /// access. btnOpenPDF_Click calls it only after the typed password matches the payload's
        /// owner password.
        /// </summary>
        private void OpenFile(string theFile)
        {
            PayLoadController pc = new PayLoadController();

            // Item1 is the decoded payload; Item2 is the text shown as the source PDF path, which
            // PerformLocking later uses to build the output name.
            var PL_and_Text = pc.GetPayloadAndPDFFromPDFe(theFile);
            var pl = PL_and_Text.Item1;
            PdfPathBox.Text = PL_and_Text.Item2;

            // The output folder becomes the folder of the .pdfe itself, so the rebuilt file is
            // written beside the one it came from.
            OutputFolderBox.Text = Path.GetDirectoryName(theFile);

            ExpiryCheck.IsChecked = true;

            // The payload stores the expiry in milliseconds since the epoch, and dividing by 1000
            // hands fromEpochDate a count of seconds. For example, 1700000000000 becomes
            // 1700000000. Only the date picker is set here; the time picker keeps its earlier
            // value.
            ExpiryDatePicker.SelectedDate = Utility.fromEpochDate(pl.ExpiryDate / 1000d).ToLocalTime();
            ExpiryMessageBox.Text = pl.ExpiryMessage;



            identifier = pl.Identifier;

            // The payload flag picks which expiry radio is ticked, and the day count is copied
            // only for the days-after-first-open mode.
            if (!pl.ExpireDaysAfterFirstOpen)
            {
                ExpireOnDateRadio.IsChecked = true;
            }
            else
            {
                ExpireAfterDaysRadio.IsChecked = true;
                ExpireDaysBox.Text = pl.ExpireDaysAfterOpeningNum.ToString();
            }

            identifier = pl.Identifier;
            isExistingFile = true;

            // All three chip panels are emptied before refilling, so chips from a previously
            // opened file or from manual entry do not carry over into this one.
            CountryChipsPanel.Items.Clear();
            DomainChipsPanel.Items.Clear();
            EmailChipsPanel.Items.Clear();
            ExtendedDRMProps extendedProp = pl.ExtendedProp;

            // With no extended properties the chip panels stay empty and the lock checkboxes keep
            // their current state. The owner password and web access flag are also left alone in
            // that case, since they are set inside this block.
            if (extendedProp != null)
            {
                if (extendedProp.IsGeolocked)
                {
                    GeoLockCheck.IsChecked = true;

                    CountryLookup getCCName = new CountryLookup();

                    // Each stored code is turned back into a display name; a code for which
                    // CountryLookup returns no name gets no chip and drops out of the list.
                    foreach (var _cc in extendedProp.AllowedCountryCodes)
                    {
                        string countryName = getCCName.GetCountryName(_cc);

                        if (!string.IsNullOrEmpty(countryName))
                        {
                            var chip1 = new Chip
                            {
                                Content = countryName,
                                IsDeletable = true,
                                FontWeight = FontWeights.Normal
                            };
                            chip1.DeleteClick += Chip1_DeleteClick;
                            CountryChipsPanel.Items.Add(chip1);

                            var t2 = new CountryEntry()
                            {
                                CountryCode = _cc,
                                CountryName = countryName, 
                                isSelected = true
                            };
                            // The Tag keeps the country code next to the name.
                            // btnChangeCountry_Click, PerformLocking and btnSaveSettings_Click all
                            // cast Tag back to CountryEntry, so every country chip needs one.
                            chip1.Tag = t2;
                        }
                       
                    }

                }
                if (extendedProp.IsEmailLocked)
                {
                    EmailLockCheck.IsChecked = true;
                    foreach (var _domain in extendedProp.AllowedEmails)
                    {

                        var chip2 = new Chip
                        {
                            Content = _domain,
                            IsDeletable = true,
                            FontWeight = FontWeights.Normal
                        };
                        chip2.DeleteClick += Chip2_DeleteClick;
                        EmailChipsPanel.Items.Add(chip2);

                    }

                }



                if (extendedProp.IsDomainLocked)
                {
                    DomainLockCheck.IsChecked = true;

                    foreach (var _domain in extendedProp.AllowedDomains)
                    {

                        var chip3 = new Chip
                        {
                            Content = _domain,
                            IsDeletable = true,
                            FontWeight = FontWeights.Normal
                        };
                        chip3.DeleteClick += Chip3_DeleteClick;
                        DomainChipsPanel.Items.Add(chip3);

                    }

                }

                if (extendedProp.LimitNumberOfPrintsAllowed)
                {
                    PrintLimitCheck.IsChecked = true;
                    MaxPrintsBox.Text = extendedProp.MaxPrintsAllowed.ToString();
                }
                if (extendedProp.IsDeviceLocked)
                {
                    DeviceLockCheck.IsChecked = true;
                    MaxDevicesBox.Text = extendedProp.MaxDevices.ToString();
                }

                OwnerPasswordBox.Password = pl.OwnerPassword;
                WebAccessCheck.IsChecked = pl.AllowWebAccess;
            }



            // For a reloaded .pdfe, cloud validation is forced on and the box is disabled so it
            // cannot be turned off.
            UseCloudValidationCheck.IsEnabled = false;
            UseCloudValidationCheck.IsChecked = true;

        }
        /// <summary>
        /// Lets the user pick a PDF or .pdfe. A .pdfe goes through a password check and then
        /// OpenFile. A plain PDF just sets the source path and marks the work as a new file.
        /// </summary>
        private void btnOpenPDF_Click(object sender, RoutedEventArgs e)
        {
            string theFile = Utility.browseToOpenPDFFile("Open a PDF file or PDFe you would like to lock", false, StringResources.Get(276892637), false);

            // The extension is lower-cased and trimmed before the comparison, so ".PDFE" also
            // counts as a protected file.
            if (Path.GetExtension(theFile).ToLower().Trim() == ".pdfe")
            {
                PayLoadController pc = new PayLoadController();
                var pl = pc.GetPayloadFromPDFe(theFile);
                // A payload with an empty owner password is refused with a message and nothing is
                // loaded.
                if (string.IsNullOrEmpty(pl.OwnerPassword))
                {
                    System.Windows.MessageBox.Show("The PDFe is already unlocked", StringResources.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else
                {
                    // The payload is loaded only when the typed password exactly matches the
                    // stored owner password; a wrong password shows an error, and cancelling the
                    // prompt does nothing.
                    PasswordPromptView w = new PasswordPromptView();
                    if (w.ShowPasswordPrompt(theFile) == System.Windows.Forms.DialogResult.OK)
                    {
                        if (w.password == pl.OwnerPassword)
                        {
                            OpenFile(theFile);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("Incorrect password, you cannot open this PDFe!", StringResources.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }
            }
            else
            {
                // Only the path changes. Options left from an earlier file or loaded settings stay
                // in the form and will apply to this PDF.
                PdfPathBox.Text = theFile;
                isExistingFile = false;
            }
        }

        /// <summary>
        /// Keeps the expiry card enabled in step with the expiry checkbox.
        /// </summary>
        private void cbExpiryPDF_Checked(object sender, RoutedEventArgs e)
        {
            ExpiryCard.IsEnabled = ExpiryCheck.IsChecked.GetValueOrDefault();

            if (ExpiryCheck.IsChecked.GetValueOrDefault())
            {
                // When expiry is switched on and neither mode is chosen, it falls back to expiring
                // on a date, with the time set to now.
                if (ExpireOnDateRadio.IsChecked.GetValueOrDefault() == false && ExpireAfterDaysRadio.IsChecked.GetValueOrDefault() == false)
                {
                    ExpireOnDateRadio.IsChecked = true;
                    ExpiryTimePicker.SelectedTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Shows the date and time pickers only in on-date mode and keeps the two expiry radios
        /// opposite each other.
        /// </summary>
        private void LockPDFToDate_Checked(object sender, RoutedEventArgs e)
        {
            if (ExpireOnDateRadio.IsChecked.GetValueOrDefault(false))
            {
                ExpiryDatePicker.Visibility = Visibility.Visible;
                ExpiryTimePicker.Visibility = Visibility.Visible;
            }
            else
            {
                ExpiryDatePicker.Visibility = Visibility.Hidden;
                ExpiryTimePicker.Visibility = Visibility.Hidden;
            }
            // Setting the other radio raises its handler, which sets this radio back to the value
            // it already has. WPF raises no event for an unchanged value, so the two handlers
            // settle after one round.
            ExpireAfterDaysRadio.IsChecked = !ExpireOnDateRadio.IsChecked;
        }

        /// <summary>
        /// Mirror of LockPDFToDate_Checked: the days box is visible only in after-days mode, and
        /// the same one-round exchange keeps the radios opposite.
        /// </summary>
        private void LockPDFAfterXDays_Checked(object sender, RoutedEventArgs e)
        {
            if (ExpireAfterDaysRadio.IsChecked.GetValueOrDefault(false))
            {
                ExpireDaysBox.Visibility = Visibility.Visible;
            }
            else
            {
                ExpireDaysBox.Visibility = Visibility.Hidden;
            }
            ExpireOnDateRadio.IsChecked = !ExpireAfterDaysRadio.IsChecked;
        }

        /// <summary>
        /// Enables the country card only while geolocking is ticked.
        /// </summary>
        private void LockPDFToCountries_Checked(object sender, RoutedEventArgs e)
        {
            GeoLockCard.IsEnabled = GeoLockCheck.IsChecked.GetValueOrDefault();
        }

        /// <summary>
        /// Opens the country picker seeded with the current chips and adds a chip for each newly
        /// picked country, writing a line to a timestamped activity log.
        /// </summary>
        private void btnChangeCountry_Click(object sender, RoutedEventArgs e)
        {
            // The log file name carries day, month, year, hour, minute and second, so each click
            // opens a separate log.
            ActivityLog log = new ActivityLog("PDF_Locker_" + DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss") + "_.log");
            List<CountryEntry> currentCountries = new List<CountryEntry>();

            // Every country chip's Tag is cast to CountryEntry, so a chip added without one would
            // throw here.
            foreach (Chip c in CountryChipsPanel.Items)
            {
                currentCountries.Add((CountryEntry)c.Tag);
            }

            CountryPickerDialog picker = new CountryPickerDialog();
            log.Write(StringResources.Get(276892405), true);
            if (picker.ShowPicker(currentCountries) == System.Windows.Forms.DialogResult.OK)
            {
                log.Write(StringResources.Get(276892308), true);
                // A picked country is skipped when a chip with the same CountryName already
                // exists; the comparison is by name, not by code. Countries unticked in the picker
                // keep their chips and must be deleted by hand.
                foreach (CountryEntry country in picker.SelectedCountries)
                {
                    bool countryExists = false;
                    foreach (Chip c in CountryChipsPanel.Items)
                    {
                        if (((CountryEntry)c.Tag).CountryName == country.CountryName)
                        {
                            countryExists = true;
                            break;
                        }
                    }

                    if (!countryExists)
                    {
                        var chip1 = new Chip
                        {
                            Content = country.CountryName,
                            IsDeletable = true,
                            Tag = country,
                            FontWeight = FontWeights.Normal
                        };

                        chip1.DeleteClick += Chip1_DeleteClick;
                        CountryChipsPanel.Items.Add(chip1);
                        log.Write(StringResources.Get(276902944) + country.CountryCode + StringResources.Get(276892340) + country.CountryName, true);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the clicked country chip; the panel is the only place the selection is kept.
        /// </summary>
        private void Chip1_DeleteClick(object sender, RoutedEventArgs e)
        {
            var _chip = (Chip)sender;
            CountryChipsPanel.Items.Remove(_chip);
        }

        /// <summary>
        /// Adds IP address chips from comma-separated text typed into an input box. When the panel
        /// is empty the box is pre-filled with the text returned by an API call.
        /// </summary>
        private void btnImportIPAddress_Click(object sender, RoutedEventArgs e)
        {
            var TextFromTheTextbox = new InputBoxView();

            var previousContents = string.Empty;

            if (DomainChipsPanel.Items.Count == 0)
            {
                // The API call is made only while the IP panel is empty, so reopening the box
                // after chips exist starts from blank text.
                previousContents = Utility.MakeGetAPICall(StringResources.Get(276892322), string.Empty, default(KeyValuePair<string, string>), null);
            }


            string selectedIPAddress = TextFromTheTextbox.InputBox("Copy And paste IP Addresses",
                "To copy again click the copy button after selecting all",
                previousContents);

            // The text is split on commas only and nothing is trimmed, so spaces stay part of a
            // chip's text and count in the duplicate check.
            if (selectedIPAddress != string.Empty)
            {
                //check if text file has content and then add
                foreach (var _ip in selectedIPAddress.Split(','))
                {

                    bool ipExists = false;
                    foreach (Chip c in DomainChipsPanel.Items)
                    {
                        if (c.Content.ToString() == _ip)
                        {
                            ipExists = true;
                            break;
                        }
                    }

                    if (!ipExists)
                    {

                        if (!string.IsNullOrEmpty(_ip))
                        {
                            var chip3 = new Chip
                            {
                                Content = _ip,
                                IsDeletable = true,
                                FontWeight = FontWeights.Normal
                            };

                            chip3.DeleteClick += Chip3_DeleteClick;
                            DomainChipsPanel.Items.Add(chip3);

                        }
                    }

                }

            }
        }

        /// <summary>
        /// Removes the clicked chip from the IP address panel.
        /// </summary>
        private void Chip3_DeleteClick(object sender, RoutedEventArgs e)
        {
            var _chip = (Chip)sender;
            DomainChipsPanel.Items.Remove(_chip);
        }

        /// <summary>
        /// Enables the IP address card only while IP locking is ticked.
        /// </summary>
        private void LockPDFToIPAddresses_Checked(object sender, RoutedEventArgs e)
        {
            DomainLockCard.IsEnabled = DomainLockCheck.IsChecked.GetValueOrDefault();
        }


        /// <summary>
        /// Accordion behaviour: opening one section collapses the other sections named in its
        /// branch. Collapsing raises Collapsed, not Expanded, so these assignments do not re-enter
        /// this handler.
        /// </summary>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            var ctrl = (Expander)sender;
            if (ctrl.Name == "SettingsExpander")
            {
                GeoLockExpander.IsExpanded = false;
                DomainLockExpander.IsExpanded = false;
                PasswordExpander.IsExpanded = false;
                PrintLimitExpander.IsExpanded = false;
                DeviceLockExpander.IsExpanded = false;
                EmailLockExpander.IsExpanded = false;
            }
            else if (ctrl.Name == "GeoLockExpander")
            {
                SettingsExpander.IsExpanded = false;
                DomainLockExpander.IsExpanded = false;
                PasswordExpander.IsExpanded = false;
                PrintLimitExpander.IsExpanded = false;
                DeviceLockExpander.IsExpanded = false;
                EmailLockExpander.IsExpanded = false;
            }
            else if (ctrl.Name == "DomainLockExpander")
            {
                SettingsExpander.IsExpanded = false;
                GeoLockExpander.IsExpanded = false;
                PasswordExpander.IsExpanded = false;
                PrintLimitExpander.IsExpanded = false;
                DeviceLockExpander.IsExpanded = false;
                EmailLockExpander.IsExpanded = false;
            }
            else if (ctrl.Name == "PasswordExpander")
            {
                GeoLockExpander.IsExpanded = false;
                DomainLockExpander.IsExpanded = false;
                SettingsExpander.IsExpanded = false;
                PrintLimitExpander.IsExpanded = false;
                DeviceLockExpander.IsExpanded = false;
                EmailLockExpander.IsExpanded = false;
            }
            else if (ctrl.Name == "PrintLimitExpander")
            {
                GeoLockExpander.IsExpanded = false;
                DomainLockExpander.IsExpanded = false;
                SettingsExpander.IsExpanded = false;
                PasswordExpander.IsExpanded = false;
                DeviceLockExpander.IsExpanded = false;
                EmailLockExpander.IsExpanded = false;
            }

            else if (ctrl.Name == "DeviceLockExpander")
            {
                GeoLockExpander.IsExpanded = false;
                DomainLockExpander.IsExpanded = false;
                SettingsExpander.IsExpanded = false;
                PasswordExpander.IsExpanded = false;
                PrintLimitExpander.IsExpanded = false;
                EmailLockExpander.IsExpanded = false;
            }
            else if (ctrl.Name == "EmailLockExpander")
            {
                GeoLockExpander.IsExpanded = false;
                DomainLockExpander.IsExpanded = false;
                SettingsExpander.IsExpanded = false;
                PasswordExpander.IsExpanded = false;
                PrintLimitExpander.IsExpanded = false;
            }

        }


        /// <summary>
        /// Returns false and tells the user when the licence's PDF allowance is used up. Edition
        /// value 99 is checked against this month's processed count, but only from install day 14
        /// onwards. Editions 2, 3 and 4 are checked against the business usage count. Every other
        /// edition passes.
        /// </summary>
        private bool IsWithinUsageLimit()
        {
            if ((int)App.gApplicationEdition == 99 && App.gTotalDaysInstalled >= 14)
            {
                //if number of files exceeds the limit raise an error and end
                MonthlyUsageController logClass = new MonthlyUsageController();
                // The limit counts as reached when the total equals the allowance, not just when
                // it is exceeded; for example, 50 processed with 50 allowed blocks the next file.
                if (logClass.GetCurrentMonthlyUsage().TotalProcessed >= App.gTotalPDFsAllowed)
                {
                    // The notification runs on the UI thread through the dispatcher. The delegate
                    // is created on first use, stored in DelegateCache and reused afterwards.
                    Application.Current.Dispatcher.Invoke(DelegateCache.CachedAction ?? (DelegateCache.CachedAction = DelegateCache.Instance.NotifyLimitReached));

                    return false;
                }
            }
            else if (((int)App.gApplicationEdition == 3 | (int)App.gApplicationEdition == 4 | (int)App.gApplicationEdition == 2) && BusinessEditionController.GetCurrentUsageCount() >= App.gTotalPDFsAllowed)
            {
                Utility.showTrialMessageBox(string.Format(StringResources.Get(276891741), App.gTotalPDFsAllowed), StringResources.Get(276891693));
                return false;
            }


            // Any edition or usage not caught above is allowed.
            return true;

        }
        /// <summary>
        /// Runs the pre-locking checks in a fixed order and stops at the first failure. It shows
        /// the matching message and opens the expander that holds the field to fix. The usage limit
        /// is checked first, so a blocked licence never reaches the form checks.
        /// </summary>
        private bool IsAllOK()
        {

            if (!IsWithinUsageLimit()) { return false; }
            //Checking Variables
            if (!ExpiryCheck.IsChecked.GetValueOrDefault(false) &&
                    !GeoLockCheck.IsChecked.GetValueOrDefault(false) &&
                    !DomainLockCheck.IsChecked.GetValueOrDefault(false) &&
                    !PrintLimitCheck.IsChecked.GetValueOrDefault(false) &&
                    !DeviceLockCheck.IsChecked.GetValueOrDefault(false) &&
                    !EmailLockCheck.IsChecked.GetValueOrDefault(false))
            {
                System.Windows.MessageBox.Show("Please check at least one of the protection levels you would like to use...", StringResources.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);
                SettingsExpander.IsExpanded = true;
                return false;
            }

            // The path is checked only after the protection-level check, so an empty form reports
            // the missing protection first.
            if (string.IsNullOrEmpty(PdfPathBox.Text))
            {
                System.Windows.MessageBox.Show("Please open a PDF file you would like to lock...", StringResources.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            //Check Expire at date Variables
            if (ExpiryCheck.IsChecked.GetValueOrDefault() == true)
            {
                // On-date mode needs only a selected date; an empty time picker is covered later
                // by a default in PerformLocking.
                if (ExpireOnDateRadio.IsChecked.GetValueOrDefault() == true)
                {
                    if (!ExpiryDatePicker.SelectedDate.HasValue)
                    {
                        System.Windows.MessageBox.Show("Please select date you want the PDF to expire...", StringResources.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);
                        SettingsExpander.IsExpanded = true;
                        return false;
                    }


                }
                if (ExpireAfterDaysRadio.IsChecked.GetValueOrDefault() == true)
                {
                    int expireDays;
                    // The day count must parse as an integer. For example, "7" passes and "7 days"
                    // fails.
                    if (!int.TryParse(ExpireDaysBox.Text, out expireDays))
                    {
                        System.Windows.MessageBox.Show("Please enter a number! \n This should be in days...", StringResources.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);
                        SettingsExpander.IsExpanded = true;
                        return false;
                    }
                }
                else if (!ExpireAfterDaysRadio.IsChecked.GetValueOrDefault(false) && !ExpireOnDateRadio.IsChecked.GetValueOrDefault(false))
                {
                    System.Windows.MessageBox.Show("Please check at least one of the protection levels (Expire after days or Expire on date) you would like to use...", StringResources.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);
                    SettingsExpander.IsExpanded = true;
                    return false;
                }
            }




            //Check Geolocked
            if (GeoLockCheck.IsChecked.GetValueOrDefault() == true && CountryChipsPanel.Items.Count == 0)
            {
                System.Windows.MessageBox.Show("Please make sure you select at least one country when checking geolocking!", StringResources.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);
                GeoLockExpander.IsExpanded = true;
                return false;
            }

            // The domain lock check needs at least one chip in the IP address panel; no format
            // check is made on the chip text.
            if (DomainLockCheck.IsChecked.GetValueOrDefault() == true && DomainChipsPanel.Items.Count == 0)
            {
                System.Windows.MessageBox.Show("Please make sure you select at least one IP Address when checking IP Address locking!", StringResources.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);
                DomainLockExpander.IsExpanded = true;
                return false;
            }

            if (EmailLockCheck.IsChecked.GetValueOrDefault() == true && EmailChipsPanel.Items.Count == 0)
            {
                System.Windows.MessageBox.Show("Please make sure you select at least one Email when checking Email Lock!", StringResources.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);
                EmailLockExpander.IsExpanded = true;
                return false;
            }

            int maxnum = 0;

            // The print box is parsed only when the print limit is ticked, so bad text is ignored
            // otherwise.
            if (PrintLimitCheck.IsChecked.GetValueOrDefault() == true && !int.TryParse(MaxPrintsBox.Text, out maxnum))
            {
                System.Windows.MessageBox.Show("Max page printing can only be an integer!", StringResources.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);
                PrintLimitExpander.IsExpanded = true;
                return false;
            }

            int maxDevices = 0;

            // The parse result is not checked here: text that isn't a number leaves 0, which then
            // fails the greater-than-zero test whenever device locking is ticked. For example,
            // "abc" gives 0 and the message appears.
            int.TryParse(MaxDevicesBox.Text, out maxDevices);
            if (DeviceLockCheck.IsChecked.GetValueOrDefault(false) && maxDevices < 1)
            {
                System.Windows.MessageBox.Show("You need to specify maximum number of devices allowed for a device locked PDFe, should be greater than 0", StringResources.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);
                DeviceLockExpander.IsExpanded = true;
                return false;
            }

            //If all okay, then return true:
            return true;
        }


        /// <summary>
        /// Validates the form, then builds a ProtectionContext from the controls and locks either
        /// one PDF or every file matched by a wildcard name. It returns success and hands back the
        /// list of produced .pdfe paths. The passed button is disabled during the run, and callers
        /// re-enable it.
        /// </summary>
        private bool PerformLocking(ButtonBase button, out List<string> outputFiles)
        {
            var threadParameters = new ProtectionContext();
            threadParameters.Owner = this;
            string lineForErrorLogs = "PDF_Locker_" + DateTime.Now.ToString("dd_MM_yyyy_HH_mm_ss") + "_.log";
            threadParameters.Log = new ActivityLog(lineForErrorLogs);
            threadParameters.ResultPaths = new List<string>();

            threadParameters.Log.Write("Variables defined..obtained", true);


            bool CheckIfAllGood = IsAllOK();
            // outputFiles is given the context's list before validation, so a failed check still
            // returns an empty list rather than null. Paths added to ResultPaths later appear in
            // the same list.
            outputFiles = threadParameters.ResultPaths;
            if (!CheckIfAllGood)
            {
                return false;
            }
            else
            {
                // The last message is saved only after validation. A failed write is ignored so it
                // cannot stop the locking.
                try
                {
                    //Save last HTML text
                    File.WriteAllText(fileOfHTMLText, ExpiryMessageBox.Text);
                }
                catch (Exception)
                {
                }
                //Success
                threadParameters.Log.Write("All Good..=>Locking!", true);
                threadParameters.Engine = new PDFUtility(false);

                // With no output folder the .pdfe goes beside the source; otherwise it goes into
                // the folder under the source's base name. For example, "C:\docs\report.pdf" with
                // an empty folder becomes "C:\docs\report.pdfe".
                if (string.IsNullOrEmpty(OutputFolderBox.Text))
                {
                    threadParameters.OutputPath = Path.ChangeExtension(PdfPathBox.Text, ".pdfe");
                }
                else
                {
                    threadParameters.OutputPath = Path.Combine(OutputFolderBox.Text, Path.GetFileNameWithoutExtension(PdfPathBox.Text) + ".pdfe");
                }

                int theCount = 1;


                // The button stays disabled until a caller turns it back on, which blocks a second
                // click while locking runs.
                button.IsEnabled = false;
                if (File.Exists(threadParameters.OutputPath))
                {
                    // A re-locked .pdfe replaces the old file. A new PDF never overwrites and gets
                    // the first free numbered name instead.
                    if (isExistingFile == true)
                    {
                        File.Delete(threadParameters.OutputPath);
                    }
                    else
                    {
                        string fileName = Path.GetFileNameWithoutExtension(threadParameters.OutputPath);
                        string filePath = Path.GetDirectoryName(threadParameters.OutputPath);
                        while (File.Exists(threadParameters.OutputPath))
                        {
                            // fileName is read once before the loop, so the numbers replace each
                            // other rather than pile up. For example, with report.pdfe and
                            // report(1).pdfe present, the result is report(2).pdfe, not
                            // report(1)(2).pdfe.
                            threadParameters.OutputPath = Path.Combine(filePath, string.Format("{0}({1}).pdfe", fileName, theCount));
                            theCount += 1;
                        }

                    }

                }

                threadParameters.Log.Write("All Variable set", true);

                threadParameters.ExpireDays = 0;
                threadParameters.MaxPrints = 0;
                // int.TryParse writes 0 into the field when the text is not a number, and the day
                // count is read whatever expiry mode is chosen.
                int.TryParse(ExpireDaysBox.Text, out threadParameters.ExpireDays);
                threadParameters.PrintLimited = PrintLimitCheck.IsChecked.GetValueOrDefault(false);
                if (threadParameters.PrintLimited)
                {
                    // The print count is read only when the print limit is ticked; otherwise it
                    // stays 0.
                    int.TryParse(MaxPrintsBox.Text, out threadParameters.MaxPrints);
                }

                threadParameters.Countries = new List<CountryEntry>();
                threadParameters.Domains = new List<string>();
                threadParameters.Emails = new List<string>();
                threadParameters.Log.Write("Variable set part 2: Geo and others", true);

                // Country chips are read back through their CountryEntry tags, so the codes reach
                // the engine and not just the displayed names.
                foreach (Chip c in CountryChipsPanel.Items)
                {
                    CountryEntry t1 = (CountryEntry)c.Tag;
                    threadParameters.Countries.Add(t1);
                }

                try
                {
                    // Each country is passed to ProcessCountryLogEntry. Any exception it throws is
                    // swallowed so it cannot stop the locking.
                    threadParameters.Countries.ForEach(threadParameters.ProcessCountryLogEntry);
                }
                catch (Exception)
                {
                }

                foreach (Chip c in DomainChipsPanel.Items)
                {
                    threadParameters.Domains.Add(c.Content.ToString());
                }
                foreach (Chip c in EmailChipsPanel.Items)
                {
                    threadParameters.Emails.Add(c.Content.ToString());
                }
                // The final expiry takes year, month and day from the date picker and hour, minute
                // and second from the time picker; milliseconds are dropped. An empty picker falls
                // back to a value one hundred years from now.
                DateTime dateDummy1 = ExpiryDatePicker.SelectedDate ?? DateTime.Now.AddYears(100);
                DateTime dateDummy2 = ExpiryTimePicker.SelectedTime ?? DateTime.Now.AddYears(100);
                threadParameters.ExpiryDate = new DateTime(dateDummy1.Year, dateDummy1.Month, dateDummy1.Day, dateDummy2.Hour, dateDummy2.Minute, dateDummy2.Second);
                string filtName = Path.GetFileName(PdfPathBox.Text);
                threadParameters.MaxDevices = 1;
                int.TryParse(MaxDevicesBox.Text, out threadParameters.MaxDevices);
                // Both transform flags need the embed checkbox. The radio then picks which one is
                // set, and with the embed box unticked both are false whatever the radios show.
                threadParameters.UseFirstTransform = EmbedHtmlCheck.IsChecked.GetValueOrDefault() && ReadOnlyRadio.IsChecked.GetValueOrDefault();
                threadParameters.UseSecondTransform = EmbedHtmlCheck.IsChecked.GetValueOrDefault() && FullAccessRadio.IsChecked.GetValueOrDefault();
                threadParameters.WebAccess = WebAccessCheck.IsChecked.GetValueOrDefault();
                threadParameters.Log.Write("Variable All set", true);
                //Start the processing
                if ((filtName.Contains("*.pdf") || filtName.Contains("*.PDF")))
                {


                    FileScanContext scanContext = new FileScanContext();
                    scanContext.Context = threadParameters;
                    List<string> fileNames = new List<string>();
                    scanContext.Scanned = new Dictionary<string, bool>();
                    // Directory.GetFiles applies the wildcard to the source folder only, without
                    // subfolders.
                    foreach (string fileName in Directory.GetFiles(Path.GetDirectoryName(PdfPathBox.Text), filtName))
                    {
                        fileNames.Add(fileName);
                    }
                    // Each matched file goes through ProcessMultipleFile with the shared context,
                    // which records per-file results in Scanned and output paths in ResultPaths.
                    fileNames.ForEach(scanContext.ProcessMultipleFile);
                    outputFiles = scanContext.Context.ResultPaths;


                    // Entries for which IsRejected returns true are the ones reported to the user
                    // as already unlocked.
                    List<KeyValuePair<string, bool>> rejectedFiles = scanContext.Scanned.Where(DelegateCache.CachedKeyValueFilter ?? (DelegateCache.CachedKeyValueFilter = DelegateCache.Instance.IsRejected)).ToList();

                    // Any rejected file makes the whole batch return false after listing the
                    // names. outputFiles was set just above, so the caller still gets every path
                    // the batch recorded.
                    if (rejectedFiles.Count > 0)
                    {
                        ErrorCollector collector = new ErrorCollector();
                        collector.Errors = new List<string>();
                        rejectedFiles.ForEach(collector.CollectName);

                        MessageBox.Show("Sorry, you cannot process the following files because the are already unlocked.\n" + string.Join("\n", collector.Errors.ToArray()), StringResources.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);

                        return false;
                    }
                    else
                    {
                        scanContext.Context.Log.Write("Successfully processed all PDFe", true);
                        return true;
                    }
                }
                else
                {
                    // A single file is locked by one engine call. The flags come straight from the
                    // checkboxes and radios, while dates, counts, lists and passwords come from
                    // the prepared context.
                    bool res = threadParameters.Engine.AddDRMToPDF(PdfPathBox.Text, threadParameters.OutputPath,
                        ExpiryCheck.IsChecked.GetValueOrDefault(),
                        GeoLockCheck.IsChecked.GetValueOrDefault(),
                        DomainLockCheck.IsChecked.GetValueOrDefault(),
                        ExpireOnDateRadio.IsChecked.GetValueOrDefault(),
                        threadParameters.ExpiryDate,
                        ExpireAfterDaysRadio.IsChecked.GetValueOrDefault(),
                        threadParameters.ExpireDays,
                        threadParameters.Countries,
                        threadParameters.Domains,
                        UseCloudValidationCheck.IsChecked.GetValueOrDefault(false),
                        UserPasswordBox.Password,
                        OwnerPasswordBox.Password,
                        threadParameters.PrintLimited,
                        threadParameters.MaxPrints);

                    // The output path is reported only when the engine returns success, so a
                    // failed run gives back an empty list.
                    if (res)
                    {
                        threadParameters.ResultPaths.Add(threadParameters.OutputPath);
                    }
                    outputFiles = threadParameters.ResultPaths;
                    threadParameters.Log.Write("Successfully processed all PDFe", true);
                    return res;
                }

            }

        }

        /// <summary>
        /// Runs PerformLocking for ShowDialogButton. On success it shows a message in the
        /// DialogHost registered as "LoginPLSWAIT" and waits for it to close. The button is
        /// re-enabled whether locking succeeded or not.
        /// </summary>
        private async void SelectAndLockPDF(object sender, RoutedEventArgs args)
        {
            List<string> fileErrors = new List<string>();

            bool res1 = PerformLocking(ShowDialogButton, out fileErrors);

            if (res1)
            {
                await DialogHost.Show(new MessageControl
                {
                    MessageText =
                    {
                        Text = "Signing you in.."
                    }
                }, "LoginPLSWAIT");
            }

            ShowDialogButton.IsEnabled = true;
        }

        /// <summary>
        /// Enables the print limit card when its checkbox is ticked.
        /// </summary>
        private void cbPrintLocked_Checked(object sender, RoutedEventArgs e)
        {
            PrintLimitCard.IsEnabled = true;
        }

        /// <summary>
        /// Disables the print limit card; the count in MaxPrintsBox is kept but PerformLocking
        /// ignores it while unticked.
        /// </summary>
        private void cbPrintLocked_Unchecked(object sender, RoutedEventArgs e)
        {
            PrintLimitCard.IsEnabled = false;
        }

        /// <summary>
        /// Copies the current controls into a ProtectionSettings object and writes it as JSON to a
        /// .config file chosen by the user. Any exception, including a failed write, is shown as an
        /// error message.
        /// </summary>
        private void btnSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Empty pickers save the current date or time, so a saved file always holds
                // parseable values for btnLoadSettings_Click.
                DateTime dateDummy1 = ExpiryDatePicker.SelectedDate ?? DateTime.Now;
                DateTime dateDummy2 = ExpiryTimePicker.SelectedTime ?? DateTime.Now;
                int expireAfterdays = 0;
                var allowedCountries = new Dictionary<string, string>();
                var allowedIPAddresses = new List<string>();
                var allowedEmails = new List<string>();
                int maxPrints = 0;

                // Boxes that don't parse are saved as 0.
                int.TryParse(ExpireDaysBox.Text, out expireAfterdays);
                int.TryParse(MaxPrintsBox.Text, out maxPrints);
                foreach (Chip c in CountryChipsPanel.Items)
                {
                    CountryEntry t1 = (CountryEntry)c.Tag;
                    // The dictionary key is the country code, so two chips with the same code make
                    // Add throw, and the outer catch reports it.
                    allowedCountries.Add(t1.CountryCode, t1.CountryName);

                }
                foreach (Chip c in DomainChipsPanel.Items)
                {
                    allowedIPAddresses.Add(c.Content.ToString());
                }
                foreach (Chip c in EmailChipsPanel.Items)
                {
                    allowedEmails.Add(c.Content.ToString());
                }

                // A device count that does not parse is saved as -1 and also unticks device
                // locking on the form itself, not just in the file.
                int maxnum = -1;
                if (!int.TryParse(MaxDevicesBox.Text, out maxnum))
                {
                    maxnum = -1;
                    DeviceLockCheck.IsChecked = false;
                }

                // AllowPrinting carries the print-limit checkbox, and the date and time are stored
                // as fixed-format strings that btnLoadSettings_Click parses with the same
                // patterns.
                var settings = new ProtectionSettings
                {
                    FileToProcess = PdfPathBox.Text,
                    SetPDFToExpire = ExpiryCheck.IsChecked.GetValueOrDefault(),
                    ExpireOnDate = ExpireOnDateRadio.IsChecked.GetValueOrDefault(),
                    ExpireAfterXdays = ExpireAfterDaysRadio.IsChecked.GetValueOrDefault(),
                    ExpiryDate = dateDummy1.ToString("yyyy-MM-dd"),
                    ExpiryTime = dateDummy2.ToString("HH:mm:ss"),
                    ExpiryMessage = ExpiryMessageBox.Text,
                    Xdays = expireAfterdays,
                    LockPDFToCountries = GeoLockCheck.IsChecked.GetValueOrDefault(),
                    AllowedCountries = allowedCountries,
                    LockToIPAddresses = DomainLockCheck.IsChecked.GetValueOrDefault(),
                    AllowedIPAddresses = allowedIPAddresses,
                    AllowPrinting = PrintLimitCheck.IsChecked.GetValueOrDefault(),
                    MaximumNumberOfPrints = maxPrints,
                    PDFOwnerPassword = OwnerPasswordBox.Password,
                    PDFUserPassword = UserPasswordBox.Password,
                    UseCloudValidation = UseCloudValidationCheck.IsChecked.GetValueOrDefault(),
                    LockToXDevices = DeviceLockCheck.IsChecked.GetValueOrDefault(),
                    MaxDevices = maxnum,
                    OutputFolder = OutputFolderBox.Text,
                    LockToEmails = EmailLockCheck.IsChecked.GetValueOrDefault(),
                    AllowedEmails = allowedEmails,
                    EmbedinHTML = EmbedHtmlCheck.IsChecked.GetValueOrDefault()
                };

                // Newtonsoft.Json writes the settings with its default settings. Passwords go into
                // the file as plain text fields of the object.
                string jsonConfigData = JsonConvert.SerializeObject(settings);
                System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
                saveFileDialog1.Title = "Save Configuration File";
                saveFileDialog1.Filter = "CONFIG files|*.config";
                // Any result other than Cancel writes the file.
                if (saveFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
                {
                    File.WriteAllText(saveFileDialog1.FileName, jsonConfigData);
                    System.Windows.Forms.MessageBox.Show("Configuration file saved Successfully.", System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }

            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error Message:" + ex.Message, System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }


        }

        /// <summary>
        /// Reads a .config file written by btnSaveSettings_Click and applies it to the controls,
        /// rebuilding all three chip panels. Fields are applied one after another, so an exception
        /// partway through leaves the ones before it changed and shows the error.
        /// </summary>
        private void btnLoadSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CultureInfo invariantCulture = CultureInfo.InvariantCulture;
                var openDialog = new System.Windows.Forms.OpenFileDialog { Title = "Select a CONFIG file", Filter = "CONFIG files|*.config" };
                if (openDialog.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
                {
                    ProtectionSettings settings = JsonConvert.DeserializeObject<ProtectionSettings>(File.ReadAllText(openDialog.FileName));
                    PdfPathBox.Text = settings.FileToProcess;
                    ExpiryCheck.IsChecked = settings.SetPDFToExpire;
                    ExpireOnDateRadio.IsChecked = settings.ExpireOnDate;
                    ExpireAfterDaysRadio.IsChecked = settings.ExpireAfterXdays;
                    // ParseExact needs exactly the saved patterns; a hand-edited date such as
                    // "2-3-2030" throws and the outer catch reports it.
                    ExpiryDatePicker.SelectedDate = DateTime.ParseExact(settings.ExpiryDate, "yyyy-MM-dd", invariantCulture);
                    ExpiryTimePicker.SelectedTime = DateTime.ParseExact(settings.ExpiryTime, "HH:mm:ss", invariantCulture);
                    ExpiryMessageBox.Text = settings.ExpiryMessage;
                    ExpireDaysBox.Text = string.Format("{0}", settings.Xdays);
                    GeoLockCheck.IsChecked = settings.LockPDFToCountries;
                    DomainLockCheck.IsChecked = settings.LockToIPAddresses;

                    PrintLimitCheck.IsChecked = settings.AllowPrinting;
                    MaxPrintsBox.Text = string.Format("{0}", settings.MaximumNumberOfPrints);
                    OwnerPasswordBox.Password = settings.PDFOwnerPassword;
                    UserPasswordBox.Password = settings.PDFUserPassword;

                    UseCloudValidationCheck.IsChecked = settings.UseCloudValidation;
                    OutputFolderBox.Text = settings.OutputFolder;
                    EmailLockCheck.IsChecked = settings.LockToEmails;
                    EmbedHtmlCheck.IsChecked = settings.EmbedinHTML;

                    //list of Countries
                    CountryChipsPanel.Items.Clear();
                    foreach(var cString in settings.AllowedCountries)
                    {

                        var chip1 = new Chip
                        {
                            Content = cString.Value,
                            IsDeletable = true,
                            FontWeight = FontWeights.Normal
                        };

                        chip1.DeleteClick += Chip1_DeleteClick;
                        CountryChipsPanel.Items.Add(chip1);

                        // Country chips get a CountryEntry tag again, with code and name from the
                        // saved dictionary, so later locking and saving can cast Tag.
                        CountryEntry t2 = new CountryEntry { isSelected = false, CountryCode = cString.Key, CountryName = cString.Value };
                        chip1.Tag = t2;
                    }

                    DomainChipsPanel.Items.Clear();
                    foreach(var cString in settings.AllowedIPAddresses)
                    {
                        var chip3 = new Chip
                        {
                            Content = cString,
                            IsDeletable = true,
                            FontWeight = FontWeights.Normal
                        };

                        chip3.DeleteClick += Chip3_DeleteClick;
                        DomainChipsPanel.Items.Add(chip3);

                    }

                    EmailChipsPanel.Items.Clear();
                    foreach (var cString in settings.AllowedEmails)
                    {
                        var chip2 = new Chip
                        {
                            Content = cString,
                            IsDeletable = true,
                            FontWeight = FontWeights.Normal
                        };

                        chip2.DeleteClick += Chip2_DeleteClick;
                        EmailChipsPanel.Items.Add(chip2);

                    }

                    // Device settings have their own catch, so a failure here still lets the
                    // success message show. A saved -1 shows as "-1" in the box.
                    try
                    {
                        DeviceLockCheck.IsChecked = settings.LockToXDevices;
                        MaxDevicesBox.Text = settings.MaxDevices.ToString();
                    }
                    catch (Exception)
                    {

                    }


                    System.Windows.Forms.MessageBox.Show("Configuration file loaded Successfully.", System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error Message:" + ex.Message, System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sends the current expiry message as JSON on the command line to an editor program stored
        /// next to the executing assembly. It reads what the program prints and replaces the
        /// message with the part between two marker strings.
        /// </summary>
        private void btnComposeMessage_Click(object sender, RoutedEventArgs e)
        {
            string htmlJson = JsonConvert.SerializeObject(new HtmlMessage { HTMLString = ExpiryMessageBox.Text });
            string editorPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), StringResources.Get(276892893));
            Process editor = new Process
            {
                StartInfo =
                {
                    FileName = editorPath,
                    Arguments = htmlJson,
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                }
            };
            // All standard output is read before WaitForExit, which keeps the editor from blocking
            // on a full output pipe. The call blocks the UI until the editor exits.
            editor.Start();
            string output = editor.StandardOutput.ReadToEnd();
            editor.WaitForExit();
            // The message is replaced only when both markers appear; otherwise the box is left
            // unchanged.
            if (output.Contains(StringResources.Get(276892917)) && output.Contains(StringResources.Get(276892925)))
            {
                int start = output.IndexOf(StringResources.Get(276892917));
                int end = output.LastIndexOf(StringResources.Get(276892925));
                // The substring runs from the first start marker up to and including the character
                // at the last end marker's index. For example, start 10 and end 50 give the 41
                // characters at positions 10 to 50.
                string html = output.Substring(start, end - start + 1);
                ExpiryMessageBox.Text = html;
            }
        }

        /// <summary>
        /// Enables the device lock card when its checkbox is ticked.
        /// </summary>
        private void cbDeviceLocked_Checked(object sender, RoutedEventArgs e)
        {
            DeviceLockCard.IsEnabled = true;
        }

        /// <summary>
        /// Disables the device lock card; PerformLocking still reads MaxDevicesBox.
        /// </summary>
        private void cbDeviceLocked_Unchecked(object sender, RoutedEventArgs e)
        {
            DeviceLockCard.IsEnabled = false;
        }

        /// <summary>
        /// Locks the PDF, then uploads the first produced .pdfe with an APP_KEY header. The key is
        /// the licence email for subscriptions and the raw machine fingerprint otherwise. A
        /// successful response is shown in a prompt with a validating filter. ActivateButton is
        /// re-enabled in every case.
        /// </summary>
        private async void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            string text;
            List<string> list = new List<string>();
            bool flag = PerformLocking(ActivateButton, out list);
            // The licence and key are read before the success check, so they are fetched even when
            // locking failed.
            licenseModel LoginRep = licenseController.GetLicense();
            string text2 = string.Empty;
            if (LoginRep.IsSubscription)
            {
                text2 = LoginRep.LicenseEmail;
            }
            else
            {
                text2 = fingerPrintController.getRawMachineFingerPrint();
            }
            Dictionary<string, string> dictionary = new Dictionary<string, string>
            {
                {
                    "LOGIN-TOKEN",
                    string.Empty
                },
                {
                    "APP_KEY",
                    text2
                }
            };
            // The second dictionary is passed to UploadFile empty.
            Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
            if (flag)
            {
                // Only the first path that PerformLocking reported is uploaded; any other batch
                // outputs are not sent.
                string path = list[0];
                Tuple<bool, string> tuple = AppUtilities.UploadFile(StringResources.Get(276905599), StringResources.Get(276903162), path, dictionary, dictionary2);
                if (tuple.Item1)
                {
                    text = tuple.Item2;
                    // One leading and one trailing double quote are removed, turning a quoted JSON
                    // string response into bare text. For example, "\"abc\"" becomes abc.
                    if (text.StartsWith("\""))
                    {
                        text = text.Remove(0, 1);
                    }
                    if (text.EndsWith("\""))
                    {
                        text = text.Remove(text.Length - 1, 1);
                    }
                    InputPromptWindow tw = new InputPromptWindow();
                    tw.SetInputText(text);
                    // The prompt's check is the IsExpectedInput delegate, created once and kept in
                    // DelegateCache.
                    tw.ShowValidatedPrompt(DelegateCache.CachedStringFilter ?? (DelegateCache.CachedStringFilter = DelegateCache.Instance.IsExpectedInput), StringResources.Get(276903059), "End of reminder");
                }
                else
                {
                    // On upload failure the second tuple item is shown as the error text.
                    MessageBox.Show(tuple.Item2, StringResources.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            ActivateButton.IsEnabled = true;
        }

        /// <summary>
        /// Enables the email card only while email locking is ticked.
        /// </summary>
        private void cbPDF_EmailLocked_Checked(object sender, RoutedEventArgs e)
        {
            EmailLockCard.IsEnabled = EmailLockCheck.IsChecked.GetValueOrDefault();
        }

        /// <summary>
        /// Adds email chips, not domain chips, from comma-separated text. It splits, drops empty
        /// pieces and skips exact duplicates the same way btnImportIPAddress_Click does for IP
        /// addresses, with no trimming or format check.
        /// </summary>
        private void btnAddDomain_Click(object sender, RoutedEventArgs e)
        {
            var TextFromTheTextbox = new InputBoxView();

            string selectedEmails = TextFromTheTextbox.InputBox("Copy And paste Email Addresses live this: someone@example.com,someother@example.com",
                "To copy again click the copy button after selecting all",
                string.Empty);

            if (selectedEmails != string.Empty)
            {
                //check if text file has content and then add
                foreach (var _email in selectedEmails.Split(','))
                {

                    bool emailExists = false;
                    foreach (Chip c in EmailChipsPanel.Items)
                    {
                        if (c.Content.ToString() == _email)
                        {
                            emailExists = true;
                            break;
                        }
                    }

                    if (!emailExists)
                    {

                        if (!string.IsNullOrEmpty(_email))
                        {
                            var chip2 = new Chip
                            {
                                Content = _email,
                                IsDeletable = true,
                                FontWeight = FontWeights.Normal
                            };

                            chip2.DeleteClick += Chip2_DeleteClick;
                            EmailChipsPanel.Items.Add(chip2);

                        }
                    }

                }

            }
        }

        /// <summary>
        /// Removes the clicked chip from the email panel.
        /// </summary>
        private void Chip2_DeleteClick(object sender, RoutedEventArgs e)
        {
            var _chip = (Chip)sender;
            EmailChipsPanel.Items.Remove(_chip);
        }

        /// <summary>
        /// Keeps the password section open, and when the owner password is blank, shows a notice
        /// and moves focus to the owner password box.
        /// </summary>
        private void Expander_Expanded_1(object sender, RoutedEventArgs e)
        {
            PasswordExpander.IsExpanded = true;
            if (String.IsNullOrWhiteSpace(OwnerPasswordBox.Password))
            {
                InputPromptWindow prompt = new InputPromptWindow();
                prompt.SetInputText("You must specify an owner password since this will be used to encrypt the PDF file. Click the generate password button on the right to generate one.");
                prompt.ShowMessage();
                OwnerPasswordBox.Focus();
            }
        }

        /// <summary>
        /// Replaces the source path with whatever AppUtilities.ResolveOutputPath returns for the
        /// current text.
        /// </summary>
        private void btnSelectPDF_Click(object sender, RoutedEventArgs e)
        {
            PdfPathBox.Text = AppUtilities.ResolveOutputPath(PdfPathBox.Text);
        }

        /// <summary>
        /// Sets the output folder from a folder browser; PerformLocking falls back to the source
        /// folder when this box is empty.
        /// </summary>
        private void btnFolderInput_Click(object sender, RoutedEventArgs e)
        {
            OutputFolderBox.Text = Utility.browseForFolder("Open Output Folder");
        }

        /// <summary>
        /// Locks the PDF and, on success, shows the produced files in a modal attachments window.
        /// ProtectButton is re-enabled once that window closes.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            List<string> outputFiles = new List<string>();
            bool res = PerformLocking(ProtectButton, out outputFiles);
            AttachmentsWindow attachments = new AttachmentsWindow();
            if (res)
            {
                attachments.SetAttachments(outputFiles);
                attachments.ShowDialog();
                ProtectButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Enables the two embed mode radios and defaults to full access when neither is chosen, so
        /// one transform flag is always set while embedding is on.
        /// </summary>
        private void cbManualSelect_Checked(object sender, RoutedEventArgs e)
        {
            ReadOnlyRadio.IsEnabled = true;
            FullAccessRadio.IsEnabled = true;
            if (FullAccessRadio.IsChecked.GetValueOrDefault(false) == false && ReadOnlyRadio.IsChecked.GetValueOrDefault(false) == false)
            {
                FullAccessRadio.IsChecked = true;
            }


        }

        /// <summary>
        /// Disables the embed mode radios but keeps their state; PerformLocking ignores them while
        /// the embed box is unticked.
        /// </summary>
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            ReadOnlyRadio.IsEnabled = false;
            FullAccessRadio.IsEnabled = false;
        }


        /// <summary>
        /// Saves 1 under the key the constructor reads for WebAccessCheck, but only after
        /// construction has finished.
        /// </summary>
        private void cbShowHelp_Checked(object sender, RoutedEventArgs e)
        {
            if (isInitialized == true)
            {
                App.gApplicationSettings.SaveSetting(StringResources.Get(276892445), 1, false);
            }

        }

        /// <summary>
        /// Saves 0 under the same key, again only after construction has finished.
        /// </summary>
        private void cbShowHelp_Unchecked(object sender, RoutedEventArgs e)
        {
            if (isInitialized == true)
            {
                App.gApplicationSettings.SaveSetting(StringResources.Get(276892445), 0, false);
            }
        }

        [Serializable]
        private sealed partial class DelegateCache
        {
            /// <summary>
            /// Each field starts null and is filled the first time a caller's ?? expression needs
            /// it, then reused. The cached delegates are NotifyLimitReached, IsRejected and
            /// IsExpectedInput, all bound to Instance.
            /// </summary>
            public static Action CachedAction;
            public static Func<KeyValuePair<string, bool>, bool> CachedKeyValueFilter;
            public static Func<string, bool> CachedStringFilter;
            /// <summary>
            /// The single instance whose methods the cached delegates point to.
            /// </summary>
            public static readonly DelegateCache Instance = new DelegateCache();
        }

        private sealed partial class ProtectionContext
        {
            /// <summary>
            /// Per-run state built by PerformLocking and shared with the batch code through
            /// FileScanContext. Log writes to a file named with the run's timestamp.
            /// </summary>
            public ActivityLog Log;

            /// <summary>
            /// The window that started the run.
            /// </summary>
            public DRMOptionsView Owner;

            /// <summary>
            /// Destination .pdfe, possibly changed to a numbered name so an existing file is not
            /// overwritten.
            /// </summary>
            public string OutputPath;

            /// <summary>
            /// The PDFUtility engine created for this run; the single-file branch calls AddDRMToPDF
            /// on it.
            /// </summary>
            public PDFUtility Engine;

            /// <summary>
            /// Date from the date picker combined with the time of day from the time picker, or one
            /// hundred years ahead when a picker is empty.
            /// </summary>
            public DateTime ExpiryDate;

            /// <summary>
            /// Days after first opening, or 0 when the box does not parse.
            /// </summary>
            public int ExpireDays;

            /// <summary>
            /// CountryEntry objects taken from the country chips' tags, keeping both code and name.
            /// </summary>
            public List<CountryEntry> Countries;

            /// <summary>
            /// Text of every chip in the IP address panel.
            /// </summary>
            public List<string> Domains;

            /// <summary>
            /// Mirrors the print-limit checkbox; MaxPrints is parsed only when it is true.
            /// </summary>
            public bool PrintLimited;

            public int MaxPrints;

            /// <summary>
            /// Parsed from MaxDevicesBox; int.TryParse leaves 0 when the text is not a number.
            /// </summary>
            public int MaxDevices;

            /// <summary>
            /// Text of every email chip.
            /// </summary>
            public List<string> Emails;

            /// <summary>
            /// Mirrors WebAccessCheck at the time of locking.
            /// </summary>
            public bool WebAccess;

            /// <summary>
            /// Set when HTML embedding is ticked with the read-only radio; at most one of the two
            /// transform flags is true.
            /// </summary>
            public bool UseFirstTransform;

            /// <summary>
            /// Set when HTML embedding is ticked with the full-access radio.
            /// </summary>
            public bool UseSecondTransform;

            /// <summary>
            /// Output paths of files actually produced; PerformLocking hands this same list out as
            /// outputFiles.
            /// </summary>
            public List<string> ResultPaths;
        }

        private sealed partial class FileScanContext
        {
            /// <summary>
            /// One entry per scanned file; entries for which IsRejected returns true are listed
            /// back to the user as already unlocked.
            /// </summary>
            public Dictionary<string, bool> Scanned;

            /// <summary>
            /// The shared run context, so batch outputs land in the same ResultPaths list the
            /// caller receives.
            /// </summary>
            public ProtectionContext Context;
        }

        private sealed partial class ErrorCollector
        {
            /// <summary>
            /// Filled by CollectName from the rejected entries and joined with newlines into the
            /// error message.
            /// </summary>
            public List<string> Errors;
        }
    }
}
