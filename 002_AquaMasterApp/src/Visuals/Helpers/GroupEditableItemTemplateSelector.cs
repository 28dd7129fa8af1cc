using AquaMaster.App.UI;
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Helpers {
    public class GroupEditableItemTemplateSelector : AquaMasterCommon.DataTemplateSelector {
        public override DataTemplate SelectTemplate(object item, BindableObject container) {
            var vm = item as Item;

            // Entries that are not an Item get no template.
            if (vm == null) {
                return null;
            }

            // Values with an enum table get a picker of options; all others get free text editing.
            if (!string.IsNullOrEmpty(vm.Value.EnumTableName))
            {
                return (DataTemplate)Application.Current.Resources["OptionPickerTemplate"];
            }

            return (DataTemplate)Application.Current.Resources["TextEditTemplate"];
        }
    }

}
