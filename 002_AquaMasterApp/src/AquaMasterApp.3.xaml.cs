#pragma warning disable 108 // new keyword hiding

namespace AquaMaster.App
{
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute ("D:\\AquaMaster\\src\\AquaMaster.App\\AquaMasterApp.xaml")]
	public partial class AquaMasterApp : global::Xamarin.Forms.Application
	{
		
		public AquaMasterApp ()
		{
			this.InitializeComponent ();
		}

		/// <summary>
		/// Builds one value card, bound to the current binding context: title and status on top,
		/// value and units below.
		/// </summary>
		private object LoadPvValueTemplate ()
		{
			var container = new global::Xamarin.Forms.Grid ();
			container.Margin = new global::Xamarin.Forms.Thickness (1d, 5d, 1d, 5d);
			// Each Resources lookup here throws if the key is absent, so every key used in this
			// method must exist in the application resources before the template is built.
			container.BackgroundColor = (global::Xamarin.Forms.Color)this.Resources ["InactiveShellItemColor"];
			// The whole card hides when IsAvailableAndWithValue, passed through the Ivvc
			// converter, gives false, so an unavailable value takes no space in the list.
			container.SetBinding (global::Xamarin.Forms.VisualElement.IsVisibleProperty,
				new global::Xamarin.Forms.Binding ("IsAvailableAndWithValue",
					converter: (global::Xamarin.Forms.IValueConverter)this.Resources ["Ivvc"]));

			var valueGrid = new global::Xamarin.Forms.Grid ();
			valueGrid.Margin = new global::Xamarin.Forms.Thickness (1d);
			valueGrid.Style = (global::Xamarin.Forms.Style)this.Resources ["PvValueGrid"];
			valueGrid.VerticalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
			// Two auto-height rows: the header goes in row 0 and the value panel in row 1, each
			// sized to its content.
			valueGrid.RowDefinitions.Add (new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Auto });
			valueGrid.RowDefinitions.Add (new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Auto });

			// One converter instance is shared by the status, value and units bindings, so all
			// three are shortened by the same rule.
			var shortNameConverter = (global::Xamarin.Forms.IValueConverter)this.Resources ["DeviceNameToShorterStringConverter"];

			var header = new global::Xamarin.Forms.StackLayout ();
			global::Xamarin.Forms.Grid.SetRow (header, 0);
			header.Style = (global::Xamarin.Forms.Style)this.Resources ["PvItemHeaderSl"];

			var titleLabel = new global::Xamarin.Forms.Label ();
			// The title takes the spare width and wraps, leaving the status label pushed to the
			// end of the header.
			titleLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
			titleLabel.LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap;
			titleLabel.Style = (global::Xamarin.Forms.Style)this.Resources ["BigWhiteHeaderStyle"];
			titleLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding ("Title"));
			header.Children.Add (titleLabel);

			var statusLabel = new global::Xamarin.Forms.Label ();
			statusLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End;
			statusLabel.Style = (global::Xamarin.Forms.Style)this.Resources ["BigStandardHeaderStyle"];
			statusLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty,
				new global::Xamarin.Forms.Binding ("StatusText", converter: shortNameConverter));
			header.Children.Add (statusLabel);

			valueGrid.Children.Add (header);

			var valuePanel = new global::Xamarin.Forms.StackLayout ();
			global::Xamarin.Forms.Grid.SetRow (valuePanel, 1);
			valuePanel.Style = (global::Xamarin.Forms.Style)this.Resources ["PvItemValueSl"];

			var valueLabel = new global::Xamarin.Forms.Label ();
			global::Xamarin.Forms.Grid.SetColumn (valueLabel, 0);
			valueLabel.Style = (global::Xamarin.Forms.Style)this.Resources ["SmallBlueValueStyle"];
			valueLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty,
				new global::Xamarin.Forms.Binding ("ValueText", converter: shortNameConverter));
			valueLabel.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
			valuePanel.Children.Add (valueLabel);

			var unitsLabel = new global::Xamarin.Forms.Label ();
			global::Xamarin.Forms.Grid.SetColumn (unitsLabel, 1);
			unitsLabel.LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap;
			unitsLabel.Style = (global::Xamarin.Forms.Style)this.Resources ["SmallWhiteValueStyle"];
			unitsLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty,
				new global::Xamarin.Forms.Binding ("UnitsText", converter: shortNameConverter));
			unitsLabel.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
			valuePanel.Children.Add (unitsLabel);

			valueGrid.Children.Add (valuePanel);
			container.Children.Add (valueGrid);
			return container;
		}
	}
}
#pragma warning restore 108
