/*
 * Turns a device's page item groups into display categories. Each group and item is shown only
 * when it has no dependency, or when its security bit is unlocked in the given security value.
 * Before the categories are built, the device's logger functionalities are reduced to a name-keyed
 * map. Each category then gets the logger option whose key appears in its group title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AquaMaster.App.UI;
using AquaMaster.Core.AmDevice;
using AquaMaster.Core.AmDevice.Definition;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Helpers;
using AquaMaster.Core.Logger;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.App.POs
{
    public class AquaMasterPVPO : AquaMasterPO
    {
        private readonly string Prefix = "Logger";
        private readonly string Suffix = "RecordRetrieval";
        private readonly string And = "And";
        /// <summary>
        /// This map is keyed by lower-cased logger type, such as "temperature", and rebuilt on
        /// every Populate call. ChcekLoggerAvailability reads it, so it must be filled before the
        /// categories are built.
        /// </summary>
        private Dictionary<string, LoggerOption> _loggers; 

        public List<CategoryPV> Categories { get; private set; }

        public AquaMasterPVPO(IMvxMessenger messenger) : base(messenger)
        {
        }

        /// <summary>
        /// Categories is replaced on each call. A locked category is left out entirely. Items are
        /// populated even when locked, but only unlocked ones are added.
        /// </summary>
        public override void Populate(AmDevice amDevice,DeviceValue security, List<PageItemsGroup> itemGroups)
        {
            ExtractLoggerTypes(amDevice, security);
            Categories = new List<CategoryPV>();

            foreach (PageItemsGroup group in itemGroups)
            {
                var categoryP = new CategoryPV
                {
                    Title = group.GroupTitle.Translate(),
                   IsAvailable = group.Dependency == null || SecurityHelper.IsUnlocked(security, amDevice.DeviceDef.GetSecurityBit(group.Dependency)),
                    Items = new List<Item>(),
                    LoggerOption = ChcekLoggerAvailability(group.GroupTitle), 
                };

                if (categoryP.IsAvailable)
                {
                    foreach (GroupItem item in group.GroupItems)
                    {
                        var itemP = new Item(_messenger)
                        {
                            Title = item.ItemTitle.Translate(),
                            Value = item.DataObjectHolder.Value,
                            Units = item.DataObjectHolder.Units,
                            PercentageValue = item.DataObjectHolder.PercentageValue,
                            Status = item.DataObjectHolder.Status,
                            BitPosition = item.DataObjectHolder.BitPosition,
                            DisplayFormat = item.DisplayFormat,
                            IsAvailable = item.Dependency == null ||
                                          SecurityHelper.IsUnlocked(security, amDevice.DeviceDef.GetSecurityBit(item.Dependency)),
                        };

                        itemP.Populate(amDevice);

                        if (itemP.IsAvailable)
                        {
                            categoryP.Items.Add(itemP);
                        }
                    }

                    Categories.Add(categoryP);
                }
            }
        }

        private void ExtractLoggerTypes(AmDevice amDevice, DeviceValue security)
        {
            _loggers = new Dictionary<string, LoggerOption>();

            foreach (var loggerFunExtended in amDevice.DeviceDef.ApplicationLoggerFunctionalities)
            {


                // Only loggers that have a dependency and whose security bit is unlocked are
                // added; a logger with no dependency is never added.
                if (loggerFunExtended.Logger.Dependency != null
                    && SecurityHelper.IsUnlocked(security, amDevice.DeviceDef.GetSecurityBit(loggerFunExtended.Logger.Dependency)))
                {
                      AddLogger(loggerFunExtended);
                }
            }
        }

        private void AddLogger(ApplicationFunctionalityLogger logger)
        {
            // The first six characters are cut by length and the text is cut from the first
            // "RecordRetrieval". For example, "LoggerTemperatureRecordRetrieval" gives
            // "Temperature". A name without that suffix makes IndexOf return -1, and Remove then
            // throws.
            var loggerType = logger.Name.Substring(Prefix.Length);
            loggerType = loggerType.Remove(loggerType.IndexOf(Suffix, StringComparison.Ordinal));
            // Combined types such as "FlowAndTemperature" are skipped.
            if (!loggerType.Contains(And))
            {
                var newLoggerOption = new LoggerOption
                {
                    ServiceId = logger.Logger.Retrival.SubsysIndex,
                    LoggerRequest = logger.Logger.Retrival.DataObjectIndex
                };
                // Dictionary.Add throws if two loggers reduce to the same type.
                _loggers.Add(loggerType.ToLower(), newLoggerOption);
            }
        }

        private LoggerOption ChcekLoggerAvailability(string groupName)
        {
            foreach (var loggerType in _loggers.Keys)
            {
                // The untranslated group title is lower-cased and searched for each key. For
                // example, "Group.TemperatureLogger" matches "temperature". If several keys match,
                // whichever the dictionary enumerates first is returned, and null means no logger
                // applies.
                if (groupName.ToLower().Contains(loggerType))
                {
                    return _loggers[loggerType];
                }
            }

            return null;
        }
    }
}
