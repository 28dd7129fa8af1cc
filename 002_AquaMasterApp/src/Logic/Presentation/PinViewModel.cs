/*
 * Gates access behind a PIN. Each change to PinEntryOutput triggers a check once at least four
 * characters are entered. The input is hashed and compared with the stored Settings.PinCode. A
 * match disables entry and publishes PinEnteredCorrectlyEvent. A mismatch clears the input and
 * shows an invalid-PIN title. Entry is enabled only while the view is visible.
 */
using System;
using AquaMaster.App.Logic.Parts;
using AquaMaster.Core.Encryption;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Logic.Presentation
{
    public class PinViewModel : AmViewModel
    {
        /// <summary>
        /// Both messages are translated once, when the view model is built.
        /// </summary>
        private readonly string _messageEnterValue = "App.Message.EnterPin".Translate();
        private readonly string _messageInvalidValue = "App.Info.InvalidPin".Translate();
        private readonly IMvxMessenger _messenger;

        private bool _pinEntryEnabled;
        private string _pinCode;
        private string _pinEntryOutput;

        public PinViewModel(HeaderPartViewModel hpvm, IMvxMessenger messenger)
        {
            _messenger = messenger;
            Hpvm = hpvm;
            Hpvm.Title = _messageEnterValue;
            Hpvm.TitleImage = "ic_settings2.png";
        }

        public HeaderPartViewModel Hpvm { get; set; }
        public ToastPartViewModel Tpvm { get; set; }
        public FooterPartViewModel Fpvm { get; }

        public string PinCode
        {
            get { return _pinCode; }
            set { SetProperty(ref _pinCode, value, () => PinCode); }
        }

        public string PinEntryOutput
        {
            get { return _pinEntryOutput; }
            set
            {
                SetProperty(ref _pinEntryOutput, value, () => PinEntryOutput);
                CheckPinCode();
            }
        }

        public bool PinEntryEnabled
        {
            get { return _pinEntryEnabled; }

            set { SetProperty(ref _pinEntryEnabled, value, () => PinEntryEnabled); }
        }

        /// <summary>
        /// Length &gt; 3 means "123" is not checked and "1234" is. Clearing the input after a
        /// mismatch sets PinEntryOutput again and re-enters this method. That call does nothing
        /// because the length is then 0.
        /// </summary>
        private void CheckPinCode()
        {
            if (PinEntryOutput != null && PinEntryOutput.Length > 3)
            {
                // BitConverter.ToString writes the hash as uppercase hex pairs joined by hyphens,
                // for example bytes 0x0A and 0xFF become "0A-FF". Settings.PinCode must hold the
                // same form to match.
                if (BitConverter.ToString(DoapEncryptor.GetHashFromUserInputPassword(PinEntryOutput)) == Settings.PinCode)
                {
                    PinEntryEnabled = false;
                    _messenger.Publish(new PinEnteredCorrectlyEvent(this));
                }
                else
                {
                    PinEntryOutput = string.Empty;
                    Hpvm.Title = _messageInvalidValue;
                }
            }
        }

        public override void OnViewAppearing()
        {            
            // Entry is enabled before the base handler runs, and it is disabled again on
            // disappearing, so input is taken only while this view is shown.
            PinEntryEnabled = true;
            base.OnViewAppearing();
        }

        public override void OnViewDisappearing()
        {
            PinEntryEnabled = false;
            base.OnViewDisappearing();
        }
    }
}
