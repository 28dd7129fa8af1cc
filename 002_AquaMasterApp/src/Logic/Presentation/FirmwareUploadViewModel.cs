/*
 * Runs a firmware upload screen. The user picks a file through the file picker, and the result
 * comes back as a FirmwareFileSelectedEvent on the messenger. Start sends the firmware on a
 * background task through NfcActions. Progress and finish events from the messenger then update
 * the bound labels and progress bar on the main thread. The IsStopped and DownloadInProgress flags
 * keep a second send from starting while one runs. Ending or cancelling resets the NFC context
 * before the page closes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using AquaMaster.App.Communication;
using AquaMaster.App.Logic.Parts;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Infrastructure;
using AquaMasterCommon;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using Xamarin.Forms;

namespace AquaMaster.App.Logic.Presentation
{
    public class FirmwareUploadViewModel : AmViewModel
    {
        private readonly IMvxMessenger _messenger;
        private readonly IFilePicker _filePicker;
        private string _btnCloseLabel;
        private string _buttonLabel;
        private bool _downloadInProgress;

        private MvxSubscriptionToken _firmwareFileSelectedToken;
        private MvxSubscriptionToken _firmwareUploadFinishedToken;
        private MvxSubscriptionToken _firmwareUploadProgressChangedToken;
        private bool _isStopped;
        private double _progress;
        private string _progressPercent;
        private string _statusMessage;

        public bool IsUnloaded { get; set; } = true;

        public FirmwareUploadViewModel(HeaderPartViewModel hpvm, ToastPartViewModel tpvm, IMvxMessenger messenger,
            IFilePicker filePicker)
        {
            _messenger = messenger;
            _filePicker = filePicker;
            Hpvm = hpvm;
            Tpvm = tpvm;
            Hpvm.Title = "Label.FirmwareDownload".Translate();
            Hpvm.TitleImage = "ic_settings2.png";

            // The tokens are kept in fields because MvvmCross messenger subscriptions are weak by
            // default and stay alive only while their token is referenced. These two subscriptions
            // last for the view model's lifetime.
            _firmwareUploadProgressChangedToken =
                _messenger.Subscribe<FirmwareUploadProgressChangedEvent>(ProgressChanged);
            _firmwareUploadFinishedToken = _messenger.Subscribe<FirmwareUploadFinishedEvent>(UploadFinished);

            StartDownloadCommand = new Command(StartDownloadAction);
            EndDownloadCommand = new Command(EndDownloadAction);

            ButtonLabel = "Label.Common.Start".Translate();
            BtnCloseLabel = "Label.Common.Cancel".Translate();

            Progress = 0;
            // P0 formats the fraction as a whole percentage in the current culture, so 0 shows as
            // zero percent and 0.5 shows as fifty percent.
            ProgressPercent = $"{Progress:P0}";
            StatusMessage = "App.FirmwareDownload.PressStartMessage".Translate();
            IsStopped = true;
        }

        public HeaderPartViewModel Hpvm { get; set; }
        public ToastPartViewModel Tpvm { get; set; }

        public ICommand StartDownloadCommand { get; set; }
        public ICommand EndDownloadCommand { get; set; }

        /// <summary>
        /// Each read of this property builds a new command. Running it subscribes to the
        /// file-selected event first and then opens the picker, so the result of this pick has a
        /// listener.
        /// </summary>
        public IMvxCommand SelectFirmwareFileCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    _firmwareFileSelectedToken = _messenger.SubscribeOnMainThread<FirmwareFileSelectedEvent>(e =>
                    {
                        FirmwareFileSelectedAction(e.Success);
                    });

                    _filePicker.Pick(FilePickerType.PerkyUpdate);
                });
            }
        }

        public bool IsLoaded { get; set; }

        public double Progress
        {
            get { return _progress; }
            set { SetProperty(ref _progress, value, () => Progress); }
        }

        public string ButtonLabel
        {
            get { return _buttonLabel; }
            set { SetProperty(ref _buttonLabel, value, () => ButtonLabel); }
        }

        public bool IsStopped
        {
            get { return _isStopped; }
            set { SetProperty(ref _isStopped, value, () => IsStopped); }
        }

        public bool DownloadInProgress
        {
            get { return _downloadInProgress; }
            set { SetProperty(ref _downloadInProgress, value, () => DownloadInProgress); }
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set { SetProperty(ref _statusMessage, value, () => StatusMessage); }
        }

        public string ProgressPercent
        {
            get { return _progressPercent; }
            set { SetProperty(ref _progressPercent, value, () => ProgressPercent); }
        }

        public string BtnCloseLabel
        {
            get { return _btnCloseLabel; }
            set { SetProperty(ref _btnCloseLabel, value, () => BtnCloseLabel); }
        }

        /// <summary>
        /// The flag says whether the picked file was accepted. IsLoaded and IsUnloaded are plain
        /// auto-properties, so the change notifications are raised by hand for bindings to see
        /// them. The subscription is removed in both branches, so one pick is handled only once.
        /// </summary>
        private async void FirmwareFileSelectedAction(bool fineFirmwareFileExtension)
        {
            if (fineFirmwareFileExtension)
            {
                IsLoaded = true;
                IsUnloaded = false;
                RaisePropertyChanged(() => IsLoaded);
                RaisePropertyChanged(() => IsUnloaded);
            }
            else
            {
                await DisplayAlertDialog(new DisplaySingleChoiceAlertArgs("Title.WrongFile".Translate(),
                    "Message.WrongFile".Translate(), "Label.Ok".Translate()));
            }

            _messenger.Unsubscribe<FirmwareFileSelectedEvent>(_firmwareFileSelectedToken);
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
        }

        /// <summary>
        /// Drops a file-selected subscription that is still pending from an earlier pick, so a late
        /// result is not handled by this view model.
        /// </summary>
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            if (_firmwareFileSelectedToken != null)
            {
                _messenger.Unsubscribe<FirmwareFileSelectedEvent>(_firmwareFileSelectedToken);
            }
        }


        //*************** COMMANDS ******************//           
        private async void EndDownloadAction()
        {
            // The NFC reset runs off the UI thread and is awaited, so the page closes only after
            // the reset has finished.
            await Task.Run(() => NfcActions.ResetContext(true));
            Close(this);
        }

        /// <summary>
        /// The event may arrive on a worker thread, so the bound properties are changed on the main
        /// thread. Both success and failure return the screen to its idle state so Start works
        /// again, and the second button then reads Close instead of Cancel.
        /// </summary>
        private void UploadFinished(FirmwareUploadFinishedEvent s)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ButtonLabel = "Label.Common.Start".Translate();
                StatusMessage = s.Success
                    ? "App.FirmwareDownload.FinishedMessage".Translate()
                    : "App.FirmwareDownload.FailedMessage".Translate();
                IsStopped = true;
                DownloadInProgress = false;
                BtnCloseLabel = "Label.Common.Close".Translate();
            });
        }

        /// <summary>
        /// Repeated taps while a send is running return here, so only one SendFirmware task runs at
        /// a time.
        /// </summary>
        private void StartDownloadAction()
        {
            if (!IsStopped)
            {
                return;
            }
            StatusMessage = "App.FirmwareDownload.HoverPhoneMessage".Translate();
            // This call is not awaited. Completion and progress come back only through
            // FirmwareUploadFinishedEvent and FirmwareUploadProgressChangedEvent.
            Task.Run(() => NfcActions.SendFirmware());
            IsStopped = false;
            DownloadInProgress = true;
            BtnCloseLabel = "Label.Common.Cancel".Translate();
        }

        private void ProgressChanged(FirmwareUploadProgressChangedEvent s)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The cast makes this a floating-point division. For example, packet 30 of 120
                // gives 0.25 and shows as 25 percent, where integer division would give 0. A total
                // of zero gives NaN or infinity, not an exception.
                Progress = s.CurrentPacket/(double) s.TotalPackets;
                ProgressPercent = $"{Progress:P0}";

                StatusMessage = string.Format("App.FirmwareDownload.FramesProgressMessage".Translate(),
                    s.CurrentPacket, s.TotalPackets);
            });
        }
    }
}
