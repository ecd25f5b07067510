/*
 * Code-behind for the conversion window, which lists selected PDFs as deletable chips and converts
 * them to Word, Excel, PowerPoint, HTML or JPG through PDFConverter. Each chip keeps the full path
 * in Tag and the display name in Content. Double-clicking a chip lets the user replace the name
 * with a wildcard pattern, and the convert button expands such patterns against the chip's folder
 * just before converting. The button text picks the format, and the matching busy flag on the
 * PDFConverterViewModel data context is raised while the background conversion runs. The result is
 * either a success dialog with a usage update or an offer to open an error log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using BrideZo;
using MaterialDesignColors.WpfExample.Domain;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for PDFConvertView.xaml
    /// </summary>
    public partial class PDFConvertView : Window
    {
        public PDFConvertView()
        {
            InitializeComponent();

            this.DataContext = new PDFConverterViewModel();
        }

        /// <summary>
        /// Rebuilt from the chips on each convert click, which replaces the list given to
        /// confirmConvertMerge and turns wildcard chips into real paths.
        /// </summary>
        List<String> filesToConvert;


        /// <summary>
        /// Adds one chip per path, then starts a one-second timer and shows the window modally. The
        /// timer has to start before ShowDialog, because that call does not return until the window
        /// closes.
        /// </summary>
        public void confirmConvertMerge(List<string> files)
        {
            foreach (string file in files)
            {
                Image img = new Image();
                BitmapImage bitmap = new BitmapImage(new Uri(@"/BrideZo;component/images/pdf.png", UriKind.Relative));
                img.Source = bitmap;
                img.Width = 16;

                // Tag carries the full path that conversion uses and Content only the name;
                // IconBackground has alpha 0, so the icon sits on a transparent background.
                Chip chip1 = new Chip
                {
                    Content = Path.GetFileName(file),

                    IsDeletable = true,
                    ToolTip = file,
                    Margin = new Thickness(5),
                    Tag = file,
                    Icon = img,
                    Height = 32,
                    IconBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 255, 255, 255))

                };

                chip1.DeleteClick += Chip_DeleteClick;
                chip1.MouseDoubleClick += Chip_MouseDoubleClick;

                ctrl.Items.Add(chip1);
            }

            this.filesToConvert = files;
            snackbarTimer = new System.Timers.Timer(1000);
            snackbarTimer.Elapsed += SnackbarTimer_Elapsed;
            snackbarTimer.Start();
            this.ShowDialog();

        }



        System.Timers.Timer snackbarTimer;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the snackbar is switched
        /// on through the application dispatcher. The timer is stopped there so the snackbar is
        /// shown once.
        /// </summary>
        private void SnackbarTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(delegate
            {
                snackbarTimer.Stop();
                SnackbarTwo.IsActive = true;
            });
        }

        /// <summary>
        /// Lets the user replace a chip's name, for instance with a wildcard pattern, while the new
        /// path keeps the chip's original folder: Tag "C:\in\a.pdf" and input "*.pdf" give
        /// "C:\in\*.pdf". An empty or cancelled input leaves the chip unchanged.
        /// </summary>
        private void Chip_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var chip = (Chip)sender;
            var inputBox = new InputBoxView();
            string fileName = inputBox.InputBox("Add Wildcards to File name", "Please enter the file name with wild cards", initialValue: chip.Content.ToString());
            if (!string.IsNullOrEmpty(fileName))
            {
                string file = Path.Combine(Path.GetDirectoryName(chip.Tag.ToString()), fileName);
                chip.Tag = file;
                chip.Content = fileName;
                chip.ToolTip = file;
            }


        }

        /// <summary>
        /// Removing the chip is enough, since the file list is rebuilt from the remaining chips on
        /// the next convert.
        /// </summary>
        private void Chip_DeleteClick(object sender, RoutedEventArgs e)
        {
            var chip = (Chip)sender;
            ctrl.Items.Remove(chip);
        }


        /// <summary>
        /// Held in a field so the handler can clear the matching busy flag after the await.
        /// </summary>
        PDFConverter.FORMAT_ENUM format;

        /// <summary>
        /// An empty chip list is reported in a dialog and nothing else happens.
        /// </summary>
        async private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (ctrl.Items.Count == 0)
            {
                await DialogHost.Show(new SampleMessageDialog { Message = { Text = "You must select at least one PDF file" } }, "RootDialog");
                return;
            }

            Button btn = sender as Button;



            // The save dialog serves as a folder picker: existence checks are off and only the
            // directory of the chosen name is used as the output folder.
            SaveFileDialog saver = new SaveFileDialog();
            saver.Title = "Select folder to save to";
            saver.CheckFileExists = false;
            saver.Filter = "All Files|*.*";
            saver.FileName = "Select this folder";



            this.filesToConvert = new List<string>();
            foreach (Chip chip in ctrl.Items)
            {
                // A chip counts as a pattern when its displayed name contains * or ?, and it is
                // then expanded in the folder of its Tag. Otherwise the Tag path is used as is.
                if (chip.Content.ToString().Contains("*") || chip.Content.ToString().Contains("?"))
                {
                    string folder = Path.GetDirectoryName(chip.Tag.ToString());
                    var files = Directory.GetFiles(folder, chip.Content.ToString());
                    foreach (string currFile in files)
                    {
                        filesToConvert.Add(currFile);
                    }
                }
                else
                {
                    filesToConvert.Add(chip.Tag.ToString());
                }


            }
            // Nothing is converted if the dialog is cancelled or the patterns matched no files.
            if (saver.ShowDialog() == true && filesToConvert.Count > 0)
            {
                PDFConverter converter = new PDFConverter();
                // Set before the switch, so a button text matching no case converts to Word
                // without raising any busy flag.
                format = PDFConverter.FORMAT_ENUM.MSWORD;

                switch ((btn.Content as string))
                {
                    case "MS WORD":
                        featureLogger.logFeature(featureLogger.convertToWord);
                        ((PDFConverterViewModel)this.DataContext).isWordProcessing = true;
                        format = PDFConverter.FORMAT_ENUM.MSWORD;
                        break;

                    case "MS EXCEL":
                        featureLogger.logFeature(featureLogger.convertToExcel);
                        ((PDFConverterViewModel)this.DataContext).isExcelProcessing = true;
                        format = PDFConverter.FORMAT_ENUM.MSEXCEL;
                        break;


                    case "POWERPOINT":
                        featureLogger.logFeature(featureLogger.convertToPPT);
                        ((PDFConverterViewModel)this.DataContext).isPowerPointProcessing = true;
                        format = PDFConverter.FORMAT_ENUM.POWERPOINT;
                        break;

                    case "HTML":
                        featureLogger.logFeature(featureLogger.convertToHTML);
                        ((PDFConverterViewModel)this.DataContext).isHTMLProcessing = true;
                        format = PDFConverter.FORMAT_ENUM.HTML;
                        break;

                    case "JPG":
                        featureLogger.logFeature(featureLogger.convertToJPG);
                        ((PDFConverterViewModel)this.DataContext).isJPGProcessing = true;
                        format = PDFConverter.FORMAT_ENUM.JPG;
                        break;

                }
                // The page range is read on the UI thread before Task.Run, since WPF controls
                // cannot be accessed from the worker.
                string pageRange = txtPageRange.Text;
                var arg = await System.Threading.Tasks.Task.Run(() =>
                  {
                      // The result is a pair: Item1 is the overall success flag and Item2 is the
                      // log text written out below on failure.
                      return converter.convertPDFsToFormat(format, filesToConvert, System.IO.Path.GetDirectoryName(saver.FileName), false, pageRange);
                  });

                // Clears the busy flag that was raised for the same format before the conversion.
                switch (format)
                {
                    case PDFConverter.FORMAT_ENUM.HTML:
                        ((PDFConverterViewModel)this.DataContext).isHTMLProcessing = false;
                        break;

                    case PDFConverter.FORMAT_ENUM.JPG:
                        ((PDFConverterViewModel)this.DataContext).isJPGProcessing = false;
                        break;

                    case PDFConverter.FORMAT_ENUM.MSWORD:
                        ((PDFConverterViewModel)this.DataContext).isWordProcessing = false;
                        break;

                    case PDFConverter.FORMAT_ENUM.POWERPOINT:
                        ((PDFConverterViewModel)this.DataContext).isPowerPointProcessing = false;
                        break;

                    case PDFConverter.FORMAT_ENUM.MSEXCEL:
                        ((PDFConverterViewModel)this.DataContext).isExcelProcessing = false;
                        break;
                }
                if (arg.Item1)
                {
                    MonthlyUsageController www = new MonthlyUsageController();
                    // Usage is counted from the expanded file list, so a wildcard chip adds one
                    // per matched file.
                    www.UpdateMonthlyUsage(this.filesToConvert.Count);
                    await DialogHost.Show(new SampleMessageDialog { Message = { Text = "PDF files converted and saved successfully!" } }, "RootDialog");
                }
                else
                {
                    try
                    {
                        // GetTempFileName creates an empty .tmp file, and the log goes to a
                        // separate path with a .txt extension so Process.Start below opens it with
                        // the program associated with .txt.
                        string fp = Path.ChangeExtension(Path.GetTempFileName(), ".txt");
                        File.WriteAllText(fp, arg.Item2);
                        if (MessageBox.Show("Some errors occured during the conversion process. Would you like to view the conversion log?", "BrideZo", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            System.Diagnostics.Process.Start(fp);
                        }
                    }
                    catch (Exception)
                    {
                        // Shown instead when the log cannot be written or opened.
                        MessageBox.Show("Some errors occured during the conversion process and not all files could be converted", "BrideZo", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                }
            }
        }

        /// <summary>
        /// A null result from the browse helper ends the handler with no change.
        /// </summary>
        private void BtnAddMoreFiles_Click(object sender, RoutedEventArgs e)
        {

            List<string> files = Utility.browseToOpenMultiplePDFFile("Please select PDF files to merge");

            if (files == null)
            {
                return;
            }


            // The trial limit counts existing chips plus the new files, and a selection that would
            // exceed two is refused as a whole: one chip plus two new files gives 3 and adds
            // nothing. A wildcard chip counts as one here.
            if (files.Count + ctrl.Items.Count > 2 && App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL)
            {
                Utility.showTrialMessageBox("You can only convert a maximum of 2 PDF files in the FREE edition of BrideZo.", "Would you like to upgrade to the FULL version of BrideZo?");

                return;
            }

            files?.ForEach(file =>
            {
                Image img = new Image();
                BitmapImage bitmap = new BitmapImage(new Uri(@"/BrideZo;component/images/pdf.png", UriKind.Relative));
                img.Source = bitmap;
                img.Width = 16;


                Chip chip1 = new Chip
                {
                    Content = Path.GetFileName(file),

                    IsDeletable = true,
                    ToolTip = file,
                    Margin = new Thickness(5),
                    Tag = file,
                    Icon = img,
                    Height = 32,
                    IconBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 255, 255, 255))


                };

                chip1.DeleteClick += Chip_DeleteClick;
                chip1.MouseDoubleClick += Chip_MouseDoubleClick;

                ctrl.Items.Add(chip1);
            });

        }

        /// <summary>
        /// Hides the snackbar that the timer opened.
        /// </summary>
        private void SnackbarMessage_ActionClick(object sender, RoutedEventArgs e)
        {
            this.SnackbarTwo.IsActive = false;
        }
    }
}
