using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AquaMaster.App
{
	public partial class AquaMasterApp : global::Xamarin.Forms.Application
	{
		private object LoadDataTemplate ()
		{
			// The 20-unit top margin separates each section from the one above.
			var label = new global::Xamarin.Forms.Label {
				Margin = new global::Xamarin.Forms.Thickness (10, 20, 0, 0),
				Style = (global::Xamarin.Forms.Style)this.Resources ["BigWhiteBoldHeaderStyle"],
			};
			label.SetBinding (global::Xamarin.Forms.Label.TextProperty, "Title");

			var repeaterView = new global::AquaMaster.App.Visuals.Helpers.GroupItemRepeater {
				Margin = new global::Xamarin.Forms.Thickness (0),
			};
			// Binding uses the RepeaterView<Item> property, so "Items" must hold Item values.
			repeaterView.SetBinding (global::AquaMasterCommon.RepeaterView<global::AquaMaster.App.UI.Item>.ItemsSourceProperty, "Items");
			repeaterView.SetValue (global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness (0));
			repeaterView.SetValue (global::Xamarin.Forms.StackLayout.SpacingProperty, 0d);
			// Each item's view comes from the selector, so items in one section can use different
			// templates.
			repeaterView.SetValue (global::AquaMasterCommon.RepeaterView<global::AquaMaster.App.UI.Item>.ItemTemplateSelectorProperty, new global::AquaMaster.App.Visuals.Helpers.GroupItemTemplateSelector ());

			var stackLayout = new global::Xamarin.Forms.StackLayout ();
			// The "." path binds to the whole data context, so the converter receives the section
			// object itself and decides visibility for the header and items together.
			stackLayout.SetBinding (global::Xamarin.Forms.VisualElement.IsVisibleProperty,
				new global::Xamarin.Forms.Binding (".", converter: (global::Xamarin.Forms.IValueConverter)this.Resources ["DiagnosticSectionToVisibilityConverter"]));
			stackLayout.Children.Add (label);
			stackLayout.Children.Add (repeaterView);
			return stackLayout;
		}
	}
}
