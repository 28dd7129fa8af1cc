/*
 * Repeats a templated view for each Category of a page on a transparent background.
 */
using AquaMaster.App.UI;
using AquaMasterCommon;
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Helpers {
    public class PageGroupsRepeater : RepeaterView<Category> {
        public PageGroupsRepeater() {
            BackgroundColor = Color.Transparent;
        }
    }
}
