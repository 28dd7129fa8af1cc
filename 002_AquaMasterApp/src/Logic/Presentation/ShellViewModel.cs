/*
 * Drives the main tabbed screen. It builds three tabs for process values, configuration and
 * diagnostics, tracks the selected tab, and passes appear and disappear calls on to the tabs' view
 * models. It also keeps NFC state, packet transfer progress and the PIN overlay in step with
 * messenger events. Every selection change goes through SelectedShellItem, which both
 * NavigateCommand and the lifecycle methods use. The last used device is loaded from settings on
 * appearance, after a correct PIN entry, or on a DDF change. Disappearing stores and clears the
 * selected tab, and appearing restores it, so the tab views get matching lifecycle calls.
 */
using AquaMaster.App.Logic.Parts;
using AquaMaster.App.Visuals.Helpers;
using AquaMaster.Core;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.Events.Application;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Events.NFC;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DevicesRepository;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.DeviceInfo;
using Xamarin.Forms;

namespace AquaMaster.App.Logic.Presentation
{
    public class ShellViewModel : AmViewModel
    {
        private readonly INfcCommunicator _communicator;
        private readonly ICurrentDevice _currentDevice;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IMvxMessenger _messenger;
        private readonly IUserNotifier _userNotifier;

        /// <summary>
        /// MvvmCross messenger subscriptions stay alive only while their token is referenced, so
        /// each token is held in a field for the life of this view model.
        /// </summary>
        private MvxSubscriptionToken _ddfChangedToken;
        private MvxSubscriptionToken _editedConfigValuesPresentNotificationToken;
        private bool _nfcActive;
        private MvxSubscriptionToken _nfcConnectedToken;
        private MvxSubscriptionToken _pinPageHandler;
        /// <summary>
        /// Holds the tab that was selected when the view disappeared, so OnViewAppearing can
        /// reselect it. It is reset to null right after that.
        /// </summary>
        private ShellItemDefinition _prevShellItem;
        private double _progress;
        private string _progressPercent;
        private MvxSubscriptionToken _progressValueChangedToken;
        private ShellItemDefinition _selectedShellItem;
        private bool _showPinPage;
        private double _toastOpacity;
        private string _toastText;
        private bool _toastVisible;
        private MvxSubscriptionToken _wrongPasswordToken;

        public ShellViewModel(ToastPartViewModel tpvm, GeneralPartViewModel gpvm, FooterPartViewModel fpvm, PinViewModel pinvm, ICurrentDevice currentDevice, IDeviceRepository deviceRepository, INfcCommunicator communicator, IMvxMessenger messenger, IUserNotifier userNotifier)
        {
            _currentDevice = currentDevice;
            _deviceRepository = deviceRepository;
            _communicator = communicator;
            _messenger = messenger;
            _userNotifier = userNotifier;

            Tpvm = tpvm;
            Gpvm = gpvm;
            Fpvm = fpvm;
            Pvm = pinvm;

            // These Header strings are matched literally in the SelectedShellItem setter. A header
            // with no matching case leaves the menu and scan flags at their previous values.
            var pv = new ShellItemDefinition<ProcessValuesViewModel>
            {
                Header = "Process Values"
            };

            var conf = new ShellItemDefinition<ConfigViewModel>
            {
                Header = "Configuration"
            };

            var diag = new ShellItemDefinition<DiagViewModel>
            {
                Header = "Diagnostics"
            };

            // The order here sets the default tab, because OnViewAppearing falls back to the first
            // item on the first appearance.
            ShellItems = new ObservableCollection<ShellItemDefinition>
            {
                pv,
                conf,
                diag
            };

            // Starts at zero so ProgressPercent has text before the first progress event arrives.
            Progress = 0;
            ProgressPercent = $"{Progress:P0}";

            NavigateCommand = new MvxCommand<ShellItemDefinition>(NavigateAction);
            _nfcConnectedToken = _messenger.Subscribe<NfcConnectionStateEvent>(
                (evt) =>
                {
                    NfcActive = evt.ConnectionState;
                });

            _progressValueChangedToken = _messenger.Subscribe<ProgressBarForPacketsChangedEvent>(ProgressChanged);

            _editedConfigValuesPresentNotificationToken =
                _messenger.Subscribe<EditedConfigValuesPresentNotificationEvent>(ShowInfoEditedConfig);

            // Any DDF change reloads the stored last device from the repository and assigns it as
            // the current device again.
            _ddfChangedToken = _messenger.Subscribe<DdfChangedEvent>(
                (e) =>
                {
                    LoadLastDevice();
                });

            _wrongPasswordToken = _messenger.Subscribe<WrongPasswordEvent>(WrongPasswordHandler);
            // A correct PIN hides the overlay and loads the last device. OnViewAppearing skips
            // that load while the PIN page is showing.
            _pinPageHandler = _messenger.Subscribe<PinEnteredCorrectlyEvent>((e) => { ShowPinPage = false; LoadLastDevice(); });

            // With PinRequired set, the PIN overlay is on from construction, before any view
            // appears.
            if (Settings.PinRequired)
            {
                ShowPinPage = true;
            }
        }

        public bool NfcActive
        {
            get => _nfcActive;

            set => SetProperty(ref _nfcActive, value);
        }

        public double Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        public string ProgressPercent
        {
            get => _progressPercent;
            set => SetProperty(ref _progressPercent, value);
        }

        /// <summary>
        /// Android 6 and later get full opacity. Older Android versions and every other platform
        /// get 0.75.
        /// </summary>
        public float Opacity
        {
            get
            {
                if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android)
                {
                    if (CrossDeviceInfo.Current.VersionNumber.Major >= 6)
                    {
                        return 1f;
                    }

                    else
                    {
                        return 0.75f;
                    }
                }
                else
                {
                    return 0.75f;
                }
            }
        }

        public ToastPartViewModel Tpvm { get; set; }
        public GeneralPartViewModel Gpvm { get; }
        public FooterPartViewModel Fpvm { get; }
        public PinViewModel Pvm { get; set; }

        public bool ShowPinPage
        {
            get => _showPinPage;
            set => SetProperty(ref _showPinPage, value);
        }

        public ObservableCollection<ShellItemDefinition> ShellItems { get; }

        /// <summary>
        /// The tab bar shows when there is more than one tab to switch to.
        /// </summary>
        public bool ShowTopMenu => ShellItems.Count > 1;

        public ShellItemDefinition SelectedShellItem
        {
            get => _selectedShellItem;
            // Order matters here. The old tab is deselected and its view model is told it is
            // disappearing before the new tab's flags are set and its view model is told it is
            // appearing. SetProperty runs last, so bindings see the new tab only after its view
            // model has been notified. Assigning the same item again returns early, so lifecycle
            // calls are not repeated.
            set
            {
                if (_selectedShellItem == value)
                {
                    return;
                }

                if (_selectedShellItem != null)
                {
                    _selectedShellItem.IsSelected = false;
                }

                if (_selectedShellItem?.View is AmView amv && amv.BindingContext is AmViewModel amvm)
                {
                    amvm.OnViewDisappearing();
                }

                // Only items whose View is an AmView get the header flags and the appearing calls.
                // A null value, as assigned in OnViewDisappearing, skips this block.
                if (value?.View is AmView amView)
                {
                    switch (value.Header)
                    {
                        case "Process Values":
                            Gpvm.ShowMenuControlVisible = true;
                            Gpvm.ScanControlVisible = false;
                            break;
                        case "Configuration":
                            Gpvm.ShowMenuControlVisible = true;
                            // On Configuration the scan control shows only when a current device
                            // exists and has at least one edited config value.
                            Gpvm.ScanControlVisible = _currentDevice != null && _currentDevice.AmDevice != null
                                                      && _currentDevice.AmDevice.EditedConfigValues.Any();
                            break;
                        case "Diagnostics":
                            Gpvm.ShowMenuControlVisible = true;
                            Gpvm.ScanControlVisible = false;
                            break;
                    }

                    if (amView.BindingContext is AmViewModel amViewModel)
                    {
                        amViewModel.OnViewAppearing();
                    }

                    (amView.BindingContext as ISubNavigable)?.OnNavigated();
                }

                if (value != null)
                {
                    value.IsSelected = true;
                }

                SetProperty(ref _selectedShellItem, value);
                DelegateFinishBusy();
            }
        }

        public ICommand NavigateCommand { get; private set; }

        /// <summary>
        /// Shows the translated wrong-password text through the user notifier each time
        /// WrongPasswordEvent arrives.
        /// </summary>
        private void WrongPasswordHandler(WrongPasswordEvent obj)
        {
            _userNotifier.ShowMessage("Label.WrongPassword".Translate());
        }

        /// <summary>
        /// The part view models are notified first, and the PIN view model only while the PIN page
        /// shows. A null selection is restored from the tab stored by OnViewDisappearing, or the
        /// first tab on the first appearance. That assignment goes through the setter, so the tab's
        /// own OnViewAppearing runs too.
        /// </summary>
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            Gpvm.OnViewAppearing();
            Fpvm.OnViewAppearing();
            if (ShowPinPage)
            {
                Pvm?.OnViewAppearing();
            }

            if (SelectedShellItem == null)
            {
                SelectedShellItem = _prevShellItem ?? ShellItems.First();
            }

            _prevShellItem = null;

            // The last device loads here only when none is current and no PIN is pending.
            // Otherwise PinEnteredCorrectlyEvent triggers the load.
            if (_currentDevice.AmDevice == null && !ShowPinPage)
            {
                LoadLastDevice();
            }

            // When NFC communication is unavailable, this alert shows on every appearance.
            if (!_communicator.IsAvailable)
            {
                DisplayAlertDialog(new DisplaySingleChoiceAlertArgs(string.Empty,
                    "Label.NoNfc".Translate(), "Label.Ok".Translate()));
            }
        }

        /// <summary>
        /// Remembering the tab and then clearing the selection sends OnViewDisappearing to the
        /// current tab's view model through the setter.
        /// </summary>
        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            Gpvm.OnViewDisappearing();
            Fpvm.OnViewDisappearing();
            if (ShowPinPage)
            {
                Pvm?.OnViewDisappearing();
            }

            _prevShellItem = SelectedShellItem;
            SelectedShellItem = null;
        }

        /// <summary>
        /// Marshalled to the main thread because this subscription is delivered on the publisher's
        /// thread and the properties are bound. The cast forces floating-point division, and the
        /// result is capped at 1. For example, 3 of 4 packets gives 0.75, shown by P0 as 75
        /// percent, and 5 of 4 is capped at 1, shown as 100 percent.
        /// </summary>
        private void ProgressChanged(ProgressBarForPacketsChangedEvent s)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                Progress = (double) s.CurrentPacket / s.TotalPackets;
                Progress = Math.Min(Progress, 1);
                ProgressPercent = $"{Progress:P0}";
            });
        }

        /// <summary>
        /// Routes through the SelectedShellItem setter, so a tapped tab gets the same deselect and
        /// lifecycle calls as any other selection.
        /// </summary>
        private async void NavigateAction(ShellItemDefinition shellItemDefinition)
        {
            SelectedShellItem = shellItemDefinition;
        }

        /// <summary>
        /// A LastDeviceId of Guid.Empty means no device was stored. Otherwise the device read by
        /// that id is written back under its CurrentDeviceInfo.Id and then made current. Any
        /// exception from reading, writing or assigning is caught and ignored.
        /// </summary>
        private void LoadLastDevice()
        {
            try
            {
                if (Settings.LastDeviceId != Guid.Empty)
                {
                    var device = _deviceRepository.Read(Settings.LastDeviceId);
                    _deviceRepository.Upsert(device.CurrentDeviceInfo.Id, device);
                    _currentDevice.AssignCurrentDevice(device);
                }
            }
            catch (Exception)
            {
            }
        }

        private async void DelegateFinishBusy()
        {
            await Task.Yield();
        }

        /// <summary>
        /// This subscription uses Subscribe, not SubscribeOnMainThread, so the dialog is moved to
        /// the main thread here. A true result from the two-button dialog publishes
        /// DeleteEditedConfigRequestEvent, and any other result does nothing.
        /// </summary>
        private void ShowInfoEditedConfig(object args)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var decision = await DisplayAlertDialog(new DisplayMultiChoiceAlertArgs(
                    "App.Message.EditedConfigPresent".Translate(), "App.Message.EditedConfigActionRequest".Translate(),
                    "Label.Keep".Translate(), "Label.Common.Remove".Translate()));

                if (decision)
                {
                    _messenger.Publish(new DeleteEditedConfigRequestEvent(this));
                }
            });
        }
    }
}
