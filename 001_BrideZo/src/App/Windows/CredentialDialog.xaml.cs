/*
 * Collects a pair of strings from the user through a modal window with two text boxes. Prompt
 * fills the labels and title, then blocks in ShowDialog while the button handlers set the cancel
 * flag and close the window. Afterwards Prompt reads that flag: only an OK click with both boxes
 * filled stores the pair and returns OK.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace App.Windows
{
    public sealed partial class CredentialDialog : Window
    {
        /// <summary>
        /// Starts true, so closing the window any way other than the OK button yields Cancel.
        /// </summary>
        bool userCancelled = true;

        /// <summary>
        /// Stays at its default, with null key and value, until a prompt succeeds or SetCredentials
        /// is called.
        /// </summary>
        KeyValuePair<string, string> credentials;

        public CredentialDialog()
        {
            this.InitializeComponent();
        }

        public KeyValuePair<string, string> GetCredentials()
        {
            return this.credentials;
        }

        public void SetCredentials(KeyValuePair<string, string> value)
        {
            this.credentials = value;
        }

        /// <summary>
        /// Blocks until the window closes; returns OK only after the OK button, otherwise
        /// Cancel.
        /// </summary>
        public System.Windows.Forms.DialogResult Prompt(string message, string defaultValue, string title)
        {
            this.KeyLabel.Content = message;
            this.ValueLabel.Content = defaultValue;
            this.Title = title;
            this.ShowDialog();
            if (this.userCancelled)
            {
                return System.Windows.Forms.DialogResult.Cancel;
            }
            // Reached only after OK, so a cancelled prompt leaves any earlier credentials
            // unchanged.
            this.SetCredentials(new KeyValuePair<string, string>(this.KeyTextBox.Text, this.ValueTextBox.Text));
            return System.Windows.Forms.DialogResult.OK;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // If either box is empty, the dialog shows a warning and stays open, so userCancelled
            // keeps its value.
            if (string.IsNullOrEmpty(this.KeyTextBox.Text) | string.IsNullOrEmpty(this.ValueTextBox.Text))
            {
                MessageBox.Show("The username or password can't be empty, please enter valid credentials.", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            this.userCancelled = false;
            base.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.userCancelled = true;
            base.Close();
        }
    }
}
