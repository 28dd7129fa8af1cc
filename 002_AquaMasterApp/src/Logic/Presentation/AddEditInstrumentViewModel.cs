using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using AquaMaster.App.Logic.Parts;
using AquaMaster.Core.AmDevice;
using AquaMaster.Core.Encryption;
using AquaMaster.Core.Events.Application;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Helpers;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DevicesRepository;
using MvvmCross.Plugins.Messenger;
using Xamarin.Forms;

namespace AquaMaster.App.Logic.Presentation
{
    /// <summary>
    /// Adds an instrument by hand, or edits the name, id and password of a stored one (Init with
    /// its id). Saving stores it in the device repository and closes the page.
    /// </summary>
    public class AddEditInstrumentViewModel : AmViewModel
    {
        private readonly ICurrentDevice _currentDevice;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IMvxMessenger _messenger;

        private AmDevice _device;
        private string _deviceId;
        private string _deviceName;
        private PasswordType _selectedPasswordType;
        private string _userPasswordEntry;

        public AddEditInstrumentViewModel(HeaderPartViewModel hpvm, IDeviceRepository deviceRepository,
            ICurrentDevice currentDevice, IMvxMessenger messenger)
        {
            _deviceRepository = deviceRepository;
            _currentDevice = currentDevice;
            _messenger = messenger;

            Hpvm = hpvm;
            Hpvm.Title = "Label.AddNewDevice".Translate();
            Hpvm.TitleImage = "ic_list.png";
            AddEditButtonText = "Label.Common.Add".Translate();

            PasswordTypes = Enum.GetValues(typeof(PasswordType)).Cast<PasswordType>().ToList();

            AddEditCommand = new Command(AddEditAction);
            CancelCommand = new Command(() => Close(this));
            ResetCommand = new Command(ResetAction);

            ResetAction();
        }

        /// <summary>
        /// Called with the id of the device to edit; adding a device passes nothing.
        /// </summary>
        public void Init(Guid deviceId)
        {
            _device = _deviceRepository.Read(deviceId);
            Hpvm.Title = "Label.EditDevice".Translate();
            AddEditButtonText = "Label.Common.Save".Translate();
            RaisePropertyChanged(() => AddEditButtonText);
            ResetAction();
        }

        public HeaderPartViewModel Hpvm { get; set; }

        public string AddEditButtonText { get; private set; }

        public string DeviceName
        {
            get { return _deviceName; }
            set { SetProperty(ref _deviceName, value); }
        }

        public string DeviceId
        {
            get { return _deviceId; }
            set { SetProperty(ref _deviceId, value); }
        }

        public IList<PasswordType> PasswordTypes { get; }

        public PasswordType SelectedPasswordType
        {
            get { return _selectedPasswordType; }
            set { SetProperty(ref _selectedPasswordType, value); }
        }

        public string UserPasswordEntry
        {
            get { return _userPasswordEntry; }
            set { SetProperty(ref _userPasswordEntry, value); }
        }

        public ICommand AddEditCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand ResetCommand { get; set; }

        /// <summary>
        /// Puts back the stored values of the edited device, or the empty form of a new one.
        /// </summary>
        private void ResetAction()
        {
            var info = _device?.CurrentDeviceInfo;
            DeviceName = info?.DeviceName ?? string.Empty;
            DeviceId = info?.DeviceId ?? string.Empty;
            SelectedPasswordType = info?.PasswordType ?? PasswordType.MasterPassword;
            UserPasswordEntry = info?.UserPassword == null ? string.Empty : Encoding.UTF8.GetString(info.UserPassword);
        }

        private void AddEditAction()
        {
            // A device needs a name and the id the phone reads from it, and no other stored device
            // may have that id.
            if (string.IsNullOrWhiteSpace(DeviceName) || string.IsNullOrWhiteSpace(DeviceId)
                || _deviceRepository.GetAll().Any(d => d.DeviceId == DeviceId.Trim() && d.Id != _device?.CurrentDeviceInfo.Id))
            {
                return;
            }

            var device = _device ?? new AmDevice
            {
                CurrentDeviceInfo = new AmDeviceInfo
                {
                    Id = Guid.NewGuid(),
                    DeviceType = "AquaMaster4",
                    DateCreated = DateTime.Now
                }
            };

            var info = device.CurrentDeviceInfo;
            info.DeviceName = DeviceName.Trim();
            info.DeviceId = DeviceId.Trim();
            info.PasswordType = SelectedPasswordType;
            // A user password is kept as typed and as the key hashed from it; the other types use
            // the master password.
            info.UserPassword = Encoding.UTF8.GetBytes(UserPasswordEntry ?? string.Empty);
            info.Password = SelectedPasswordType == PasswordType.UserPassword
                ? DoapEncryptor.GetHashFromUserInputPassword(UserPasswordEntry ?? string.Empty)
                : Settings.MasterPassword;

            _deviceRepository.Upsert(info.Id, device);
            if (_currentDevice.AmDevice != null && _currentDevice.AmDevice.CurrentDeviceInfo.Id == info.Id)
            {
                _currentDevice.AssignCurrentDevice(device);
            }

            _messenger.Publish(new DeviceListModifiedEvent(this));
            Close(this);
        }
    }
}
