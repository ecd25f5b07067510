// Stand-in for GongSolutions.Wpf.DragDrop (not available here): hands WPF drag and drop over an
// element on to an IDropTarget (the element's DropHandler, else its DataContext).
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("urn:gong-wpf-dragdrop", "GongSolutions.Wpf.DragDrop")]

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    public interface IDropInfo
    {
        object Data { get; }
        DragDropEffects Effects { get; set; }
        Type DropTargetAdorner { get; set; }
    }

    public class DropInfo : IDropInfo
    {
        public DropInfo(DragEventArgs e) { Data = e.Data; }
        public object Data { get; }
        public DragDropEffects Effects { get; set; }
        public Type DropTargetAdorner { get; set; }
    }

    public static class DropTargetAdorners
    {
        public static Type Highlight => typeof(DropTargetHighlightAdorner);
    }

    public class DropTargetHighlightAdorner : Adorner
    {
        public DropTargetHighlightAdorner(UIElement adornedElement) : base(adornedElement) { IsHitTestVisible = false; }

        protected override void OnRender(DrawingContext dc) =>
            dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(40, 0, 120, 215)), new Pen(Brushes.SteelBlue, 2), new Rect(AdornedElement.RenderSize));
    }

    public static class DragDrop
    {
        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));
        public static bool GetIsDropTarget(UIElement d) => (bool)d.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(UIElement d, bool value) => d.SetValue(IsDropTargetProperty, value);

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));
        public static IDropTarget GetDropHandler(UIElement d) => (IDropTarget)d.GetValue(DropHandlerProperty);
        public static void SetDropHandler(UIElement d, IDropTarget value) => d.SetValue(DropHandlerProperty, value);

        private static readonly DependencyProperty AdornerProperty = DependencyProperty.RegisterAttached(
            "Adorner", typeof(Adorner), typeof(DragDrop));

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = (bool)e.NewValue;
            element.DragEnter -= OnDragOver; element.DragOver -= OnDragOver;
            element.DragLeave -= OnDragLeave; element.Drop -= OnDrop;
            if (!(bool)e.NewValue) return;
            element.DragEnter += OnDragOver; element.DragOver += OnDragOver;
            element.DragLeave += OnDragLeave; element.Drop += OnDrop;
        }

        private static IDropTarget Handler(UIElement element) =>
            GetDropHandler(element) ?? (element as FrameworkElement)?.DataContext as IDropTarget;

        private static void OnDragOver(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            var handler = Handler(element);
            // With neither a DropHandler nor an IDropTarget DataContext, this stub leaves the drag
            // to WPF; GongSolutions falls back to its default drop handler.
            if (handler == null) return;
            var info = new DropInfo(e);
            handler.DragOver(info);
            e.Effects = info.Effects;
            e.Handled = true;
            var shown = (Adorner)element.GetValue(AdornerProperty);
            if (shown?.GetType() == info.DropTargetAdorner) return;
            OnDragLeave(sender, e);
            var layer = AdornerLayer.GetAdornerLayer(element);
            if (info.DropTargetAdorner == null || layer == null) return;
            var adorner = (Adorner)Activator.CreateInstance(info.DropTargetAdorner, element);
            layer.Add(adorner);
            element.SetValue(AdornerProperty, adorner);
        }

        private static void OnDragLeave(object sender, DragEventArgs e)
        {
            var element = (UIElement)sender;
            var adorner = (Adorner)element.GetValue(AdornerProperty);
            if (adorner == null) return;
            AdornerLayer.GetAdornerLayer(element)?.Remove(adorner);
            element.ClearValue(AdornerProperty);
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            OnDragLeave(sender, e);
            var handler = Handler((UIElement)sender);
            if (handler == null) return;
            var info = new DropInfo(e);
            handler.Drop(info);
            e.Effects = info.Effects;
            e.Handled = true;
        }
    }
}
