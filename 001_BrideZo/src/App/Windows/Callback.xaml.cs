/*
 * Shows a caption in a user control; the caption property reads and writes the Text of the
 * captionText element directly, so no separate copy of the value is kept.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace App.Windows
{
    /// <summary>
    ///     Interaction logic for Callback.xaml
    /// </summary>
    public sealed partial class CaptionControl : UserControl, IComponentConnector
    {
        public CaptionControl()
        {
            this.InitializeComponent();
        }

        public string caption
        {
            get => this.captionText.Text;
            set => this.captionText.Text = value;
        }
    }
}
