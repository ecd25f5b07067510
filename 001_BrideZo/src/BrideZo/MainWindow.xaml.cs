/*
 * Main window of a PDF utility: its cards slide and fade in after a one-shot timer, and its
 * buttons open the feature dialogs. The constructor applies the saved colour palette, shows the
 * trial dialog for trial editions, loads the background and starts the animation timer. Timer
 * callbacks run off the UI thread, so each one reaches controls through the application
 * dispatcher. Loaded applies the saved light or dark theme, sets the title from the license
 * edition and starts an update check. Several handlers gate features by edition, log feature use,
 * or persist settings that later handlers read back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Timers;
using MaterialDesignColors;
using MaterialDesignThemes.Wpf;
using PDFDRM;
using DevExpress.Xpf.Core;
using BrideZo.Viewer;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Media.Animation;
using BrideZo.WatchFolders;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Current theme state: set from the "IsDarkMode" setting on Loaded and flipped by the mode
        /// switch, which saves it back.
        /// </summary>
        public bool isDark = false;
        /// <summary>
        /// One-shot System.Timers.Timer: its handler stops it on the first tick, so the cards
        /// animate once, about a second after construction.
        /// </summary>
        Timer animator;
        Timer snackbarHider;
        public MainWindow()
        {
            InitializeComponent();
            this.MouseDown += Window_MouseDown;
            Closed += MainWindow_Closed;
            Loaded += MainWindow_Loaded;
            // Pushes the cards off-screen before they animate in. For Height 600 this is -1200, so
            // rows 1 and 3 start 1200 px to the left and row 2 starts 1200 px to the right;
            // animateCard later moves all three to a left margin of 10.
            double btnMargin = (this.Height * 2) * -1;
            var initialCardRow1Margin = new Thickness(Convert.ToDouble(btnMargin), 32, 0, 10);
            CardRow1.Margin = initialCardRow1Margin;
            CardRow1.Opacity = 0;
            var initialCardRow2Margin = new Thickness(Convert.ToDouble(btnMargin) * -1, 32, 0, 10);
            CardRow2.Margin = initialCardRow2Margin;
            CardRow2.Opacity = 0;
            CardRow3.Margin = initialCardRow1Margin;
            CardRow3.Opacity = 0;
            var paletteHelper = new PaletteHelper();
            SwatchesProvider swatchesProvider = new SwatchesProvider();
            // Takes the first swatch whose name matches the saved "Palette" setting, defaulting to
            // "indigo". If none matches, the primary colour stays as the theme defines it.
            foreach (var swatch in swatchesProvider.Swatches)
            {
                if (swatch.Name == App.gApplicationSettings.GetSetting("Palette", "indigo").ToString())
                {
                    paletteHelper.ReplacePrimaryColor(swatch);
                    break;
                }
            }

            // ShowDialog is modal, so for trial editions construction halts here until the trial
            // window closes, and only then do the background and animation timer start.
            if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
            {
                TrialWindow trialWindow = new TrialWindow();
                trialWindow.ShowDialog();
            }
            LoadBackground();
            animator = new Timer(1000F);
            animator.Elapsed += Animator_Elapsed;
            animator.Start();
        }

        /// <summary>
        /// Applies or clears the window background from settings. It is called at construction and
        /// again after the settings dialog closes, so setting changes take effect without a
        /// restart.
        /// </summary>
        void LoadBackground()
        {
            bool UseCustomImage = false;
            try
            {
                // Defaults to true when the setting is absent; if the stored value won't convert,
                // the exception is swallowed and the flag stays false, which clears the
                // background.
                UseCustomImage = Convert.ToBoolean(App.gApplicationSettings.GetSetting("UseCustomBackground", true));
            }
            catch (Exception ex)
            { }
            // Invoke makes the brush change run on the UI thread even when the caller is not on
            // it.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (UseCustomImage == false)
                {
                    if (MainGrid.Background != null)
                    {
                        MainGrid.Background = null;
                    }
                    return;
                }

                string ImagePath = (string)App.gApplicationSettings.GetSetting("BackgroundImage", "");

                // A missing file leaves whatever background is already set, rather than clearing
                // it.
                if (System.IO.File.Exists(ImagePath))
                {
                    ImageBrush myBrush = new ImageBrush();
                    myBrush.ImageSource = new BitmapImage(new Uri(ImagePath, UriKind.Absolute));
                    MainGrid.Background = myBrush;
                }
            }));

        }


        private async void Animator_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first keeps the timer from firing again, since a System.Timers.Timer
            // repeats by default.
            animator.Stop();
            animateCard();
        }


        /// <summary>
        /// Hides the snackbar on the UI thread and drops the timer reference, so any later
        /// auto-hide needs a new timer; trial editions also get the buy button back.
        /// </summary>
        private void SnackbarHider_Elapsed(object sender, ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                snackbarHider.Stop();
                MainSnackbar.IsActive = false;
                snackbarHider = null;

                if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
                {
                    btnBuyNow.Visibility = Visibility.Visible;
                }
            }));

        }
        private void animateCard()
        {
            // Runs on the dispatcher because the timer raises Elapsed on a thread-pool thread, and
            // WPF controls may only be touched from their owning thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var threeHundredForty = new Thickness
                {
                    Left = 10,
                    Top = 32,
                    Right = 0,
                    Bottom = 10
                };
                IEasingFunction ease = new QuadraticEase();
                // One animation instance drives all three rows to the same final margin. HoldEnd
                // keeps that margin after the 500 ms run, so the rows do not snap back to their
                // off-screen starting values.
                var tranAnimation1 = new System.Windows.Media.Animation.ThicknessAnimation(threeHundredForty, TimeSpan.FromMilliseconds(500))
                {
                    EasingFunction = ease,
                    FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd
                };

                CardRow1.BeginAnimation(StackPanel.MarginProperty, tranAnimation1);
                CardRow2.BeginAnimation(StackPanel.MarginProperty, tranAnimation1);
                CardRow3.BeginAnimation(StackPanel.MarginProperty, tranAnimation1);

                // Fades each row from its starting opacity of 0 to 1 over the same 500 ms, so
                // sliding and fading end together.
                var fadeIn = new System.Windows.Media.Animation.DoubleAnimation(1, TimeSpan.FromMilliseconds(500))
                {
                    EasingFunction = ease
                };



                CardRow1.BeginAnimation(StackPanel.OpacityProperty, fadeIn);
                CardRow2.BeginAnimation(StackPanel.OpacityProperty, fadeIn);
                CardRow3.BeginAnimation(StackPanel.OpacityProperty, fadeIn);

                if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
                {
                    btnBuyNow.Visibility = Visibility.Visible;
                }
            }));
        }
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads the theme from the same store that the mode switch writes to, so the last
            // choice is restored on the next start.
            isDark = Convert.ToBoolean(App.gApplicationSettings.GetSetting("IsDarkMode", false));
            var paletteHelper = new PaletteHelper();
            paletteHelper.SetLightDark(isDark);

            // The button names the mode it switches to, which is always the opposite of the
            // current one.
            if (isDark == true)
            {
                btnSwitchMode.Content = "Light Mode";
            }
            else
            {
                btnSwitchMode.Content = "Dark Mode";
            }
            if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
            {
                this.Title = "BrideZo - Free Edition";
            }
            else if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.STANDARD)
            {
                this.Title = "BrideZo - Standard License";
            }
            else
            {
                string plan = "Standard";
                // Maps business tiers to a plan name. Any edition not listed here keeps the
                // default "Standard", so for example a business-standard license gives "Business
                // Standard License".
                switch (App.gApplicationEdition)
                {
                    case App.LICENSE_TYPE_ENUM.BUSINESS_GOLD:
                        plan = "Gold";
                        break;
                    case App.LICENSE_TYPE_ENUM.BUSINESS_PLATINUM:
                        plan = "Platinum";
                        break;
                    case App.LICENSE_TYPE_ENUM.BUSINESS_STANDARD:
                        plan = "Standard";
                        break;
                    case App.LICENSE_TYPE_ENUM.BUSINESS_DIAMOND:
                        plan = "Diamond";
                        break;

                    default:
                        break;
                }
                this.Title = "BrideZo - Business " + plan + " License";
            }

            try
            {
                // Builds the installed version from the build-number string. Version's constructor
                // throws on a malformed string, and that, like any failure of the update check, is
                // ignored here.
                AutoUpdaterDotNET.AutoUpdater.InstalledVersion = new Version(Utility.GetBuildNumber());
                AutoUpdaterDotNET.AutoUpdater.Start("https://download.example/aapversion.xml");
            }
            catch (Exception ex)
            {

            }

        }
        /// <summary>
        /// Runs app-launcher.exe from the BrideZo folder under Program Files with the
        /// argument "kill". Process.Start throws if the file is missing, and nothing here catches
        /// it.
        /// </summary>
        void cleanPayload()
        {
            string folderPath = System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "BrideZo"));
            string assemblyUpdateExecutionPath = System.IO.Path.Combine(folderPath, "app-launcher.exe");

            Process p = new Process();
            p.StartInfo.FileName = assemblyUpdateExecutionPath;
            p.StartInfo.Arguments = "kill";
            p.Start();
        }
        /// <summary>
        /// Closing the main window shuts the whole application down, including any other windows
        /// still open.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }

        void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so only left-button presses drag the
            // borderless window.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private async void BtnMerge_Click(object sender, RoutedEventArgs e)
        {
            featureLogger.logFeature(featureLogger.merge);
            PDFMergerView v = new PDFMergerView();
            List<string> pdfFilePaths = Utility.browseToOpenMultiplePDFFile("Select PDF Files to Merge", "PDF Files |*.pdf|All Files|*.*");

            // A null list means the file dialog was cancelled, and nothing is merged.
            if (pdfFilePaths == null)
            {
                return;
            }
            // Trial editions may merge at most two files. For example, picking three shows the
            // upgrade prompt and returns without merging.
            if ((App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL) && (pdfFilePaths?.Count > 2))
            {
                Utility.showTrialMessageBox("You can only merge a maximum of 2 files in the FREE version of BrideZo", "Would you like to upgrade to the FULL version of BrideZo?");
                return;
            }

            v.confirmPDFMerge(pdfFilePaths);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BtnSplit_Click(object sender, RoutedEventArgs e)
        {
            featureLogger.logFeature(featureLogger.split);
            PDFSpliterView v = new PDFSpliterView();
            v.SplitPDFView();
        }

        private void BtnProtect_Click(object sender, RoutedEventArgs e)
        {
            featureLogger.logFeature(featureLogger.protect);
            PDFProtectView v = new PDFProtectView();
            v.protect();
        }

        private void BtnExpiry_Click(object sender, RoutedEventArgs e)
        {
            PDFSetExpiryView v = new PDFSetExpiryView();
            v.ShowDialog();
        }

        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        private void BtnWatermark_Click(object sender, RoutedEventArgs e)
        {
            featureLogger.logFeature(featureLogger.watermark);
            PDFStampView v = new PDFStampView();
            v.ShowDialog();
        }

        /// <summary>
        /// Runs the convert flow, despite the handler's name.
        /// </summary>
        private void BtnSign_Click(object sender, RoutedEventArgs e)
        {
            PDFConvertView v = new PDFConvertView();
            List<string> pdfFilePaths = Utility.browseToOpenMultiplePDFFile("Please select PDF files to convert", "PDF Files |*.pdf|All Files|*.*");
            // Unlike merge, the limit is checked before the null check. A cancelled dialog gives
            // null, and null?.Count > 2 is false, so cancelling falls through to the null check
            // below.
            if (pdfFilePaths?.Count > 2 && App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
            {
                Utility.showTrialMessageBox("You can only convert a maximum of 2 PDF files in the FREE edition of BrideZo.", "Would you like to upgrade to the FULL version of BrideZo?");
                return;
            }
            if (pdfFilePaths != null)
            {
                v.confirmConvertMerge(pdfFilePaths);
            }
        }

        private void BtnCompress_Click(object sender, RoutedEventArgs e)
        {
            featureLogger.logFeature(featureLogger.compress);
            PDFCompressView v = new PDFCompressView();
            v.ShowDialog();
        }

        private void BtnUnlock_Click(object sender, RoutedEventArgs e)
        {
            featureLogger.logFeature(featureLogger.unprotect);

            PDFUnlockView v = new PDFUnlockView();
            v.ShowDialog();
        }

        private void BtnAttributes_Click(object sender, RoutedEventArgs e)
        {
            featureLogger.logFeature(featureLogger.attributes);

            PDFAttributesView attributesView = new PDFAttributesView();
            attributesView.ShowDialog();
        }

        private void BtnDeletePages_Click(object sender, RoutedEventArgs e)
        {
            featureLogger.logFeature(featureLogger.deletePages);
            PDFDeletePagesView v = new PDFDeletePagesView();
            v.ShowDialog();
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {

            Application.Current.Shutdown();
        }

        /// <summary>
        /// Flips and applies the theme, then writes it both to the application settings and to the
        /// settings store that MainWindow_Loaded reads, saving each to disk.
        /// </summary>
        private void BtnSwitchMode_Click(object sender, RoutedEventArgs e)
        {
            isDark = !isDark;
            var paletteHelper = new PaletteHelper();
            paletteHelper.SetLightDark(isDark);
            if (isDark == true)
            {
                btnSwitchMode.Content = "Light Mode";
            }
            else
            {
                btnSwitchMode.Content = "Dark Mode";
            }
            Properties.Settings.Default.IsDarkMode = isDark;
            Properties.Settings.Default.Save();
            App.gApplicationSettings.SaveSetting("IsDarkMode", isDark);
            App.gApplicationSettings.SaveToDisk();
        }

        private void BtnAbout_Click(object sender, RoutedEventArgs e)
        {
            AboutScreenView v = new AboutScreenView();
            v.ShowDialog();
        }
        private void BtnBuy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://shop.example/buynow");
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// ShowDialog blocks until the settings window closes, so LoadBackground sees any newly
        /// saved background choice.
        /// </summary>
        private void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            SettingView v = new SettingView();
            v.ShowDialog();
            LoadBackground();
        }

        /// <summary>
        /// Opens the configured update link. A failure to launch is ignored, and the snackbar is
        /// hidden either way.
        /// </summary>
        private void SnackbarMessage_ActionClick(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(Properties.Settings.Default.UpdateLink);
            }
            catch (Exception ex)
            {
            }
            MainSnackbar.IsActive = false;
        }

        private void BtnCheckForUpdates_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AutoUpdaterDotNET.AutoUpdater.InstalledVersion = new Version(Utility.GetBuildNumber());
                AutoUpdaterDotNET.AutoUpdater.Start("https://download.example/aapversion.xml");
            }
            catch (Exception ex)
            {
            }
        }

        private void MergeCard_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void MergeCard_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void BtnBuyNow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://shop.example/buynow");
            }
            catch (Exception ex)
            { }
        }

        private void BtnWatchFolders_Click(object sender, RoutedEventArgs e)
        {
            WatchFoldersListView v = new WatchFoldersListView();
            v.ShowDialog();
        }

        private void BtnActivate_Click(object sender, RoutedEventArgs e)
        {
            ActivationView av = new ActivationView();
            av.ShowDialog();
        }

        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PDFReaderView v = new PDFReaderView();
                string pdfFileName = Utility.browseToOpenPDFFile("Select PDF File", false,"PDF Files|*.pdf|PDFE Files|*.pdfe|All Files|*.*");

                if (pdfFileName != null)
                {
                    // The lowercase compare makes ".PDF" open directly too. Any other extension
                    // the dialog allows, including files picked under "All Files", goes through
                    // extraction.
                    if (System.IO.Path.GetExtension(pdfFileName).ToLower() == ".pdf")
                    {
                        v.Read(pdfFileName);
                    }
                    else
                    {
                        PayLoadController plc = new PayLoadController();
                        // Extracts into a new temporary folder. On failure, erm.Reason is shown
                        // instead of opening the reader.
                        PDFDRM.ExtractionResultModel erm = plc.ExtractPDF(pdfFileName, "");
                        if (erm.Success)
                        {
                            // The flag is set before Read so the reader handles the extracted file
                            // as coming from a protected source.
                            v.PdfeReader = true;
                            v.Read(erm.ResultFile);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(erm.Reason, "BrideZo", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure while picking, extracting or reading is shown as the full exception
                // text.
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }

        private void BtnFindReplace_Click(object sender, RoutedEventArgs e)
        {
            featureLogger.logFeature(featureLogger.appFindReplace);
            FindReplaceView f = new FindReplaceView();
            f.FindAndReplace();
        }

        private void BtnRedact_Click(object sender, RoutedEventArgs e)
        {
            featureLogger.logFeature(featureLogger.appRedact);
            PDFRedactView v = new PDFRedactView();
            v.ShowDialog();
        }

        private void Card_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void Card_TouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // The DRM options are blocked for the standard edition and for trials installed
                // more than 14 days. A trial on day 10 gets through and one on day 15 gets the
                // upgrade prompt; every other edition is allowed.
                if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.STANDARD ||
                   (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL && App.gTotalDaysInstalled > 14))
                {
                    Utility.showTrialMessageBox("PDF DRM is only available in BrideZo Business Plans.", "Would you like to view your upgrade options?");
                    return;
                }

                DRMOptionsView v = new DRMOptionsView();
                v.ShowDialog();
            }
            catch (Exception mess)
            {

            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            featureLogger.logFeature(featureLogger.appRotatePDF);
            RotatePDFView rotatePDFView = new RotatePDFView();
            rotatePDFView.ShowDialog();
        }

        private void btnApps_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                featureLogger.logFeature(featureLogger.appShare);

                ShareAppView shareAppView = new ShareAppView();
                shareAppView.ShowDialog();
            }
            catch { }
        }
    }
}
