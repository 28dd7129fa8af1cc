/*
 * Backs the general navigation bar. It shows the current device's id and name, and shows the scan
 * control while the device has edited config values. The share control appears when a PV page
 * exists, and button taps become messenger events. Device, config, template and send events each
 * re-evaluate the scan control. Errors from a config send wait in _errors until the next device
 * arrival, when they are matched to the config page's setting titles and shown once in an alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AquaMaster.Core.AmDevice.Definition;
using AquaMaster.Core.Events.Application;
using AquaMaster.Core.Events.Logic;
using System.Text;
using AquaMaster.Core.Events.NFC;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services.CurrentDevice;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using Xamarin.Forms;


namespace AquaMaster.App.Logic.Parts
{
    public class GeneralPartViewModel : AmViewModel
    {
        private readonly ICurrentDevice _currentDevice;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// MvvmCross Subscribe holds handlers weakly by default, so these token fields keep the
        /// subscriptions alive while the view model lives.
        /// </summary>
        private MvxSubscriptionToken _configSentToken;
        private MvxSubscriptionToken _configValueChangedToken;
        private MvxSubscriptionToken _currentDeviceChangedToken;
        private MvxSubscriptionToken _deleteEditedConfigRequestToken;
        private MvxSubscriptionToken _deviceArrivedToken;

        private string _deviceId;
        private string _deviceName;
        private bool _scanControlVisible;
        private bool _showMenuControlVisible;
        private MvxSubscriptionToken _templateLoadedToken;

        public GeneralPartViewModel(IMvxMessenger messenger, ICurrentDevice currentDevice)
        {
            _messenger = messenger;
            _currentDevice = currentDevice;

            // Starts with the menu shown and the scan control hidden until a device with edits is
            // known.
            ShowMenuControlVisible = true;
            ScanControlVisible = false;

            ActionCommand = new MvxCommand<string>(ExecuteAction);

            _currentDeviceChangedToken =
                _messenger.Subscribe<CurrentDeviceChangedEvent>(evt => { RefreshCurrentDevice(); });

            _configValueChangedToken = _messenger.Subscribe<ConfigValueChangedEvent>(ConfigValueChanged);
            _deleteEditedConfigRequestToken =
                _messenger.Subscribe<DeleteEditedConfigRequestEvent>(DeleteEditedConfigRequest);
            _templateLoadedToken = _messenger.Subscribe<TemplateLoadedEvent>(TemplateLoaded);
            _configSentToken = _messenger.Subscribe<ConfigSentEvent>(ConfigSentEventAction);
            _deviceArrivedToken = _messenger.Subscribe<DeviceArrivedEvent>(ShowErrorMessage);

        }

        private void TemplateLoaded(TemplateLoadedEvent obj)
        {
            RefreshScanControl();
        }

        void RefreshScanControl()
        {
            // True only when a device is loaded and has at least one edited config value.
            ScanControlVisible = _currentDevice?.AmDevice != null && _currentDevice.AmDevice.EditedConfigValues.Any();
        }

        public string DeviceId
        {
            get { return _deviceId; }
            set { SetProperty(ref _deviceId, value); }
        }

        public string DeviceName
        {
            get { return _deviceName; }
            set { SetProperty(ref _deviceName, value); }
        }

        public bool ShowMenuControlVisible
        {
            get { return _showMenuControlVisible; }
            set { SetProperty(ref _showMenuControlVisible, value); }
        }

        public bool ScanControlVisible
        {
            get { return _scanControlVisible; }
            set { SetProperty(ref _scanControlVisible, value); }
        }

        public bool ShareControlVisible
        {
            // Computed with no backing field and no setter, so RefreshCurrentDevice raises its
            // change notification itself.
            get { return _currentDevice?.PVPage != null; }
        }

        public ICommand ActionCommand { get; }

        public override void OnViewAppearing()
        {
            RefreshCurrentDevice();
        }

        private void DeleteEditedConfigRequest(DeleteEditedConfigRequestEvent obj)
        {
            RefreshScanControl();
        }

        private void ConfigValueChanged(ConfigValueChangedEvent obj)
        {
            RefreshScanControl();
        }
        

        /// <summary>
        /// Errors from the most recent send; a send with no errors leaves none.
        /// </summary>
        private List<Core.Communication.DOAP.DoapFrame> _errors;

        private void ConfigSentEventAction(ConfigSentEvent obj)
        {
            RefreshScanControl();

            // A send with an empty error list is treated like one with no list.
            if (obj.Errors != null && obj.Errors.Any())
            {
                _errors = obj.Errors;
            }
            else
            {
                _errors = null;
            }
        }

        /// <summary>
        /// Errors are matched to page items by subsystem and data object index and listed as "title
        /// - error type" lines. The handler runs as async void, so the publisher does not wait for
        /// the alert.
        /// </summary>
        private async void ShowErrorMessage(DeviceArrivedEvent obj)
        {
            if (_errors != null && _errors.Any())
            {
                var errorMessage = new StringBuilder();
                // Sorting reorders _errors only; the message follows page and group order because
                // frames are looked up per item.
                _errors.Sort((x, y) => x.SubsysIndex.CompareTo(y.SubsysIndex));
                foreach (PageItemsGroup item in _currentDevice.ConfigPage.PageItemsGroups)
                {
                    foreach (GroupItem groupItem in item.GroupItems)
                    {
                        if (groupItem.DataObjectHolder != null)
                        {
                            var frame = _errors.FirstOrDefault(x =>
                                x.SubsysIndex == groupItem.DataObjectHolder.Value.SubsysIndex &&
                                x.DataObjIndex == groupItem.DataObjectHolder.Value.DataObjectIndex);
                            if (frame != null)
                            {
                                errorMessage.Append(groupItem.ItemTitle.Translate() + " - " + GetErrorType(frame) +
                                                    "\n");
                                // Each matched frame is removed, so it is reported once even if
                                // several group items point at the same data object.
                                _errors.Remove(frame);
                            }
                        }
                    }
                }
                // The errors are reported on this arrival only; frames that matched no setting go too.
                _errors.Clear();
                
                // The alert waits half a second and is posted to the main thread, since the event
                // handler may run on another thread.
                await Task.Delay(500);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlertDialog(new DisplaySingleChoiceAlertArgs("App.Error.SendConfigError".Translate(),
                        errorMessage.ToString(), "Label.Ok".Translate()));
                });
            }
        }

        private string GetErrorType(Core.Communication.DOAP.DoapFrame frame)
        {
            // Only the low two bits of CommandMap pick the error: 0x41 & 0x03 = 0x01 gives the
            // range error, and 0x00 gives an empty string.
            switch (frame.CommandMap & 0x03)
            {
                case 0x00:
                    break;

                case 0x01:
                    return "Doap.RangeError".Translate();

                case 0x02:
                    return "Doap.PermissionError".Translate();

                case 0x03:
                    return "Doap.RequestError".Translate();
            }
            return "";
        }

        private void RefreshCurrentDevice()
        {
            // A device and a PV page are both needed to show details. Otherwise a placeholder name
            // and "?" id are shown and the scan control keeps its current state.
            if (_currentDevice.AmDevice != null && _currentDevice.PVPage != null)
            {
                DeviceId = _currentDevice.AmDevice.CurrentDeviceInfo.DeviceId;
                DeviceName = _currentDevice.AmDevice.CurrentDeviceInfo.DeviceName;
                ScanControlVisible = _currentDevice.AmDevice.EditedConfigValues.Any();
            }
            else
            {
                DeviceName = "App.Info.NoDeviceSelected".Translate();
                DeviceId = "?";
            }
            RaisePropertyChanged(() => ShareControlVisible);
        }

        private async void ExecuteAction(string actionName)
        {
            // ActionCommand passes its string parameter here; names matching no case do nothing.
            switch (actionName)
            {
                case "DEVICELIST":
                    _messenger.Publish(new ShowSideDrawerEvent(this));
                    break;

                case "SHOW_MENU":
                    _messenger.Publish(new NavButtonClickedEvent(this));
                    break;

                case "SHARE_DATA":
                    _messenger.Publish(new NavShareButtonClickedEvent(this));
                    break;

                case "YOU_HAVE_CHANGES":
                    await DisplayAlertDialog(new DisplaySingleChoiceAlertArgs(string.Empty, "You have unsent changes", "OK"));
                    break;
            }
        }
    }
}
