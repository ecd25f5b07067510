using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

using Prism.Commands;
using MaterialDesignThemes.Wpf;

using GongSolutions.Wpf.DragDrop;

namespace BrideZo
{
    /// <summary>
    /// View model for the merge list. IDropTarget lets GongSolutions drag and drop target it.
    /// </summary>
    public class PDFMergerViewModel : INotifyPropertyChanged, IDropTarget
    {
        private bool _IsMerging = false;


        public ObservableCollection<List<String>> Items;

        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
            // Highlighting the target and reporting Move lets the drag be accepted over the list.
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
            dropInfo.Effects = DragDropEffects.Move;
        }

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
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



        /// <summary>
        /// Each click flips IsMerging between true and false.
        /// </summary>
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
