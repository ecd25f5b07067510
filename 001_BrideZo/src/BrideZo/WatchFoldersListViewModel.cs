/*
 * Supplies the list of saved folder-watch jobs and the add action for the jobs list screen. The
 * constructor blocks until WatchFolderSettingsController returns the stored jobs, then calls
 * StartWatcher on a WatchFolderRunnerController. The add command opens the settings dialog for a
 * new job.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BrideZo
{
    public class WatchFoldersListViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string folderImagePath
        {
            // Resolved against the application's base directory, so the image file must sit beside
            // the executable.
            get => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "watchfolder.png");
        }
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private List<WatchFolderSettingsModel> _WatchFolderSettingsList;
        public List<WatchFolderSettingsModel> WatchFolderSettingsList
        {
            get { return _WatchFolderSettingsList; }
            set
            {
                // Compared by reference: assigning a different list raises a change, while
                // changing items inside the same list does not.
                if (value == this._WatchFolderSettingsList)
                    return;

                _WatchFolderSettingsList = value;
                OnPropertyChanged("WatchFolderSettingsList");
            }
        }

        public WatchFoldersListViewModel()
        {
            WatchFolderSettingsList = new List<WatchFolderSettingsModel>();

            // Runs the async load synchronously, so the list is filled before the constructor
            // returns; a load failure is rethrown from the constructor.
            loadSettings().GetAwaiter().GetResult();

            WatchFolderRunnerController watcherController = new WatchFolderRunnerController();            
            watcherController.StartWatcher();            
        }

        public async Task loadSettings()
        {
            WatchFolderSettingsController controller = new WatchFolderSettingsController();
            WatchFolderSettingsList = await controller.GetAllSettings();
        }

        public ICommand AddButtonClicked
        {
            get
            {
                return new Prism.Commands.DelegateCommand<object>(this.ShowAddWindow, this.FuncToEvaluate);
            }
        }

        private void ShowAddWindow(object context) {
            WatchFolderSettingsView view = new WatchFolderSettingsView();
            // Add blocks until the dialog closes.
            view.Add();
        }

        private bool FuncToEvaluate(object context)
        {
            return true;
        }
    }
}
