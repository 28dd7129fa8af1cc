/*
 * Lists the device definition files known to the DDF service and lets the user add or delete them.
 * Start and every DdfChangedEvent rebuild the list, and an entry whose description version matches
 * the service's default for its type gets no delete command. AddNewDevice subscribes to
 * WrongFileSelectedEvent just before opening the file picker. That subscription is removed when
 * the wrong-file alert shows, when a DDF change arrives, or when the view appears again.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using AquaMaster.App.Logic.Parts;
using AquaMaster.App.Logic.Presentation.PresentationObjects;
using AquaMaster.Core.AmDevice.Definition.AquaMaster;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services;
using AquaMaster.Core.Services.DDFDevicesService;
using AquaMasterCommon;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using Xamarin.Forms;

namespace AquaMaster.App.Logic.Presentation
{
    public class SupportedDevicesViewModel : AmViewModel
    {
        private readonly IDDFDevicesService _ddfDevicesService;
        private readonly IFilePicker _filePicker;
        private readonly IMvxMessenger _messenger;
        private readonly IPersistentStore _persistentStore;
        private bool _canDelete;

        private MvxSubscriptionToken _ddfChangedToken;
        private DeviceDefinitionPO _selectedDevice;
        private MvxSubscriptionToken _wrongFileExtensionToken;

        public SupportedDevicesViewModel(HeaderPartViewModel hpvm, IDDFDevicesService ddfDeviceService,
            IFilePicker filePicker, IMvxMessenger messenger, IPersistentStore persistentStore)
        {
            _messenger = messenger;
            _persistentStore = persistentStore;
            _ddfDevicesService = ddfDeviceService;
            _filePicker = filePicker;

            Hpvm = hpvm;
            Hpvm.Title = "Label.SupportedDevices".Translate();
            DevicesList = new ObservableCollection<DeviceDefinitionPO>();
            Hpvm.TitleImage = "ic_templates2.png";
            // Delivered on the main thread because it rebuilds the bound DevicesList. It also
            // drops any pending wrong-file subscription left by AddNewDevice.
            _ddfChangedToken = _messenger.SubscribeOnMainThread<DdfChangedEvent>(
                (e) =>
                {
                    ReloadDevices();
                    if (_wrongFileExtensionToken != null)
                    {
                        _messenger.Unsubscribe<WrongFileSelectedEvent>(_wrongFileExtensionToken);
                    }
                });
        }

        public HeaderPartViewModel Hpvm { get; set; }

        public ObservableCollection<DeviceDefinitionPO> DevicesList { get; }

        public bool CanDelete
        {
            get => _canDelete;
            set => SetProperty(ref _canDelete, value);
        }

        public DeviceDefinitionPO SelectedDevice
        {
            get => _selectedDevice;
            set => SetProperty(ref _selectedDevice, value);
        }

        public ICommand DeleteDeviceCommand
        {
            // A new command instance is built on each read, and ReloadDevices hands it to each
            // deletable entry.
            get { return new MvxCommand<DeviceDefinitionPO>(DeleteDevice); }
        }

        public ICommand AddNewDeviceCommand
        {
            get { return new MvxCommand(AddNewDevice); }
        }

        public override void Start()
        {
            base.Start();
            ReloadDevices();
        }

        /// <summary>
        /// Clears the list and refills it in the service's order. An entry gets DeleteDeviceCommand
        /// only when its version differs from the default for its DeviceTypeName. If the default
        /// has version A, an entry with version B is deletable and an entry with A is not. A type
        /// with no default gives null, which differs from any non-null version, so that entry is
        /// deletable.
        /// </summary>
        private void ReloadDevices()
        {
            DevicesList.Clear();
            foreach (var device in _ddfDevicesService.GetAllDevices())
            {
                if (_ddfDevicesService.GetDefault(device.DeviceTypeName)?.DeviceDescriptionVersion !=
                    device.DeviceDescriptionVersion)
                {
                    DevicesList.Add(new DeviceDefinitionPO(device, DeleteDeviceCommand));
                }
                else
                {
                    DevicesList.Add(new DeviceDefinitionPO(device, null));
                }
            }
        }

        /// <summary>
        /// Unsubscribes before showing the alert, so one pick produces at most one alert even if
        /// the event is published again.
        /// </summary>
        private async void DisplayWrongFileAlert()
        {
            _messenger.Unsubscribe<WrongFileSelectedEvent>(_wrongFileExtensionToken);
            await DisplayAlertDialog(new DisplaySingleChoiceAlertArgs("Title.WrongFile".Translate(),
                "Message.WrongFile".Translate(), "Label.Ok".Translate()));
        }

        /// <summary>
        /// The subscription is set up before Pick runs, so a wrong-file event raised during picking
        /// is already handled.
        /// </summary>
        public void AddNewDevice()
        {
            _wrongFileExtensionToken = _messenger.SubscribeOnMainThread<WrongFileSelectedEvent>(
                (e) =>
                {
                    DisplayWrongFileAlert();
                });
            _filePicker.Pick(FilePickerType.DdfFile);
        }

        /// <summary>
        /// On each appearance, any wrong-file subscription still left from a previous pick is
        /// removed.
        /// </summary>
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            if (_wrongFileExtensionToken != null)
            {
                _messenger.Unsubscribe<WrongFileSelectedEvent>(_wrongFileExtensionToken);
            }
        }

        /// <summary>
        /// Asks for confirmation first. On a true result it deletes the stored DDF file by the
        /// entry's DeviceTypeName and rebuilds the list.
        /// </summary>
        public async void DeleteDevice(DeviceDefinitionPO device)
        {
            var decision = await DisplayAlertDialog(new DisplayMultiChoiceAlertArgs("Label.Sure".Translate(),
                "Label.DeleteDdfMessage".Translate(), "Label.Common.Cancel".Translate(), "Label.Ok".Translate()));

            if (decision)
            {
                _persistentStore.DeleteDdfFile(device.DeviceTypeName);
                ReloadDevices();
            }
        }
    }
}
