/*
 * Base for one displayed device value. It carries data objects for value, units, percentage and
 * status, plus an edit text and enum choices, and leaves text formatting and edit state to
 * subclasses. Populate(AmDevice) fills each data object in place from the device's current values,
 * matched by data object index and subsystem index. It then derives the edit text from the edited
 * configuration values and builds the selectable list from the enum table named by Value.
 * PopulateEditedValue is also called on its own when a template is loaded.
 */
using System.Collections.Generic;
using System.Linq;
using AquaMaster.App.AppUI;
using AquaMaster.App.Helpers;
using AquaMaster.Core.AmDevice;
using AquaMaster.Core.AmDevice.Definition;
using MvvmCross.Core.ViewModels;

namespace AquaMaster.App.UI
{
    public abstract class BaseItem : MvxNotifyPropertyChanged
    {
        public bool IsAvailable { get; set; } = true;

        private DataObject _value;

        /// <summary>
        /// Setting Value also notifies ValueWithUnitsText, because that text is built from Value
        /// and Units; the other setters likewise notify the text derived from them.
        /// </summary>
        public DataObject Value
        {
            get { return _value; }
            set
            {
                _value = value;

                RaisePropertyChanged(() => Value);
                RaisePropertyChanged(() => ValueWithUnitsText);
            }
        }

        private DataObject _units;

        public DataObject Units
        {
            get { return _units; }
            set
            {
                _units = value;

                RaisePropertyChanged(() => Units);
                RaisePropertyChanged(() => ValueWithUnitsText);
            }
        }

        private DataObject _percentageValue;

        public DataObject PercentageValue
        {
            get { return _percentageValue; }
            set
            {
                _percentageValue = value;

                RaisePropertyChanged(() => PercentageValue);
                RaisePropertyChanged(() => PercentageValueText);
            }
        }

        private DataObject _status;

        public DataObject Status
        {
            get { return _status; }
            set
            {
                _status = value;

                RaisePropertyChanged(() => Status);
                RaisePropertyChanged(() => StatusText);
            }
        }

        public string Title { get; set; }

        public byte BitPosition { get; set; }

        public string DisplayFormat { get; set; }

        public abstract IEnumerable<SelectListItem> PossibleValues { get; set; }

        public abstract bool IsEditMode { get; set; }

        public abstract string EditedValueText { get; set; }

        public abstract SelectListItem Selected { get; set; }

        public void Populate(AmDevice amDevice)
        {
            Populate(amDevice.CurrentValues, Value);
            Populate(amDevice.CurrentValues, Units);
            Populate(amDevice.CurrentValues, PercentageValue);
            Populate(amDevice.CurrentValues, Status);

            PopulateEditedValue(amDevice.EditedConfigValues);
            PopulatePossibleValues(amDevice.DeviceDef.EnumDictionaries);
        }

        /// <summary>
        /// Writes into the given data object rather than replacing it; when no current value
        /// matches, its Value becomes null. A null list or a null data object leaves it unchanged.
        /// </summary>
        private void Populate(IList<DeviceValue> currentValues, DataObject dataObject)
        {
            if (currentValues == null || dataObject == null)
                return;

            var value = currentValues.FirstOrDefault(v => v.DataObjectIndex == dataObject.DataObjectIndex
                                                          && v.SubSysIndex == dataObject.SubsysIndex);

            dataObject.Value = value?.Value;
        }

        public void PopulateEditedValue(IList<DeviceValue> editedConfigValues)
        {
            if (Value == null)
                return;

            // With no edited values or no match, null bytes are converted, so the edit text is
            // whatever the converter makes of null, mapped through the enum table.
            var value = editedConfigValues == null
                ? null
                : editedConfigValues.FirstOrDefault(v => v.DataObjectIndex == Value.DataObjectIndex
                                                         && v.SubSysIndex == Value.SubsysIndex);

            var valueString = AquaMasterByteArrayValueConverter.BytesToString(value?.Value, Value.DataType, BitPosition, Value.Precision);
            valueString = AquaMasterByteArrayValueConverter.GetEnum(valueString, Value.EnumTableName);

            // If the edited value equals the shown value, no separate edit text is set, and an
            // earlier edit text is cleared.
            if (ValueText == valueString)
                valueString = string.Empty;

            EditedValueText = valueString;
            // Notifies all properties because the edit text also feeds derived flags, such as
            // whether the pending edit is shown.
            RaiseAllPropertiesChanged();
        }

        private void PopulatePossibleValues(IDictionary<string, Dictionary<string, string>> enumDictionaries)
        {
            // Items without an enum table keep their PossibleValues unchanged. Each enum entry
            // becomes a choice whose Value is the entry key and whose DisplayValue is the entry
            // text.
            if (string.IsNullOrEmpty(Value?.EnumTableName))
                return;

            Dictionary<string, string> values;
            enumDictionaries.TryGetValue(Value?.EnumTableName, out values);

            PossibleValues = values
                .Select(elem => new SelectListItem { Value = elem.Key, DisplayValue = elem.Value })
                .ToList();
        }

        #region ReadOnly properties (calculated)

        public abstract string PercentageValueText { get; }

        public abstract string MaxValue { get; }

        public abstract string ValueText { get; }

        public abstract string UnitsText { get; }

        public abstract string ValueWithUnitsText { get; }

        public abstract string StatusText { get; }

        #endregion
    }
}
