/*
 * Wraps an HTML editor in a modal dialog that reports OK or Cancel. ShowEditor preloads the
 * content and blocks until the window closes. Only the OK button's flag lets the edited HTML be
 * copied into contentHtml for GetContentHtml.
 */
using System.Windows;

namespace App.Windows
{
    public sealed partial class HtmlEditorDialog : Window
    {
        private string contentHtml;

        private bool cancelled;

        public HtmlEditorDialog()
        {
            this.InitializeComponent();
        }

        public string GetContentHtml()
        {
            return contentHtml;
        }

        public void SetContentHtml(string html)
        {
            contentHtml = html;
        }

        public System.Windows.Forms.DialogResult ShowEditor(string html)
        {
            // A null or empty argument leaves the editor's existing content in place.
            if (!string.IsNullOrEmpty(html))
            {
                htmlEditor.ContentHtml = html;
            }
            // Starting as cancelled means closing the window any way other than the OK button
            // counts as Cancel.
            cancelled = true;
            ShowDialog();
            if (cancelled)
            {
                return System.Windows.Forms.DialogResult.Cancel;
            }
            // The content is captured only after an OK close, so a cancel leaves the earlier
            // stored HTML in place.
            SetContentHtml(htmlEditor.ContentHtml);
            return System.Windows.Forms.DialogResult.OK;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            cancelled = false;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            cancelled = true;
            Close();
        }
    }
}
