/*
 * Shows short toast messages published on the messenger. Each ToastMessageEvent sets the text on
 * the main thread, vibrates the device for 200 ms and shows the toast for two seconds.
 */
using System.Threading.Tasks;
using AquaMaster.Core.Events.NFC;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services;
using MvvmCross.Plugins.Messenger;
using Xamarin.Forms;
using MvvmCross.Platform;

namespace AquaMaster.App.Logic.Parts
{
    public class ToastPartViewModel : AmViewModel
    {
        private readonly IMvxMessenger _messenger;
        private MvxSubscriptionToken _toastMessageToken;
        private double _toastOpacity;
        private string _toastText;
        private bool _toastVisible;

        public ToastPartViewModel(IMvxMessenger messenger)
        {
            _messenger = messenger;

            ToastOpacity = 1;
            ToastVisible = false;
            // The token is kept in a field because the messenger holds the handler weakly by
            // default.
            _toastMessageToken = _messenger.Subscribe<ToastMessageEvent>(evt =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ToastText = evt.ToastText;
                    DisplayToast();
                });
            });
        }

        public bool ToastVisible
        {
            get { return _toastVisible; }
            set { SetProperty(ref _toastVisible, value); }
        }

        public double ToastOpacity
        {
            get { return _toastOpacity; }
            set { SetProperty(ref _toastOpacity, value); }
        }

        public string ToastText
        {
            get { return _toastText; }
            set { SetProperty(ref _toastText, value); }
        }

        /// <summary>
        /// Each call starts its own timer and none is cancelled, so the first timer to end hides
        /// whatever toast is showing; a second toast at 1.5 s stays visible only 0.5 s.
        /// </summary>
        private async void DisplayToast()
        {
            Mvx.Resolve<IVibrator>().Vibrate(200);
            ToastVisible = true;
            await Task.Delay(2000);
            ToastVisible = false;
        }
    }
}
