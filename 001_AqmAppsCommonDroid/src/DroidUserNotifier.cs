/*
 * Shows informational messages in an Android alert dialog titled Info. When an
 * InitialDataReceivedEvent arrives on the MvvmCross messenger, it cancels the most recent dialog.
 * Only the last dialog created is kept in the field, so earlier ones stay open until the user
 * closes them.
 */
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Services;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace AqmAppsCommon.Droid
{
    using Android.Graphics;
    using Android.Views;
    using Android.Util;
    using Android.App;
    using Xamarin.Forms;

    public class DroidUserNotifier : IUserNotifier
    {
        private AlertDialog _dialog;
        private IMvxMessenger _messenger;
        /// <summary>
        /// The token is kept in a field because MvvmCross subscriptions are weak by default and end
        /// once their token is collected.
        /// </summary>
        private MvxSubscriptionToken _initialDataReceivedToken;

        public DroidUserNotifier()
        {
            _messenger = Mvx.Resolve<IMvxMessenger>();
            _initialDataReceivedToken = _messenger.Subscribe<InitialDataReceivedEvent>(InitialDataReceivedAction);
        }

        public void ShowMessage(string msg)
        {
            // Creating and showing the dialog is posted to the main thread because Android UI must
            // be built there, while callers may be on any thread.
            Device.BeginInvokeOnMainThread( () =>
            {
                _dialog = new AlertDialog.Builder(global::Xamarin.Forms.Forms.Context)
                    .SetMessage(msg)
                    .SetTitle("Info")
                    .Create();

                _dialog.SetCanceledOnTouchOutside(true);
                _dialog.Show();  
            });
        }

        private void InitialDataReceivedAction(InitialDataReceivedEvent obj)
        {
            CancelLast();
        }

        private void CancelLast()
        {
            _dialog?.Cancel();
        }
    }
}
