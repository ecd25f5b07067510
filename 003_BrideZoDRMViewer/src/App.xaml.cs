/*
 * On startup, opens the first command-line argument whose extension is .pdf or .pdfe, in any case,
 * or asks the user for a file when there is no such argument or it does not exist. Once a file is
 * chosen, the app shuts down. A .pdfe file is first passed to PayLoadController.ExtractPDF, and
 * its extracted PDF and payload go to MainWindow.ViewPDF. A plain .pdf goes to ViewPDF directly.
 * The static loading window is shared with MainWindow, which closes it once the document is set
 * up.
 */
using System;
using System.Windows;
using BrideZo_DRM_Viewer.Properties;
using System.IO;
using Microsoft.Win32;

namespace BrideZo_DRM_Viewer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        string AppPath = System.Reflection.Assembly.GetExecutingAssembly().Location;

        public App()
        {
        }

        /// <summary>
        /// Assigned in OpenPDF before any MainWindow exists; MainWindow.ViewPDF closes it through
        /// this field, so it must be set before ViewPDF runs.
        /// </summary>
        public static LoadingWindow Loader;


        private void App_Startup(object sender, StartupEventArgs e)
        {
            string cmdLine = System.Environment.CommandLine;
            string file = "";

            // Only the first matching argument is used; later .pdf or .pdfe arguments are ignored.
            foreach (var arg in e.Args)
            {
                if (Path.GetExtension(arg)?.ToLower() == ".pdf" || Path.GetExtension(arg)?.ToLower() == ".pdfe")
                {
                    file = arg;
                    break;
                }
            }

            var Filename = file;

            // With no matching argument, Filename stays empty, File.Exists returns false, and the
            // dialog opens without the warning below.
            if (File.Exists(Filename))
            {
                OpenPDF(Filename);
            }
            else
            {
                // The warning appears only when an argument was found but could not be reached.
                if (!string.IsNullOrEmpty(Filename))
                {
                    _ = MessageBox.Show("Could not access the file '" + Filename + "'. Please make sure that it exists and that you have full access to it.", "PDFe-Reader", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                // The pattern "*.pdf*" matches both .pdf and .pdfe names.
                OpenFileDialog fileDialog = new OpenFileDialog()
                {
                    Filter = "PDF Files|*.pdf*|All Files|*.*"
                };
                

                if (fileDialog.ShowDialog() == true)
                {
                    OpenPDF(fileDialog.FileName);
                }

            }

            // Reached after ViewPDF returns, which happens only when its modal window closes, or
            // straight away if the dialog was cancelled.
            Current.Shutdown();
        }

        private void OpenPDF(string File)
        {
            Loader = new LoadingWindow();
            Loader.Show();
            Loader.SetProgress(40);
            if (Path.GetExtension(File).ToLower() == ".pdfe")
            {
                
                PDFDRM.PayLoadController plc = new PDFDRM.PayLoadController();
                // The result's Success, ResultFile, Payload and Reason decide everything that
                // follows.
                var Extraction = plc.ExtractPDF(File, "");

                // Each SetProgress call pumps the message loop, so stepping from 41 to 80 one
                // value at a time visibly animates the bar.
                for (int i = 41; i <= 80; i++)
                {
                    Loader.SetProgress(i);
                }
                Loader.SetProgress(80);

                if (Extraction.Success)
                {
                    var w = new MainWindow();

                    Loader.SetProgress(95);
                    // True asks ViewPDF to delete the extracted copy afterwards; the original
                    // .pdfe path is passed along for the viewer.
                    w.ViewPDF(Path.GetFileName(File), Extraction.ResultFile, true, Extraction.Payload, File);
                }
                else
                {
                    // No MainWindow is created, and the extractor's Reason is shown under the
                    // generic message.
                    MessageBox.Show("The document could not be opened." + Environment.NewLine + Environment.NewLine + Extraction.Reason, "BrideZo Reader", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

                
            }
            else
            {
                for (int i = 41; i <= 95; i++)
                {
                    Loader.SetProgress(i);
                }
                Loader.SetProgress(95);
                var w = new MainWindow();                
                // A plain PDF is viewed in place: nothing is deleted, there is no payload, and the
                // .pdfe path is empty.
                w.ViewPDF(Path.GetFileName(File), File, false, null, "");
            }           
        }


    }
}
