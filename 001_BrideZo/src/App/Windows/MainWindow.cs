using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using MaterialDesignColors;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using PDFDRM;
using Timer = System.Timers.Timer;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace App.Windows
{

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow : Window
	{

		public bool IsDarkMode;

		public string StartupCommand = string.Empty;

		public string CurrentFilePath = string.Empty;
		private Timer startupTimer;
		private Timer snackbarTimer;
		public MainWindow()
		{
			InitializeComponent();

			MouseDown += Window_MouseDown;
			Closed += Window_Closed;
			Loaded += Window_Loaded;

			// Panels start twice the window height off screen so ShowPanels can slide them in. For
			// a height of 400, the first and third panels start at left margin -800 and the second
			// at +800. Top 32 and bottom 10 match the target in ShowPanels, so only the left edge
			// moves.
			double offset = this.Height * 2 * -1;
			Thickness margin = new Thickness(offset, 32, 0, 10);
			FirstPanel.Margin = margin;
			FirstPanel.Opacity = 0;

			Thickness m = new Thickness(offset * -1, 32, 0, 10);
			SecondPanel.Margin = m;
			SecondPanel.Opacity = 0;

			ThirdPanel.Margin = margin;
			ThirdPanel.Opacity = 0;

			// The saved colour is matched by swatch name, and the first match wins. If no name
			// matches, the current primary colour is kept.
			foreach (var s in new SwatchesProvider().Swatches)
			{
				if (s.Name ==
				AppContext.Settings.GetSetting(StringTable.Get(276895858), StringTable.Get(276895840), false, true).ToString())
				{
					new PaletteHelper().ReplacePrimaryColor(s);
					break;
				}
			}

			// The dialog is modal, so for license type 99 the startup timer below is only created
			// after this window closes.
			if (AppContext.License.GetLicenseType() == 99)
			{
				UpdateWindow updateWindow = new UpdateWindow();
				updateWindow.ShowDialog();
			}


			SetDarkMode();

            // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
            // CheckFileOpening marshals all UI work through the Dispatcher. The one-second delay
            // comes before the panels appear.
            startupTimer = new Timer(1000);
            startupTimer.Elapsed += CheckFileOpening;
            startupTimer.Start();


        }

		/// <summary>
		/// This only ever switches to dark; a false or unreadable setting leaves the current theme
		/// alone. Window_Loaded later applies its own setting either way.
		/// </summary>
		private void SetDarkMode()
		{
			bool isActivated = false;

			try
			{
				isActivated = Convert.ToBoolean(AppContext.Settings.GetSetting(StringTable.Get(276895853), true, false, false));
			}
			catch (Exception)
			{
			}

			Application.Current.Dispatcher.Invoke(() =>
			{
				if (isActivated)
				{
					var paletteHelper = new PaletteHelper();
					paletteHelper.SetLightDark(isActivated);
				}
			});
		}

		private async void CheckFileOpening(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Stopping first makes the handler run once; otherwise the timer would fire again
			// every second.
			startupTimer.Stop();

			StartProgram();

			// A command runs only when both the command and the file path are set. Unknown
			// commands do nothing beyond showing the panels.
			if (!string.IsNullOrEmpty(StartupCommand) && !string.IsNullOrEmpty(CurrentFilePath))
			{
				string command = StartupCommand;

				if (command == StringTable.Get(276896447))
				{
					Application.Current.Dispatcher.Invoke(() =>
					{
						ShowPdfPathWindow();
					});
				}
				else if (command == StringTable.Get(276896080))
				{
					Application.Current.Dispatcher.Invoke(() =>
					{
						ShowFileOpenWindow();
					});
				}
				else if (command == StringTable.Get(276896070))
				{
					Application.Current.Dispatcher.Invoke(() =>
					{
						ShowRecentFiles();
					});
				}
				else if (command == StringTable.Get(276896123))
				{
					Application.Current.Dispatcher.Invoke(() =>
					{
						ShowFindReplace();
					});
				}
			}


		}

		private void SnackbarTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			Application.Current.Dispatcher.Invoke(() => HideSnackbar());
		}

		private void StartProgram()
		{
			Application.Current.Dispatcher.Invoke(() => ShowPanels());
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// This reads the setting that ThemeButton_Click saves. It applies it in both
			// directions and runs after the constructor's SetDarkMode.
			IsDarkMode = Convert.ToBoolean(AppContext.Settings.GetSetting(StringTable.Get(276895751), false, false, true));

			PaletteHelper paletteHelper = new PaletteHelper();
			paletteHelper.SetLightDark(IsDarkMode);

			if (IsDarkMode)
			{
				ThemeButton.Content =
				StringTable.Get(276895800);
			}
			else
			{
				ThemeButton.Content =
				StringTable.Get(276895785);
			}


			// Types 99, 1, 6 and 7 get fixed titles. Every other type is built as prefix + suffix
			// + tail. Values not listed in the switch keep the standard suffix.
			if (AppContext.License.GetLicenseType() == 99)
			{
				this.Title = StringTable.Get(276895961);
			}
			else if (AppContext.License.GetLicenseType() == 1)
			{
				this.Title = StringTable.Get(276895996);
			}
			else if (AppContext.License.GetLicenseType() == 6)
			{
				this.Title = StringTable.Get(276895875);
			}
			else if (AppContext.License.GetLicenseType() == 7)
			{
				this.Title = StringTable.Get(276895914);
			}
			else
			{
				string suffixname = StringTable.Get(276897649);


				switch ((AppContext.LICENSE_TYPE_ENUM)AppContext.License.GetLicenseType())
				{
                    case AppContext.LICENSE_TYPE_ENUM.BUSINESS_GOLD:
                        suffixname = StringTable.Get(276897632);
                        break;

                    case AppContext.LICENSE_TYPE_ENUM.BUSINESS_PLATINUM:
                        suffixname = StringTable.Get(276897643);
                        break;

                    case AppContext.LICENSE_TYPE_ENUM.BUSINESS_STANDARD:
                        suffixname = StringTable.Get(276897649);
                        break;


                    case AppContext.LICENSE_TYPE_ENUM.BUSINESS_DIAMOND:
                        suffixname = StringTable.Get(276897562);
                        break;
                }


                this.Title =
				StringTable.Get(276897544) + suffixname + StringTable.Get(276897576);
			}

			// Update problems are ignored here, for example a version string that Version cannot
			// parse, which must look like "major.minor[.build[.revision]]".
			try
			{
				AutoUpdaterDotNET.AutoUpdater.InstalledVersion = new Version(AppUtilities.DefaultFileName());

				AutoUpdaterDotNET.AutoUpdater.Start(StringTable.Get(276897751));
			}
			catch (Exception)
			{
			}
        }

		private void LaunchInstalledTool()
		{
			// For a 32-bit process on 64-bit Windows, ProgramFiles resolves to the x86 folder.
			string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), StringTable.Get(276897773)), StringTable.Get(276897665));

			new Process { StartInfo = { FileName = path, Arguments = StringTable.Get(276897720) } }.Start();
		}

		/// <summary>
		/// Closing this window ends the whole application, including any tool windows still open.
		/// </summary>
		public void Window_Closed(object sender, EventArgs e)
		{
			Application.Current.Shutdown();
		}

		private void Window_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// DragMove needs the left button held; called for other buttons it throws.
			if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
			}
		}

		/// <summary>
		/// A null list means the dialog was cancelled. For license type 99, more than two files go
		/// to ConfirmAndOpen instead of loading; two or fewer load normally.
		/// </summary>
		private async void StartButton_Click(object sender, RoutedEventArgs e)
		{
			Analytics.TrackEvent(Analytics.Start);

			RecentLoader loader = new RecentLoader();

			List<string> files = AppUtilities.ShowOpenFilesDialog(StringTable.Get(276896020), StringTable.Get(276896052), string.Empty);

			if (files == null)
			{
				return;
			}

			if (AppContext.License.GetLicenseType() == 99 && files?.Count > 2)
			{
				AppUtilities.ConfirmAndOpen(StringTable.Get(276896217), StringTable.Get(276896140));
			}
			else
			{
				loader.LoadFiles(files);
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
		}

		private void ShortcutButton_Click(object sender, RoutedEventArgs e)
		{
			Analytics.TrackEvent(Analytics.Shortcut);

			PasswordWindow passwordWindow = new PasswordWindow();
			passwordWindow.ShowPasswordDialog();
		}

		private void FileButton_Click(object sender, RoutedEventArgs e)
		{
			Analytics.TrackEvent(Analytics.File);

			FileOpenWindow fileOpenWindow = new FileOpenWindow();

			// A path that no longer exists is ignored, and the window opens without a preset file.
			if (!string.IsNullOrEmpty(CurrentFilePath)
                                && File.Exists(CurrentFilePath))
			{
				fileOpenWindow.SetFilePath(CurrentFilePath);
			}

			fileOpenWindow.ShowWindow();
		}

		private void LicenseButton_Click(object sender, RoutedEventArgs e)
		{
			AccountWindow accountWindow = new AccountWindow();
			accountWindow.ShowDialog();
		}

		private void MinimizeButton_Click(object sender, RoutedEventArgs e)
		{
			WindowState = WindowState.Minimized;
		}

		private void SupportButton_Click(object sender, RoutedEventArgs e)
		{
			Analytics.TrackEvent(Analytics.Support);

			FontSettingsWindow fontSettingsWindow = new FontSettingsWindow();
			fontSettingsWindow.ShowDialog();
		}

		private void RecentButton_Click(object sender, RoutedEventArgs e)
		{
			MainWindow5 mergeWindow = new MainWindow5();

			List<string> files = AppUtilities.ShowOpenFilesDialog(StringTable.Get(276897699), StringTable.Get(276896052), this.CurrentFilePath);

			// For a cancelled dialog, files?.Count > 2 is false, so the limit is skipped and the
			// null check below returns without opening anything.
			if (files?.Count > 2 && AppContext.License.GetLicenseType() == 99)
			{
				AppUtilities.ConfirmAndOpen(StringTable.Get(276897356), StringTable.Get(276896140));
				return;
			}

            if (files != null) mergeWindow.ShowPendingFiles(files);
		}

		private void SettingsButton_Click(object sender, RoutedEventArgs e)
		{
			Analytics.TrackEvent(Analytics.Settings);

			LoginWindow2 loginWindow = new LoginWindow2();
			loginWindow.ShowDialog();
		}

		private void FeaturesButton_Click(object sender, RoutedEventArgs e)
		{
			Analytics.TrackEvent(Analytics.Features);

			PasswordWindow2 passwordWindow = new PasswordWindow2();
			passwordWindow.ShowDialog();
		}

		private void OptionsButton_Click(object sender, RoutedEventArgs e)
		{
			Analytics.TrackEvent(Analytics.Options);

			SettingsWindow settingsWindow = new SettingsWindow();
			settingsWindow.ShowDialog();
		}

		private void ConvertButton_Click(object sender, RoutedEventArgs e)
		{
			Analytics.TrackEvent(Analytics.Convert);

			LoginWindow3 loginWindow = new LoginWindow3();
			loginWindow.ShowDialog();
		}

		private void ExitButton_Click(object sender, RoutedEventArgs e)
		{
			Application.Current.Shutdown();
		}

		/// <summary>
		/// The theme is stored in two places. The AppContext key is the one Window_Loaded reads at
		/// the next start.
		/// </summary>
		private void ThemeButton_Click(object sender, RoutedEventArgs e)
		{
			IsDarkMode = !IsDarkMode;

			PaletteHelper paletteHelper = new PaletteHelper();
			paletteHelper.SetLightDark(IsDarkMode);

			if (IsDarkMode)
			{
				ThemeButton.Content =
				StringTable.Get(276895800);
			}
			else
			{
				ThemeButton.Content =
				StringTable.Get(276895785);
			}

			BrideZo.Properties.Settings.GetInstance().IsDarkMode = IsDarkMode;

			BrideZo.Properties.Settings.GetInstance().Save();

			AppContext.Settings.SaveSetting(StringTable.Get(276895751), IsDarkMode, false);
			AppContext.Settings.SaveToDisk();

		}

		private void ManualButton_Click(object sender, RoutedEventArgs e)
		{
			MainWindow4 manualWindow = new MainWindow4();

			manualWindow.ShowDialog();
		}

		/// <summary>
		/// Process.Start opens the address with the default handler. Any failure, such as no
		/// registered handler, is ignored.
		/// </summary>
		private void OpenWebsite_Click(object sender, RoutedEventArgs e)
		{
			try
			{
                Process.Start(StringTable.Get(276898847));
			}
			catch (Exception)
			{
			}
		}

		private void RefreshButton_Click(object sender, RoutedEventArgs e)
		{

			BackgroundImageWindow backgroundImageWindow = new BackgroundImageWindow();

			backgroundImageWindow.ShowDialog();


            SetDarkMode();
		}

		private void SnackbarMessage_ActionClick(object sender, RoutedEventArgs e)
		{
			try
			{
                Process.Start(BrideZo.Properties.Settings.GetInstance().UpdateLink);
			}
			catch (Exception)
			{
			}

			MessageSnackbar.IsActive = false;
		}

		private void UpdateButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				AutoUpdaterDotNET.AutoUpdater.InstalledVersion = new Version(AppUtilities.DefaultFileName());

				AutoUpdaterDotNET.AutoUpdater.Start(StringTable.Get(276897751));
			}
			catch (Exception)
			{
			}
		}

		private void Card_MouseEnter(object sender, MouseEventArgs e)
		{
		}

		private void Card_MouseLeave(object sender, MouseEventArgs e)
		{
		}

		private void ToolbarButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
                Process.Start(StringTable.Get(276898847));
			}
			catch (Exception)
			{
			}
		}

		private void UnlockButton_Click(object sender, RoutedEventArgs e)
		{
			MainWindow2 unlockWindow = new MainWindow2();
			unlockWindow.ShowDialog();
		}

		private void MergeButton_Click(object sender, RoutedEventArgs e)
		{
			ActivationWindow activationWindow = new ActivationWindow();
			activationWindow.ShowDialog();
		}

		/// <summary>
		/// The extension is compared in lower case. A match opens directly. Any other file goes
		/// through ExtractPDF, and its result file opens with thumbnails hidden. Any exception is
		/// shown as its full text.
		/// </summary>
		private void OpenPdfButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				PdfViewerWindow viewer = new PdfViewerWindow();

				string filePath = AppUtilities.ShowOpenFileDialog(StringTable.Get(276897318), false, StringTable.Get(276897500), true);

				if (filePath != null)
				{
					if (Path.GetExtension(filePath).ToLower() == StringTable.Get(276890750))
					{
						viewer.LoadInitialDocument(filePath);
					}
					else
					{
						PayLoadController payc = new PayLoadController();

						ExtractionResultModel result = payc.ExtractPDF(filePath, string.Empty, false, 0, string.Empty, null, string.Empty);

						if (result.Success)
						{
							viewer.SetThumbnailsHidden(true);
							viewer.LoadInitialDocument(result.ResultFile);
						}
						else
						{
							MessageBox.Show(result.Reason, StringTable.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);
						}
					}
				}
			}
			catch (Exception esp)
			{
				MessageBox.Show(esp.ToString());
			}
		}

		private void SharedButton_Click(object sender, RoutedEventArgs e)
		{
			Analytics.TrackEvent(Analytics.Shared);

			FindReplaceWindow findReplaceWindow = new FindReplaceWindow();

			if (!string.IsNullOrEmpty(CurrentFilePath)
                                && File.Exists(CurrentFilePath))

			{
				findReplaceWindow.SetSelectedFile(CurrentFilePath);
			}

			findReplaceWindow.ShowWindow();


		}

		private void ReportButton_Click(object sender, RoutedEventArgs e)
		{
			Analytics.TrackEvent(Analytics.Report);

			SearchTermsWindow searchTermsWindow = new SearchTermsWindow();

			searchTermsWindow.ShowDialog();
		}

		private void Card_MouseUp(object sender, MouseButtonEventArgs e)
		{
		}

		private void Card_TouchUp(object sender, TouchEventArgs e)
		{
		}

		private void PdfPathButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				MainWindow3 pdfPathWindow = new MainWindow3();

				if (!string.IsNullOrEmpty(CurrentFilePath)
                                && File.Exists(CurrentFilePath))
				{
					pdfPathWindow.PdfPathBox.Text = CurrentFilePath;
				}

				pdfPathWindow.ShowDialog();

			}
			catch (Exception)
			{
			}
		}

		private void PhotoButton_Click(object sender, RoutedEventArgs e)
		{
			Analytics.TrackEvent(Analytics.Photo);

			PhotoWindow photoWindow = new PhotoWindow();

			photoWindow.ShowDialog();
		}

		private void LicenseKeyButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				OptionsWindow2 optionsWindow = new OptionsWindow2();
				optionsWindow.ShowDialog();
			}
			catch
			{
			}
		}

		/// <summary>
		/// If the payload carries an owner password, the identifier is shown only when the entered
		/// text equals it exactly, case included. Cancelling the prompt does nothing. Without an
		/// owner password, the identifier is shown at once.
		/// </summary>
		private void ExtractButton_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog
			{
				DefaultExt = StringTable.Get(276903693),
				Filter = StringTable.Get(276897426),
				Title = StringTable.Get(276897418)
			};

			if (openFileDialog.ShowDialog() == true)
			{
				string pdfpath2 = openFileDialog.FileName;

				PayLoadController payc = new PayLoadController();

				PayloadModel pdata = payc.GetPayloadFromPDFe(pdfpath2);

				if (!string.IsNullOrEmpty(pdata.OwnerPassword))
				{
					PasswordPromptWindow windowpddwd = new PasswordPromptWindow();

					if (windowpddwd.ShowDialog(string.Empty) == System.Windows.Forms.DialogResult.OK)
					{
						if (windowpddwd.ownerpasswordtext == pdata.OwnerPassword)
						{
							var window = new InputPromptWindow();

							window.ActionButton.Visibility = Visibility.Visible;

							window.ActionButton.Content = StringTable.Get(276897452);

							window.ActionButton.Click += window.btnBrowse_Click;


							window.SetInputText(pdata.Identifier);

							window.ShowMessage();
						}
						else
						{
							MessageBox.Show(StringTable.Get(276897111), StringTable.Get(276904255), MessageBoxButton.OK, MessageBoxImage.Error);
						}

					}
				}
				else
				{
					var window = new InputPromptWindow();

					window.ActionButton.Visibility = Visibility.Visible;

					window.ActionButton.Content = StringTable.Get(276897452);

					window.ActionButton.Click += window.btnBrowse_Click;


					window.SetInputText(pdata.Identifier);

					window.ShowMessage();
				}

			}
		}

		private void ActivateButton_Click(object sender, RoutedEventArgs e)
		{
			LoginWindow loginWindow = new LoginWindow();
			loginWindow.ShowDialog();
		}

		/// <summary>
		/// These helpers pass null sender and args. The handlers they call never read either.
		/// </summary>
		private void ShowPdfPathWindow()
		{
			PdfPathButton_Click(null, null);
		}

		private void ShowFileOpenWindow()
		{
			FileButton_Click(null, null);
		}

		private void ShowRecentFiles()
		{
			RecentButton_Click(null, null);
		}

		private void ShowFindReplace()
		{
			SharedButton_Click(null, null);
		}

		private void HideSnackbar()
		{
			snackbarTimer.Stop();
			MessageSnackbar.IsActive = false;
			snackbarTimer = null;

			if (AppContext.License.GetLicenseType() == 99)
			{
				ToolbarButton.Visibility = Visibility.Visible;
			}
		}

		private void ShowPanels()
		{
			// Left margin 10 is where all three panels come to rest. Both animations last 500 ms
			// with a quadratic ease, and one instance of each is shared by the three panels.
			Thickness target = new Thickness(10, 32, 0, 10);

			IEasingFunction easing = new QuadraticEase();

			ThicknessAnimation marginAnimation = new ThicknessAnimation(target, new Duration(new TimeSpan(0, 0, 0, 0, 500)));
			marginAnimation.EasingFunction = easing;
			// HoldEnd keeps the animated margin. The local Margin still holds the off-screen value
			// set in the constructor, so releasing the animation would move the panels back out.
			marginAnimation.FillBehavior = FillBehavior.HoldEnd;

			FirstPanel.BeginAnimation(FrameworkElement.MarginProperty, marginAnimation);
			SecondPanel.BeginAnimation(FrameworkElement.MarginProperty, marginAnimation);
			ThirdPanel.BeginAnimation(FrameworkElement.MarginProperty, marginAnimation);

			DoubleAnimation opacityAnimation = new DoubleAnimation(1, new Duration(new TimeSpan(0, 0, 0, 0, 500)));
			opacityAnimation.EasingFunction = easing;

			FirstPanel.BeginAnimation(UIElement.OpacityProperty, opacityAnimation);
			SecondPanel.BeginAnimation(UIElement.OpacityProperty, opacityAnimation);
			ThirdPanel.BeginAnimation(UIElement.OpacityProperty, opacityAnimation);

			// ToolbarButton is collapsed in XAML and becomes visible only for license type 99.
			if (AppContext.License.GetLicenseType() == 99)
			{
				ToolbarButton.Visibility = Visibility.Visible;
			}
		}
	}
}
