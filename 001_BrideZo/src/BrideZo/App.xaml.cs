/*
 * Serves as the program's own entry point. Main builds the WPF application, then picks a path from
 * the first command-line argument: license removal, inline find-replace JSON, find-replace JSON
 * read from a file, or opening an existing file in the reader view. With no such argument it shows
 * the main window. Each path loads settings into the shared gApplicationSettings before using
 * them. ReadEdition must follow that load, since it fills the static edition and trial-day fields
 * that later checks test. Settings are written back only after Run returns, so the early-return
 * command branches skip that save.
 */
namespace BrideZo
{
    using BrideZo.Viewer;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Windows;
    using DevExpress.Xpf.Core;
    using SettingsProvider;
    using System.Windows.Markup;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set only by ReadEdition and only for trial installs. The JSON-file command refuses a
        /// trial once this exceeds 14.
        /// </summary>
        public static int gTotalDaysInstalled = 0;

        public enum LICENSE_TYPE_ENUM {TRIAL=99, STANDARD=1, BUSINESS_STANDARD=2, BUSINESS_GOLD=3, BUSINESS_PLATINUM=4, BUSINESS_DIAMOND=5 };
        public static LICENSE_TYPE_ENUM gApplicationEdition = LICENSE_TYPE_ENUM.TRIAL;
        public static int gTotalPDFsAllowed = 5;


        private void App_Startup(object sender, StartupEventArgs e)
        {
            
        }

        public const int gTotalPagesAllowed = 2;
        /// <summary>
        /// The folder to store all settings for the application
        /// </summary>
        public static string gAppDataSettingsFolder
        {
            get
            {
                // gAppData creates BrideZo under its base folder but returns the base itself, so
                // this combine lands on that same created folder.
                var path = System.IO.Path.Combine(gAppData, "BrideZo");
                if( !System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        /// <summary>
        /// If the current user does not have priviledges, settings and logs will be saved in the ApplicationData folder
        /// </summary>
        private static string gAppData
        {
            get
            {
                string path;
                if (Utility.isUserAdmin())
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                }
                else
                {
                    path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                }

                var directory = System.IO.Path.Combine(path, "BrideZo");
                if (!System.IO.Directory.Exists(directory))
                {
                    System.IO.Directory.CreateDirectory(directory);
                }
                return path;
            }
        }

        public static global::SettingsProvider.Settings gApplicationSettings;
        /// <summary>
        /// Main builds the application itself, so InitializeComponent is called by hand to load the
        /// App.xaml resources before any window exists.
        /// </summary>
        [STAThread]
        static void Main()
        {
            BrideZo.App app = new BrideZo.App();
            app.InitializeComponent();
            string[] commandLineArgumentArray = Environment.GetCommandLineArgs();
           
            bool readerLauncherFlag = false;
            string filePath = "";


            // Index 0 is the executable path, so a command or file needs at least two entries.
            // Commands match case-insensitively through ToLower.
            if (commandLineArgumentArray.Length > 1)
            {
                if (commandLineArgumentArray[1].ToLower() == "/deactivate")
                {
                    gApplicationSettings = BrideZo.Settings.SettingsController.InitializeSettings();
                    if (licenseController.RemoveLicense())
                    {
                        // The encrypted machine name becomes the confirmation code, which is shown
                        // and copied to the clipboard. A failed removal exits without a message.
                        var message = SimpleEncryption.encryption.EncryptStringAES(Environment.MachineName);
                        Clipboard.SetText(message);

                        MessageBox.Show("Your license of BrideZo has been removed successfully. " + Environment.NewLine + "Confirmation code: " + message+ Environment.NewLine+"The code has been copied into your clipboard and should be emailed to info@vendor.example", "BrideZo", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    else
                    {
                        return;
                    }

                }
                else if(commandLineArgumentArray[1].ToLower() == "/findreplace")
                {
                    
                    // The JSON is cut from the raw command line, because the split arguments would
                    // break it at spaces and lose its quotes. For example, '/findreplace {"a": 1}'
                    // yields '{"a": 1' (from the first brace up to, but not including, the last),
                    // and the closing brace is appended again below.
                    int jsonStringStart = Environment.CommandLine.IndexOf("{", 0);
                    int jsonStringEnd = Environment.CommandLine.LastIndexOf("}");

                    
                    String jsonString = Environment.CommandLine.Substring(jsonStringStart, jsonStringEnd - jsonStringStart);
                    jsonString = jsonString.Trim();
                    jsonString = jsonString + "}";

                    gApplicationSettings = BrideZo.Settings.SettingsController.InitializeSettings();
                    ReadEdition();
                    CommandLineInterface.CommandLineController controller = new CommandLineInterface.CommandLineController();
                    controller.ProcessFindReplaceCommand(jsonString);

                    // The command ends here without Run, so no window opens and the settings save
                    // at the end of Main is not reached.
                    Application.Current.Shutdown();
                    return;
                }
                else if (commandLineArgumentArray[1].ToLower() == "/findreplacewjsonfile")
                {
                    gApplicationSettings = BrideZo.Settings.SettingsController.InitializeSettings();
                    ReadEdition();

                    // Standard licenses, and trials past 14 days, get an upgrade prompt instead of
                    // the command. Business editions and trials of 14 days or fewer run it.
                    if (gApplicationEdition == LICENSE_TYPE_ENUM.STANDARD ||
                        (gApplicationEdition == LICENSE_TYPE_ENUM.TRIAL && gTotalDaysInstalled > 14))
                    {
                        Utility.showTrialMessageBox("Command line for Find-Replace is only available in BrideZo Business Plans.", "Would you like to view your upgrade options?");
                        
                    } else
                    {
                        // Here both braces are excluded and the text between them is a file path.
                        // For example, '{C:\jobs\a.json}' reads C:\jobs\a.json, whose contents are
                        // the JSON.
                        int jsonFilePathStart = Environment.CommandLine.IndexOf("{", 0) + 1;
                        int jsonFilePathEnd = Environment.CommandLine.LastIndexOf("}");

                        var jsonString = System.IO.File.ReadAllText(Environment.CommandLine.Substring(jsonFilePathStart, jsonFilePathEnd - jsonFilePathStart));


                        CommandLineInterface.CommandLineController controller = new CommandLineInterface.CommandLineController();
                        controller.PreProcessFindReplaceJsonCommand(jsonString);
                    }
                    

                    Application.Current.Shutdown();
                    return;
                }
                else if(System.IO.File.Exists(commandLineArgumentArray[1]))
                {
                    readerLauncherFlag = true;
                }

            } 


            // The reader path uses these settings but then skips ReadEdition and the Aspose
            // license.
            gApplicationSettings = BrideZo.Settings.SettingsController.InitializeSettings();


            if (readerLauncherFlag)
            {
                filePath = commandLineArgumentArray[1];
                // Removes one leading and one trailing double quote if present, so "C:\a.pdf"
                // becomes C:\a.pdf.
                if (filePath.StartsWith("\""))
                {
                    filePath = filePath.Remove(0, 1);
                }

                if (filePath.EndsWith("\""))
                {
                    filePath = filePath.Remove(filePath.Length - 1, 1);
                }

                

                var window = new PDFReaderView();
                window.Read(filePath);
                app.Run(window);

            }
            else
            {
              
                ReadEdition();

#region License to use Aspose PDF Library
                try
                {
                    Aspose.Pdf.License AsposeLicense = new Aspose.Pdf.License();

                    AsposeLicense.SetLicense("BrideZo.Aspose.Pdf.lic");

                }
                catch (Exception)
                {
                }
#endregion

                MainWindow window = new MainWindow();
                app.Run(window);

            }

            // Runs once Run returns after the window closes, so settings changed during the
            // session are persisted.
            gApplicationSettings.SaveToDisk();
        }


        /// <summary>
        /// Reads the licence edition from the settings, which must be loaded first.
        /// </summary>
        public static void ReadEdition()
        {
            // Days installed is fetched only for trials. Otherwise it keeps its previous value,
            // which starts at zero.
            App.gApplicationEdition = licenseController.getApplicationEdition();
            if(App.gApplicationEdition == LICENSE_TYPE_ENUM.TRIAL)
            {
                App.gTotalDaysInstalled = licenseController.getTotalDaysInstalled();
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // This runs during Run. The command-line branches never call Run, so they work without
            // this handler.
            Current.DispatcherUnhandledException += DispatcherUnhandledExceptionHandler;
            base.OnStartup(e);
        }

        void DispatcherUnhandledExceptionHandler(object sender, DispatcherUnhandledExceptionEventArgs args)
        {
            // Marking the exception handled keeps the application running after it is logged and
            // shown in ErrorView.
            args.Handled = true;
            featureLogger.logFeature(featureLogger.appError);
           
            var errorView = new ErrorView();
            errorView.showError(args.Exception);
        }
    }
}
