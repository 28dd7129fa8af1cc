/*
 * Keeps the current device and its stored record in step with messenger events. A device arrival
 * creates or refreshes the repository record from the received frames and makes it current. A
 * config value change edits the current device's pending EditedConfigValues list. A config-sent or
 * delete request clears that list, fully or in part. Each handler works on _currentDevice.AmDevice
 * and then writes the whole device back through _deviceRepository.Upsert, so the current device
 * and the repository share state through that object. The constructor opens the subscriptions
 * through Initialize, and results are announced with DeviceListModifiedEvent,
 * EditedConfigValuesPresentNotificationEvent or CurrentDeviceChangedEvent.
 */
using System;
using System.Linq;
using AquaMaster.App.Helpers;
using AquaMaster.Core.AmDevice;
using AquaMaster.Core.AmDevice.Definition;
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Communication.Infrastructure;
using AquaMaster.Core.Events.Application;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Helpers;
using AquaMaster.Core.Services;
using AquaMaster.Core.Services.CurrentDevice;
using AquaMaster.Core.Services.DevicesRepository;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.Logic
{
    public class DeviceEventsDealer
    {
        private readonly ICurrentDevice _currentDevice;
        private readonly IDeviceRepository _deviceRepository;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// The tokens are held in fields for the life of this object, because an MvvmCross
        /// messenger subscription ends once its token is disposed or collected, and the handlers
        /// would then stop firing.
        /// </summary>
        private MvxSubscriptionToken _deviceArrivedToken;
        private MvxSubscriptionToken _configSentToken;
        private MvxSubscriptionToken _configValueChangedToken;
        private MvxSubscriptionToken _deleteEditedConfigRequestToken;

        public DeviceEventsDealer(ICurrentDevice currentDevice, IDeviceRepository deviceRepository, IMvxMessenger messenger)
        {
            _currentDevice = currentDevice;
            _deviceRepository = deviceRepository;
            _messenger = messenger;

            Initialize();
        }

        /// <summary>
        /// This is public and can run again after construction; a second call subscribes every
        /// handler again and replaces the four token fields.
        /// </summary>
        public void Initialize()
        {
            _deviceArrivedToken = _messenger.Subscribe<DeviceArrivedEvent>(DeviceArrivedAction);
            _configSentToken = _messenger.Subscribe<ConfigSentEvent>(ConfigSentAction);
            _configValueChangedToken = _messenger.Subscribe<ConfigValueChangedEvent>(ConfigValueChanged);
            _deleteEditedConfigRequestToken = _messenger.Subscribe<DeleteEditedConfigRequestEvent>(DeleteEditedConfig);
        }

        /// <summary>
        /// Passing false makes ClearEditedConfig empty the whole edited list, not only the entries
        /// that expect no response.
        /// </summary>
        private void DeleteEditedConfig(DeleteEditedConfigRequestEvent obj)
        {
            ClearEditedConfig(false);
        }

        private void ConfigValueChanged(ConfigValueChangedEvent changedValue)
        {
            var currentValues = _currentDevice.AmDevice.EditedConfigValues;
            // The pending entry is found by the pair DataObjectIndex and SubSysIndex.
            // SingleOrDefault throws if two entries share a pair; the Add branch below only adds
            // when no match exists, which keeps one entry per pair.
            var valueToChange = currentValues.SingleOrDefault(v => v.DataObjectIndex == changedValue.DataObjectIndex && v.SubSysIndex == changedValue.SubSysIndex);

            // Removed and Cleared both drop the matching pending entry if there is one, and the
            // device is still upserted at the end even when nothing matched.
            if (changedValue.EventType == ConfigValueChangedEventType.Removed || changedValue.EventType == ConfigValueChangedEventType.Cleared)
             {
                    if (valueToChange != null)
                    {
                        currentValues.Remove(valueToChange);
                    }
             }
             else if (changedValue.EventType == ConfigValueChangedEventType.Changed)
            {
                // A Changed event for a data object that is not in the device definition changes
                // nothing, but it still reaches the upsert at the end.
                var dataObject = _currentDevice.AmDevice.DeviceDef.DataObjects.FirstOrDefault(d => d.DataObjectIndex == changedValue.DataObjectIndex && d.SubsysIndex == changedValue.SubSysIndex);
                if (dataObject != null)
                {
                    // For non-BITS types this conversion is the value that gets stored; for BITS
                    // it is replaced below by the whole current byte array with one bit set or
                    // cleared.
                    var newValueBytes = AquaMasterByteArrayValueConverter.StringToBytes(changedValue.NewValue, dataObject.DataType,changedValue.BitPosition);

                    if (dataObject.DataType == AquaMaster.Core.AmDevice.Definition.AquaMaster.valueDataType.BITS.ToString())
                    {
                        DeviceValue deviceValue;
                        // GetValue returns true when neither EditedConfigValues nor CurrentValues
                        // has an entry. In that case the handler returns before the upsert and the
                        // bit change is dropped.
                        if (!GetValue(changedValue, out deviceValue))
                        {
                            // The array is cloned so that setting the bit does not change the
                            // bytes of a CurrentValues entry in place. Example: current bytes
                            // {0x00, 0x00} with BitPosition 9 and NewValue "1" sets bit 1 of byte
                            // 1, giving {0x00, 0x02}; any NewValue other than "1" clears the bit.
                            newValueBytes = (byte[]) deviceValue.Value.Clone();
                            ChangeBit(newValueBytes, changedValue.BitPosition, changedValue.NewValue=="1");
                        }
                        else
                        {
                            return;
                        }
                    }
                    
                    // An existing entry keeps its ExpectResponse flag; only a newly added entry
                    // takes ExpectedResponse from the event.
                    if (valueToChange != null)
                    {
                        valueToChange.Value = newValueBytes;
                    }
                    else
                    {
                        currentValues.Add(new DeviceValue
                        {
                            DataObjectIndex = changedValue.DataObjectIndex, 
                            SubSysIndex = changedValue.SubSysIndex, 
                            Value = newValueBytes, 
                            ExpectResponse = changedValue.ExpectedResponse
                        });
                    }
                }
             }

            // Assigning the list back and upserting by the device info Id persists the edit on
            // every path except the BITS early return.
            _currentDevice.AmDevice.EditedConfigValues = currentValues;
            _deviceRepository.Upsert(_currentDevice.AmDevice.CurrentDeviceInfo.Id, _currentDevice.AmDevice);
        }

        /// <summary>
        /// This looks first in the pending edits and then in the values last read from the device,
        /// so a bit change builds on any earlier unsent edit. The result is true when nothing was
        /// found, and currentValue is then null.
        /// </summary>
        private bool GetValue(ConfigValueChangedEvent changedValue, out DeviceValue currentValue)
        {
            currentValue =
                _currentDevice.AmDevice.EditedConfigValues.SingleOrDefault(
                    v => v.DataObjectIndex == changedValue.DataObjectIndex && v.SubSysIndex == changedValue.SubSysIndex);
            if (currentValue == null)
            {
                 currentValue =
                _currentDevice.AmDevice.CurrentValues.SingleOrDefault(
                    v => v.DataObjectIndex == changedValue.DataObjectIndex && v.SubSysIndex == changedValue.SubSysIndex);
                     
            }

            return currentValue == null;
        }

        /// <summary>
        /// BitArray numbers bits from the least significant bit of byte 0 upward, so position 8 is
        /// the lowest bit of byte 1. A position at or beyond the array's bit count throws, and
        /// CopyTo writes the result back into the same array.
        /// </summary>
        private  void ChangeBit(byte[] targetArray, int bitPosition, bool newBitValue)
        {
            System.Collections.BitArray theArray = new System.Collections.BitArray(targetArray);
            theArray[bitPosition] = newBitValue;
            theArray.CopyTo(targetArray, 0);
        }

        private void ConfigSentAction(ConfigSentEvent evt)
        {
           
                ClearEditedConfig(evt.ClearOnlyNotExpectingResponse);
            
        }

        /// <summary>
        /// The arrival is matched against stored devices by DeviceId; SingleOrDefault throws if two
        /// stored devices share that id.
        /// </summary>
        private void DeviceArrivedAction(DeviceArrivedEvent evt)
        {
            var frames = evt.Frames;
            var device = _deviceRepository.GetAll().SingleOrDefault(e => e.DeviceId == evt.DeviceId);

            if (device == null)
            {
                // A device seen for the first time gets a new Guid key, a name of "Aqm4_" plus its
                // DeviceId, the master password setting, and the values parsed from its frames, or
                // an empty list when no frames came.
                Guid newId = Guid.NewGuid();
                var newDevice = new AmDevice
                {
                    CurrentDeviceInfo = new AmDeviceInfo
                    {
                        Id = newId,
                        DeviceName = "Aqm4_" + evt.DeviceId,
                        DeviceId = evt.DeviceId,
                        DeviceType = evt.DeviceType.ToString(),
                        DateLastAccess = DateTime.Now,
                        DateCreated = DateTime.Now,
                        PasswordType = PasswordType.MasterPassword,
                        Password = Settings.MasterPassword,
                        UserPassword = System.Text.Encoding.UTF8.GetBytes(string.Empty)
                    },
                    CurrentValues = frames == null
                        ? new System.Collections.Generic.List<DeviceValue>()
                        : DoapFramesExtractor.ExtractValues(frames)

                };

                if (newDevice.CurrentValues.Any())
                {
                    // The entry with DataObjectIndex 5 and SubSysIndex 0 is read as a string into
                    // DeviceTag, and the name is rebuilt from it; for example, tag "Pool" gives
                    // "Aqm4_Pool".
                    var tag =
                        newDevice.CurrentValues.Where(x => x.DataObjectIndex == 5 && x.SubSysIndex == 0)
                            .FirstOrDefault();
                    if (tag != null)
                    {
                        newDevice.CurrentDeviceInfo.DeviceTag = StringBytesConverter.GetString(tag.Value);
                        newDevice.CurrentDeviceInfo.DeviceName = "Aqm4_" + newDevice.CurrentDeviceInfo.DeviceTag;
                    }
                }
                _deviceRepository.Upsert(newId, newDevice);
                // The copy read back from the repository becomes current, not the newDevice
                // instance.
                _currentDevice.AssignCurrentDevice(_deviceRepository.Read(newId));
            }
            else
            {
                // A known device that arrives without frames is left unchanged, but the
                // list-modified event and the vibration below still run.
                if (frames != null)
                {
                    var updatedDevice = _deviceRepository.Read(device.Id);

                    updatedDevice.CurrentDeviceInfo.DateLastAccess = DateTime.Now;
                    // This replaces the stored current values entirely; the pending
                    // EditedConfigValues already on the record are kept.
                    updatedDevice.CurrentValues = DoapFramesExtractor.ExtractValues(frames);

                    if (frames.Any())
                    {
                        var tag =
                            updatedDevice.CurrentValues.FirstOrDefault(
                                x => x.DataObjectIndex == 5 && x.SubSysIndex == 0);
                        // Unlike the new-device path, a tag entry with a null Value is skipped
                        // here.
                        if ((tag != null) && tag.Value != null)
                        {
                            updatedDevice.CurrentDeviceInfo.DeviceTag = StringBytesConverter.GetString(tag.Value);
                            updatedDevice.CurrentDeviceInfo.DeviceName = "Aqm4_" +
                                                                         updatedDevice.CurrentDeviceInfo.DeviceTag;
                        }
                    }

                    _deviceRepository.Upsert(device.Id, updatedDevice);
                    _currentDevice.AssignCurrentDevice(_deviceRepository.Read(device.Id));

                    // Pending edits kept on the record are announced only after the refreshed
                    // device has become current.
                    if (_currentDevice.AmDevice.EditedConfigValues.Any())
                    {
                        _messenger.Publish(new EditedConfigValuesPresentNotificationEvent(this));
                    }
                   
                }
            }
            // This runs for every arrival, whichever branch was taken.
            _messenger.Publish(new DeviceListModifiedEvent(this));
            Mvx.Resolve<IVibrator>().Vibrate(200);
        }

        /// <summary>
        /// With the flag set, it removes only entries whose indexes both differ from 255, whose
        /// Value is set and whose ExpectResponse is false. For example, (3, 1, bytes, false) is
        /// removed, while (255, 0, bytes, false) and (3, 1, bytes, true) stay. Without the flag the
        /// list is emptied.
        /// </summary>
        private void ClearEditedConfig(bool clearOnlyNotExpectingResponse)
        {
            if (clearOnlyNotExpectingResponse)
            {
                // ToList takes the matches first, so the removals below do not change the
                // collection while the query is still enumerating it.
                var valuesToRemove =
                    _currentDevice.AmDevice.EditedConfigValues.Where(
                        v => v.DataObjectIndex != 255 && v.SubSysIndex != 255 && v.Value != null && !v.ExpectResponse)
                        .ToList();
               
                foreach (DeviceValue deviceValue in valuesToRemove)
                {
                    _currentDevice.AmDevice.EditedConfigValues.Remove(deviceValue);

                }

            }
            else
            {
                _currentDevice.AmDevice.EditedConfigValues.Clear();
            }

            // The result is persisted and CurrentDeviceChangedEvent is published in both modes,
            // even when nothing was removed.
            _deviceRepository.Upsert(_currentDevice.AmDevice.CurrentDeviceInfo.Id, _currentDevice.AmDevice);
            _messenger.Publish(new CurrentDeviceChangedEvent(this));
        }
    }
}
