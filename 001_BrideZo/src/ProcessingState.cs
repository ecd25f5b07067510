/// <summary>
/// Keeps five separate busy flags, for Excel, Word, HTML, JPG and PowerPoint processing, and tells
/// bound views when any of them changes. Each setter returns early when the value is unchanged, so
/// PropertyChanged fires only on a real change, with the property name taken from StringTable.
/// RaisePropertyChanged does nothing when no handler is attached. The flags share no state, and
/// nothing here limits how many can be set at once. statusText starts as an empty string.
/// </summary>
internal sealed class ProcessingState : System.ComponentModel.INotifyPropertyChanged {
    private bool wordProcessing;
    private bool htmlProcessing;
    private bool jpgProcessing;
    private bool powerPointProcessing;
    private bool excelProcessing;
    private string statusText = string.Empty;
    public ProcessingState() {
    }

    public bool isExcelProcessing {
        get {
            return excelProcessing;
        }
        set {
            if (excelProcessing == value) {
                return;
            }
            excelProcessing = value;
            RaisePropertyChanged(StringTable.Get(276894829));
        }
    }

    public bool isWordProcessing {
        get {
            return wordProcessing;
        }
        set {
            if (wordProcessing == value) {
                return;
            }
            wordProcessing = value;
            RaisePropertyChanged(StringTable.Get(276894725));
        }
    }

    public bool isHTMLProcessing {
        get {
            return htmlProcessing;
        }
        set {
            if (htmlProcessing == value) {
                return;
            }
            htmlProcessing = value;
            RaisePropertyChanged(StringTable.Get(276894780));
        }
    }

    public bool isJPGProcessing {
        get {
            return jpgProcessing;
        }
        set {
            if (jpgProcessing == value) {
                return;
            }
            jpgProcessing = value;
            RaisePropertyChanged(StringTable.Get(276894931));
        }
    }

    public bool isPowerPointProcessing {
        get {
            return powerPointProcessing;
        }
        set {
            if (powerPointProcessing == value) {
                return;
            }
            powerPointProcessing = value;
            RaisePropertyChanged(StringTable.Get(276894921));
        }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName) {
        if (PropertyChanged != null) {
            PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
