/*
 * Shows the options window bound to a fresh MainViewModel, which the window's bindings read from.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Markup;

namespace App.Windows
{
    public sealed partial class OptionsWindow : Window
    {
        public OptionsWindow()
        {
            this.InitializeComponent();
            MainViewModel dataContext = new MainViewModel();
            base.DataContext = dataContext;
        }
    }
}
