/*
 * Shows a modal window that lists files as deletable, renamable chips, then converts them in the
 * background to the format picked by the button that was clicked. Files arrive either through
 * ShowPendingFiles, which opens the window, or through the browse button, which adds chips to the
 * list already open. In both cases each chip keeps the full path in Tag and the shown name in
 * Content. ConvertButton_Click rebuilds pendingFiles from the chips, so the list passed to
 * ShowPendingFiles only fills the display. A one-second timer started before the dialog opens
 * shows the snackbar once.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using MaterialDesignThemes.Wpf;
using BrideZo;

namespace App.Windows;

public sealed partial class MainWindow5 : Window
{
    /// <summary>
    /// Starts as the list given to ShowPendingFiles and is replaced by the paths gathered from the
    /// chips on every conversion; the thread pool task reads it, and so does the usage count
    /// afterwards.
    /// </summary>
    private System.Collections.Generic.List<string> pendingFiles;
    /// <summary>
    /// One-shot timer that ShowPendingFiles starts and ShowSnackbar stops on its first tick.
    /// </summary>
    private System.Timers.Timer snackbarTimer;
    public MainWindow5()
    {
        InitializeComponent();
        // ProcessingState holds one flag per output format; ConvertButton_Click sets one before
        // the conversion and clears it after.
        DataContext = new ProcessingState();
    }
    /// <summary>
    /// Builds one chip per file exactly as AddFileChip does, then blocks in ShowDialog until the
    /// window closes.
    /// </summary>
    public void ShowPendingFiles(System.Collections.Generic.List<string> files)
    {
        System.Windows.Controls.Image icon;
        MaterialDesignThemes.Wpf.Chip chip;
        System.Windows.Media.Imaging.BitmapImage bitmap;
        foreach (string file in files) {
            icon = new global::System.Windows.Controls.Image();
            bitmap = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(StringTable.biy(276895439), System.UriKind.Relative));
            icon.Source = bitmap;
            icon.Width = 16;
            chip = new MaterialDesignThemes.Wpf.Chip();
            chip.Content = Path.GetFileName(file);
            chip.IsDeletable = true;
            chip.ToolTip = file;
            chip.Margin = new global::System.Windows.Thickness(5d);
            // Tag carries the full path that conversion reads, while Content holds only the file
            // name, which the double-click rename can change.
            chip.Tag = file;
            chip.Icon = icon;
            chip.Height = 32;
            // Alpha 0 makes the icon background fully transparent.
            chip.IconBackground = new global::System.Windows.Media.SolidColorBrush(new global::System.Windows.Media.Color {
A = 0,
R = 255,
G = 255,
B = 255});
            chip.DeleteClick += OnChipDeleteClick;
            chip.MouseDoubleClick += OnChipDoubleClick;
            FileList.Items.Add(chip);
        }
        pendingFiles = files;
        // Started before ShowDialog because ShowDialog does not return until the window closes;
        // the tick comes on a thread pool thread after 1000 ms.
        snackbarTimer = new global::System.Timers.Timer(1000);
        snackbarTimer.Elapsed += OnSnackbarTimerElapsed;
        snackbarTimer.Start();
        ShowDialog();
    }
    private void OnSnackbarTimerElapsed(object sender, global::System.Timers.ElapsedEventArgs e)
    {
        // Elapsed runs off the UI thread, so the snackbar change is marshalled onto the
        // application's dispatcher.
        global::System.Windows.Application.Current.Dispatcher.Invoke(new Action(ShowSnackbar));
    }
    /// <summary>
    /// Rename edits only the chip: the new name joins the original folder to form the new Tag, and
    /// nothing on disk moves. A null or empty reply leaves the chip unchanged.
    /// </summary>
    private void OnChipDoubleClick(object sender, global::System.Windows.Input.MouseButtonEventArgs e)
    {
        MaterialDesignThemes.Wpf.Chip chip = (MaterialDesignThemes.Wpf.Chip)sender;
        var prompt = new InputDialog();
        string newName = prompt.Prompt(StringTable.biy(276895389), StringTable.biy(276895422), chip.Content.ToString());
        if (!string.IsNullOrEmpty(newName)) {
            // For example, a Tag of C:\docs\a.pdf renamed to b.pdf becomes C:\docs\b.pdf.
            string newPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(chip.Tag.ToString()), newName);
            chip.Tag = newPath;
            chip.Content = newName;
            chip.ToolTip = newPath;
        }
    }
    private void OnChipDeleteClick(object sender, global::System.Windows.RoutedEventArgs e)
    {
        MaterialDesignThemes.Wpf.Chip chip = (MaterialDesignThemes.Wpf.Chip)sender;
        // Removing the chip is enough to drop the file, since conversion reads FileList rather
        // than pendingFiles.
        FileList.Items.Remove(chip);
    }
    private async void ConvertButton_Click(object sender, global::System.Windows.RoutedEventArgs e)
    {
        if (FileList.Items.Count == 0) {
            await MaterialDesignThemes.Wpf.DialogHost.Show(new MessageControl {
MessageText = { Text = StringTable.biy(276893857) }}, StringTable.biy(276899294));
            return;
        }
        // Stops before any dialog when cyk is 7, or when cyk is 99 and cyj is above 14; the
        // message includes the LICENSE_TYPE_ENUM name of the cyk value, and Yes starts a process
        // with a stored string.
        if (AppContext.cyk.GetValue() == 7 || AppContext.cyk.GetValue() == 99 && AppContext.cyj.GetValue() > 14) {
            if (System.Windows.MessageBox.Show(StringTable.biy(276894654) + ((AppContext.LICENSE_TYPE_ENUM)AppContext.cyk.GetValue()).ToString() + StringTable.biy(276894281), StringTable.biy(276904255), global::System.Windows.MessageBoxButton.YesNo, global::System.Windows.MessageBoxImage.Question) == global::System.Windows.MessageBoxResult.Yes) {
                Process.Start(StringTable.biy(276898847));
            }
            return;
        }
        System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
        global::Microsoft.Win32.SaveFileDialog saveDialog = new global::Microsoft.Win32.SaveFileDialog();
        saveDialog.Title = StringTable.biy(276895565);
        saveDialog.CheckFileExists = false;
        saveDialog.Filter = StringTable.biy(276895596);
        saveDialog.FileName = StringTable.biy(276895488);
        // Rebuilt from the chips on each click so that deletions and renames since the last run
        // are honoured.
        pendingFiles = new System.Collections.Generic.List<string>();
        foreach (MaterialDesignThemes.Wpf.Chip item in FileList.Items) {
            // A chip whose name contains either stored string is used as a search pattern over its
            // folder, so one chip can stand for many files or for none; any other chip adds its
            // Tag path as it is.
            if (item.Content.ToString().Contains(StringTable.biy(276898554)) || item.Content.ToString().Contains(StringTable.biy(276903872))) {
                string[] matches = Directory.GetFiles(Path.GetDirectoryName(item.Tag.ToString()), item.Content.ToString());
                foreach (string match in matches) {
                    pendingFiles.Add(match);
                }
            } else {
                pendingFiles.Add(item.Tag.ToString());
            }
        }
        // The save dialog opens only after the list is built; cancelling returns without
        // converting.
        bool? dialogResult = saveDialog.ShowDialog();
        if (!dialogResult.GetValueOrDefault()) {
            return;
        }
        // Reached when every pattern chip matched no file; it returns without any message.
        if (pendingFiles.Count <= 0) {
            return;
        }
        var converter = new BrideZo.PDFConverter();
        // Default used when the button caption matches none of the five strings; then no
        // processing flag is set, though the MSWORD case below still clears its flag.
        var format = BrideZo.PDFConverter.FORMAT_ENUM.MSWORD;
        string buttonText = button.Content as string;
        if (buttonText == StringTable.biy(276895545)) {
            Analytics.TrackEvent(Analytics.Word);
            ((ProcessingState)DataContext).isWordProcessing = true;
            format = BrideZo.PDFConverter.FORMAT_ENUM.MSWORD;
        } else if (buttonText == StringTable.biy(276895527)) {
            Analytics.TrackEvent(Analytics.Excel);
            ((ProcessingState)DataContext).isExcelProcessing = true;
            format = BrideZo.PDFConverter.FORMAT_ENUM.MSEXCEL;
        } else if (buttonText == StringTable.biy(276895702)) {
            Analytics.TrackEvent(Analytics.PowerPoint);
            ((ProcessingState)DataContext).isPowerPointProcessing = true;
            format = BrideZo.PDFConverter.FORMAT_ENUM.POWERPOINT;
        } else if (buttonText == StringTable.biy(276895687)) {
            Analytics.TrackEvent(Analytics.Html);
            ((ProcessingState)DataContext).isHTMLProcessing = true;
            format = BrideZo.PDFConverter.FORMAT_ENUM.HTML;
        } else if (buttonText == StringTable.biy(276895730)) {
            Analytics.TrackEvent(Analytics.Jpg);
            ((ProcessingState)DataContext).isJPGProcessing = true;
            format = BrideZo.PDFConverter.FORMAT_ENUM.JPG;
        }
        // Only the folder of the name chosen in the save dialog is used, as in PDFConvertView. It
        // is read here on the UI thread, because the delegate below runs on the thread pool.
        var outputName = Path.GetDirectoryName(saveDialog.FileName);
        // Runs on the thread pool so the window stays responsive, while the busy flag set above
        // drives the UI.
        var result = await global::System.Threading.Tasks.Task.Run(delegate() {
            return converter.ConvertToFormat(pendingFiles, format, outputName);
        });
        // Clears the flag for the format chosen earlier, whatever the result.
        switch (format) {
            case BrideZo.PDFConverter.FORMAT_ENUM.HTML:
                ((ProcessingState)DataContext).isHTMLProcessing = false;
                break;
            case BrideZo.PDFConverter.FORMAT_ENUM.JPG:
                ((ProcessingState)DataContext).isJPGProcessing = false;
                break;
            case BrideZo.PDFConverter.FORMAT_ENUM.MSWORD:
                ((ProcessingState)DataContext).isWordProcessing = false;
                break;
            case BrideZo.PDFConverter.FORMAT_ENUM.POWERPOINT:
                ((ProcessingState)DataContext).isPowerPointProcessing = false;
                break;
            case BrideZo.PDFConverter.FORMAT_ENUM.MSEXCEL:
                ((ProcessingState)DataContext).isExcelProcessing = false;
                break;
        }
        // Item1 signals success; the usage count is the number of resolved files, so two pattern
        // matches plus one plain chip count as 3.
        if (result.Item1) {
            new UsageTracker().cjt(pendingFiles.Count);
            await MaterialDesignThemes.Wpf.DialogHost.Show(new MessageControl {
MessageText = { Text = StringTable.biy(276895740) }}, StringTable.biy(276899294));
            return;
        }
        try {
            // On failure the Item2 text is written to a temp-named file with its extension
            // changed, and the user may open it through the shell.
            var reportPath = global::System.IO.Path.ChangeExtension(global::System.IO.Path.GetTempFileName(), StringTable.biy(276903461));
            global::System.IO.File.WriteAllText(reportPath, result.Item2);
            if (System.Windows.MessageBox.Show(StringTable.biy(276895630), StringTable.biy(276904255), global::System.Windows.MessageBoxButton.YesNo, global::System.Windows.MessageBoxImage.Exclamation) == global::System.Windows.MessageBoxResult.Yes) {
                Process.Start(reportPath);
            }
        } catch (Exception) {
            System.Windows.MessageBox.Show(StringTable.biy(276895250), StringTable.biy(276904255), global::System.Windows.MessageBoxButton.OK, global::System.Windows.MessageBoxImage.Exclamation);
        }
    }
    private void BrowseButton_Click(object sender, global::System.Windows.RoutedEventArgs e)
    {
        // Null means the open dialog was cancelled.
        var selected = AppUtilities.ShowOpenFilesDialog(StringTable.biy(276895055), StringTable.biy(276896052), string.Empty);
        if (selected == null) {
            return;
        }
        // When cyk is 99 the list may hold at most two files in all: with one chip present,
        // selecting two more gives 3 and the whole selection is refused, while selecting one more
        // is accepted.
        if (selected.Count + FileList.Items.Count > 2 && AppContext.cyk.GetValue() == 99) {
            AppUtilities.ConfirmAndOpen(StringTable.biy(276897356), StringTable.biy(276896140));
            return;
        }
        selected?.ForEach(AddFileChip);
    }
    private void SnackbarAction_Click(object sender, global::System.Windows.RoutedEventArgs e)
    {
        MessageSnackbar.IsActive = false;
    }
    /// <summary>
    /// Stops the timer first so that later ticks do not reopen the snackbar after the user
    /// dismisses it.
    /// </summary>
    private void ShowSnackbar()
    {
        snackbarTimer.Stop();
        MessageSnackbar.IsActive = true;
    }
    /// <summary>
    /// Same chip layout and handlers as ShowPendingFiles, used for files added while the window is
    /// open.
    /// </summary>
    private void AddFileChip(string file)
    {
        System.Windows.Controls.Image icon = new global::System.Windows.Controls.Image();
        System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(StringTable.biy(276895439), System.UriKind.Relative));
        icon.Source = bitmap;
        icon.Width = 16;
        MaterialDesignThemes.Wpf.Chip chip = new MaterialDesignThemes.Wpf.Chip();
        chip.Content = Path.GetFileName(file);
        chip.IsDeletable = true;
        chip.ToolTip = file;
        chip.Margin = new global::System.Windows.Thickness(5d);
        chip.Tag = file;
        chip.Icon = icon;
        chip.Height = 32;
        chip.IconBackground = new global::System.Windows.Media.SolidColorBrush(new global::System.Windows.Media.Color {
A = 0,
R = 255,
G = 255,
B = 255});
        chip.DeleteClick += OnChipDeleteClick;
        chip.MouseDoubleClick += OnChipDoubleClick;
        FileList.Items.Add(chip);
    }
}
