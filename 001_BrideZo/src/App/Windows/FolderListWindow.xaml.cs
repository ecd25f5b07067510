using System.Windows;

namespace App.Windows
{
	public sealed partial class FolderListWindow : Window
	{
		public FolderListWindow()
		{
			// Loads the XAML markup, which declares the empty FolderListBox.
			InitializeComponent();
		}
	}
}
