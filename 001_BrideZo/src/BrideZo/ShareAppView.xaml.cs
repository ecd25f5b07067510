using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BrideZo
{
	public sealed partial class ShareAppView : Window
	{
		public ShareAppView()
		{
			this.InitializeComponent();
			// Each window starts with its own new ShareAppViewModel as DataContext.
			base.DataContext = new ShareAppViewModel();
		}
	}
}
