/*
 * Keeps the redaction window's list of search terms as chips alongside
 * PDFRedactViewModel.SearchStrings. The constructor sets the view model and adds a fixed Add new
 * chip first. Terms then come from an input box or from phrases read out of the selected PDF, and
 * each added term gets a deletable chip. Every add and delete updates SearchStrings and calls
 * validateAll, and duplicates are skipped so that each string matches one chip. The color button
 * sets the model's RedactionColor.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Chip = MaterialDesignThemes.Wpf.Chip;

namespace BrideZo
{
    public sealed partial class PDFRedactView : Window, IComponentConnector
    {
        /// <summary>
        /// The permanent first chip; it has no delete button and opens the input box when clicked.
        /// </summary>
        private Chip add_chip;

        #region Constructor
        public PDFRedactView()
        {
            this.InitializeComponent();
            // The handlers cast DataContext to PDFRedactViewModel, so it is set here before any of
            // them can run.
            this.DataContext = new PDFRedactViewModel();
            this.Add_button();
        }
        #endregion

        #region Private events
        private void Add_button()
        {
           this.add_chip = new Chip
            {
                Content = "Add new...",
                IsDeletable = false,
                ToolTip = "Click to add new tag for data extraction",
                Margin = new Thickness(5),
                Tag = "addnew",
                Height = 32,
                IconBackground = new SolidColorBrush(Color.FromArgb(0,255,255,255)),
                FontWeight = FontWeights.ExtraBold
            };

            this.add_chip.Click += this.AddclickTaskForm;

            this.termsItemsControl.Items.Add(this.add_chip);
        }

        private void Chip_task_delete_clicked(object sender, RoutedEventArgs e)
        {
            // Removes the chip and then the string equal to its content; because adds skip
            // duplicates, each chip matches one string.
            var chip = (Chip) sender;
            this.termsItemsControl.Items.Remove(chip);
            var model = (PDFRedactViewModel) this.DataContext;
            model.SearchStrings.Remove(chip.Content.ToString());
            model.validateAll();
        }

        private void AddclickTaskForm(object sender, RoutedEventArgs e)
        {
            var chip_task = new Chip();
            var dlgTag = new InputBoxView();
           
            
            var result = dlgTag.InputBox("Tags item", "Add new tag e.g invoice,Invoice No", string.Empty);
            if (!string.IsNullOrEmpty(result))
            {
                var collection = (PDFRedactViewModel) this.DataContext;
                
                // A term already in SearchStrings is ignored without a message, keeping chips and
                // strings one to one.
                if (collection.SearchStrings.Contains(result))
                    return;
                chip_task.Content = result;
                chip_task.IsDeletable = true;
                chip_task.FontWeight = FontWeights.Normal;
                chip_task.DeleteClick += this.Chip_task_delete_clicked;
                this.termsItemsControl.Items.Add(chip_task);
                collection.SearchStrings.Add(result);
                collection.validateAll();
            }
        }
        
        // ReSharper disable once InconsistentNaming
        private void cmdColor_Click(object sender, RoutedEventArgs e)
        {
            
          
            var caption_color = this.colorButton.Background;
            // The cast requires the button background to be a SolidColorBrush; any other brush
            // type throws here.
            var color_caption = ((SolidColorBrush)caption_color).Color;

            var wpf_color = Color.FromArgb(color_caption.A, color_caption.R, color_caption.G, color_caption.B);
            var color_picker = new System.Windows.Forms.ColorDialog { Color = System.Drawing.Color.FromArgb(wpf_color.A, wpf_color.R, wpf_color.G, wpf_color.B) };

            var result = color_picker.ShowDialog();
            
            // Any result other than Cancel is taken as a chosen color.
            if (result != System.Windows.Forms.DialogResult.Cancel)
            {
                wpf_color = Color.FromArgb(color_picker.Color.A, color_picker.Color.R, color_picker.Color.G, color_picker.Color.B);
                this.colorButton.Background = new SolidColorBrush(Color.FromArgb(wpf_color.A, wpf_color.R, wpf_color.G, wpf_color.B));
                this.colorButton.BorderBrush = this.colorButton.Background;
                var read_condition = (PDFRedactViewModel)this.DataContext;
                // The Aspose color is built from R, G and B only, so the alpha from the picker is
                // not carried into RedactionColor.
                var aspose_color = System.Drawing.Color.FromArgb(wpf_color.R, wpf_color.G, wpf_color.B);
                read_condition.RedactionColor = Aspose.Pdf.Color.FromRgb(aspose_color);
            }
        }
        // ReSharper disable once InconsistentNaming
        private void LoadFile_Click(object sender, RoutedEventArgs e)
        {
            var view_model = (PDFRedactViewModel) this.DataContext;
            var file_test = new Viewer.PDFViewer();
            
            // Each phrase returned for SelectedFile becomes a chip unless it is empty or already
            // listed, and validateAll runs after each phrase added.
            foreach (string phrase in file_test.ViewPDFDocumentForRedact(view_model.SelectedFile))
            {
                var chip_task = new Chip();
                if (string.IsNullOrEmpty(phrase))
                    continue;
                
                if (view_model.SearchStrings.Contains(phrase))
                    continue;
                chip_task.Content = phrase;
                chip_task.IsDeletable = true;
                chip_task.FontWeight = FontWeights.Normal;
                chip_task.DeleteClick += this.Chip_task_delete_clicked;
                this.termsItemsControl.Items.Add(chip_task);
                view_model.SearchStrings.Add(phrase);
                view_model.validateAll();
            }
        }

        #endregion

    }
}
