/*
 * A device-list screen's view model that keeps DevicesList as a filtered, name-sorted snapshot of
 * the device repository. The snapshot is rebuilt on the main thread whenever the filter changes, a
 * device is removed or a DeviceListModifiedEvent arrives. Commands and the SelectedDevice setter
 * drive navigation, and each navigation action here publishes HideSideDrawerEvent after showing
 * its target. Choosing a device reads it from the repository, writes it back, makes it current and
 * pops to the root page. The event log dump can be saved as a file or mailed.
 */
using System.Collections.ObjectModel;
using System.Linq;
using AquaMaster.App.Logic.Parts;
using AquaMaster.App.POs;
using AquaMaster.Core.AmDevice;
using AquaMaster.Core.EventLogger;
using AquaMaster.Core.Events.Application;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DevicesRepository;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using AquaMaster.Core.Extensions;
using Xamarin.Forms;


namespace AquaMaster.App.Logic.Presentation
{
    public class DevicesListViewModel : AmViewModel
    {
        private readonly ICurrentDevice _currentDevice;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IMvxMessenger _messenger;
        private readonly IEventLogger _eventLogger;
        private readonly IMailService _mailService;
        private readonly IEventLoggerSaver _eventLoggerSaver;

        /// <summary>
        /// Matched case-insensitively as a substring of each device name by RefreshDevicesList,
        /// which calls ToLower on it, so it must not be null when a refresh runs.
        /// </summary>
        private string _deviceFilter;
        private AmDeviceInfo _selectedDevice;
        /// <summary>
        /// MvvmCross messenger subscriptions last only while their token is referenced, so the
        /// token is kept in a field for the view model's lifetime.
        /// </summary>
        private MvxSubscriptionToken _deviceListModifiedToken;

        public ICommand CsvFileChoiceCommand { get; set; }
        public DevicesListViewModel(HeaderPartViewModel hpvm,
            IDeviceRepository deviceRepository, ICurrentDevice currentDevice,
            IMvxMessenger messenger, IEventLogger eventLogger, IMailService mailService,
            IEventLoggerSaver eventLoggerSaver)
        {
            _deviceRepository = deviceRepository;
            _currentDevice = currentDevice;
            _messenger = messenger;
            _eventLogger = eventLogger;
            _mailService = mailService;
            _eventLoggerSaver = eventLoggerSaver;
            // Starts empty and is first filled by the refresh that the DeviceFilter assignment
            // below queues.
            DevicesList = new ObservableCollection<AmDeviceInfo>();
            Hpvm = hpvm;
            Hpvm.Title = "Label.InstrumentsList".Translate();
            Hpvm.TitleImage = "ic_list.png";
            // Goes through the property setter, so it both gives the filter a non-null value and
            // queues the first RefreshDevicesList.
            DeviceFilter = string.Empty;

            // SelectCurrentDeviceCommand and RemoveCommand expect a Guid command parameter, and
            // EditCommand expects an AmDeviceInfo, so the view's bindings must pass those types.
            SelectCurrentDeviceCommand = new Command<Guid>(SelectCurrentDeviceAction);
            EditCommand = new Command<AmDeviceInfo>(EditDeviceAction);
            RemoveCommand = new Command<Guid>(RemoveDeviceAction);
            AddNewDeviceCommand = new Command(AddNewDeviceAction);
            GoToSettingsCommand = new Command(GoToSettingsAction);
            GoToAboutCommand = new Command(GoToAboutAction);
            GoToToCCommand = new Command(GoToToCAction);
            TemplatesListNavigationCommand = new Command(NavigateToConfigTemplatesListAction);
            CsvFileChoiceCommand = new Command(() =>
            {
                ShowViewModel<MailCsvAttachmentChoiceViewModel>();
                _messenger.Publish(new HideSideDrawerEvent(this));
            });

            // The event may arrive off the main thread, and the refresh replaces the collection
            // the view is bound to, so it is marshalled to the main thread.
            _deviceListModifiedToken = _messenger.Subscribe<DeviceListModifiedEvent>((evt) =>
            {
                Device.BeginInvokeOnMainThread(RefreshDevicesList);
            });
        }

        public ObservableCollection<AmDeviceInfo> DevicesList { get; set; }
        public HeaderPartViewModel Hpvm { get; }

        public string DeviceFilter
        {
            get { return _deviceFilter; }
            set
            {
                SetProperty(ref _deviceFilter, value);
                // Queued on every assignment, even when SetProperty finds the value unchanged.
                Device.BeginInvokeOnMainThread(RefreshDevicesList);
            }
        }

        public ICommand SelectCurrentDeviceCommand { get; set; }

        public ICommand EditCommand { get; set; }

        public ICommand RemoveCommand { get; set; }

        public ICommand AddNewDeviceCommand { get; set; }

        public ICommand GoToSettingsCommand { get; set; }

        public ICommand GoToAboutCommand { get; set; }

        public ICommand GoToToCCommand { get; set; }

        public ICommand TemplatesListNavigationCommand { get; set; }

        /// <summary>
        /// Each read of this property, and of DumpFramesCommand, returns a new command object.
        /// </summary>
        public ICommand FirmwareUploadNavigationCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    ShowViewModel<FirmwareUploadViewModel>();
                });
            }
        }

        public ICommand DumpFramesCommand
        {
            get { return new MvxCommand(DumpFrmaes); }
        }

        /// <summary>
        /// Async void, so exceptions from the dialog, save or mail call are not observed by the
        /// command.
        /// </summary>
        private async void DumpFrmaes()
        {
            var saveOnDevice = await DisplayAlertDialog(new DisplayMultiChoiceAlertArgs("Nfc Data", "Save to device or send via email ?", "Send via email", "Save on device"));

            // The dialog result is true for the accept option, "Save on device".
            if (saveOnDevice)
            {
                // The name encodes day, month, two-digit year, hour and minute, so two saves
                // within the same minute get the same file name.
                _eventLoggerSaver.Save($"NfcDump_{DateTime.Now.ToString("dd_MM_yy_HH_mm")}.txt", _eventLogger.Dump());
            }
            else
            {
                // Opens a mail with an empty recipient and the subject "Nfc readout". The whole
                // dump is sent as the single content entry of one plain-text attachment.
                await _mailService.ComposeEmail(string.Empty, null, "Nfc readout", null, false, new List<EmailAttachment>()
                {
                    new EmailAttachment
                    {
                        ContentType = "text/plain",
                        FileName = "nfc_readout",
                        Content = new[] {_eventLogger.Dump()}
                    }

                });
            }
        }

        public AmDeviceInfo SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                // The field is set without a change notification. Any non-null selection at once
                // makes that device current, which pops navigation to the root page, while null
                // only clears the field.
                _selectedDevice = value;

                if (SelectedDevice != null)
                {
                    SelectCurrentDeviceAction(SelectedDevice.Id);
                }
            }
        }

        private void NavigateToConfigTemplatesListAction()
        {
            ShowViewModel<TemplatesListViewModel>();
            _messenger.Publish(new HideSideDrawerEvent(this));
        }

        private void GoToSettingsAction()
        {
            ShowViewModel<SettingsViewModel>();
            _messenger.Publish(new HideSideDrawerEvent(this));
        }

        private void GoToAboutAction()
        {
            ShowViewModel<AboutViewModel>();
            _messenger.Publish(new HideSideDrawerEvent(this));
        }

        private void GoToToCAction()
        {
            ShowViewModel<TermsAndConditionsViewModel>();
            _messenger.Publish(new HideSideDrawerEvent(this));
        }

        /// <summary>
        /// The device is read by id and upserted back under its own CurrentDeviceInfo.Id before it
        /// becomes current. Then the navigation stack is popped to root and the drawer is hidden.
        /// </summary>
        private void SelectCurrentDeviceAction(Guid id)
        {
            AmDevice device = _deviceRepository.Read(id);
            _deviceRepository.Upsert(device.CurrentDeviceInfo.Id, device);
            _currentDevice.AssignCurrentDevice(device);
            PopToRoot(true);
            _messenger.Publish(new HideSideDrawerEvent(this));
        }

        private void EditDeviceAction(AmDeviceInfo deviceInfo)
        {
            ShowViewModel<AddEditInstrumentViewModel>(new { deviceId = deviceInfo.Id });
            _messenger.Publish(new HideSideDrawerEvent(this));
        }

        private void RemoveDeviceAction(Guid id)
        {
            // Clears the current device only when it is the one being deleted, so it does not keep
            // pointing at a removed record. The null check covers the case where no device is
            // current.
            if (_currentDevice.AmDevice != null && _currentDevice.AmDevice.CurrentDeviceInfo.Id == id)
            {
                _currentDevice.CleanCurrentDevice();
            }

            _deviceRepository.Delete(id);
            Device.BeginInvokeOnMainThread(RefreshDevicesList);
        }

        private void RefreshDevicesList()
        {
            // Builds a new collection rather than editing the bound one. For example, the filter
            // "pu" keeps "Pump A" and "SPUR", ordered by name.
            ObservableCollection<AmDeviceInfo> list = new ObservableCollection<AmDeviceInfo>();
            foreach (var deviceInfo in _deviceRepository.GetAll().Where(d => d.DeviceName.ToLower().Contains(DeviceFilter.ToLower())).OrderBy(o => o.DeviceName))
            {
                list.Add(deviceInfo);
            }
            DevicesList = list;

            // Needed because DevicesList is an auto-property whose setter raises no notification.
            RaisePropertyChanged(() => DevicesList);
        }

        private void AddNewDeviceAction()
        {
            ShowViewModel<AddEditInstrumentViewModel>();
            _messenger.Publish(new HideSideDrawerEvent(this));
        }
    }
}
