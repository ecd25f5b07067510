/*
 * Progress window whose bar App advances while a document is being opened.
 */
using System.Windows;

namespace BrideZo_DRM_Viewer
{
    /// <summary>
    /// Interaction logic for LoadingWindow.xaml
    /// </summary>
    public partial class LoadingWindow : Window
    {
        public LoadingWindow()
        {
            InitializeComponent();
        }

        public void SetProgress(int value)
        {
            pgb.Value = value;
            // Pumps pending messages so the bar repaints while the UI thread stays busy.
            System.Windows.Forms.Application.DoEvents();
        }
    }
}
