/*
 * Shows a modal window with an uppercased title, a message and an icon chosen by message type,
 * then reports a dialog result. Show fills the window's controls, blocks in ShowDialog until the
 * window closes, and then returns ReturnValue. The Yes button's handler is the close path shown
 * here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for CustomMessageBoxView.xaml
    /// </summary>
    public partial class CustomMessageBoxView : Window
    {
        /// <summary>
        /// Starts as Yes, and nothing here assigns it again.
        /// </summary>
        private System.Windows.Forms.DialogResult ReturnValue = System.Windows.Forms.DialogResult.Yes;


        public enum MessageTypeEnum
        {
            INFO,
            SUCCESS, 
            ERROR
        }
        public CustomMessageBoxView()
        {
            InitializeComponent();
        }
        public System.Windows.Forms.DialogResult Show(string title, string message, MessageTypeEnum type)
        {
            // A null title throws here, before the window appears.
            title = title.ToUpper();
            switch (type)
            {
                case MessageTypeEnum.INFO:
                    this.MessageIcon.Source = new BitmapImage(new Uri(@"pack://application:,,,/images/messagebox/msg_info.png"));
                    break;
                case MessageTypeEnum.SUCCESS:
                    this.MessageIcon.Source = new BitmapImage(new Uri(@"pack://application:,,,/images/messagebox/msg_ok.png"));
                    break;
                case MessageTypeEnum.ERROR:
                    this.MessageIcon.Source = new BitmapImage(new Uri(@"pack://application:,,,/images/messagebox/msg_error.png"));
                    break;
                // Any other value leaves the icon as it already was.
                default:
                    break;
            }
            this.txtTitle.Text = title;
            this.txtMessage.Text = message;
            // Blocks until the window closes; calling Show again on the same closed instance
            // throws, because WPF cannot reopen a closed window.
            this.ShowDialog();
            return this.ReturnValue;
        }
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            // Closing ends the ShowDialog call in Show.
            this.Close();
        }
    }
}
