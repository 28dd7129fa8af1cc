/*
 * Edits the master password. The entry is bound to MasterPassword, a toggle shows or hides the
 * typed text, and saving stores a hash of the input in Settings.MasterPassword and closes the
 * view.
 */
using AquaMaster.Core.Encryption;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services;
using Xamarin.Forms;

namespace AquaMaster.App.Logic.Presentation
{
    using AquaMaster.App.Logic.Parts;
    using System.Windows.Input;

    public class EditMasterPassViewModel : AmViewModel
    {
        private string _masterPassword;
        private bool _showPassword;

        public EditMasterPassViewModel(HeaderPartViewModel hpvm)
        {
            Hpvm = hpvm;

            Hpvm.Title = "App.Message.EditMasterPassword".Translate();
            Hpvm.TitleImage = "ic_settings2.png";
            
            SaveCommand = new Command(SaveAction);
            _showPassword = false;
            NavigateBackCommand = new Command(NavigateBackAction);
        }

        public HeaderPartViewModel Hpvm { get; set; }

        public string MasterPassword
        {
            get { return _masterPassword; }
            set
            {
                // ToggleButtonVisibility is derived from the text, so it is raised on every
                // change. Clearing the text also forces ShowPassword off, which in turn raises the
                // icon change.
                SetProperty(ref _masterPassword, value);
                RaisePropertyChanged(() => ToggleButtonVisibility);
                if (string.IsNullOrEmpty(_masterPassword))
                {
                    ShowPassword = false;
                }
            }
        }

        public bool ShowPassword
        {
            get { return _showPassword; }
            set
            {
                SetProperty(ref _showPassword, value);
                RaisePropertyChanged(() => VisibilityPasswordIcon);
            }
        }
        
        public string VisibilityPasswordIcon
        {
            // The icon shows the action the toggle will take: the hide icon while the text is
            // visible, the show icon while it is masked.
            get { return ShowPassword ? "icon_hidePassword.png" : "icon_showPassword.png"; }
        }

        public bool ToggleButtonVisibility
        {
            get { return !string.IsNullOrEmpty(_masterPassword); }
        }

        public ICommand SaveCommand { get; set; }
        public ICommand NavigateBackCommand { get; set; }

        public ICommand TogglePasswordVisibilityCommand
        {
            // Each read of this property builds a new Command over the same toggle.
            get { return new Command(() => { ShowPassword = !ShowPassword; }); }
        }

        private void SaveAction()
        {
            // An entry that was never edited is hashed as an empty string, so saving with no input
            // still overwrites the stored master password.
            if (MasterPassword == null)
            {
                MasterPassword = "";
            }
            Settings.MasterPassword = DoapEncryptor.GetHashFromUserInputPassword(MasterPassword);
            NavigateBackAction();
        }

        public void NavigateBackAction()
        {
            this.Close(this);
        }
    }
}
