using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for KeyValueInputView.xaml
    /// </summary>
    public partial class KeyValueInputWindow : Window
    {
        /// <summary>
        /// Starts true so that any close other than OK, including the title bar button and Escape
        /// (the markup marks Cancel IsCancel), counts as a cancel.
        /// </summary>
        bool IsCancel = true;

        public KeyValueInputWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Blocks until the window closes. SelectedKeyValue is assigned only on the OK path, so
        /// after Cancel it keeps whatever it held before.
        /// </summary>
        public DialogResult GetKeyValue(string keyName,string valueName,string title)
        {
            lblKey.Content = keyName;
            lblValue.Content = valueName;
            Title = title;
            ShowDialog();
            if (IsCancel)
                return System.Windows.Forms.DialogResult.Cancel;
            SelectedKeyValue = new KeyValuePair<string, string>(txtKey.Text, txtValue.Text);
            return System.Windows.Forms.DialogResult.OK;
        }

        public KeyValuePair<string,string> SelectedKeyValue { get; set; }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Both fields must be non-empty; otherwise the window stays open.
            if (string.IsNullOrEmpty(txtKey.Text) | string.IsNullOrEmpty(txtValue.Text))
            {
                System.Windows.MessageBox.Show("Please provide the required values","BrideZo",MessageBoxButton.OK,MessageBoxImage.Exclamation);
                return;
            }
            IsCancel = false;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            IsCancel = true;
            Close();
        }
    }
}
