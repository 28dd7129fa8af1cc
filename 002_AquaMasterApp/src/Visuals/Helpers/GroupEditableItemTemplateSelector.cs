/*
 * Picks the editor template for an editable group item from the application resources, based on
 * the item value's data type and enum table. Anything that is not an Item gets null.
 */
using AquaMaster.App.UI;
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Helpers {
    public class GroupEditableItemTemplateSelector : AquaMasterCommon.DataTemplateSelector {
        public override DataTemplate SelectTemplate(object item, BindableObject container) {
            var vm = item as Item;

            if (vm == null) {
                return null;
            }

            // Device times are edited with the date-time control.
            if (global::AquaMaster.Core.AmDevice.Definition.AquaMaster.ValueDataTypeMap.ToAmDataType(vm.Value.DataType)
                == global::AquaMaster.Core.AmDevice.Definition.AquaMaster.valueDataType.AmDataTypeAbsTimeInSeconds.ToString())
            {
                return (DataTemplate)Application.Current.Resources["DateTimeConfigItemTemplate"];
            }

            // This check runs only for values that are not times, so a time value with an enum
            // table still gets the date-time editor. Otherwise a named enum table gets a picker,
            // and everything else falls back to free-text editing.
            if (!string.IsNullOrEmpty(vm.Value.EnumTableName))
            {
                return (DataTemplate)Application.Current.Resources["OptionPickerTemplate"];
            }

            return (DataTemplate)Application.Current.Resources["TextEditTemplate"];
        }
    }

}
