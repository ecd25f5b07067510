/*
 * Shows an exception in a modal window with a short summary and the full text, and the window
 * grows while the details expander is open.
 */
#nullable disable
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace App.Windows;

public sealed partial class ErrorWindow : Window
{
    private string exceptionText;
    private string errorSummary;
    public ErrorWindow()
    {
        InitializeComponent();
        DataContext = new ErrorReportModel();
    }
    public void ShowError(System.Exception exception)
    {
        // ToString gives the type, message and stack trace for the details view; Message becomes
        // the summary.
        exceptionText = exception.ToString();
        errorSummary = exception.Message;
        // If the lowercased full text contains a stored string, a fixed summary replaces the
        // exception message.
        if (exception.ToString().ToLower().Contains(StringTable.biy(276890076))) {
            errorSummary = StringTable.biy(276890102);
        }
        ((ErrorReportModel)DataContext).exceptionString = exceptionText;
        ((ErrorReportModel)DataContext).errorSummary = errorSummary;
        // 466 is the collapsed height, which Expander_Collapsed also restores; the expanded height
        // is 680.
        Height = 466;
        ShowDialog();
    }
    private void CloseButton_Click(object sender, global::System.Windows.RoutedEventArgs e)
    {
        Close();
    }
    private void Expander_Expanded(object sender, global::System.Windows.RoutedEventArgs e)
    {
        Height = 680;
    }
    private void Expander_Collapsed(object sender, global::System.Windows.RoutedEventArgs e)
    {
        Height = 466;
    }
}
