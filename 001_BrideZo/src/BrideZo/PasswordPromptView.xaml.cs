/*
 * A modal prompt that shows a PDF path and asks for its password. ShowPasswordPrompt blocks on
 * ShowDialog and returns Cancel unless OK was clicked. Only on OK does it copy the PasswordBox
 * text into the password field.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for PasswordPromptView.xaml
    /// </summary>
    public partial class PasswordPromptView : Window
    {
        /// <summary>
        /// Stays empty unless the prompt is accepted; OK does not reject an empty password.
        /// </summary>
        public string password = "";
        /// <summary>
        /// Starts true, so any close other than OK counts as cancel.
        /// </summary>
        private bool isCancel = true;

        public PasswordPromptView()
        {
            InitializeComponent();
        }

        public DialogResult ShowPasswordPrompt(string pdfPath)
        {
            lblPath.Content = pdfPath;
            ShowDialog();
            if (isCancel)
                return System.Windows.Forms.DialogResult.Cancel;
            password = PasswordBox.Password;
            return System.Windows.Forms.DialogResult.OK;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            isCancel = true;
            Close();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            isCancel = false;
            Close();
        }
    }
}
