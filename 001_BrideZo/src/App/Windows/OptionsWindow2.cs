using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace App.Windows
{
	public sealed partial class OptionsWindow2 : Window
	{
		public OptionsWindow2()
		{
			this.InitializeComponent();
			// Each window starts with its own new OptionsModel as DataContext.
			base.DataContext = new OptionsModel();
		}
	}
}
