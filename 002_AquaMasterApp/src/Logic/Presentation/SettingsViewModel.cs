using System.Collections.Generic;
using System.Windows.Input;
using AquaMaster.App.Logic.Parts;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services;
using AquaMaster.Core.Services.Language;
using MvvmCross.Plugins.Messenger;
using Xamarin.Forms;

namespace AquaMaster.App.Logic.Presentation
{
    /// <summary>
    /// The settings screen: PIN lock on or off, the PIN and master password editors, factory-reset
    /// operations, the language and the supported devices.
    /// </summary>
    public class SettingsViewModel : AmViewModel
    {
        private readonly ILanguageService _languageService;
        private readonly IMvxMessenger _messenger;
        // Kept in a field: the messenger holds subscriptions weakly.
        private readonly MvxSubscriptionToken _pinSetToken;
        private bool _pinOn;

        public SettingsViewModel(HeaderPartViewModel hpvm, IMvxMessenger messenger, ILanguageService languageService)
        {
            _messenger = messenger;
            _languageService = languageService;

            Hpvm = hpvm;
            Hpvm.Title = "Label.Common.Settings".Translate();
            Hpvm.TitleImage = "ic_settings2.png";

            _pinOn = Settings.PinRequired;
            AllLanguages = _languageService.AvailableLanguages;

            NavigateToEditPinCommand = new Command(() => ShowViewModel<EditPinViewModel>());
            NavigateToEditMasterPasswordCommand = new Command(() => ShowViewModel<EditMasterPassViewModel>());
            NavigateToSupportedDevicesCommand = new Command(() => ShowViewModel<SupportedDevicesViewModel>());

            // The PIN editor reports its outcome: with the lock on, a PIN keeps it on and an empty
            // one (no PIN set) turns it off.
            _pinSetToken = _messenger.Subscribe<PinSetEvent>(e =>
            {
                if (PinOn)
                {
                    PinOn = !string.IsNullOrEmpty(e.Pin);
                }
            });
        }

        public HeaderPartViewModel Hpvm { get; set; }

        public bool PinOn
        {
            get { return _pinOn; }
            set
            {
                if (!SetProperty(ref _pinOn, value))
                {
                    return;
                }

                Settings.PinRequired = value;
                // Turning the lock on without a stored PIN asks for one at once.
                if (value && string.IsNullOrEmpty(Settings.PinCode))
                {
                    ShowViewModel<EditPinViewModel>();
                }
            }
        }

        public bool FactoryResetOperations
        {
            get { return Settings.UseFactoryResetOperations; }
            set
            {
                Settings.UseFactoryResetOperations = value;
                RaisePropertyChanged(() => FactoryResetOperations);
            }
        }

        public IList<string> AllLanguages { get; }

        public string SelectedLanguage
        {
            get { return _languageService.CurrentLanguage; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                _languageService.CurrentLanguage = value;
                RaisePropertyChanged(() => SelectedLanguage);
            }
        }

        public ICommand NavigateToEditPinCommand { get; set; }
        public ICommand NavigateToEditMasterPasswordCommand { get; set; }
        public ICommand NavigateToSupportedDevicesCommand { get; set; }
    }
}
