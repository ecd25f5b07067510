/*
 * Keeps a list of find/replace pairs as chips in the ctrl items control and mirrors them into the
 * view model's FindReplaceDict, keyed by the Find text. Each chip's Content holds its pair
 * serialized as JSON, and the delete, save and load steps all parse or write that same string. A
 * fixed "+" chip opens a key/value dialog to add a pair. Save writes the content of every chip
 * except "+" to a file as a JSON array, and load reads such an array back, either appending or
 * replacing. After every change, validateAll is called on the view model.
 */
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DragDrop = GongSolutions.Wpf.DragDrop;
using Orientation = System.Windows.Controls.Orientation;

namespace BrideZo
{
    /// <summary>
    /// Interaction logic for FindReplaceView.xaml
    /// </summary>
    public partial class FindReplaceView : Window
    {
        public FindReplaceView()
        {
            InitializeComponent();
            DataContext = new PDFFindReplaceViewModel();
            CreateAddChip();
        }

        /// <summary>
        /// The "+" chip that adds pairs; it is recreated whenever the items are cleared, so the
        /// list keeps a way to add.
        /// </summary>
        private Chip AddChip;

        /// <summary>
        /// Builds the add chip with a fully transparent icon background; its Click opens the add
        /// dialog, and it cannot be deleted.
        /// </summary>
        private void CreateAddChip()
        {
            AddChip = new Chip()
            {
                Content = "+",
                IsDeletable = false,
                ToolTip = "Click me to add text to search for and redact",
                Margin = new Thickness(5),
                Tag = "Add",
                Height = 32,
                IconBackground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 255, 255, 255)),
                FontWeight = FontWeights.ExtraBold
            };
            AddChip.Click += Chip_Click;
            this.ctrl.Items.Add(AddChip);
        }

        /// <summary>
        /// Finds the dictionary key to remove by parsing the chip's JSON content back into a
        /// FindReplaceStruct, then revalidates.
        /// </summary>
        private void Chip_DeleteClick(object sender, RoutedEventArgs e)
        {
            Chip c = (Chip)sender;
            this.ctrl.Items.Remove(c);
            PDFFindReplaceViewModel vm = (PDFFindReplaceViewModel)this.DataContext;
            FindReplaceStruct frs = JsonConvert.DeserializeObject<FindReplaceStruct>(c.Content.ToString());
            vm.FindReplaceDict.Remove(frs.Find);
            vm.validateAll();
        }

        private void Chip_Click(object sender, RoutedEventArgs e)
        {
            Chip c = new Chip();
            KeyValueInputWindow kvwin = new KeyValueInputWindow();
            // Only an OK result adds a pair; any other result leaves the chips and the dictionary
            // unchanged.
            if (kvwin.GetKeyValue("Find", "Replace", "Add Find/Replace Combination") == System.Windows.Forms.DialogResult.OK)
            {
                KeyValuePair<string, string> kvp = kvwin.SelectedKeyValue;
                PDFFindReplaceViewModel vm = (PDFFindReplaceViewModel)this.DataContext;
                // The Find text is the dictionary key, so a repeated Find is dropped silently and
                // the old value stays: adding "a"→"x" when "a"→"y" exists keeps "y".
                if (vm.FindReplaceDict.ContainsKey(kvp.Key) == true)
                {
                    return;
                }
                FindReplaceStruct frs = new FindReplaceStruct() { Find = kvp.Key, ReplaceWith = kvp.Value };
                // Content becomes the serialized pair, for example {"Find":"a","ReplaceWith":"b"};
                // deleting, saving and loading depend on this format.
                c.Content = JsonConvert.SerializeObject(frs); ;
                c.IsDeletable = true;
                c.FontWeight = FontWeights.Normal;
                c.DeleteClick += Chip_DeleteClick;
                this.ctrl.Items.Add(c);
                vm.FindReplaceDict.Add(kvp.Key, kvp.Value);
                vm.validateAll();
            }
        }
        /// <summary>
        /// Shape of the JSON held in each pair chip's Content.
        /// </summary>
        public struct FindReplaceStruct
        {
            public string Find { get; set; }
            public string ReplaceWith { get; set; }
        }

        /// <summary>
        /// Blocks until the window is closed.
        /// </summary>
        public void FindAndReplace()
        {
            
            this.ShowDialog();
        }

        private void btnSaveList_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog
            {
                Title = "Save File List As...",
                DefaultExt = "json",
                OverwritePrompt = true,
                Filter = "JSON Files|*.json"
            };

            // Show save file dialog box
            if (sfd.ShowDialog() == true)
            {
                List<string> l = new List<string>();
                foreach (Chip c in this.ctrl.Items)
                {
                    // The add chip is recognised by its "+" content and left out, so the file
                    // holds only pair strings.
                    if (c.Content.ToString() == "+")
                    {
                        continue;
                    }
                    l.Add(c.Content.ToString());
                }
                string json = JsonConvert.SerializeObject(l);
                File.WriteAllText(sfd.FileName, json);
            }
        }

        private void btnLoadList_Click(object sender, RoutedEventArgs e)
        {
            PDFFindReplaceViewModel context = (PDFFindReplaceViewModel)DataContext;
            OpenFileDialog ofd = new OpenFileDialog
            {
                Title = "Select File List",
                DefaultExt = "json",
                Filter = "JSON Files|*.json"
            };

            // Show open file dialog box
            if (ofd.ShowDialog() == true)
            {
                List<string> l = JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(ofd.FileName));

                // The add chip is itself an item, so this prompt appears even when no pairs exist
                // yet.
                if (this.ctrl.Items.Count > 0)
                {
                    var r = System.Windows.MessageBox.Show("Would you like to append this list to your current list of files?", "BrideZo", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (r == MessageBoxResult.No)
                    {
                        // "No" means replace: chips and dictionary are cleared together, and the
                        // add chip is restored; "Yes" falls through and appends.
                        this.ctrl.Items.Clear();
                        context.FindReplaceDict.Clear();
                        CreateAddChip();
                    }
                    else if (r == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                    else { } //Nothing for yes
                }

                // A file whose JSON is null yields a null list, and nothing is added; an entry
                // whose Find is already present is skipped, keeping the existing chip and value.
                l?.ForEach(item =>
                {
                    FindReplaceStruct frs = JsonConvert.DeserializeObject<FindReplaceStruct>(item);
                    if (context.FindReplaceDict.ContainsKey(frs.Find) == false)
                    {
                        Chip c = new Chip()
                        {
                            Content = item,
                            IsDeletable = true,
                            Margin = new Thickness(5),
                            Height = 32
                        };
                        c.DeleteClick += Chip_DeleteClick;
                        this.ctrl.Items.Add(c);
                        context.FindReplaceDict.Add(frs.Find, frs.ReplaceWith);
                    }
                });
                // Revalidates once, after the whole batch has been added.
                context.validateAll();
            }
        }
    }
}
