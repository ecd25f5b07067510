/*
 * Backs a form for editing PDF document metadata (title, author, subject, producer, creation date,
 * keywords) through WPF bindings. Browsing for a file fills the fields from that file's current
 * metadata. The go command checks the license first, then packs the values and per-field edit
 * flags into one DocumentInfoData and edits either the single file or the selected folder on a
 * worker thread, with IsProcessing set around the work. Validation runs through the IDataErrorInfo
 * indexer, which also recalculates areFieldsValid on every call.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System;
using Prism.Commands;
using System.Threading.Tasks;
using MaterialDesignThemes.Wpf;
using App.Windows;
using LicenseManager = App.Windows.LicenseManager;

internal sealed class PdfMetadataViewModel : INotifyPropertyChanged, IDataErrorInfo
{
    string fileName;
    string pdfTitle;
    string pdfAuthor;
    string pdfProducer;
    string pdfSubject;
    /// <summary>
    /// Starts as the moment the view model is created, until a file's metadata or the user replaces
    /// it.
    /// </summary>
    private DateTime pdfCreationDate = DateTime.Now;
    string pdfKeywords;
    bool isProcessing;
    bool titleEdit;
    bool authorEdit;
    bool producerEdit;
    bool subjectEdit;
    bool createdDateEdit;
    bool keywordsEdit;
    string outputFolder;
    bool isValidFields;
    /// <summary>
    /// Neither an initializer nor the constructor assigns it, so it holds null, and that null is
    /// what Error returns.
    /// </summary>
    private readonly string emptyErrorString;
    public event PropertyChangedEventHandler PropertyChanged;

    public PdfMetadataViewModel()
    {
    }
    /// <summary>
    /// Folder passed to the batch editor when selectedFile does not contain a PDF extension.
    /// </summary>
    public string selectedFolder
    {
        get { return this.outputFolder; }
        set
        {
            if (this.outputFolder == value)
                return;

            this.outputFolder = value;
            this.RaisePropertyChanged("selectedFolder");
        }
    }
    /// <summary>
    /// The edit flags are copied into the matching edit fields of the data sent to the processor in
    /// executeGo.
    /// </summary>
    public bool editTitle
    {
        get { return this.titleEdit; }
        set
        {
            if (this.titleEdit == value)
                return;

            this.titleEdit = value;
            this.RaisePropertyChanged("editTitle");
        }
    }
    public bool editAuthor
    {
        get { return this.authorEdit; }
        set
        {
            if (this.authorEdit == value)
                return;
            
            this.authorEdit = value;
            this.RaisePropertyChanged("editAuthor");
        }
    }
    public bool editProducer
    {
        get { return this.producerEdit; }
        set
        {
            if (this.producerEdit == value)
                return;

            this.producerEdit = value;
            this.RaisePropertyChanged("editProducer");
        }
    }
    public bool editSubject
    {
        get { return this.subjectEdit; }
        set
        {
            if (this.subjectEdit == value)
                return;

            this.subjectEdit = value;
            this.RaisePropertyChanged("editSubject");
        }
    }
    public bool editCreatedDate
    {
        get { return this.createdDateEdit; }
        set
        {
            if (this.createdDateEdit == value)
                return;
            
            this.createdDateEdit = value;
            this.RaisePropertyChanged("editCreatedDate");
        }
    }
    public bool editKeywords
    {
        get { return this.keywordsEdit; }
        set
        {
            if (this.keywordsEdit == value)
                return;

            this.keywordsEdit = value;
            this.RaisePropertyChanged("editKeywords");
        }
    }
    public bool IsProcessing
    {
        get { return this.isProcessing; }
        set
        {
            if (this.isProcessing == value)
                return;

            this.isProcessing = value;
            this.RaisePropertyChanged("IsProcessing");
        }
    }
    public bool areFieldsValid
    {
        get { return this.isValidFields; }
        set {
            if (this.isValidFields == value)
            {
                return;
            }
            else
            {
                this.isValidFields = value;
                this.RaisePropertyChanged("areFieldsValid");
            }
        }
    }
    public string this[string columnName]
    {
        get
        {
            // Empty means valid. Any column other than selectedFile, including dateCreated, always
            // gets an empty result.
            string result = string.Empty;
            switch (columnName)
            {
                case "selectedFile":
                    // A path fails if it is null or empty, or if it contains neither ".pdf" nor
                    // ".PDF" and does not exist on disk. Example: an existing "report.txt" passes,
                    // a missing "notes" fails, and "a.pdf.bak" passes because Contains is used
                    // rather than an ending check.
                    if (String.IsNullOrEmpty(selectedFile) == true || (selectedFile.Contains(".pdf") == false && selectedFile.Contains(".PDF") == false && File.Exists(selectedFile) == false))
                    {
                        // field selectedFile is not valid
                        areFieldsValid = false;
                        result = "Not valid path!";
                    }
                    break;
                case "dateCreated":
                    
                    break;
            }
            // Calls the parameterless overload, which reruns the same test on every lookup, so
            // areFieldsValid always ends up matching the latest path.
            RaisePropertyChanged();
            return result;
        }
    }
    public string Error
    {
        get { return emptyErrorString; }
    }
    private void RaisePropertyChanged()
    {
        // Raises no event for selectedFile itself. Only areFieldsValid's setter raises one, and
        // only when the result changes.
        if (String.IsNullOrEmpty(selectedFile) == true || (selectedFile.Contains(".pdf") == false && selectedFile.Contains(".PDF") == false && File.Exists(selectedFile) == false))
        {
            // field selectedFile is not valid
            areFieldsValid = false;
        }
        else
        {
            areFieldsValid = true;
        }
    }
    public string selectedFile
    {
        get { return this.fileName; }
        set
        {
            // The path can be a PDF file or something else. executeGo picks single-file or batch
            // mode from whether it contains a PDF extension.
            if (this.fileName == value)
                return;

            this.fileName = value;
            this.RaisePropertyChanged("selectedFile");
        }
    }
    public string title
    {
        get { return this.pdfTitle; }
        set
        {
            if (this.pdfTitle == value)
                return;

            this.pdfTitle = value;
            this.RaisePropertyChanged("title");
        }
    }
    public string author
    {
        get { return this.pdfAuthor; }
        set
        {
            if (this.pdfAuthor == value)
                return;

            this.pdfAuthor = value;
            this.RaisePropertyChanged("author");
        }
    }
    public string producer
    {
        get { return this.pdfProducer; }
        set
        {
            if (this.pdfProducer == value)
                return;

            this.pdfProducer = value;
            this.RaisePropertyChanged("producer");
        }
    }
    public string subject
    {
        get { return this.pdfSubject; }
        set
        {
            if (this.pdfSubject == value)
                return;

            this.pdfSubject = value;
            this.RaisePropertyChanged("subject");
        }
    }
    public DateTime dateCreated
    {
        get { return this.pdfCreationDate; }
        set
        {
            if (this.pdfCreationDate == value)
                return;

            this.pdfCreationDate = value;
            this.RaisePropertyChanged("dateCreated");
        }
    }
    public string keywords
    {
        get { return this.pdfKeywords; }
        set
        {
            if (this.pdfKeywords == value)
                return;

            this.pdfKeywords = value;
            this.RaisePropertyChanged("keywords");
        }
    }

    /// <summary>
    /// Every command getter builds a new DelegateCommand on each read and shares the always-true
    /// CanExecute.
    /// </summary>
    public System.Windows.Input.ICommand browseButtonClicked
    {
        get { return new DelegateCommand<Object>(BrowseButtonClickExecute, BrowseButtonClickCanExecute); }
    }

    public ICommand selectMultipleClicked
    {
        get { return new DelegateCommand<Object>(SelectMultipleClickExecute, BrowseButtonClickCanExecute); }
    }

    void SelectMultipleClickExecute(Object parameter)
    {
        // Replaces the current path with whatever AppUtilities.ResolveOutputPath returns for it.
        selectedFile = AppUtilities.ResolveOutputPath(selectedFile);
    }

    void BrowseButtonClickExecute(Object parameter)
    {
        string filePath = AppUtilities.ShowOpenFileDialog("Select a PDF file...", false, StringTable.biy(276896052), false);

        // A null or empty result, such as from a cancelled dialog, leaves every field as it was.
        if (String.IsNullOrEmpty(filePath) == false)
        {
            selectedFile = filePath;
            PdfProcessor _pdfInfoExtractor = new PdfProcessor(false);
            // The file's existing metadata prefills the form, and each setter raises its own
            // change event.
            PdfProcessor.DocumentInfoData exisitingFileInfo = _pdfInfoExtractor.ReadDocumentInfo(filePath);
            title = exisitingFileInfo.title;
            author = exisitingFileInfo.author;
            subject = exisitingFileInfo.subject;
            // An exception while reading or assigning the date is swallowed, so the date keeps its
            // earlier value and producer and keywords are still filled.
            try
            {
                dateCreated = exisitingFileInfo.dateCreated;
            }
            catch (Exception)
            {

            }
            producer = exisitingFileInfo.producer;
            keywords = exisitingFileInfo.keywords;
        }
    }

    public ICommand goButtonClicked
    {
        get { return new DelegateCommand<Object>(executeGo, BrowseButtonClickCanExecute); }
    }
    public ICommand folderBrowseButtonClicked
    {
        get { return new DelegateCommand<Object>(BrowseFolder, BrowseButtonClickCanExecute); }
    }
    public void BrowseFolder(Object parameter)
    {
        selectedFolder = AppUtilities.SelectFolder("Select a directory to save the file(s)");
    }
    private async void executeGo(Object parameter)
    {
        // CHECK LICENSE
        if (LicenseManager.cyk.GetValue() == (int)LicenseManager.LICENSE_TYPE_ENUM.TRIAL || (LicenseManager.cyk.GetValue() == (int)LicenseManager.LICENSE_TYPE_ENUM.PAID && LicenseManager.cyj.GetValue() > 14))
        {
            string addition = "License of: ";
            MessageBoxResult dialog = System.Windows.MessageBox.Show(addition + ((LicenseManager.LICENSE_TYPE_ENUM)LicenseManager.cyk.GetValue()).ToString() + ". Upgrade?", "License",
             MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Yes opens the payment page through Process.Start. Either answer returns without
            // editing anything.
            if (dialog == MessageBoxResult.Yes)
                System.Diagnostics.Process.Start("http://www.pdf-vendor.example/?page=payments");

            return;
        }
        // Set before the background work so bound controls can react. It is cleared after the
        // confirmation dialog closes, or after a failure is reported.
        IsProcessing = true;

        // The values are captured here on the UI thread, so edits made during the background work
        // do not affect this run.
        PdfProcessor _pdfInfoExtractor = new PdfProcessor(false);
        PdfProcessor.DocumentInfoData infoToEdit = new PdfProcessor.DocumentInfoData
        {
            author = author,
            title = title,
            subject = subject,
            producer = producer,
            dateCreated = Convert.ToDateTime(dateCreated),
            keywords = keywords,
            editAuthor = this.editAuthor,
            editDateCreated = editCreatedDate,
            editKeywords = editKeywords,
            editProducer = editProducer,
            editSubject = editSubject,
            editTitle = editTitle
        };
        string errors = string.Empty;
        try
        {
            // A null selectedFile makes Contains throw inside the try, so that case ends in the
            // error box.
            if (selectedFile.Contains(".pdf") || selectedFile.Contains(".PDF"))
            {
                string folderPath = Path.GetDirectoryName(selectedFile);
                // Task.Run keeps the UI responsive, and await resumes on the UI context so the
                // dialog can be shown.
                await Task.Run(() => _pdfInfoExtractor.ChangePdfInfo(selectedFile, infoToEdit));
            }
            else
            {
                await Task.Run(() => PdfProcessor.BatchEditPdfInfo(selectedFolder, infoToEdit));
            }
            // Waits until the user closes the success dialog, so IsProcessing stays true until
            // then. The returned result is not used.
            var didSaveSucessfully = await DialogHost.Show(new MessageControl() { MessageText = { Text = "Successfully saved!" } }, StringTable.biy(276899294));
        }
        catch (Exception ex)
        {
            // Any failure from either edit path or the dialog is reported by its message only.
            System.Windows.MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            // Runs after success and after failure, so the processing flag never stays set.
            IsProcessing = false;
        }
    }
    bool BrowseButtonClickCanExecute(object parameter)
    {
        return true;
    }
    protected void RaisePropertyChanged(string property)
    {
        PropertyChangedEventHandler handler = this.PropertyChanged;
        // Copying the handler first prevents a null call if the last subscriber detaches between
        // the check and the call.
        if (null != handler)
            handler(this, new PropertyChangedEventArgs(property));
    }
}
