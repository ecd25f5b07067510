using System.Windows;

namespace BrideZo.Viewer
{
	public sealed partial class ViewerChildView : Window
	{
		public ViewerChildView()
		{
			// Loads the XAML markup, which declares the empty lsvItems list.
			InitializeComponent();
		}
	}
}
