/*
 * A concrete display item that formats its data objects through the byte-array converter and runs
 * an edit workflow for one configuration value. Start enters edit mode and seeds the edit text or
 * the selected enum choice. Save checks the raw text and publishes a Changed event, or else
 * publishes an invalid-value event and falls back to Clear. Clear empties the edit and publishes a
 * Cleared event, and Cancel restores the text held when editing started. Each step re-notifies
 * ShowEditedValue, which hides the pending edit while editing.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using AquaMaster.App.AppUI;
using AquaMaster.App.Helpers;
using AquaMaster.Core.AmDevice.Definition;
using AquaMaster.Core.Events.Application;
using AquaMaster.Core.Events.Logic;
using MvvmCross.Plugins.Messenger;
using Xamarin.Forms;
using valueDataType = AquaMaster.Core.AmDevice.Definition.AquaMaster.valueDataType;

namespace AquaMaster.App.UI
{
    public class Item:BaseItem
    {
        private readonly IMvxMessenger _messenger;

        /// <summary>
        /// Set by Start according to whether Value has an enum table; Save then takes the raw value
        /// from the selected choice's key instead of the edit text.
        /// </summary>
        private bool _selecting;

        private string _rawValue;
        private string _startingModification;
        public static string Dot = ".";
        private bool _isEditMode;
        public override IEnumerable<SelectListItem> PossibleValues { get; set; }
        private string _editedValueText = string.Empty;
        private SelectListItem _selected;

        public Item(IMvxMessenger messenger)
        {
            _messenger = messenger;
            StartEditConfigValueCommand = new Command(StartEditConfigValueAction);
            SaveEditConfigValueCommand = new Command(SaveEditConfigValueAction);
            ClearEditConfigValueCommand = new Command(ClearEditConfigValueAction);
            CancelEditConfigValueCommand = new Command(CancelEditConfigValueAction);
        }

        public override bool IsEditMode
        {
            get { return _isEditMode; }
            set
            {
                _isEditMode = value;
                RaisePropertyChanged(() => IsEditMode);
            }
        }

        public override string EditedValueText
        {
            get { return _editedValueText; }
            set
            {
                _editedValueText = value;
                RaisePropertyChanged(() => EditedValueText);
            }
        }

        public override SelectListItem Selected
        {
            get { return _selected; }
            set
            {
                SetProperty(ref _selected, value);
                // Choosing an entry mirrors its text into EditedValueText, and clearing the
                // selection empties it.
                EditedValueText = Selected == null ? "" : Selected.ToString();
            }
        }

        public bool ShowEditedValue => !string.IsNullOrEmpty(EditedValueText) && !IsEditMode;

        public override string PercentageValueText => AquaMasterByteArrayValueConverter.DecodeDataObject(PercentageValue, BitPosition, DisplayFormat);

        /// <summary>
        /// Decodes the same data object as PercentageValueText, so both give the same text.
        /// </summary>
        public override string MaxValue => AquaMasterByteArrayValueConverter.DecodeDataObject(PercentageValue, BitPosition, DisplayFormat);

        public override string ValueText => AquaMasterByteArrayValueConverter.DecodeDataObject(Value, BitPosition, DisplayFormat);

        public override string UnitsText => AquaMasterByteArrayValueConverter.DecodeDataObject(Units, BitPosition, DisplayFormat);

        public override string ValueWithUnitsText
            => $"{AquaMasterByteArrayValueConverter.DecodeDataObject(Value, BitPosition, DisplayFormat)} {AquaMasterByteArrayValueConverter.DecodeDataObject(Units, BitPosition, DisplayFormat)}";

        public bool IsAvailableAndWithValue => IsAvailable && ValueText != null && !string.IsNullOrEmpty(ValueText);

        public override string StatusText => AquaMasterByteArrayValueConverter.DecodeDataObject(Status, BitPosition, DisplayFormat);

        #region Edit Comm

        public ICommand StartEditConfigValueCommand { get; private set; }

        private void StartEditConfigValueAction()
        {
            IsEditMode = true;
            RaisePropertyChanged(() => ShowEditedValue);

            _startingModification = EditedValueText;

            if (!string.IsNullOrEmpty(Value?.EnumTableName))
            {
                // An existing edit text picks the matching choice; otherwise the choice matching
                // the current shown value is picked. If neither matches, the first choice is used,
                // and First throws when there are no choices.
                Selected = !string.IsNullOrEmpty(EditedValueText?.Trim())
                    ? PossibleValues.SingleOrDefault(v => v.ToString() == EditedValueText)
                    : PossibleValues.SingleOrDefault(v => v.ToString() == AquaMasterByteArrayValueConverter.DecodeDataObject(Value, BitPosition, DisplayFormat));

                Selected = Selected ?? PossibleValues.First();

                _selecting = true;
            }
            else
            {
                // For free text, an empty edit starts from the current decoded value.
                if (string.IsNullOrEmpty(EditedValueText?.Trim()))
                    EditedValueText = AquaMasterByteArrayValueConverter.DecodeDataObject(Value, BitPosition, DisplayFormat);
                _selecting = false;
            }
        }

        public ICommand SaveEditConfigValueCommand { get; private set; }

        private void SaveEditConfigValueAction()
        {
            _rawValue = _selecting ? Selected.Value : EditedValueText;

            if (Value == null)
                return;

            // For these ASCII6 types, the dot becomes the current culture's currency decimal
            // separator before validation, and ASCII12 values are upper-cased.
            if (Value.DataType == valueDataType.ASCII6.ToString() || Value.DataType == valueDataType.QZ_ASCII6.ToString())
                _rawValue = _rawValue?.Replace(Item.Dot, NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator);

            if(Value.DataType == valueDataType.ASCII12.ToString())
                _rawValue = _rawValue?.ToUpper();

            // Enum values skip type validation, and other values pass when the validator's result
            // is not false. A passing value is published only when its edit text differs from the
            // shown value. An unchanged value falls through to Clear, as does an invalid one after
            // the invalid-value event.
            if(!string.IsNullOrEmpty(Value.EnumTableName)
                || !DataTypesValidator.TryPrase(Value.DataType, _rawValue).Equals(false))
            {
                if(EditedValueText != AquaMasterByteArrayValueConverter.DecodeDataObject(Value, BitPosition, DisplayFormat))
                {
                    _messenger.Publish(new ConfigValueChangedEvent(
                        sender: this,
                        type: ConfigValueChangedEventType.Changed,
                        dataObjectIndex: Value.DataObjectIndex,
                        subSysIndex: Value.SubsysIndex,
                        rawValue: _rawValue,
                        bitPosition: BitPosition,
                        responseExpected: Value.ResponseExpected));

                    IsEditMode = false;
                    RaisePropertyChanged(() => ShowEditedValue);

                    return;
                }
            }
            else
            {
                _messenger.Publish(new InvalidValueEnteredEvent(sender: this));
            }

            ClearEditConfigValueAction();
        }

        public ICommand ClearEditConfigValueCommand { get; private set; }

        private void ClearEditConfigValueAction()
        {
            IsEditMode = false;
            RaisePropertyChanged(() => ShowEditedValue);

            EditedValueText = string.Empty;

            // The Cleared event always carries an empty raw value, bit position zero and a
            // response expected. Unlike Save, this reads Value without a null check, so it
            // requires Value to be set.
            _messenger.Publish(new ConfigValueChangedEvent(
                    sender: this,
                    type: ConfigValueChangedEventType.Cleared,
                    dataObjectIndex: Value.DataObjectIndex,
                    subSysIndex: Value.SubsysIndex,
                    rawValue: string.Empty,
                    bitPosition: 0,
                    responseExpected: true));
        }

        public ICommand CancelEditConfigValueCommand { get; private set; }

        private void CancelEditConfigValueAction()
        {
            IsEditMode = false;
            // Restores the edit text saved by Start; for enum items this does not reset Selected.
            EditedValueText = _startingModification;
            RaisePropertyChanged(() => ShowEditedValue);
        }

        #endregion
    }
}
