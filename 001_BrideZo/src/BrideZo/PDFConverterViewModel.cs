/*
 * Holds one busy flag per output format for the conversion window. The window raises a flag before
 * a background conversion and clears it afterwards, so bound controls can show progress for the
 * chosen format. Each setter ignores an unchanged value and otherwise raises PropertyChanged with
 * the property's name.
 */
using System.ComponentModel;
using MaterialDesignColors.WpfExample.Domain;
using MaterialDesignThemes.Wpf;
using Prism.Commands;

namespace BrideZo
{
    class PDFConverterViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// All five flags start false, so no format shows as busy until the window raises one.
        /// </summary>
        private bool _isWordProcessing = false;
        private bool _isHTMLProcessing = false;
        private bool _isJPGProcessing = false;
        private bool _isPowerPointProcessing = false;
        private bool _isExcelProcessing = false;


        /// <summary>
        /// Set and cleared by the window around an Excel conversion, and the other four flags
        /// follow the same pattern for their own formats.
        /// </summary>
        public bool isExcelProcessing
        {
            get { return _isExcelProcessing; }
            set
            {
                if (_isExcelProcessing == value)
                    return;

                _isExcelProcessing = value;
                OnPropertyChanged("isExcelProcessing");
            }
        }

        private string _pageRanges = "";

        public bool isWordProcessing
        {
            get { return _isWordProcessing; }
            set
            {
                if (_isWordProcessing == value)
                    return;

                _isWordProcessing = value;
                OnPropertyChanged("isWordProcessing");
            }
        }

        public bool isHTMLProcessing
        {
            get { return _isHTMLProcessing; }
            set
            {
                if (_isHTMLProcessing == value)
                    return;

                _isHTMLProcessing = value;
                OnPropertyChanged("isHTMLProcessing");
            }
        }

        public bool isJPGProcessing
        {
            get { return _isJPGProcessing; }
            set
            {
                if (_isJPGProcessing == value)
                    return;

                _isJPGProcessing = value;
                OnPropertyChanged("isJPGProcessing");
            }
        }

        public bool isPowerPointProcessing
        {
            get { return _isPowerPointProcessing; }
            set
            {
                if (_isPowerPointProcessing == value)
                    return;

                _isPowerPointProcessing = value;
                OnPropertyChanged("isPowerPointProcessing");
            }
        }




        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises only when a handler is attached, and the literal names passed by the setters must
        /// match the bound property names.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
