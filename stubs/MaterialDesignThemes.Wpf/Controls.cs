// Stand-in for MaterialDesignThemes.Wpf (not available here): plain WPF controls and attached
// properties with the names BrideZo uses; their looks are in Themes/Generic.xaml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using MaterialDesignColors;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public class Card : ContentControl
    {
        static Card() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Card), new FrameworkPropertyMetadata(typeof(Card)));
    }

    public enum ColorZoneMode { Standard, PrimaryMid }

    public class ColorZone : ContentControl
    {
        static ColorZone() => DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorZone), new FrameworkPropertyMetadata(typeof(ColorZone)));
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(ColorZoneMode), typeof(ColorZone));
        public ColorZoneMode Mode { get => (ColorZoneMode)GetValue(ModeProperty); set => SetValue(ModeProperty, value); }
    }

    public class Snackbar : ContentControl
    {
        static Snackbar() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Snackbar), new FrameworkPropertyMetadata(typeof(Snackbar)));
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(Snackbar));
        public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }
    }

    public class SnackbarMessage : ContentControl
    {
        static SnackbarMessage() => DefaultStyleKeyProperty.OverrideMetadata(typeof(SnackbarMessage), new FrameworkPropertyMetadata(typeof(SnackbarMessage)));
        public static readonly DependencyProperty ActionContentProperty = DependencyProperty.Register("ActionContent", typeof(object), typeof(SnackbarMessage));
        public object ActionContent { get => GetValue(ActionContentProperty); set => SetValue(ActionContentProperty, value); }
        public static readonly RoutedEvent ActionClickEvent = EventManager.RegisterRoutedEvent("ActionClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SnackbarMessage));
        public event RoutedEventHandler ActionClick { add => AddHandler(ActionClickEvent, value); remove => RemoveHandler(ActionClickEvent, value); }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_ActionButton") is ButtonBase button)
                button.Click += (s, e) => RaiseEvent(new RoutedEventArgs(ActionClickEvent, this));
        }
    }

    public class Chip : Button
    {
        static Chip() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Chip), new FrameworkPropertyMetadata(typeof(Chip)));
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(object), typeof(Chip));
        public object Icon { get => GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public static readonly DependencyProperty IconBackgroundProperty = DependencyProperty.Register("IconBackground", typeof(Brush), typeof(Chip));
        public Brush IconBackground { get => (Brush)GetValue(IconBackgroundProperty); set => SetValue(IconBackgroundProperty, value); }
        public static readonly DependencyProperty IsDeletableProperty = DependencyProperty.Register("IsDeletable", typeof(bool), typeof(Chip));
        public bool IsDeletable { get => (bool)GetValue(IsDeletableProperty); set => SetValue(IsDeletableProperty, value); }
        public static readonly RoutedEvent DeleteClickEvent = EventManager.RegisterRoutedEvent("DeleteClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Chip));
        public event RoutedEventHandler DeleteClick { add => AddHandler(DeleteClickEvent, value); remove => RemoveHandler(DeleteClickEvent, value); }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_DeleteButton") is ButtonBase button)
                button.Click += (s, e) => { e.Handled = true; RaiseEvent(new RoutedEventArgs(DeleteClickEvent, this)); };
        }
    }

    public class TimePicker : TextBox
    {
        public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register("SelectedTime", typeof(DateTime?), typeof(TimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((TimePicker)d).Text = ((DateTime?)e.NewValue)?.ToString("t") ?? ""));
        public DateTime? SelectedTime { get => (DateTime?)GetValue(SelectedTimeProperty); set => SetValue(SelectedTimeProperty, value); }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            SelectedTime = DateTime.TryParse(Text, out var time) ? time : (DateTime?)null;
        }
    }

    /// <summary>
    /// Only the kinds this program uses; MaterialDesignThemes' PackIconKind has many more.
    /// </summary>
    public enum PackIconKind { ChevronLeft, ChevronRight, Close, ContentSave, FolderOpen, Magnify, MagnifyMinus, MagnifyPlus, Printer }

    public class PackIcon : Control
    {
        static PackIcon()
        {
            WidthProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
            HeightProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
        }
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register("Kind", typeof(PackIconKind), typeof(PackIcon));
        public PackIconKind Kind { get => (PackIconKind)GetValue(KindProperty); set => SetValue(KindProperty, value); }
    }

    public static class HintAssist
    {
        public static readonly DependencyProperty HintProperty = DependencyProperty.RegisterAttached("Hint", typeof(object), typeof(HintAssist));
        public static object GetHint(DependencyObject d) => d.GetValue(HintProperty);
        public static void SetHint(DependencyObject d, object value) => d.SetValue(HintProperty, value);
    }

    public static class ButtonProgressAssist
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached("Value", typeof(double), typeof(ButtonProgressAssist));
        public static double GetValue(DependencyObject d) => (double)d.GetValue(ValueProperty);
        public static void SetValue(DependencyObject d, double value) => d.SetValue(ValueProperty, value);
        public static readonly DependencyProperty IsIndicatorVisibleProperty = DependencyProperty.RegisterAttached("IsIndicatorVisible", typeof(bool), typeof(ButtonProgressAssist));
        public static bool GetIsIndicatorVisible(DependencyObject d) => (bool)d.GetValue(IsIndicatorVisibleProperty);
        public static void SetIsIndicatorVisible(DependencyObject d, bool value) => d.SetValue(IsIndicatorVisibleProperty, value);
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.RegisterAttached("IsIndeterminate", typeof(bool), typeof(ButtonProgressAssist));
        public static bool GetIsIndeterminate(DependencyObject d) => (bool)d.GetValue(IsIndeterminateProperty);
        public static void SetIsIndeterminate(DependencyObject d, bool value) => d.SetValue(IsIndeterminateProperty, value);
    }

    public class DialogHost : ContentControl
    {
        private static readonly List<DialogHost> LoadedHosts = new List<DialogHost>();
        private TaskCompletionSource<object> _closed;
        private object _result;

        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand();

        static DialogHost() => DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogHost), new FrameworkPropertyMetadata(typeof(DialogHost)));

        public DialogHost()
        {
            Loaded += (s, e) => { if (!LoadedHosts.Contains(this)) LoadedHosts.Add(this); };
            Unloaded += (s, e) => LoadedHosts.Remove(this);
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (s, e) => { _result = e.Parameter; IsOpen = false; }));
        }

        public static readonly DependencyProperty IdentifierProperty = DependencyProperty.Register("Identifier", typeof(object), typeof(DialogHost));
        public object Identifier { get => GetValue(IdentifierProperty); set => SetValue(IdentifierProperty, value); }
        public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register("DialogContent", typeof(object), typeof(DialogHost));
        public object DialogContent { get => GetValue(DialogContentProperty); set => SetValue(DialogContentProperty, value); }
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(DialogHost),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DialogHost)d).OnIsOpenChanged((bool)e.NewValue)));
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

        private void OnIsOpenChanged(bool open)
        {
            if (open) return;
            var closed = _closed;
            var result = _result;
            _closed = null;
            _result = null;
            DialogContent = null;
            closed?.SetResult(result);
        }

        public static Task<object> Show(object content, object dialogIdentifier)
        {
            // Where several loaded hosts share the identifier, this stub takes the one loaded
            // last; MaterialDesignThemes throws InvalidOperationException instead.
            var host = LoadedHosts.LastOrDefault(h => Equals(h.Identifier, dialogIdentifier))
                ?? throw new InvalidOperationException($"No loaded DialogHost has the Identifier '{dialogIdentifier}'.");
            if (host.IsOpen) throw new InvalidOperationException("DialogHost is already open.");
            host._closed = new TaskCompletionSource<object>();
            host.DialogContent = content;
            host.IsOpen = true;
            return host._closed.Task;
        }
    }

    public class PaletteHelper
    {
        public void SetLightDark(bool isDark)
        {
            var theme = new ResourceDictionary { Source = new Uri($"pack://application:,,,/MaterialDesignThemes.Wpf;component/Themes/MaterialDesignTheme.{(isDark ? "Dark" : "Light")}.xaml") };
            foreach (var key in theme.Keys) Application.Current.Resources[key] = theme[key];
        }

        public void ReplacePrimaryColor(Swatch swatch)
        {
            var resources = Application.Current.Resources;
            foreach (var hue in new[] { ("Light", swatch.Light), ("Mid", swatch.Mid), ("Dark", swatch.Dark) })
            {
                var c = hue.Item2;
                resources[$"PrimaryHue{hue.Item1}Brush"] = new SolidColorBrush(c);
                resources[$"PrimaryHue{hue.Item1}ForegroundBrush"] = new SolidColorBrush(0.299 * c.R + 0.587 * c.G + 0.114 * c.B > 153 ? Color.FromArgb(0xDD, 0, 0, 0) : Colors.White);
            }
        }
    }
}
