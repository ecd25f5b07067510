// Stand-in for Smith.WPF.HtmlEditor (not available here): a multi-line text box whose text is the HTML.
using System.Windows;
using System.Windows.Controls;

namespace Smith.WPF.HtmlEditor
{
    public class HtmlEditor : TextBox
    {
        public HtmlEditor()
        {
            AcceptsReturn = AcceptsTab = true;
            TextWrapping = TextWrapping.Wrap;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        public string ContentHtml { get => Text; set => Text = value; }
    }
}
