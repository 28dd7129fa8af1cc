using Xamarin.Forms;
using AquaMaster.App.UI;
using AquaMaster.App.Visuals.Controls;
using AquaMaster.App.Visuals.Helpers;
using AquaMasterCommon;

namespace AquaMaster.App
{
    public partial class AquaMasterApp : global::Xamarin.Forms.Application
    {
        /// <summary>
        /// Builds one group cell: an ExpandableView whose header is a styled title label and whose
        /// expander is a repeater of the group's items. It is a factory, so each call returns a
        /// fresh tree.
        /// </summary>
        private object LoadDataTemplate ()
        {
            AquaMaster.App.Visuals.Controls.ExpandableView __root = new AquaMaster.App.Visuals.Controls.ExpandableView ();
            // The label and repeater share the root's name scope, so the name "EV" resolves from
            // anywhere inside the cell.
            global::Xamarin.Forms.Internals.NameScope namescope = new global::Xamarin.Forms.Internals.NameScope ();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope (__root, namescope);
            ((global::Xamarin.Forms.Internals.INameScope)namescope).RegisterName ("EV", __root);

            global::Xamarin.Forms.Label __label = new global::Xamarin.Forms.Label ();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope (__label, namescope);
            global::AquaMaster.App.Visuals.Helpers.GroupItemRepeater __groupItemRepeater = new global::AquaMaster.App.Visuals.Helpers.GroupItemRepeater ();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope (__groupItemRepeater, namescope);
            // One selector instance serves every item in this cell's repeater.
            global::AquaMaster.App.Visuals.Helpers.GroupItemTemplateSelector group = new global::AquaMaster.App.Visuals.Helpers.GroupItemTemplateSelector ();

            __root.SetValue (global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness (0, 5, 0, 5));
            // The expand and collapse commands come from the group's binding context, which loads
            // the group's data on open and releases it on close.
            __root.SetBinding (AquaMaster.App.Visuals.Controls.ExpandableView.FeedDataCommandProperty, "FeedDataCommand");
            __root.SetBinding (AquaMaster.App.Visuals.Controls.ExpandableView.ReleaseDataCommandProperty, "ReleaseDataCommand");

            // Indexing Resources throws if "WhiteGroupStyle" is not defined on the application.
            __label.Style = (global::Xamarin.Forms.Style)Resources["WhiteGroupStyle"];
            __label.SetBinding (global::Xamarin.Forms.Label.TextProperty, "Title");
            __root.SetValue (AquaMaster.App.Visuals.Controls.ExpandableView.HeaderProperty, __label);

            // The binding path "GroupItems" must resolve to Item elements, because the repeater is
            // typed on Item.
            __groupItemRepeater.SetBinding (global::AquaMasterCommon.RepeaterView<AquaMaster.App.UI.Item>.ItemsSourceProperty, "GroupItems");
            __groupItemRepeater.SetValue (global::AquaMasterCommon.RepeaterView<AquaMaster.App.UI.Item>.ItemTemplateSelectorProperty, group);
            __root.SetValue (AquaMaster.App.Visuals.Controls.ExpandableView.ExpanderProperty, __groupItemRepeater);

            return __root;
        }
    }
}
