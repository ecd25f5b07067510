/*
 * Modal message window. Callers set its text with SetInputText before calling ShowMessage or
 * ShowValidatedPrompt. The validated form also shows an action button and a detail line. The
 * button passes MessageText's current text to a function the caller supplies, and the window stays
 * open.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace App.Windows
{
    /// <summary>
    /// Interaction logic for InputPromptWindow.xaml
    /// </summary>
    public sealed partial class InputPromptWindow : Window
    {
        private string content;
        /// <summary>
        /// Set by ShowValidatedPrompt. ActionButtonClick ignores its bool result.
        /// </summary>
        Func<string, bool> onFooter;

        public InputPromptWindow()
        {
            InitializeComponent();
        }

        public string GetInputText()
        {
            return content;
        }
        public void SetInputText(string s)
        {
            content = s;
        }

        private void OKButtonClick(object sender, RoutedEventArgs e)
        {
            // Closing does not change the stored content.
            Close();
        }

        public void ShowMessage()
        {
            this.MessageText.Text = GetInputText();
            ShowDialog();
        }
        public void ShowValidatedPrompt(Func<string, bool> func, string footerButonContent, string footerButonToolTip)
        {
            this.MessageText.Text = GetInputText();
            this.ActionButton.Visibility = Visibility.Visible;
            this.ActionButton.Content = footerButonContent;
            this.onFooter = func;
            // The handler is attached only here, so the action button does nothing unless this
            // method has run.
            this.ActionButton.Click += new RoutedEventHandler(ActionButtonClick);


            this.DetailText.Text = footerButonToolTip;
            this.DetailText.Visibility = Visibility.Visible;
            ShowDialog();

        }
        private void ActionButtonClick(object sender, RoutedEventArgs e)
        {
            // The returned bool is discarded, and the window is not closed by this click.
            this.onFooter(this.MessageText.Text);
        }
    }
}
