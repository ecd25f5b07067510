/*
 * Shows a modal window that its close button dismisses, and reports Windows Forms OK to callers.
 */
using System.Windows;

namespace BrideZo
{
	public sealed partial class ExpiryPitchView : Window
	{
		public ExpiryPitchView()
		{
			InitializeComponent();
			DataContext = new DialogViewModel();
		}

		public System.Windows.Forms.DialogResult ShowPitch()
		{
			ShowDialog();
			// The call above blocks until the window closes, and its result is discarded, so OK is
			// returned however the window was dismissed.
			return System.Windows.Forms.DialogResult.OK;
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}

	/// <summary>The pitch window's data context; its view binds nothing.</summary>
	internal sealed class DialogViewModel
	{
	}
}
