using AquaMaster.App.UI;
using AquaMaster.App.Visuals.Controls;
using AquaMaster.App.Visuals.Helpers;
using AquaMasterCommon;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AquaMaster.App
{
    public partial class AquaMasterApp : global::Xamarin.Forms.Application
    {
        /// <summary>
        /// Builds a fresh view tree on each call, so every group gets its own header, repeater and
        /// name scope rather than sharing one instance.
        /// </summary>
        private object LoadEditableGroupTemplate()
        {
            var expandableView = new ExpandableView();
            // A separate name scope keeps the "EV" registration local to this view, so repeated
            // groups don't collide on the same name.
            var expandableViewNameScope = new NameScope();
            NameScope.SetNameScope(expandableView, expandableViewNameScope);
            ((INameScope)expandableViewNameScope).RegisterName("EV", expandableView);

            // These bindings resolve against the group's binding context, letting opening load
            // data and closing release it.
            expandableView.SetBinding(ExpandableView.FeedDataCommandProperty, "FeedDataCommand");
            expandableView.SetBinding(ExpandableView.ReleaseDataCommandProperty, "ReleaseDataCommand");

            var label = new Label();
            label.Style = (Style)Resources["WhiteGroupStyle"];
            label.SetBinding(Label.TextProperty, "Title");
            expandableView.SetValue(ExpandableView.HeaderProperty, label);

            var groupItemRepeater = new GroupItemRepeater();
            groupItemRepeater.SetBinding(RepeaterView<Item>.ItemsSourceProperty, "Items");
            // Each repeated item's template is picked per item by the editable-item selector.
            groupItemRepeater.SetValue(RepeaterView<Item>.ItemTemplateSelectorProperty, new GroupEditableItemTemplateSelector());
            expandableView.SetValue(ExpandableView.ExpanderProperty, groupItemRepeater);

            return expandableView;
        }
    }
}
