/*
 * Edits the four-character PIN. Saving stores a hex string of the hashed PIN in Settings.PinCode,
 * publishes PinSetEvent and closes the view. Back navigation and leaving without a PIN also
 * publish a PinSetEvent.
 */
using System.Windows.Input;
using AquaMaster.Core.Encryption;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Xamarin.Forms;

namespace AquaMaster.App.Logic.Presentation
{
    using AquaMaster.App.Logic.Parts;

    public class EditPinViewModel : AmViewModel
    {
        private readonly IMvxMessenger _messenger;
        private string _pinCode;

        public EditPinViewModel( HeaderPartViewModel hpvm, IMvxMessenger messenger)
        {
            _messenger = messenger;
            this.Hpvm = hpvm;

            Hpvm.Title = "Label.PinCodeSetting".Translate();
            Hpvm.TitleImage = "ic_settings2.png";

            SaveCommand = new Command(SaveAction);
            NavigateBackCommand = new Command(NavigateBackAction);
        }

        public HeaderPartViewModel Hpvm { get; set; }

        public string PinCode
        {
            get { return _pinCode; }
            set { SetProperty(ref _pinCode, value); }
        }

        public ICommand SaveCommand { get; set; }
        public ICommand NavigateBackCommand { get; set; }

        private void SaveAction()
        {
            // Empty input is ignored silently; any length other than 4, such as "123" or "12345",
            // shows the PinLength message instead.
            if (string.IsNullOrEmpty(PinCode))
            {
                return;
            }
            if (PinCode.Length != 4)
            {
                Mvx.Resolve<IUserNotifier>().ShowMessage("Label.PinLength".Translate());
                return;
            }

            // BitConverter.ToString gives dash-separated hex pairs such as "0A-1B-2C", so
            // Settings.PinCode holds that text while the event carries the plain PIN.
            Settings.PinCode = System.BitConverter.ToString(DoapEncryptor.GetHashFromUserInputPassword(PinCode));
            _messenger.Publish(new PinSetEvent(this,PinCode));
            Close();
        }

        public void NavigateBackAction()
        {
            // This reports the stored setting, meaning the hex hash text or whatever is stored,
            // not any unsaved input.
            _messenger.Publish(new PinSetEvent(this, Settings.PinCode));
            Close();
        }

        public override void OnViewDisappearing()
        {

            // Leaving without a valid four-character PIN and with no stored PIN publishes an
            // empty PIN; a back navigation with a stored PIN has reported that PIN already.
            if ((string.IsNullOrEmpty(PinCode) || PinCode.Length != 4) && string.IsNullOrEmpty(Settings.PinCode))
            {
                _messenger.Publish(new PinSetEvent(this, string.Empty));
            }
        }
    }
}
