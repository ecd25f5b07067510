/*
 * Shows the message text in a SampleMessageDialog on the named DialogHost, which defaults to
 * MainRootDialog, and completes when that dialog closes.
 */
using MaterialDesignColors.WpfExample.Domain;
using MaterialDesignThemes.Wpf;
using System.Threading.Tasks;

namespace BrideZo
{
    class GenericMessageView
    {
        public static async Task showGenericMessage(string message, string dialogHost = "MainRootDialog")
        {
            var view = new SampleMessageDialog
            {
                Message = { Text = message }
            };

            //show the dialog
            await DialogHost.Show(view, dialogHost);
        }

    }
}
