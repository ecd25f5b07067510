/*
 * Shows a message in a MessageControl inside the DialogHost named by identifier, awaiting its
 * closing.
 */
using App.Windows;
using System.Threading.Tasks;

internal sealed class MessageDialogService
{
    public static async Task ShowMessageAsync(string message, string identifier)
    {
        await MaterialDesignThemes.Wpf.DialogHost.Show(new MessageControl { MessageText = { Text = message } }, identifier);
    }
}
