using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BrideZo;
using EntryDialog = BrideZo.WatchFolderSettingsView;
using WatchFolderViewModel = BrideZo.WatchFoldersListViewModel;

namespace BrideZo.WatchFolders
{
	public sealed partial class WatchFoldersListView : Window
	{
		public WatchFoldersListView()
		{
			InitializeComponent();
			DataContext = new WatchFolderViewModel();
		}

		private async void AddButton_Click(object sender, RoutedEventArgs e)
		{
			EntryDialog entryDialog = new EntryDialog();
			WatchFolderViewModel viewModel = (WatchFolderViewModel)DataContext;
			// On licence type 99 only one job may exist; adding a second shows a message instead
			// of the dialog.
			if (viewModel.WatchFolderSettingsList.Count >= 1 && (int)App.gApplicationEdition == 99)
			{
				AppUtilities.ConfirmAndOpen(StringTable.GetString(276912174), StringTable.GetString(276896140));
				return;
			}
			if (entryDialog.Add())
			{
				await viewModel.loadSettings();
			}
		}

		private async void EditMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Row is the first selected cell of the grid that opened the menu.
			DataGrid grid = (DataGrid)((ContextMenu)((MenuItem)sender).Parent).PlacementTarget;
			if (grid.SelectedCells.Count == 0)
			{
				return;
			}
			FolderWatchJob job = (FolderWatchJob)grid.SelectedCells[0].Item;
			if (new EntryDialog().Edit(job))
			{
				await ((WatchFolderViewModel)DataContext).loadSettings();
			}
		}

		private async void DeleteMenuItem_Click(object sender, RoutedEventArgs e)
		{
			DataGrid grid = (DataGrid)((ContextMenu)((MenuItem)sender).Parent).PlacementTarget;
			if (grid.SelectedCells.Count == 0)
			{
				return;
			}
			FolderWatchJob job = (FolderWatchJob)grid.SelectedCells[0].Item;
			if (await new WatchFolderSettingsController().DeleteSetting(job.Id))
			{
				await ((WatchFolderViewModel)DataContext).loadSettings();
			}
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Restarts on every close, changed or not, so the watcher picks up edits made here.
			WatchFolderRunnerController watchFolderRunnerController = new WatchFolderRunnerController();
			watchFolderRunnerController.RestartWatcher();
		}
	}
}
