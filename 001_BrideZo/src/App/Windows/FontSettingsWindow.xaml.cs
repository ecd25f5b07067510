/*
 * Lets the user pick a stamp font and color or drop an image, shows a live preview and writes the
 * choices to a StampViewModel set as the data context. The window starts at 72-point Times New
 * Roman in black. The font button opens a FontDialog preloaded with the current choice. On OK it
 * restyles the preview text and updates the view model's font, color and summary string. Dropping
 * a file that loads as a bitmap shows it in the image view and stores its path.
 */
using System;
using System.Drawing;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Markup;

namespace App.Windows
{
    public sealed partial class FontSettingsWindow : Window
    {
        /// <summary>
        /// Holds the last confirmed font so the next dialog opens with it.
        /// </summary>
        private Font selectedFont;

        /// <summary>
        /// Kept alongside the font because the dialog's color is separate from its Font.
        /// </summary>
        private System.Drawing.Color selectedColor = System.Drawing.Color.Black;

        public FontSettingsWindow()
        {
            InitializeComponent();
            base.DataContext = new StampViewModel();
            imageView.Drop += image_PreviewDrop;
            selectedFont = new Font("Times New Roman", 72f, GraphicsUnit.Point);
            ((StampViewModel)base.DataContext).stampFont = selectedFont;
            ((StampViewModel)base.DataContext).stampColor = System.Drawing.Color.Black;
            ((StampViewModel)base.DataContext).fontDetailsString = selectedFont.FontFamily.Name + ", " + selectedFont.Style.ToString() + ", " + "Black";
            previewText.FontFamily = new System.Windows.Media.FontFamily("Times New Roman");
            previewText.FontSize = 72.0;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // The dialog allows sizes from 8 to 196 and shows color and effects, so strikeout and
            // underline can be chosen.
            System.Windows.Forms.FontDialog fontDialog = new System.Windows.Forms.FontDialog
            {
                MaxSize = 196,
                MinSize = 8,
                ShowColor = true,
                ShowEffects = true
            };
            if (selectedFont != null)
            {
                fontDialog.Font = selectedFont;
                fontDialog.Color = selectedColor;
            }
            // If the dialog is cancelled, the font, color, preview and view model all stay
            // unchanged.
            if (fontDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                selectedFont = fontDialog.Font;
                selectedColor = fontDialog.Color;
                // Bold is recorded here as weight 800 and regular as 500, while the preview below
                // uses 800 and 400. Italic sets the style only when it is chosen.
                FontDetails waterMarkFontInfoStore = new FontDetails();
                waterMarkFontInfoStore.fontFamilyName1 = fontDialog.Font.FontFamily.Name;
                waterMarkFontInfoStore.fontSize = fontDialog.Font.Size;
                waterMarkFontInfoStore.fontColor = new SolidBrush(fontDialog.Color);
                if (fontDialog.Font.Italic)
                {
                    waterMarkFontInfoStore.fontStyle = System.Windows.FontStyles.Italic;
                }
                if (fontDialog.Font.Bold)
                {
                    waterMarkFontInfoStore.fontWeight = 800;
                }
                else
                {
                    waterMarkFontInfoStore.fontWeight = 500;
                }
                System.Windows.Media.FontFamily fontFamily = new System.Windows.Media.FontFamily(fontDialog.Font.FontFamily.Name);
                previewText.FontFamily = fontFamily;
                previewText.FontSize = (double)waterMarkFontInfoStore.fontSize;
                // Only the R, G and B components are copied, so the preview brush is always
                // opaque.
                previewText.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(fontDialog.Color.R, fontDialog.Color.G, fontDialog.Color.B));
                // Clearing first means a strikeout or underline from an earlier choice does not
                // carry over.
                previewText.TextDecorations.Clear();
                if (fontDialog.Font.Bold)
                {
                    previewText.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(800);
                }
                else
                {
                    previewText.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(400);
                }
                if (fontDialog.Font.Strikeout)
                {
                    previewText.TextDecorations.Add(TextDecorations.Strikethrough);
                }
                if (fontDialog.Font.Underline)
                {
                    previewText.TextDecorations.Add(TextDecorations.Underline);
                }
                ((StampViewModel)base.DataContext).stampFont = fontDialog.Font;
                ((StampViewModel)base.DataContext).stampColor = fontDialog.Color;
                ((StampViewModel)base.DataContext).fontDetailsString = waterMarkFontInfoStore.fontFamilyName1 + ", " + fontDialog.Font.Style.ToString() + ", " + fontDialog.Color.ToKnownColor().ToString();
            }
        }

        private void image_PreviewDrop(object sender, System.Windows.DragEventArgs e)
        {
            string[] droppedFiles = e.Data.GetData(System.Windows.DataFormats.FileDrop) as string[];
            if (droppedFiles == null || droppedFiles.Length == 0)
            {
                return;
            }
            // Only the first dropped file is used.
            string text = droppedFiles[0];
            System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
            try
            {
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(text);
                bitmapImage.EndInit();
            }
            catch (Exception)
            {
                // A file that fails to load as an image leaves the view and the stored path
                // unchanged.
                return;
            }
            imageView.Source = bitmapImage;
            ((StampViewModel)base.DataContext).imageFile = text;
        }
    }
}
