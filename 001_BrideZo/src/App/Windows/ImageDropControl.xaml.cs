/*
 * Accepts an image file dropped onto PreviewImage, shows it as the preview and keeps its path for
 * GetDroppedPath. Only the first file of a multi-file drop is used. A drop that carries no files,
 * or whose file fails to load as a bitmap, changes nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace App.Windows
{
    /// <summary>
    /// Interaction logic for ImageDropControl.xaml
    /// </summary>
    public sealed partial class ImageDropControl : UserControl
    {
        /// <summary>
        /// Stays null until a drop loads successfully.
        /// </summary>
        string imgPath = null;
        public ImageDropControl()
        {
            InitializeComponent();
            PreviewImage.Drop += new DragEventHandler(img_Drop);

        }

        public string GetDroppedPath()
        {

            return imgPath;
        }

        private void img_Drop(object sender, DragEventArgs e)
        {
            // GetData returns null when the drag carries no file list; the check below handles
            // that case.
            string[] url = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (url == null || url.Length == 0)
            {
                return;
            }
            String path = url[0];
            BitmapImage src = new BitmapImage();
            try
            {
                src.BeginInit();
                // A bad path or an unreadable image throws here, and the catch leaves the preview
                // and the path as they were.
                src.UriSource = new Uri(path);
                src.EndInit();
            }
            catch (Exception)
            {
                return;
            }
            PreviewImage.Source = src;
            // The path is assigned last, so an image that fails to load above leaves the earlier path.
            imgPath = path;
        }
    }
}
