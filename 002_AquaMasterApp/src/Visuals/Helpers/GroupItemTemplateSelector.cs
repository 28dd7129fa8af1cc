/*
 * Chooses a display template for each group item from its DisplayFormat. An exact PROGRESS_BAR
 * match gets a progress bar, a format containing _NOTIFICATION gets a diagnostic template, and
 * anything else shows only the value.
 */
using AquaMaster.App.UI;
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Helpers {
    public class GroupItemTemplateSelector : AquaMasterCommon.DataTemplateSelector {
        /// <summary>
        /// This state belongs to the selector instance. Once the "first" notification template has
        /// been handed out, later notifications get the plain one, so the result depends on the
        /// order of calls.
        /// </summary>
        bool first = true;

        public override DataTemplate SelectTemplate(object item, BindableObject container) {
            var vm = item as Item;
            if (vm == null) {
                return null;
            }

            if (vm.DisplayFormat == "PROGRESS_BAR") {
                return (DataTemplate)Application.Current.Resources["GroupItemTemplateProgressBar"];
            }

            if (vm.DisplayFormat.Contains("_NOTIFICATION"))
            {
                // A notification with empty ValueText never uses up the first slot.
                if(first && !string.IsNullOrEmpty(vm.ValueText))
                {
                    first = false;
                    return (DataTemplate)Application.Current.Resources["GroupItemTemplateDiagnosticInfoFirst"];
                }

                return (DataTemplate)Application.Current.Resources["GroupItemTemplateDiagnosticInfo"];
            }


            return (DataTemplate)Application.Current.Resources["GroupItemTemplateValueOnly"];
        }
    }
}
