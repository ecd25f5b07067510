/*
 * Lets the user choose a background image, by click-to-browse or by dropping a file, and previews
 * it in imgDropZone. The constructor sets a new SettingsViewModel as DataContext, which the
 * handlers cast back to, and previews the stored image if its file still exists. A chosen path is
 * written to the view model's backgroundImage, and the shared settings are saved to disk when the
 * window closes.
 */
namespace BrideZo
{
    using DevExpress.Xpf.Core;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Input;
    using MaterialDesignThemes.Wpf;

    /// <summary>
    /// Interaction logic for SettingView.xaml
    /// </summary>
    public partial class SettingView : Window
    {
        public SettingView()
        {
            InitializeComponent();

            // The handlers cast DataContext to this type, so replacing it with another object
            // would make those casts throw.
            this.DataContext = new SettingsViewModel();

            imgDropZone.Drop += ImgDropZone_Drop;
            imgDropZone.MouseUp += ImgDropZone_MouseUp;


            var strPath = ((SettingsViewModel)this.DataContext).backgroundImage;
            // A stored path whose file no longer exists leaves the drop zone empty rather than
            // failing to load.
            if (File.Exists(strPath))
            {
                BitmapImage mybitmap = new BitmapImage();
                mybitmap.BeginInit();
                mybitmap.UriSource = new Uri(strPath);
                mybitmap.EndInit();

                this.imgDropZone.Source = mybitmap;
            }
        }

        private void ImgDropZone_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The PDF browse helper is reused with an image filter. It returns null on cancel,
            // which leaves the current image in place.
            String strFileName = Utility.browseToOpenPDFFile("Please select the image", false, "JPG Files|*.jpg|PNG Files|*.png");
            if (strFileName == null)
            {
                return;
            }
           
            BitmapImage mybitmap = new BitmapImage();
            mybitmap.BeginInit();
            mybitmap.UriSource = new Uri(strFileName); 
            mybitmap.EndInit();

            this.imgDropZone.Source = mybitmap;

            ((SettingsViewModel)this.DataContext).backgroundImage = strFileName;

        }

        private void SnackbarMessage_ActionClick(object sender, RoutedEventArgs e)
        {
            ((SettingsViewModel)this.DataContext)._showSnackbar = false;
            SnackbarTwo.IsActive = false;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            App.gApplicationSettings.SaveToDisk();
        }

        private void ImgDropZone_Drop(object sender, DragEventArgs e)
        {
            var droppedFiles = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (droppedFiles == null || droppedFiles.Length == 0)
            {
                return;
            }
            // Only the first of several dropped files is used. If it cannot be loaded, the handler
            // returns before the preview or the stored path changes.
            var filePath = droppedFiles[0];

            BitmapImage mybitmap = new BitmapImage();
            try
            {
                mybitmap.BeginInit();
                mybitmap.UriSource = new Uri(filePath);
                mybitmap.EndInit();
            }
            catch (Exception)
            {
                return;
            }

            this.imgDropZone.Source = mybitmap;

            ((SettingsViewModel)this.DataContext).backgroundImage = filePath;


        }

    }
}
