using System.Windows;

namespace App.Windows
{
	public sealed partial class SettingDialogWindow : Window
	{
		public SettingDialogWindow()
		{
			InitializeComponent();
			DataContext = new DialogViewModel();
		}

		public System.Windows.Forms.DialogResult ShowAsDialog()
		{
			ShowDialog();
			// Always reports OK, whether closed by the button or the window frame.
			return System.Windows.Forms.DialogResult.OK;
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
