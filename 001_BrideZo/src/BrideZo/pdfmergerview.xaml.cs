/*
 * Lets the user gather PDF files as chips in a list and merge them into one file. Files arrive
 * either through confirmPDFMerge or by drag and drop. The view model's Drop handler adds each
 * dropped batch to Items, and the window's CollectionChanged handler turns each batch into chips.
 * Each chip keeps its full path in Tag, and the merge button reads the paths back in list order,
 * asks for an output path, and runs the merge on a background task while IsMerging is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MaterialDesignColors.WpfExample.Domain;

using Prism.Commands;
using MaterialDesignThemes.Wpf;

using GongSolutions.Wpf.DragDrop;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for pdfmergerview.xaml: one deletable chip per file, merged in list order.
    /// </summary>
    public partial class PDFMergerView : Window
    {
        public PDFMergerView()
        {
            InitializeComponent();
            var vm = new PDFMergerViewModel();
            // Files dropped on the list reach the view model (IDropTarget) and come back here as chips.
            vm.Items.CollectionChanged += (s, e) => { foreach (List<string> files in e.NewItems) addFiles(files); };
            this.DataContext = vm;
        }

        /// <summary>
        /// Lists the chosen files and shows the window modally; returns once it closes.
        /// </summary>
        public void confirmPDFMerge(List<string> files)
        {
            addFiles(files);
            this.ShowDialog();
        }

        private void addFiles(List<string> files)
        {
            // The FREE edition merges at most two files, counting those already listed.
            if (App.gApplicationEdition == App.LICENSE_TYPE_ENUM.TRIAL && files.Count + ctrl.Items.Count > 2)
            {
                Utility.showTrialMessageBox("You can only merge a maximum of 2 files in the FREE version of BrideZo", "Would you like to upgrade to the FULL version of BrideZo?");
                return;
            }
            foreach (string file in files)
            {
                Chip chip = new Chip { Content = Path.GetFileName(file), ToolTip = file, Tag = file, IsDeletable = true, Margin = new Thickness(5) };
                // The sender is the chip itself, so deleting it drops that file from the list and
                // from the merge.
                chip.DeleteClick += (s, e) => ctrl.Items.Remove(s);
                ctrl.Items.Add(chip);
            }
        }

        private async void BtnMerge_Click(object sender, RoutedEventArgs e)
        {
            if (ctrl.Items.Count == 0)
            {
                await DialogHost.Show(new SampleMessageDialog { Message = { Text = "You must select at least one PDF file" } }, "RootDialog");
                return;
            }
            // The save dialog is asked for only once at least one chip exists. An empty answer
            // ends the click with nothing merged.
            string outputFile = Utility.browseToSavePDFFile("Save merged PDF file as");
            if (string.IsNullOrEmpty(outputFile)) return;

            var vm = (PDFMergerViewModel)this.DataContext;
            // Chip order in the list is the merge order.
            List<string> files = ctrl.Items.Cast<Chip>().Select(c => c.Tag.ToString()).ToList();
            // IsMerging brackets the background merge so bound UI can reflect the busy state.
            vm.IsMerging = true;
            bool merged = await Task.Run(() => new PDFUtility(false).mergePDFFiles(files, outputFile));
            vm.IsMerging = false;
            if (merged)
            {
                await DialogHost.Show(new SampleMessageDialog { Message = { Text = "PDF files merged and saved successfully!" } }, "RootDialog");
            }
        }
    }

    public class PDFMergerViewModel : INotifyPropertyChanged, IDropTarget
    {
        private bool _IsMerging = false;


        /// <summary>
        /// This is a public field rather than a property. The window subscribes to it directly in
        /// its constructor, and nothing here removes entries from it.
        /// </summary>
        public ObservableCollection<List<String>> Items = new ObservableCollection<List<String>>();

        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
            // Move is the effect reported while dragging over the list.
            dropInfo.Effects = DragDropEffects.Move;
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            // Files dragged from Explorer arrive as a FileDrop list; the view lists them.
            var files = (dropInfo.Data as IDataObject)?.GetData(DataFormats.FileDrop) as string[];
            if (files != null) Items.Add(files.ToList());
        }

        public bool IsMerging
        {
            get { return _IsMerging; }
            set
            {
                if (_IsMerging == value) return;
                _IsMerging = value;
                OnPropertyChanged("IsMerging");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        

       
        /// <summary>
        /// Each read builds a new command whose action only flips IsMerging; the merge itself is
        /// started from BtnMerge_Click.
        /// </summary>
        public ICommand mergeButtonClicked
        {
            get
            {
                var deleteCommand = new DelegateCommand<object>
                    (FuncToCall,
                    FuncToEvaluate);
                return deleteCommand;
            }
        }



        private void FuncToCall(object context)
        {
            IsMerging = !IsMerging;
        }

        bool FuncToEvaluate(object context)
        {
            return true;
        }
    }
}
