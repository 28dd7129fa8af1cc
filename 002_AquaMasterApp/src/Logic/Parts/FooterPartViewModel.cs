/*
 * Backs the footer that shows when the current device was last accessed. The constructor sets
 * DevicePresent from whether a device is loaded and subscribes to device-change events. Each event
 * runs RefreshCurrentDevice, which rewrites the date and presence values so bindings update. The
 * label text is translated on every read, and it is set again on each appearance.
 */
using System;
using AquaMaster.Core.Events.Application;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Infrastructure;
using AquaMaster.Core.Services.CurrentDevice;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Logic.Parts
{
    public class FooterPartViewModel : AmViewModel
    {
        private readonly ICurrentDevice _currentDevice;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// The token is kept in a field because the MvvmCross messenger keeps a subscription only
        /// while its token is referenced.
        /// </summary>
        private MvxSubscriptionToken _currentDeviceChangedToken;

        private string _dateLastAccess;
        private bool _devicePresent;
        private string _lastAccess;

        public FooterPartViewModel(ICurrentDevice currentDevice, IMvxMessenger messenger)
        {
            _currentDevice = currentDevice;
            _messenger = messenger;
            if (_currentDevice.AmDevice != null)
            {
                DevicePresent = true;
            }
            _currentDeviceChangedToken = _messenger.Subscribe<CurrentDeviceChangedEvent>(evt =>
            {
                RefreshCurrentDevice();
            });
        }

        public string LastAccess
        {
            get { return "Label.LastAccess".Translate(); }
            set { SetProperty(ref _lastAccess, value); }
        }

        public string DateLastAccess
        {
            get
            {
                // Computed from the device on each read and formatted as zero-padded
                // year-month-day with 24-hour time to the second; with no device or no date the
                // translated "none" label is shown. The value stored by the setter is not read
                // here.
                return _currentDevice.AmDevice?.CurrentDeviceInfo.DateLastAccess != null
                    ? _currentDevice.AmDevice.CurrentDeviceInfo.DateLastAccess.Value.ToString("yyyy-MM-dd HH:mm:ss")
                    : "Label.None".Translate();
            }
            set { SetProperty(ref _dateLastAccess, value); }
        }

        public bool DevicePresent
        {
            get { return _devicePresent; }
            set { SetProperty(ref _devicePresent, value); }
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            LastAccess = "Label.LastAccess".Translate();
        }

        private void RefreshCurrentDevice()
        {
            // When the device goes away only the flag is cleared, and DateLastAccess keeps its
            // last value.
            if (_currentDevice.AmDevice != null)
            {
                DateLastAccess = _currentDevice.AmDevice.CurrentDeviceInfo.DateLastAccess != null ? _currentDevice.AmDevice.CurrentDeviceInfo.DateLastAccess.Value.ToString("yyyy-MM-dd HH:mm:ss") : String.Empty;
                DevicePresent = true;
            }
            else
            {
                DevicePresent = false;
            }
        }
    }
}
