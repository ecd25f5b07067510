/*
 * Lets the user choose a background image by clicking or by dropping a file onto the image view,
 * shows a preview and stores the chosen path on a SettingsViewModel set as the window's data
 * context. The constructor creates that view model, wires the image view's Drop and MouseUp
 * handlers and previews any saved path that still exists on disk. Closing the window saves the
 * application settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Markup;

namespace App.Windows
{
    public sealed partial class BackgroundImageWindow : Window
    {
        public BackgroundImageWindow()
        {
            this.InitializeComponent();
            // The click and drop handlers cast DataContext back to SettingsViewModel, so it must
            // be set before they can run.
            base.DataContext = new SettingsViewModel();
            backgroundImageView.Drop += image_Drop;
            backgroundImageView.MouseUp += image_MouseUp;
            string backgroundImage = ((SettingsViewModel)base.DataContext).backgroundImage;
            // A saved path whose file was moved or deleted leaves the view empty instead of
            // failing to load.
            if (System.IO.File.Exists(backgroundImage))
            {
                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(backgroundImage);
                bitmapImage.EndInit();
                backgroundImageView.Source = bitmapImage;
            }
        }

        private void image_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A null result means the dialog was dismissed, in which case the preview and the
            // saved path stay as they were.
            string backgroundImage = AppUtilities.ShowOpenFileDialog("Image files (.jpg,.png)|*.jpg;*.png||", false, string.Empty, false);
            if (backgroundImage != null)
            {
                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(backgroundImage);
                bitmapImage.EndInit();
                backgroundImageView.Source = bitmapImage;
                ((SettingsViewModel)base.DataContext).backgroundImage = backgroundImage;
            }
        }

        /// <summary>
        /// Clears the view model's shown flag as well as deactivating the snackbar.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            ((SettingsViewModel)base.DataContext).snackbarShown = false;
            messageSnackbar.IsActive = false;
        }

        private void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            AppContext.Settings.SaveToDisk();
        }

        private void image_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Data that is not a file drop yields null and is ignored.
            string[] droppedFiles = e.Data.GetData(System.Windows.DataFormats.FileDrop) as string[];
            if (droppedFiles == null || droppedFiles.Length == 0)
            {
                return;
            }
            // Only the first file is used when several are dropped.
            string backgroundImage = droppedFiles[0];
            System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
            try
            {
                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(backgroundImage);
                bitmapImage.EndInit();
            }
            catch (Exception)
            {
                // A file that cannot be loaded as an image is ignored, and the path is stored only
                // after a successful load.
                return;
            }
            backgroundImageView.Source = bitmapImage;
            ((SettingsViewModel)base.DataContext).backgroundImage = backgroundImage;
        }
    }
}
