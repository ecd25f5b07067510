using System.Windows.Controls;

namespace MaterialDesignColors.WpfExample.Domain
{
    /// <summary>
    /// Interaction logic for SampleMessageDialog.xaml
    /// </summary>
    public partial class SampleMessageDialog : UserControl
    {
        /// <summary>
        /// Callers set Message.Text after construction and before passing the dialog to
        /// DialogHost.Show.
        /// </summary>
        public SampleMessageDialog()
        {
            InitializeComponent();
        }
    }
}
