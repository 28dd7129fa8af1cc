/*
 * Repeats a templated view for each group Item on a transparent background.
 */
using AquaMaster.App.UI;
using AquaMasterCommon;
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Helpers {
    public class GroupItemRepeater : RepeaterView<Item> {
        public GroupItemRepeater() {
            BackgroundColor = Color.Transparent;
        }
    }
}
