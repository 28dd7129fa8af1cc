/*
 * Repeats a templated view for each ShellItemDefinition on a transparent background.
 */
using AquaMasterCommon;
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Helpers {
    public class ShellItemsRepeater : RepeaterView<ShellItemDefinition> {
        public ShellItemsRepeater() {
            BackgroundColor = Color.Transparent;
        }
    }
}
