/*
 * Modal text prompt: InputBox fills in the title, instructions and initial text, blocks on
 * ShowDialog, then returns the typed text if OK closed the window, and an empty string otherwise.
 */
using System.Windows;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for InputBoxView.xaml
    /// </summary>
    public partial class InputBoxView : Window
    {
        /// <summary>
        /// Stays true unless OK is clicked, so closing the window any other way also counts as a
        /// cancel.
        /// </summary>
        bool userCancel = true;

        public InputBoxView()
        {
            InitializeComponent();

        }

        public string InputBox(string title, string instructions, string initialValue = "")
        {
            txtValue.Text = initialValue;
            this.lblInstruction.Content = instructions;
            this.Title = title;
            this.ShowDialog();
            // A cancel and an OK with an empty box both return string.Empty.
            if (userCancel == true)
            {
                return string.Empty;
            }
            else
            {
                return txtValue.Text;
            }
        }
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            userCancel = false;
            this.Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtValue.Focus();
        }
    }
}
