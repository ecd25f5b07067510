/*
 * Modal window that shows an exception's summary and full text through an ErrorViewModel set as
 * its DataContext, and resizes itself as its details expander opens and closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MaterialDesignColors.WpfExample;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for ErrorView.xaml
    /// </summary>
    public partial class ErrorView : Window
    {
        string _exceptionString = "";
        string _errorSummary = "";
        public ErrorView()
        {
            InitializeComponent();
            this.DataContext = new ErrorViewModel();
        }

        public void showError(Exception error)
        {
            _exceptionString = error.ToString();
            _errorSummary = error.Message;
            // The check lowercases the full exception text, so "Startxref Not Found" anywhere in
            // it replaces the summary with the invalid-PDF message.
            if (error.ToString().ToLower().Contains("startxref not found"))
            {
                _errorSummary = "The file you are trying to process is not a valid PDF file. ";
            }
            ((ErrorViewModel)this.DataContext).exceptionString = _exceptionString;
            ((ErrorViewModel) this.DataContext).errorSummary = _errorSummary;
            // ShowDialog blocks until the window closes, so showError returns only after the user
            // dismisses it.
            this.ShowDialog();
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // The expanded height leaves room for the full exception text; collapsing restores
            // 266.
            this.Height = 480;
        }

        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            this.Height = 266;
        }
    }
}
