/*
 * Hosts a dialog that shows a block of text, lets the user save it as a PDF or text file or copy
 * it, and builds a list of prompt and reply chips. ShowWithContent fills the fields and opens the
 * window modally, and the suggestion handler runs the text through PdfTextExtractor on a worker
 * thread, putting the result in the chip input box. Adding a chip posts the content plus every
 * existing chip through AppUtilities.PostRequestBody, then types the reply into a new chip one
 * character per timer tick. The sg_is_generating flag and the add button's enabled state tie the
 * input box and the typing animation together.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Xpf.PdfViewer;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using Newtonsoft.Json;
using Check = System.Windows.Forms.CheckBox;
using Image = System.Drawing.Image;
using TextBox = System.Windows.Controls.TextBox;

namespace App.Windows
{
    /// <summary>
    ///     Interaction logic for Editor.xaml
    /// </summary>
    public sealed partial class ExportWindow : Window, IComponentConnector
    {
        #region Declarations

        /// <summary>
        /// One dialog is reused for every save; save sets its Filter each time before showing it.
        /// </summary>
        private SaveFileDialog sg_file_saver;
        /// <summary>
        /// Set from the lang argument of ShowWithContent; passed to TranslateText and appended to
        /// the prefix of the language header in request_parameters.
        /// </summary>
        private string sg_file;
        private PdfTextExtractor.WrapMode wrap_mode;
        /// <summary>
        /// Starts at 2000 and is replaced by the value given to ShowWithContent, which is then
        /// passed on to TranslateText.
        /// </summary>
        private int pool_time = 2000;

        /// <summary>
        /// True while generate_paramater runs; the TextChanged handler keeps the add button
        /// disabled while it is set.
        /// </summary>
        private bool sg_is_generating;
        #endregion Declarations

        #region Constructor

        public ExportWindow()
        {
            this.InitializeComponent();
            
            
            // CheckFileExists is false so the user can name a file that does not exist yet, while
            // CheckPathExists still requires the folder to exist.
            this.sg_file_saver = new SaveFileDialog
            {
                Title = "Save output",
                CheckFileExists = false,
                CheckPathExists = true
            };
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// All fields are set before ShowDialog because ShowDialog blocks until the window closes;
        /// the handlers read them while the window is open.
        /// </summary>
        public void ShowWithContent(string content,string header, string lang,PdfTextExtractor.WrapMode code, int pool_time)
        {
            this.contentTextBox.Text = content;
            this.titleText.Text = header;
            this.sg_file = lang;
            this.wrap_mode = code;
            this.pool_time = pool_time;
            this.ShowDialog();
        }
        #endregion Public Methods

        #region Private methods

        /// <summary>
        /// Collapses both option cards, translates the current text off the UI thread, then shows
        /// the result in the chip input box and reveals the PDF options card.
        /// </summary>
        private async void main()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                this.textOptionsCard.Visibility = Visibility.Collapsed;
                this.pdfOptionsCard.Visibility = Visibility.Collapsed;
            });

            var ocr = new PdfTextExtractor();
            // The text is read here, still on the UI thread, because WPF controls cannot be
            // accessed from the worker thread that Task.Run uses.
            var text = this.contentTextBox.Text;
            // ConfigureAwait(false) lets the continuation run on a pool thread, which is why the
            // updates below go through Dispatcher.Invoke.
            var parameter = await Task.Run(() => ocr.TranslateText(null, this.wrap_mode, this.pool_time, this.sg_file, -1, -1, true, text)).ConfigureAwait(false);

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                this.newChipTextBox.Text = parameter;
                this.pdfOptionsCard.Visibility = Visibility.Visible;
            });
        }

        private void save(string type)
        {
            // Any type other than Pdf or Text leaves the previous filter in place, and the switch
            // below then writes nothing.
            if (type == "Pdf")
                this.sg_file_saver.Filter = "PDF Files (.pdf)|*.pdf";
            else if (type == "Text")
                this.sg_file_saver.Filter = "Text Documents (.txt)|*.txt";

            if (this.sg_file_saver.ShowDialog() == true)
            {
                switch (type)
                {
                    case "Pdf":
                        {
                            // Aspose writes the whole text as a single TextFragment on one new
                            // page.
                            var pdf_generator = new Aspose.Pdf.Document();

                            pdf_generator.Pages.Add().Paragraphs.Add(new Aspose.Pdf.Text.TextFragment(this.contentTextBox.Text));
                            pdf_generator.Save(this.sg_file_saver.FileName);
                        }
                        break;
                    case "Text":
                        File.WriteAllText(this.sg_file_saver.FileName, this.contentTextBox.Text);
                        break;
                }

                this.snackbarText.Text = "PDF saved";
                this.snackbar.IsActive = true;
            }
        }

        private void save_as_pdf(object sender, RoutedEventArgs e)
        {
            this.save("Pdf");
        }

        private void save_as_text(object sender, RoutedEventArgs e)
        {
            this.save("Text");
        }

        private void copy_clipboard(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(this.contentTextBox.Text);
            this.snackbarText.Text = "Text copied to clipboard";
            this.snackbar.IsActive = true;
        }

        private void snacker_bar_action(object sender, RoutedEventArgs e)
        {
            this.snackbar.IsActive = false;
        }

        /// <summary>
        /// A 10 ms DispatcherTimer appends one character per tick, so a 300-character reply takes
        /// at least 3 seconds to appear. Ticks run on the UI thread, so the chip can be changed
        /// directly. When the index reaches the end, the timer stops and the add button is enabled
        /// again.
        /// </summary>
        private void show_text(string text, Chip chip)
        {
            var i = 0;
            
            var dispatcher = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(10)
            };

            dispatcher.Tick += delegate
            {
                if (i >= text.Length)
                {
                    dispatcher.Stop();
                    this.addChipButton.IsEnabled = true;
                    this.addChipButton.Opacity = 1;
                }
                else
                {
                    chip.Content += text[i].ToString();
                    i++;
                }
            };

            dispatcher.Start();
        }
        
        /// <summary>
        /// Builds the prompt from the window text plus every chip as Tag then Content, so earlier
        /// entries and replies are sent each time, and returns the concatenated choice texts. lines
        /// receives the reply length divided by 120, with a minimum of 1: 250 characters give 2,
        /// and 100 characters give 1.
        /// </summary>
        private string request_parameters(ref int lines)
         {
             var prompt = "From this context : " + this.contentTextBox.Text;
             var prompts = new List<string>();
             prompts.Add(prompt);
             
             foreach (Chip item in promptChips.Items)
             {
                 prompts.Add($"{item.Tag} {item.Content}");
             }

             var request = new CompletionSettings()
             {
                 prompt = string.Join(" ",prompts.ToArray())
             };

             var parameter_extractor_url = "<parameter-extractor-url>";
             var resource = "<parameter-extractor-resource>";
             var token = this.sg_file;
             var header = new KeyValuePair<string, string>("language", "<token-prefix>" + token);
             var data = JsonConvert.SerializeObject(request);
             // Passed by ref into PostRequestBody; this method does not read it afterwards.
             var exception = new Exception("Network error");
             var content = AppUtilities.PostRequestBody(parameter_extractor_url, resource, data, header, ref exception);
             var response = JsonConvert.DeserializeObject<ApiResponse>(content);

              var response_text = string.Empty;
              // A response without Choices yields an empty reply, and lines then becomes 1.
              if (response.Choices !=null)
                response.Choices.ForEach(choice => response_text += choice.Text);

             
              var  maximum_chars = 120;
              var parts = response_text.Length / maximum_chars;
              lines = parts > 0 ? parts : 1;
          
              
              // Inserts a newline after each 120-character block; with 250 characters, parts is 2
              // and newlines go in at index 120 and then 240 of the string as it grows.
              for (var part = 1; part <= parts; part++)
              {
                  var index = maximum_chars * part ;
                  response_text =  response_text.Insert(index,Environment.NewLine);
              }
              
              // Trim removes surrounding whitespace, and the two Replace calls then delete every
              // line feed from the text.
              return response_text.Trim().Replace("\n\n",string.Empty).Replace("\n",string.Empty);
        }

        #endregion Private methods

        #region Events

        // ReSharper disable once InconsistentNaming
        private void txt_parameter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The button is enabled only when there is input and no generation is running, so
            // clearing the box at the end of generate_paramater disables it.
            this.addChipButton.IsEnabled = this.newChipTextBox.Text.Length > 0 && !this.sg_is_generating;
        }

        // ReSharper disable once InconsistentNaming
        private void suggestion_click(object sender, RoutedEventArgs e)
        {
            // main is async void, so this handler returns before the translation finishes.
            this.main();
        }

        // ReSharper disable once InconsistentNaming
        private void show_param_card(object sender, RoutedEventArgs e)
        {
            // This null check, and the ones in the three handlers below, cover handlers that fire
            // while InitializeComponent is still building the window, before the named card field
            // has been assigned.
            if (this.pdfOptionsCard != null)
                this.pdfOptionsCard.Visibility = Visibility.Visible;
        }

        // ReSharper disable once InconsistentNaming
        private void hide_param_card(object sender, RoutedEventArgs e)
        {
            if (this.pdfOptionsCard != null)
                this.pdfOptionsCard.Visibility = Visibility.Collapsed;
        }

        // ReSharper disable once InconsistentNaming
        private void show_suggestion_card(object sender, RoutedEventArgs e)
        {
            if (this.textOptionsCard != null)
                this.textOptionsCard.Visibility = Visibility.Visible;
        }

        // ReSharper disable once InconsistentNaming
        private void hide_suggestion_card(object sender, RoutedEventArgs e)
        {
            if (this.textOptionsCard != null)
                this.textOptionsCard.Visibility = Visibility.Collapsed;
        }

        

        /// <summary>
        /// Adds the user's entry as a blue chip tagged user, requests a reply synchronously, and
        /// adds a second chip tagged chip that show_text types out. The user chip is added before
        /// request_parameters runs, so its own text is part of the prompt.
        /// </summary>
        private async void generate_paramater(object sender, RoutedEventArgs e)
        {
            this.addChipButton.IsEnabled = false;
            this.sg_is_generating = true;
            var chip = new Chip
            {
                Content = this.newChipTextBox.Text,
                IsDeletable = false,
                FontWeight = FontWeights.Normal,
                Tag = "user"
            };
            this.promptChips.Items.Add(chip);
            chip.Margin = new Thickness(5);
            chip.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            chip.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 64, 143, 246));
            chip.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
            // line_no comes back as the reply's line count and scales the reply chip's height by
            // 1.6 per line; 2 lines give a factor of 3.2.
            var line_no = 1;
            var response = this.request_parameters(ref line_no);
            var new_chip = new Chip
            {
                IsDeletable = false,
                FontWeight = FontWeights.Normal
            };

            this.promptChips.Items.Add(new_chip);
            new_chip.Height = new_chip.Height * (line_no * 1.6);
            new_chip.BringIntoView();
            new_chip.Margin = new Thickness(5);
            new_chip.Tag = "chip";
            new_chip.Content = string.Empty;
            this.show_text(response, new_chip);
            new_chip.BringIntoView();
            this.newChipTextBox.Text = string.Empty;
            this.newChipTextBox.Focus();
            // The flag is cleared while the typing animation may still be running; show_text
            // enables the button when typing ends, or TextChanged enables it earlier once the user
            // types new input.
            this.sg_is_generating = false;
        }

        #endregion Events
    }
}
