using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using MaterialDesignThemes.Wpf;

namespace App.Windows
{
	public sealed partial class AttachmentsWindow : Window
	{
		public AttachmentsWindow()
		{
			this.InitializeComponent();
			// Every handler below casts DataContext to EmailViewModel, so it must stay that type.
			base.DataContext = new EmailViewModel();
		}

		public List<string> GetAttachments()
		{
			return ((EmailViewModel)base.DataContext).attachments;
		}

		public void SetAttachments(List<string> list)
		{
			((EmailViewModel)base.DataContext).attachments = list;
			foreach (string path in this.GetAttachments())
			{
				// Preset attachments get chips that cannot be deleted.
				Chip chip = new Chip
				{
					Content = System.IO.Path.GetFileName(path),
					IsDeletable = false,
					Tag = path,
					FontWeight = FontWeights.Normal
				};
				chip.DeleteClick += new RoutedEventHandler(this.OnChipDeleteClick);
				this.AttachmentChips.Items.Add(chip);
			}
		}

		private void OnChipDeleteClick(object sender, RoutedEventArgs e)
		{
			// Only the first matching path is removed from the model list.
			this.AttachmentChips.Items.Remove((MaterialDesignThemes.Wpf.Chip)sender);
			((EmailViewModel)base.DataContext).attachments.Remove(((MaterialDesignThemes.Wpf.Chip)sender).Tag.ToString());
		}

		private void OnAddAttachmentClick(object sender, RoutedEventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title = StringResources.biy(276919863);
			openFileDialog.Multiselect = true;
			if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
			{
				foreach (string fileName in openFileDialog.FileNames)
				{
					bool flag = false;
					// Duplicates are found by exact, case-sensitive comparison of full paths held
					// in chip Tags, so the same file picked with different casing is added twice.
					foreach (object obj in this.AttachmentChips.Items)
					{
						if (((MaterialDesignThemes.Wpf.Chip)obj).Tag.ToString() == fileName)
						{
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						MaterialDesignThemes.Wpf.Chip chip = new MaterialDesignThemes.Wpf.Chip();
						chip.Content = System.IO.Path.GetFileName(fileName);
						chip.IsDeletable = true;
						chip.Tag = fileName;
						chip.FontWeight = FontWeights.Normal;
						chip.DeleteClick += new RoutedEventHandler(this.OnChipDeleteClick);
						// Chip and model list are updated together so both hold the same paths.
						this.AttachmentChips.Items.Add(chip);
						((EmailViewModel)base.DataContext).attachments.Add(fileName);
					}
				}
			}
		}

		private void OnCloseClick(object sender, RoutedEventArgs e)
		{
			base.Close();
		}
	}
}
