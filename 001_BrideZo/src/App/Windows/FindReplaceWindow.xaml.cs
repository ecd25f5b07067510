/*
 * Manages find-and-replace pairs shown as chips and keeps them in step with the view model's
 * FindReplaceDict, which is saved through SaveFindAndReplaceItems after each change. Each pair
 * chip holds its pair as a JSON string in Content. That one string is what the user sees, what is
 * parsed back on delete and what is written on export. A fixed "+ Add Find and Replace" chip opens
 * a two-field prompt. Loading from a file either replaces or appends to the current pairs and
 * skips any Find key already present.
 */
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace App.Windows
{
    /// <summary>
    /// Interaction logic for FindReplaceWindow.xaml
    /// </summary>
    public sealed partial class FindReplaceWindow : Window
    {
        /// <summary>
        /// The add chip. AddNewItemChip creates a new one each time it runs, so this field points
        /// to the newest one.
        /// </summary>
        private Chip addChip;

        public FindReplaceWindow()
        {
            InitializeComponent();
            // Every other method casts DataContext back to ReplaceViewModel, so any other
            // DataContext type would make those casts throw.
            this.DataContext = new ReplaceViewModel();
            AddNewItemChip();
        }

        /// <summary>
        /// Writes straight through to the view model, so it can be called before the window is
        /// shown.
        /// </summary>
        public void SetSelectedFile(string file)
        {
            ((ReplaceViewModel)this.DataContext).SelectedFile = file;
        }

        /// <summary>
        /// saveReplaces compares chip text to this Content string literally to leave the add chip
        /// out of exports, so the two strings must stay identical.
        /// </summary>
        private void AddNewItemChip()
        {
            //Find and Replace
            this.addChip = new Chip
            {
                Content = "+ Add Find and Replace",
                IsDeletable = false,
                ToolTip = "Add Word and PHrase that need to be replaced in SESSIONS where Speed to Learn is selected. This section does not impact Custom Learning or TESTS.",
                Margin = new Thickness(5),
                Tag = "1",
                Height = 32,
                IconBackground = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255)),
                FontWeight = System.Windows.FontWeights.ExtraBold
            };
            addChip.Click += new RoutedEventHandler(OnAddChipClick);
            ChipList.Items.Add(addChip);
        }
        /// <summary>
        /// Recovers the dictionary key by parsing the chip's JSON. For example, content
        /// {"Find":"cat","ReplaceWith":"dog"} removes key "cat", and the change is then persisted.
        /// </summary>
        private void OnChipDeleteClick(object sender, RoutedEventArgs e)
        {
            Chip c = (Chip)sender;
            ChipList.Items.Remove(c);
            ReplaceViewModel _dataManager = ((ReplaceViewModel)this.DataContext);
            FindReplacePair item = JsonConvert.DeserializeObject<FindReplacePair>(c.Content.ToString());
            _dataManager.FindReplaceDict.Remove(item.Find);
            _dataManager.SaveFindAndReplaceItems();
        }
        private void OnAddChipClick(object sender, RoutedEventArgs e)
        {
            Chip c = new Chip();
            CredentialDialog frmNewFileName = new CredentialDialog();

            // Only OK goes on; any other result leaves the chips and the dictionary unchanged.
            if (frmNewFileName.Prompt("Find and Replaces", "Find What:", "Replace With") == System.Windows.Forms.DialogResult.OK)
            {
                KeyValuePair<string, string> results = frmNewFileName.GetCredentials();

                // Add Find and Replaces
                ReplaceViewModel ds = (ReplaceViewModel)this.DataContext;

                // Incase, it already exist
                if (ds.FindReplaceDict.ContainsKey(results.Key))
                {
                    // The existing replacement is kept and the new one is dropped with no message,
                    // so chips stay one-to-one with dictionary keys.
                    return;
                }

                FindReplacePair obj = new FindReplacePair()
                {
                    Find = results.Key,
                    ReplaceWith = results.Value
                };

                // Add Display

                c.Content = JsonConvert.SerializeObject(obj);
                // Pair chips can be deleted and are wired to OnChipDeleteClick; the add chip is
                // neither.
                c.IsDeletable = true;
                c.FontWeight = System.Windows.FontWeights.Normal;
                c.DeleteClick += new RoutedEventHandler(OnChipDeleteClick);
                ChipList.Items.Add(c);

                // Add Datacontext
                ds.FindReplaceDict.Add(results.Key, results.Value);
                // Saved after each single add.
                ds.SaveFindAndReplaceItems();
            }
        }

        /// <summary>
        /// Modal: the call blocks until the window closes.
        /// </summary>
        public void ShowWindow()
        {
            ShowDialog();
        }

        /// <summary>
        /// Exports the current pairs as a JSON array of strings, each string being one chip's
        /// serialized pair.
        /// </summary>
        private void saveReplaces(object sender, RoutedEventArgs e)
        {
            SaveFileDialog save = new SaveFileDialog();
            save.Title = "Save File";
            save.DefaultExt = ".txt";
            save.OverwritePrompt = true;
            save.Filter = "Text Files (*.txt)|*.txt";
            Nullable<bool> result = save.ShowDialog();
            if (result == true)
            {
                List<string> lst = new List<string>();
                foreach (Chip s in ChipList.Items)
                {
                    // Leaves out the add chip by matching its exact text.
                    if (s.Content.ToString() != "+ Add Find and Replace")
                    {
                        lst.Add(s.Content.ToString());
                    }
                }
                // For example, one pair gives ["{\"Find\":\"a\",\"ReplaceWith\":\"b\"}"], a list
                // of JSON strings rather than a list of objects.
                string json = JsonConvert.SerializeObject(lst);
                File.WriteAllText(save.FileName, json);
            }
        }

        private void loadReplaces(object sender, RoutedEventArgs e)
        {
            ReplaceViewModel ds = (ReplaceViewModel)this.DataContext;

            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Title = "Open File";
            ofd.DefaultExt = ".txt";
            ofd.Filter = "Text Files (*.txt)|*.txt";
            Nullable<bool> result = ofd.ShowDialog();

            if (result == true)
            {
                // Expects the same shape that saveReplaces writes: an array of strings, each a
                // serialized FindReplacePair.
                List<String> deserializedProduct = JsonConvert.DeserializeObject<List<String>>(File.ReadAllText(ofd.FileName));

                // The count includes the add chip, so this question appears even when no pairs
                // exist.
                if (ChipList.Items.Count > 0)
                {
                    MessageBoxResult clearDialogRes = MessageBox.Show("Click Yes, to replace existing items.\nOr Click No, to append. \nClick Cancel to exit", "Question", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (clearDialogRes == MessageBoxResult.Yes)
                    {
                        // Clear also removes the add chip, so it is rebuilt afterwards. No means
                        // append; Cancel returns before anything changes.
                        ChipList.Items.Clear();
                        ds.FindReplaceDict.Clear();
                        AddNewItemChip();
                    }
                    else if (clearDialogRes == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                }
                // The null-conditional covers a file whose JSON is null. Returning inside the
                // lambda skips only the current entry.
                deserializedProduct?.ForEach(findItem =>
                {
                    FindReplacePair obj = JsonConvert.DeserializeObject<FindReplacePair>(findItem);
                    if (ds.FindReplaceDict.ContainsKey(obj.Find))
                    {
                        // The first pair with a given Find wins, whether it was already loaded or
                        // came earlier in the same file.
                        return;
                    }

                    Chip c = new Chip();
                    c.Content = JsonConvert.SerializeObject(obj);
                    c.IsDeletable = true;
                    c.FontWeight = System.Windows.FontWeights.Normal;
                    c.DeleteClick += new RoutedEventHandler(OnChipDeleteClick);
                    ChipList.Items.Add(c);

                    ds.FindReplaceDict.Add(obj.Find, obj.ReplaceWith);
                });
                // Saved once, after the whole batch.
                ds.SaveFindAndReplaceItems();
            }
        }

        /// <summary>
        /// Its JSON form, with properties Find and ReplaceWith, is both the chip Content and the
        /// file entry format.
        /// </summary>
        public struct FindReplacePair
        {
            public string Find { get; set; }
            public string ReplaceWith { get; set; }
        }
    }
}
