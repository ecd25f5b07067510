/*
 * View model for a merge screen that exposes one toggle flag and accepts drag-and-drop. DragOver
 * highlights the target and shows a move effect, but Drop has an empty body, so dropping changes
 * no data. Each run of the merge command flips IsMerging, and the setter raises PropertyChanged
 * only when the value actually changes.
 */
using System;
using System.ComponentModel;
using GongSolutions.Wpf.DragDrop;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Prism.Commands;

public sealed class MergeViewModel : INotifyPropertyChanged, IDropTarget
{
    void IDropTarget.DragOver(IDropInfo dropInfo)
    {
        dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
        dropInfo.Effects = DragDropEffects.Move;
    }

    void IDropTarget.Drop(IDropInfo dropInfo)
    {
    }
    private bool _isMerging;
    public event PropertyChangedEventHandler PropertyChanged;

    public MergeViewModel()
    {
    }

    public bool IsMerging
    {
        get { return this._isMerging; }
        set
        {
            // Skipping equal values avoids change events that would make bindings update for no
            // reason.
            if (this._isMerging == value)
                return;

            this._isMerging = value;
            this.RaisePropertyChanged("IsMerging");
        }
    }

    protected void RaisePropertyChanged(string property)
    {
        PropertyChangedEventHandler handler = this.PropertyChanged;
        if (null != handler)
            handler(this, new PropertyChangedEventArgs(property));
    }
    public ObservableCollection<List<string>> Groups;

    public ICommand mergeButtonClicked
    {
        // Each read creates a new command, and its CanExecute always returns true, so the button
        // is never disabled.
        get { return new DelegateCommand<Object>(MergeButtonClickExecute, BrowseButtonClickCanExecute); }
    }
    void MergeButtonClickExecute(Object parameter)
    {
        IsMerging = !IsMerging;
    }
    bool BrowseButtonClickCanExecute(object parameter)
    {
        return true;
    }
}
