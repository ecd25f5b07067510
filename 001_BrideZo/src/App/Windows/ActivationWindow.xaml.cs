/*
 * Shows a modal activation dialog bound to a license view model. On success, it shows a message
 * prompt and returns true; otherwise it opens a settings dialog and returns false.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Windows {
    public sealed partial class ActivationWindow : Window {
        public ActivationWindow() {
            InitializeComponent();
            DataContext = new LicenseViewModel2();
        }

        public bool TryActivate() {
            // ShowDialog blocks until the window closes, so the activation result is read only
            // after the user finishes.
            ShowDialog();
            if (((LicenseViewModel2)DataContext).ActivatedSuccessfully) {
                InputPromptWindow inputPromptWindow = new InputPromptWindow();
                inputPromptWindow.SetInputText(StringResources.biy(276898852));
                inputPromptWindow.ShowMessage();
                return true;
            }

            SettingDialogWindow settingDialogWindow = new SettingDialogWindow();
            settingDialogWindow.ShowAsDialog();
            return false;
        }
    }
}
