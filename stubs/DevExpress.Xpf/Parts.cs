// Stand-in for DevExpress's plain WPF parts (not available here): toolbar bar items, the progress
// editor, the theme attached property, the viewer zoom modes and the Mvvm delegate commands.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/bars", "DevExpress.Xpf.Bars")]
[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]

namespace DevExpress.Xpf.Bars
{
    public class ItemClickEventArgs : EventArgs { }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ToolBarControl : ToolBar { }

    public class BarButtonItem : Button
    {
        public event ItemClickEventHandler ItemClick;
        protected override void OnClick() { base.OnClick(); ItemClick?.Invoke(this, new ItemClickEventArgs()); }
    }
}

namespace DevExpress.Xpf.Editors
{
    public class ProgressBarEdit : ProgressBar { }
}

namespace DevExpress.Xpf.Core
{
    public static class ThemeManager
    {
        public static readonly DependencyProperty ThemeNameProperty = DependencyProperty.RegisterAttached("ThemeName", typeof(string), typeof(ThemeManager),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// This stub only stores the name, which child elements inherit; DevExpress's ThemeManager
        /// also applies the named theme to the element tree.
        /// </summary>
        public static void SetThemeName(DependencyObject d, string value) => d.SetValue(ThemeNameProperty, value);
    }
}

namespace DevExpress.Xpf.DocumentViewer
{
    public enum ZoomMode { Custom, ActualSize, PageLevel, FitToWidth, FitToVisible }
}

namespace DevExpress.Mvvm
{
    public class DelegateCommand<T> : ICommand
    {
        readonly Action<T> execute;
        readonly Func<T, bool> canExecute;
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod = null) { execute = executeMethod; canExecute = canExecuteMethod; }
        public event EventHandler CanExecuteChanged { add => CommandManager.RequerySuggested += value; remove => CommandManager.RequerySuggested -= value; }
        public bool CanExecute(object parameter) => canExecute?.Invoke((T)parameter) ?? true;
        public void Execute(object parameter) { if (CanExecute(parameter)) execute((T)parameter); }
    }

    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod = null)
            : base(_ => executeMethod(), canExecuteMethod == null ? (Func<object, bool>)null : _ => canExecuteMethod()) { }
    }
}

namespace DevExpress.Mvvm.Native
{
    public static class DelegateCommandFactory
    {
        public static DelegateCommand Create(Action executeMethod, Func<bool> canExecuteMethod) => new DelegateCommand(executeMethod, canExecuteMethod);
    }
}
