/*
 * Backs a window where the user picks a text stamp font and drops an image file, passing each
 * choice to a PDFStampViewModel used as the DataContext. The constructor puts a default font and
 * color into that model. The font button and the drop handler then overwrite the model's font,
 * color, "family;style;color" string and image path. Fields keep the last chosen font and color so
 * the dialog reopens with them.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media.Imaging;
using WinDrawing = System.Drawing;

namespace BrideZo
{
	public partial class PDFStampView : Window
	{
		/// <summary>
		/// Last font accepted from the dialog; it is passed back in so the dialog reopens on the
		/// current choice.
		/// </summary>
		private Font _font;
		private WinDrawing.Color _fontColor = Color.Black;

		public PDFStampView()
		{
			InitializeComponent();
			DataContext = new PDFStampViewModel();
			imgDropZone.Drop += ImgDropZone_Drop;

			//Default Font and its Color
			_font = new Font("Impact", 72, System.Drawing.GraphicsUnit.Point);
			((PDFStampViewModel)DataContext).selectedFont = _font;
			((PDFStampViewModel)DataContext).selectedFontColor = WinDrawing.Color.Black;
			((PDFStampViewModel)DataContext).fontDetailsString = _font.FontFamily.Name + ";"
				+ _font.Style.ToString() + ";"
				+ "Black";
		}

		/// <summary>
		/// Limits the dialog to sizes 8 to 96. On OK it stores the font and color, restyles
		/// txtPreview, and rewrites the view model fields.
		/// </summary>
		private void BtnSelectFont_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.FontDialog fontDialog = new System.Windows.Forms.FontDialog()
			{
				MaxSize = 96,
				MinSize = 8,
				ShowColor = true,
				ShowEffects = true,

			};

			//Set Font to Control Once Again
			if (this._font != null)
			{
				// Both font and color are passed back, so cancelling the dialog leaves the earlier
				// choice in place.
				fontDialog.Font = this._font;
				fontDialog.Color = this._fontColor;
			}

			if (fontDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				//Set New Font and Color to Controls
				this._font = fontDialog.Font;
				this._fontColor = fontDialog.Color;
				WatermarkStampFrontDetails txtstampFrontDetails = new WatermarkStampFrontDetails();
				txtstampFrontDetails.fontName = fontDialog.Font.FontFamily.Name;
				txtstampFrontDetails.fontSize = fontDialog.Font.Size;
				txtstampFrontDetails.fontColor = new SolidBrush(fontDialog.Color);

				if (fontDialog.Font.Italic)
				{
					txtstampFrontDetails.fontStyle = System.Windows.FontStyles.Italic;
				}

				if (fontDialog.Font.Bold)
				{
					txtstampFrontDetails.fontWeight = 800;
				}
				else
				{
					txtstampFrontDetails.fontWeight = 500;
				}

				// Set Preview to Font Result
				System.Windows.Media.FontFamily fontFamily = new System.Windows.Media.FontFamily(fontDialog.Font.FontFamily.Name);
				this.txtPreview.FontFamily = fontFamily;
				this.txtPreview.FontSize = txtstampFrontDetails.fontSize;
				// The preview brush is built from R, G and B only, so any alpha in the chosen
				// color is dropped.
				this.txtPreview.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(fontDialog.Color.R, fontDialog.Color.G, fontDialog.Color.B));
				// Clearing first stops strikeout or underline from an earlier choice staying on
				// the preview.
				this.txtPreview.TextDecorations.Clear();

				if (fontDialog.Font.Bold)
				{
					// The preview uses 800 for bold and 400 otherwise.
					this.txtPreview.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(800);
				}
				else
				{
					this.txtPreview.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(400);
				}

				if (fontDialog.Font.Strikeout)
				{
					this.txtPreview.TextDecorations.Add(System.Windows.TextDecorations.Strikethrough);
				}

				if (fontDialog.Font.Underline)
				{
					this.txtPreview.TextDecorations.Add(System.Windows.TextDecorations.Underline);
				}

				//Set Font to Variable
				((PDFStampViewModel)DataContext).selectedFont = fontDialog.Font;
				((PDFStampViewModel)DataContext).selectedFontColor = fontDialog.Color;

				((PDFStampViewModel)DataContext).fontDetailsString = txtstampFrontDetails.fontName + ";"
					+ fontDialog.Font.Style.ToString()
					+ ";" + fontDialog.Color.ToKnownColor().ToString();
			}
		}

		/// <summary>
		/// Only the first dropped path is used. If the file does not load as an image, the handler
		/// returns and the earlier image and imageFile stay as they were.
		/// </summary>
		private void ImgDropZone_Drop(object sender, DragEventArgs e)
		{
			var data = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
			if (data == null || data.Length == 0)
			{
				return;
			}
			var file = data[0].ToString();
			BitmapImage bitmapImage = new BitmapImage();
			try
			{
				bitmapImage.BeginInit();
				bitmapImage.UriSource = new Uri(file);
				// EndInit can throw when the file is not a readable image, so it is inside the
				// try.
				bitmapImage.EndInit();
			}
			catch (Exception)
			{
				return;
			}
			this.imgDropZone.Source = bitmapImage;
			((PDFStampViewModel)DataContext).imageFile = file;
		}
	}

	/// <summary>
	/// Holds font name, size, weight, style and brush, with defaults of 18 pt Segoe UI, weight 500,
	/// normal style and black.
	/// </summary>
	public class WatermarkStampFrontDetails
	{
		public float fontSize = 18.0f;
		public string fontName = "Segoe UI";
		public int fontWeight = 500;
		public System.Windows.FontStyle fontStyle = System.Windows.FontStyles.Normal;
		public System.Drawing.Brush fontColor = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
	}
}
