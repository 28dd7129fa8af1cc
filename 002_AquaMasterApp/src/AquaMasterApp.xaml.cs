/*
 * Builds the data templates that the application's lists, repeaters and selectors look up by key,
 * and registers them in the application resources when the application is created. Each template
 * is a factory that makes a fresh view tree for each bound item. It binds that tree to properties
 * of the item, such as Title, ValueText, IsEditMode and Items, and takes styles, colors and
 * converters from the resource dictionary that InitializeComponent loads. The instance methods
 * read this application's Resources, while the nested template classes read Application.Current.
 * The text, option and date-time settings rows share one shape: a bordered absolute layout holding
 * a title, the current and edited value, and tap icons wired to the item's edit commands, plus an
 * editor shown in edit mode. The group templates wrap an item repeater in an expandable view, and
 * the series record cells place dates and values on a two-row, four-column grid.
 */
using System.Linq;
using AquaMaster.App.Behaviors;
using AquaMaster.App.Converters;
using AquaMaster.App.UI;
using AquaMaster.App.Visuals.Controls;
using AquaMaster.App.Visuals.Helpers;
using AquaMaster.Core.Controls;
using AquaMaster.Core.Converters;
using AquaMaster.Core.Extensions;
using AquaMasterCommon;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using GestureRecognizer=Xamarin.Forms.GestureRecognizer;
using TapGestureRecognizer=Xamarin.Forms.TapGestureRecognizer;
using ScrollToPosition=Xamarin.Forms.ScrollToPosition;
using ImageButton = AquaMaster.App.Visuals.Controls.ImageButton;

namespace AquaMaster.App
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AquaMasterApp : Xamarin.Forms.Application
	{
		/// <summary>
		/// Runs once when the application object is created. Each Resources assignment below
		/// replaces any entry with the same key that was loaded from XAML.
		/// </summary>
		public AquaMasterApp ()
		{
			// Must run before the assignments below because it loads the XAML resource dictionary.
			// The template factories themselves run later, each time a view instantiates a
			// template, and only then read styles and converters. A missing key therefore throws
			// when a view is built, not here.
			InitializeComponent ();
			// The templates built in code go under the keys the views and selectors ask for.
			Resources["ProcessValuesGroupTemplate"] = new DataTemplate(new ProcessValuesGroupTemplate().LoadDataTemplate);
			// ConfigViewGroupTemplate gets the variant that uses
			// GroupEditableItemTemplateSelector. EditConfigViewGroupTemplate, on the next line,
			// gets the variant that uses GroupItemTemplateSelector.
			Resources["ConfigViewGroupTemplate"] = new DataTemplate(LoadEditableGroupTemplate);
			Resources["EditConfigViewGroupTemplate"] = new DataTemplate(LoadGroupTemplate);
			Resources["DiagItemTemplate"] = new DataTemplate(LoadDiagItemTemplate);
			Resources["GroupItemTemplateValueOnly"] = new DataTemplate(LoadPvValueTemplate);
			// This key receives a finished DataTemplate from a helper method. The next key uses
			// LoadSmallerValueItem, which builds the same row except for the top margin of its
			// inner grid.
			Resources["GroupItemTemplateDiagnosticInfoFirst"] = CreateSmallerValueItemTemplate();
			Resources["GroupItemTemplateDiagnosticInfo"] = new DataTemplate(LoadSmallerValueItem);
			Resources["TextEditTemplate"] = new DataTemplate(new TextEditTemplate().LoadDataTemplate);
			Resources["OptionPickerTemplate"] = new DataTemplate(new OptionPickerTemplate().LoadDataTemplate);
			Resources["DateTimeConfigItemTemplate"] = new DataTemplate(new DateTimeConfigItemTemplate().LoadDataTemplate);
			// The selector holds three cell templates, and SeriesRecordSelector decides which one
			// a record gets. The first is built by a method of this class that reads
			// this.Resources; the other two are built by nested classes.
			Resources["SeriesRecordSelector"] = new SeriesRecordSelector
			{
				SeriesRecordv1 = new DataTemplate(LoadValueTimeCell),
				SeriesRecordv2 = new DataTemplate(new SeriesRecordv2Template().LoadDataTemplate),
				SeriesRecordv3 = new DataTemplate(new SeriesRecordv3Template().LoadDataTemplate)
			};
		}

		/// <summary>
		/// Builds a 30-high list cell with the record's Date and Time on the left and its Values on
		/// the right, all three in WhiteValueStyle. It returns object so that it can serve as a
		/// DataTemplate factory.
		/// </summary>
		private object CreateLogEntryCell ()
		{
			var cell = new ViewCell ();
			var layout = new AbsoluteLayout ();

			cell.Height = 30;

			// With proportional positioning, a fraction f places the child at f times the free
			// space, which is the layout size minus the child size. Here y 0.25 on a 30-high
			// layout with a 15-high label gives 0.25 × 15 = 3.75 from the top.
			var dateLabel = new Label ();
			dateLabel.Margin = new Thickness (5, 0, 0, 0);
			// With All, width and height are fractions of the layout too: a quarter of its width
			// and half its height.
			AbsoluteLayout.SetLayoutBounds (dateLabel, new Rectangle (0, 0.25, 0.25, 0.5));
			AbsoluteLayout.SetLayoutFlags (dateLabel, AbsoluteLayoutFlags.All);
			dateLabel.Style = (Style)Resources ["WhiteValueStyle"];
			dateLabel.SetBinding (Label.TextProperty, "Date");
			layout.Children.Add (dateLabel);

			var timeLabel = new Label ();
			timeLabel.Margin = new Thickness (5, 0, 0, 0);
			// AutoSize keeps the label's own size, and only its position is proportional. y 0.75
			// puts it three quarters of the way down the free height, below the date, and x 0
			// keeps it at the left edge plus its 5-unit margin.
			AbsoluteLayout.SetLayoutBounds (timeLabel, new Rectangle (0, 0.75, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			AbsoluteLayout.SetLayoutFlags (timeLabel, AbsoluteLayoutFlags.PositionProportional);
			timeLabel.Style = (Style)Resources ["WhiteValueStyle"];
			timeLabel.SetBinding (Label.TextProperty, "Time");
			layout.Children.Add (timeLabel);

			var valuesLabel = new Label ();
			valuesLabel.Margin = new Thickness (5);
			// x 1 pushes the label fully right, because 1 × (layout width − label width) leaves no
			// gap, and y 0.5 centres it vertically. The uniform 5-unit margin keeps it off the
			// edges.
			AbsoluteLayout.SetLayoutBounds (valuesLabel, new Rectangle (1, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			AbsoluteLayout.SetLayoutFlags (valuesLabel, AbsoluteLayoutFlags.PositionProportional);
			valuesLabel.Style = (Style)Resources ["WhiteValueStyle"];
			valuesLabel.SetBinding (Label.TextProperty, "Values");
			layout.Children.Add (valuesLabel);

			cell.View = layout;
			return cell;
		}

		/// <summary>
		/// Builds a diagnostic section: a bold title above a repeater of the section's Items. Each
		/// item is drawn with the template that GroupItemTemplateSelector returns for it.
		/// </summary>
		private object LoadDiagItemTemplate ()
		{
			// A left margin of 10 indents the title, and a top margin of 20 separates it from
			// whatever sits above the section.
			var label = new global::Xamarin.Forms.Label {
				Margin = new global::Xamarin.Forms.Thickness (10, 20, 0, 0),
				Style = (global::Xamarin.Forms.Style)this.Resources ["BigWhiteBoldHeaderStyle"],
			};
			label.SetBinding (global::Xamarin.Forms.Label.TextProperty, "Title");

			var repeaterView = new global::AquaMaster.App.Visuals.Helpers.GroupItemRepeater {
				Margin = new global::Xamarin.Forms.Thickness (0),
			};
			repeaterView.SetBinding (global::AquaMasterCommon.RepeaterView<global::AquaMaster.App.UI.Item>.ItemsSourceProperty, "Items");
			// Zero padding and zero spacing, the latter given as a double, let the repeated items
			// sit flush against one another. Any separation then comes from the item templates
			// themselves.
			repeaterView.SetValue (global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness (0));
			repeaterView.SetValue (global::Xamarin.Forms.StackLayout.SpacingProperty, 0d);
			repeaterView.SetValue (global::AquaMasterCommon.RepeaterView<global::AquaMaster.App.UI.Item>.ItemTemplateSelectorProperty, new global::AquaMaster.App.Visuals.Helpers.GroupItemTemplateSelector ());

			var stackLayout = new global::Xamarin.Forms.StackLayout ();
			// The path "." binds the whole section object rather than one of its properties.
			// DiagnosticSectionToVisibilityConverter therefore receives the section itself and
			// decides whether the title and items are shown.
			stackLayout.SetBinding (global::Xamarin.Forms.VisualElement.IsVisibleProperty,
				new global::Xamarin.Forms.Binding (".", converter: (global::Xamarin.Forms.IValueConverter)this.Resources ["DiagnosticSectionToVisibilityConverter"]));
			stackLayout.Children.Add (label);
			stackLayout.Children.Add (repeaterView);
			return stackLayout;
		}


		/// <summary>
		/// Builds a process-value tile: a colored container holding a two-row grid. The title and
		/// status form the header row, and the value and units sit in the row below.
		/// </summary>
		private object LoadPvValueTemplate ()
		{
			var container = new global::Xamarin.Forms.Grid ();
			container.Margin = new global::Xamarin.Forms.Thickness (1d, 5d, 1d, 5d);
			container.BackgroundColor = (global::Xamarin.Forms.Color)this.Resources ["InactiveShellItemColor"];
			// Visibility passes through the converter registered as Ivvc rather than using
			// IsAvailableAndWithValue directly. The smaller-item templates in this class bind the
			// same property with no converter.
			container.SetBinding (global::Xamarin.Forms.VisualElement.IsVisibleProperty,
				new global::Xamarin.Forms.Binding ("IsAvailableAndWithValue",
					converter: (global::Xamarin.Forms.IValueConverter)this.Resources ["Ivvc"]));

			var valueGrid = new global::Xamarin.Forms.Grid ();
			valueGrid.Margin = new global::Xamarin.Forms.Thickness (1d);
			valueGrid.Style = (global::Xamarin.Forms.Style)this.Resources ["PvValueGrid"];
			valueGrid.VerticalOptions = global::Xamarin.Forms.LayoutOptions.StartAndExpand;
			// Both rows are Auto, so the grid is only as tall as the header plus the value panel.
			// StartAndExpand keeps it at the top of the container.
			valueGrid.RowDefinitions.Add (new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Auto });
			valueGrid.RowDefinitions.Add (new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Auto });

			// Fetched once and shared by the status, value and units bindings, so all three texts
			// pass through the same converter instance.
			var shortNameConverter = (global::Xamarin.Forms.IValueConverter)this.Resources ["DeviceNameToShorterStringConverter"];

			var header = new global::Xamarin.Forms.StackLayout ();
			global::Xamarin.Forms.Grid.SetRow (header, 0);
			header.Style = (global::Xamarin.Forms.Style)this.Resources ["PvItemHeaderSl"];

			var titleLabel = new global::Xamarin.Forms.Label ();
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

			// The StackLayout arranges its children in the order they are added, so the value
			// comes before its units. The panel's look comes from the PvItemValueSl style.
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

        private sealed partial class TextEditTemplate
        {
            /// <summary>
            /// Builds one settings row: a grid holding the bordered row and, in the same cell, the
            /// input box. The row's bindings resolve against the row's item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Styles and converters come from Application.Current, so this class needs no
                // reference to the app object. A missing key makes the indexer throw while the row
                // is being built.
                var resources = Application.Current.Resources;
                var grid = new Grid();

                // The bordered layout is visible only while IsAvailableAndWithValue is true. The
                // input box added later to the same grid binds its own visibility and is not
                // hidden with this layout.
                var layout = new BorderedAbsoluteLayout();
                layout.BackgroundColor = (Color)resources["FrameBorderColor"];
                layout.SetBinding(VisualElement.IsVisibleProperty, "IsAvailableAndWithValue");
                // The OnPlatform value converts to the entry for the running platform: 75 on
                // Android and WinPhone, 50 on iOS.
                layout.HeightRequest = (double)new OnPlatform<double> { Android = 75, WinPhone = 75, iOS = 50 };

                // Added first, so it sits beneath every later child of the absolute layout and
                // fills the row with the main background inside the border color.
                var frame = new FillingFrame();
                frame.BackgroundColor = (Color)resources["MainBackgroundColor"];
                layout.Children.Add(frame);

                var titleLabel = new Label();
                // The position is proportional and the label keeps its own size. On a 75-high row,
                // a 20-high title lands at y = 0.2 × (75 − 20) = 11.
                AbsoluteLayout.SetLayoutBounds(titleLabel, new Rectangle(0.1, 0.2, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(titleLabel, AbsoluteLayoutFlags.PositionProportional);
                titleLabel.Style = (Style)resources["BigWhiteHeaderStyle"];
                titleLabel.SetBinding(Label.TextProperty, "Title");
                layout.Children.Add(titleLabel);

                var nominalLabel = new Label();
                // The current value sits lower left. y 0.9 on a 75-high row with a 20-high label
                // gives 0.9 × 55 = 49.5 from the top.
                AbsoluteLayout.SetLayoutBounds(nominalLabel, new Rectangle(0.1, 0.9, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(nominalLabel, AbsoluteLayoutFlags.PositionProportional);
                // Shown according to IsEditMode passed through the converter registered as Emc.
                // The edited-value label and the edit icon use the same binding.
                nominalLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditMode", converter: (IValueConverter)resources["Emc"]));
                nominalLabel.Style = (Style)resources["SmallBlueValueStyle"];
                nominalLabel.SetBinding(Label.TextProperty, new Binding("ValueText", converter: (IValueConverter)resources["DeviceNameToShorterStringConverter"]));
                layout.Children.Add(nominalLabel);

                var editedLabel = new Label();
                // The edited value starts at x 0.5 of the free width, beside the current value on
                // the same line.
                AbsoluteLayout.SetLayoutBounds(editedLabel, new Rectangle(0.5, 0.9, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(editedLabel, AbsoluteLayoutFlags.PositionProportional);
                editedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditMode", converter: (IValueConverter)resources["Emc"]));
                editedLabel.Style = (Style)resources["SmallRedValueStyle"];
                editedLabel.SetBinding(Label.TextProperty, new Binding("EditedValueText", converter: (IValueConverter)resources["DeviceNameToShorterStringConverter"]));
                layout.Children.Add(editedLabel);

                var buttons = new StackLayout();
                // The icons are grouped at the top right. x 0.9 places the stack at 90 percent of
                // the free width, and the icons run edit, save, delete, undo from left to right.
                AbsoluteLayout.SetLayoutBounds(buttons, new Rectangle(0.9, 0.2, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(buttons, AbsoluteLayoutFlags.PositionProportional);
                buttons.HorizontalOptions = LayoutOptions.End;
                buttons.Orientation = StackOrientation.Horizontal;

                var editImage = new NativeImage();
                // Each icon is a NativeImage with a one-tap recognizer whose Command binds to a
                // command on the row's item.
                editImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditMode", converter: (IValueConverter)resources["Emc"]));
                editImage.Source = "ic_edit.png";
                var editTap = new TapGestureRecognizer();
                editTap.SetBinding(TapGestureRecognizer.CommandProperty, "StartEditConfigValueCommand");
                editTap.NumberOfTapsRequired = 1;
                editImage.GestureRecognizers.Add(editTap);
                buttons.Children.Add(editImage);

                var saveImage = new NativeImage();
                // Save and undo bind IsEditMode directly, as does the input box, so they are shown
                // exactly while the row is being edited.
                saveImage.SetBinding(VisualElement.IsVisibleProperty, "IsEditMode");
                saveImage.Source = "ic_save.png";
                var saveTap = new TapGestureRecognizer();
                saveTap.SetBinding(TapGestureRecognizer.CommandProperty, "SaveEditConfigValueCommand");
                saveTap.NumberOfTapsRequired = 1;
                saveImage.GestureRecognizers.Add(saveTap);
                buttons.Children.Add(saveImage);

                var deleteImage = new NativeImage();
                // Delete visibility depends on EditedValueText through the converter registered as
                // Sne, not on the edit state.
                deleteImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("EditedValueText", converter: (IValueConverter)resources["Sne"]));
                deleteImage.Source = "ic_delete.png";
                var deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, "ClearEditConfigValueCommand");
                deleteTap.NumberOfTapsRequired = 1;
                deleteImage.GestureRecognizers.Add(deleteTap);
                buttons.Children.Add(deleteImage);

                var undoImage = new NativeImage();
                undoImage.SetBinding(VisualElement.IsVisibleProperty, "IsEditMode");
                undoImage.Source = "ic_undo.png";
                var undoTap = new TapGestureRecognizer();
                undoTap.SetBinding(TapGestureRecognizer.CommandProperty, "CancelEditConfigValueCommand");
                undoTap.NumberOfTapsRequired = 1;
                undoImage.GestureRecognizers.Add(undoTap);
                buttons.Children.Add(undoImage);

                layout.Children.Add(buttons);
                grid.Children.Add(layout);

                // The entry shares the grid cell with the bordered layout and is added after it,
                // so it is drawn on top. EndAndExpand places it at the bottom of that cell, over
                // the value line.
                var entry = new Entry();
                entry.Margin = new Thickness(20, 0);
                entry.HorizontalOptions = LayoutOptions.Fill;
                entry.SetBinding(VisualElement.IsVisibleProperty, "IsEditMode");
                // The keyboard follows the data type of the item's value, through the converter
                // registered as "Ktc".
                entry.SetBinding(InputView.KeyboardProperty, new Binding("Value.DataType", converter: (IValueConverter)resources["Ktc"]));
                // Typed text is written to EditedValueText. Save and undo then act on that
                // value through the row's commands.
                entry.SetBinding(Entry.TextProperty, "EditedValueText");
                entry.VerticalOptions = LayoutOptions.EndAndExpand;
                entry.WidthRequest = 180;
                // The limit of 20 is set through the behavior's bindable MaxLengthProperty before
                // the behavior is attached to this entry.
                var maxLength = new MaxLengthBehavior();
                maxLength.SetValue(MaxLengthBehavior.MaxLengthProperty, 20);
                entry.Behaviors.Add(maxLength);
                grid.Children.Add(entry);

                return grid;
            }
        }


        private sealed partial class OptionPickerTemplate {

            /// <summary>
            /// Builds the same bordered settings row as TextEditTemplate through small helpers,
            /// with a picker over the item's PossibleValues as the editor.
            /// </summary>
            internal object LoadDataTemplate() {
                var header = new BorderedAbsoluteLayout {
                    BackgroundColor = FromResources<Color>("FrameBorderColor"),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HeightRequest = (double)new OnPlatform<double> { Android = 75, WinPhone = 75, iOS = 50 }
                };
                // Here the whole header's visibility comes from ValueText through Ivvc, whereas
                // the text-edit row binds IsAvailableAndWithValue directly.
                header.SetBinding(VisualElement.IsVisibleProperty, new Binding("ValueText", converter: FromResources<IValueConverter>("Ivvc")));

                var background = new FillingFrame {
                    BackgroundColor = FromResources<Color>("MainBackgroundColor")
                };
                header.Children.Add(background);

                var title = new Label { Style = FromResources<Style>("BigWhiteHeaderStyle") };
                Place(title, 0.1, 0.2);
                title.SetBinding(Label.TextProperty, "Title");
                header.Children.Add(title);

                var value = new Label { Style = FromResources<Style>("SmallBlueValueStyle") };
                Place(value, 0.1, 0.9);
                value.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditMode", converter: FromResources<IValueConverter>("Emc")));
                value.SetBinding(Label.TextProperty, new Binding("ValueText", converter: FromResources<IValueConverter>("DeviceNameToShorterStringConverter")));
                header.Children.Add(value);

                var editedValue = new Label { Style = FromResources<Style>("SmallRedValueStyle") };
                Place(editedValue, 0.5, 0.9);
                editedValue.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditMode", converter: FromResources<IValueConverter>("Emc")));
                editedValue.SetBinding(Label.TextProperty, new Binding("EditedValueText", converter: FromResources<IValueConverter>("DeviceNameToShorterStringConverter")));
                header.Children.Add(editedValue);

                var buttons = new StackLayout {
                    HorizontalOptions = LayoutOptions.End,
                    Orientation = StackOrientation.Horizontal
                };
                Place(buttons, 0.9, 0.2);
                // Each icon gets a new Binding of its own. The visibility rules match the
                // text-edit row: edit goes through Emc, save and undo bind IsEditMode directly,
                // and delete binds EditedValueText through Sne.
                buttons.Children.Add(CreateIcon("ic_edit.png", new Binding("IsEditMode", converter: FromResources<IValueConverter>("Emc")), "StartEditConfigValueCommand"));
                buttons.Children.Add(CreateIcon("ic_save.png", new Binding("IsEditMode"), "SaveEditConfigValueCommand"));
                buttons.Children.Add(CreateIcon("ic_delete.png", new Binding("EditedValueText", converter: FromResources<IValueConverter>("Sne")), "ClearEditConfigValueCommand"));
                buttons.Children.Add(CreateIcon("ic_undo.png", new Binding("IsEditMode"), "CancelEditConfigValueCommand"));
                header.Children.Add(buttons);

                // The header is added to the grid before the picker, so the picker, when visible,
                // is drawn over the lower part of the header.
                var grid = new Grid();
                grid.Children.Add(header);

                var picker = new BoundPicker {
                    Margin = new Thickness(20, 0),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                picker.SetBinding(VisualElement.IsVisibleProperty, "IsEditMode");
                // The picker lists PossibleValues, and SelectedItem binds to the item's Selected
                // property. No mode is given, so the default mode declared by SelectedItemProperty
                // applies.
                picker.SetBinding(BoundPicker.ItemsSourceProperty, "PossibleValues");
                picker.SetBinding(BoundPicker.SelectedItemProperty, "Selected");
                grid.Children.Add(picker);

                return grid;
            }

            /// <summary>
            /// Builds one tap icon. The image loads the named file, its visibility follows the
            /// given binding, and a single tap runs the command found at commandPath on the row's
            /// item.
            /// </summary>
            private static NativeImage CreateIcon(string source, BindingBase visibility, string commandPath) {
                var icon = new NativeImage();
                icon.SetBinding(VisualElement.IsVisibleProperty, visibility);
                icon.Source = ImageSource.FromFile(source);
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
                icon.GestureRecognizers.Add(tap);
                return icon;
            }

            /// <summary>
            /// Gives the view a proportional position while keeping its own AutoSize size. For
            /// example, (0.9, 0.2) means 90 percent across and 20 percent down the space left over
            /// after the view's size.
            /// </summary>
            private static void Place(View view, double x, double y) {
                AbsoluteLayout.SetLayoutBounds(view, new Rectangle(x, y, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.PositionProportional);
            }

            /// <summary>
            /// Reads Application.Current on every call and casts the entry to T. A missing key
            /// throws from the indexer, and an entry of another type throws InvalidCastException;
            /// this includes a boxed number of a different numeric type.
            /// </summary>
            private static T FromResources<T>(string key) {
                return (T)Application.Current.Resources[key];
            }
        }

        /// <summary>
        /// Builds a collapsible group. The group's Title is the header, and a repeater of its Items
        /// is the expanding content, with each item drawn through GroupItemTemplateSelector.
        /// </summary>
        private object LoadGroupTemplate ()
        {
            AquaMaster.App.Visuals.Controls.ExpandableView __root = new AquaMaster.App.Visuals.Controls.ExpandableView ();
            // A new name scope is created for each instantiation, with the root registered as EV.
            // A lookup of EV made within this cell therefore finds this cell's root rather than
            // another cell's.
            global::Xamarin.Forms.Internals.NameScope namescope = new global::Xamarin.Forms.Internals.NameScope ();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope (__root, namescope);
            ((global::Xamarin.Forms.Internals.INameScope)namescope).RegisterName ("EV", __root);

            global::Xamarin.Forms.Label __label = new global::Xamarin.Forms.Label ();
            // The header label and the repeater get the same scope, so names resolved from them
            // use the scope that holds EV.
            global::Xamarin.Forms.Internals.NameScope.SetNameScope (__label, namescope);
            global::AquaMaster.App.Visuals.Helpers.GroupItemRepeater __groupItemRepeater = new global::AquaMaster.App.Visuals.Helpers.GroupItemRepeater ();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope (__groupItemRepeater, namescope);
            global::AquaMaster.App.Visuals.Helpers.GroupItemTemplateSelector itemTemplateSelector = new global::AquaMaster.App.Visuals.Helpers.GroupItemTemplateSelector ();

            // Adds 5 units above and below each group. The editable variant sets no margin.
            __root.SetValue (global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness (0, 5, 0, 5));
            // The feed and release commands come from the group object. When ExpandableView runs
            // them is decided inside that control.
            __root.SetBinding (AquaMaster.App.Visuals.Controls.ExpandableView.FeedDataCommandProperty, "FeedDataCommand");
            __root.SetBinding (AquaMaster.App.Visuals.Controls.ExpandableView.ReleaseDataCommandProperty, "ReleaseDataCommand");
            // The open state is kept on the group, so a rebuilt cell opens as the user left it.
            __root.SetBinding (AquaMaster.App.Visuals.Controls.ExpandableView.IsExpandedProperty, "IsExpanded");

            __label.Style = (global::Xamarin.Forms.Style)Resources["WhiteGroupStyle"];
            __label.SetBinding (global::Xamarin.Forms.Label.TextProperty, "Title");
            __root.SetValue (AquaMaster.App.Visuals.Controls.ExpandableView.HeaderProperty, __label);

            // The binding path "Items" must resolve to Item elements, because the repeater is
            // typed on Item.
            __groupItemRepeater.SetBinding (global::AquaMasterCommon.RepeaterView<AquaMaster.App.UI.Item>.ItemsSourceProperty, "Items");
            // Each built group gets its own selector, the one created above.
            __groupItemRepeater.SetValue (global::AquaMasterCommon.RepeaterView<AquaMaster.App.UI.Item>.ItemTemplateSelectorProperty, itemTemplateSelector);
            __root.SetValue (AquaMaster.App.Visuals.Controls.ExpandableView.ExpanderProperty, __groupItemRepeater);

            return __root;
        }

        private sealed partial class DateTimeConfigItemTemplate
        {
            /// <summary>
            /// Builds the date-time settings row. Unlike the text and option rows, it returns the
            /// bordered layout itself, and the DateTimeControl editor sits inside that layout
            /// rather than in an outer grid.
            /// </summary>
            internal object LoadDataTemplate()
            {
                BorderedAbsoluteLayout borderedAbsoluteLayout = new BorderedAbsoluteLayout();
                borderedAbsoluteLayout.BackgroundColor = (Color)GetResource("FrameBorderColor");
                borderedAbsoluteLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ValueText", converter: (IValueConverter)GetResource("Ivvc")));
                // The OnPlatform value is converted implicitly to a double for the running
                // platform, 75 or 50 as in the other rows.
                borderedAbsoluteLayout.HeightRequest = new OnPlatform<double> {
                    Android = 75,
                    WinPhone = 75,
                    iOS = 50
                };

                FillingFrame fillingFrame = new FillingFrame();
                fillingFrame.BackgroundColor = (Color)GetResource("MainBackgroundColor");
                borderedAbsoluteLayout.Children.Add(fillingFrame);

                Label label = new Label();
                // Widths and heights of -1 equal AbsoluteLayout.AutoSize, so the label keeps its
                // own size.
                label.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.1, 0.2, -1, -1));
                label.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.PositionProportional);
                label.Style = (Style)GetResource("BigWhiteHeaderStyle");
                label.SetBinding(Label.TextProperty, new Binding("Title"));
                borderedAbsoluteLayout.Children.Add(label);

                Label valueLabel = new Label();
                valueLabel.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.1, 0.9, -1, -1));
                valueLabel.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.PositionProportional);
                valueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditMode", converter: (IValueConverter)GetResource("Emc")));
                valueLabel.Style = (Style)GetResource("SmallBlueValueStyle");
                // Both value labels go through the converter registered as
                // DateTimeHexToStringConverter, so the bound text is shown in that converter's
                // form rather than as stored.
                valueLabel.SetBinding(Label.TextProperty, new Binding("ValueText", converter: (IValueConverter)GetResource("DateTimeHexToStringConverter")));
                borderedAbsoluteLayout.Children.Add(valueLabel);

                Label editedValueLabel = new Label();
                editedValueLabel.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.5, 0.9, -1, -1));
                editedValueLabel.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.PositionProportional);
                editedValueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditMode", converter: (IValueConverter)GetResource("Emc")));
                editedValueLabel.Style = (Style)GetResource("SmallRedValueStyle");
                editedValueLabel.SetBinding(Label.TextProperty, new Binding("EditedValueText", converter: (IValueConverter)GetResource("DateTimeHexToStringConverter")));
                borderedAbsoluteLayout.Children.Add(editedValueLabel);

                DateTimeControl dateTimeControl = new DateTimeControl();
                // With All flags the control is 0.8 of the row wide and 0.4 high. On a 300 by 75
                // row it measures 240 by 30 and sits at x = 0.1 × (300 − 240) = 6 and y = 0.5 ×
                // (75 − 30) = 22.5, the vertical middle.
                dateTimeControl.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.1, 0.5, 0.8, 0.4));
                dateTimeControl.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.All);
                // Shown only while IsEditMode is true, like the save and undo icons.
                dateTimeControl.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditMode"));
                // Two-way, so edits in the control are written back to EditedValueText through the
                // same converter in reverse. The bound value and the control value must round-trip
                // through "DateTimeHexConverter".
                dateTimeControl.SetBinding(DateTimeControl.ValueProperty, new Binding("EditedValueText", BindingMode.TwoWay, (IValueConverter)GetResource("DateTimeHexConverter")));
                borderedAbsoluteLayout.Children.Add(dateTimeControl);

                StackLayout stackLayout = new StackLayout();
                stackLayout.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.9, 0.2, -1, -1));
                stackLayout.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.PositionProportional);
                stackLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
                stackLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);

                NativeImage nativeImage = new NativeImage();
                nativeImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditMode", converter: (IValueConverter)GetResource("Emc")));
                // The cast turns the file-name string into an ImageSource through its implicit
                // conversion.
                nativeImage.SetValue(Image.SourceProperty, (ImageSource)"ic_edit.png");
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("StartEditConfigValueCommand"));
                tapGestureRecognizer.NumberOfTapsRequired = 1;
                nativeImage.GestureRecognizers.Add(tapGestureRecognizer);
                stackLayout.Children.Add(nativeImage);

                NativeImage saveImage = new NativeImage();
                saveImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditMode"));
                saveImage.SetValue(Image.SourceProperty, (ImageSource)"ic_save.png");
                TapGestureRecognizer saveTap = new TapGestureRecognizer();
                saveTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SaveEditConfigValueCommand"));
                saveTap.NumberOfTapsRequired = 1;
                saveImage.GestureRecognizers.Add(saveTap);
                stackLayout.Children.Add(saveImage);

                NativeImage deleteImage = new NativeImage();
                deleteImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("EditedValueText", converter: (IValueConverter)GetResource("Sne")));
                deleteImage.SetValue(Image.SourceProperty, (ImageSource)"ic_delete.png");
                TapGestureRecognizer deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ClearEditConfigValueCommand"));
                deleteTap.NumberOfTapsRequired = 1;
                deleteImage.GestureRecognizers.Add(deleteTap);
                stackLayout.Children.Add(deleteImage);

                NativeImage undoImage = new NativeImage();
                undoImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditMode"));
                undoImage.SetValue(Image.SourceProperty, (ImageSource)"ic_undo.png");
                TapGestureRecognizer undoTap = new TapGestureRecognizer();
                undoTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CancelEditConfigValueCommand"));
                undoTap.NumberOfTapsRequired = 1;
                undoImage.GestureRecognizers.Add(undoTap);
                stackLayout.Children.Add(undoImage);

                borderedAbsoluteLayout.Children.Add(stackLayout);
                return borderedAbsoluteLayout;
            }

            /// <summary>
            /// Looks up the key in Application.Current's dictionary, and callers cast the result. A
            /// missing key throws from the indexer, and a value of another type throws at the cast.
            /// </summary>
            private static object GetResource(string key)
            {
                return Application.Current.Resources[key];
            }
        }

        /// <summary>
        /// Builds the same group layout as LoadGroupTemplate but without the outer margin, and its
        /// items go through GroupEditableItemTemplateSelector. Only the root is placed in the new
        /// name scope.
        /// </summary>
        private object LoadEditableGroupTemplate()
        {
            var expandableView = new ExpandableView();
            var expandableViewNameScope = new NameScope();
            NameScope.SetNameScope(expandableView, expandableViewNameScope);
            ((INameScope)expandableViewNameScope).RegisterName("EV", expandableView);

            expandableView.SetBinding(ExpandableView.FeedDataCommandProperty, "FeedDataCommand");
            expandableView.SetBinding(ExpandableView.ReleaseDataCommandProperty, "ReleaseDataCommand");
            // The open state is kept on the group, so a rebuilt cell opens as the user left it.
            expandableView.SetBinding(ExpandableView.IsExpandedProperty, "IsExpanded");

            var label = new Label();
            label.Style = (Style)Resources["WhiteGroupStyle"];
            label.SetBinding(Label.TextProperty, "Title");
            expandableView.SetValue(ExpandableView.HeaderProperty, label);

            var groupItemRepeater = new GroupItemRepeater();
            groupItemRepeater.SetBinding(RepeaterView<Item>.ItemsSourceProperty, "Items");
            groupItemRepeater.SetValue(RepeaterView<Item>.ItemTemplateSelectorProperty, new GroupEditableItemTemplateSelector());
            expandableView.SetValue(ExpandableView.ExpanderProperty, groupItemRepeater);

            return expandableView;
        }

        private sealed partial class ProcessValuesGroupTemplate
        {
            /// <summary>
            /// Builds a process-values section: a header with the title and a logger button, then a
            /// grid with progress-bar items across the top and value-only items split into two
            /// columns.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var rootLayout = new StackLayout();
                // The whole section is shown only while the group's IsAvailable is true, bound
                // without a converter.
                rootLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAvailable"));

                // Header: title and logger button
                var headerGrid = new Grid { Margin = new Thickness(10, 20, 10, 0) };
                // Column 0 is Auto and sized to the title, and column 1 takes the remaining width.
                // The button's End option pushes it to the right edge of that column.
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var titleLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Style = (Style)Application.Current.Resources["BigWhiteBoldHeaderStyle"],
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(titleLabel, 0);
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                headerGrid.Children.Add(titleLabel);

                // Only Android and WinPhone entries are set, and the WinPhone file sits under
                // Assets. The value is converted for the running platform when it is cast to
                // ImageSource below.
                var chartSource = new OnPlatform<ImageSource>
                {
                    Android = new FileImageSource { File = "ic_chart.png" },
                    WinPhone = new FileImageSource { File = "Assets/ic_chart.png" }
                };

                // The color and font-size casts unbox the stored entries. MainThemeColor must be a
                // Color and SmallFont must be a double, because a boxed int would throw
                // InvalidCastException.
                var loggerButton = new ImageButton
                {
                    BackgroundColor = (Color)Application.Current.Resources["MainThemeColor"],
                    BorderColor = Color.Transparent,
                    FontSize = (double)Application.Current.Resources["SmallFont"],
                    HorizontalOptions = LayoutOptions.End,
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(loggerButton, 1);
                loggerButton.SetBinding(Button.CommandProperty, new Binding("LoggerCommand"));
                loggerButton.SetValue(ImageButton.ImageTintColorProperty, Color.FromRgb(207, 245, 235));
                // Shown according to LoggerOption through the converter registered as Innvc. A tap
                // runs the item's LoggerCommand.
                loggerButton.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("LoggerOption", converter: (IValueConverter)Application.Current.Resources["Innvc"]));
                loggerButton.SetValue(ImageButton.OrientationProperty, ImageOrientation.ImageToLeft);
                // The translated text is fetched once, when the cell is built, and assigned as a
                // plain string rather than bound. ProvideValue receives no service provider here.
                loggerButton.Text = new TranslateExtension { Text = "Label.Common.Logger" }.ProvideValue(null);
                loggerButton.SetValue(AquaMaster.Core.Controls.ImageButton.SourceProperty, (ImageSource)chartSource);
                headerGrid.Children.Add(loggerButton);

                rootLayout.Children.Add(headerGrid);

                // Items: progress bars on top, value-only items in two columns below
                var itemsGrid = new Grid { Margin = new Thickness(10, 5, 10, 10) };
                // Row 0 is Auto for the progress bars, and row 1 takes the rest. The two star
                // columns split the width evenly, so a 300-wide grid gives each value-only column
                // 150.
                itemsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                itemsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                itemsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                itemsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var progressBarRepeater = new GroupItemRepeater();
                Grid.SetRow(progressBarRepeater, 0);
                Grid.SetColumn(progressBarRepeater, 0);
                // Spanning both columns gives the progress bars the full width above the two
                // value-only lists.
                Grid.SetColumnSpan(progressBarRepeater, 2);
                // OneWay bindings let each repeater read its list from the group without writing
                // anything back. Each repeater also gets its own selector instance.
                progressBarRepeater.SetBinding(RepeaterView<Item>.ItemsSourceProperty, new Binding("ProgressBarItems", BindingMode.OneWay));
                progressBarRepeater.SetValue(RepeaterView<Item>.ItemTemplateSelectorProperty, new GroupItemTemplateSelector());
                itemsGrid.Children.Add(progressBarRepeater);

                var leftValueOnlyRepeater = new GroupItemRepeater();
                Grid.SetRow(leftValueOnlyRepeater, 1);
                Grid.SetColumn(leftValueOnlyRepeater, 0);
                leftValueOnlyRepeater.SetBinding(RepeaterView<Item>.ItemsSourceProperty, new Binding("ValueOnlyItems1", BindingMode.OneWay));
                leftValueOnlyRepeater.SetValue(RepeaterView<Item>.ItemTemplateSelectorProperty, new GroupItemTemplateSelector());
                itemsGrid.Children.Add(leftValueOnlyRepeater);

                var rightValueOnlyRepeater = new GroupItemRepeater();
                Grid.SetRow(rightValueOnlyRepeater, 1);
                Grid.SetColumn(rightValueOnlyRepeater, 1);
                rightValueOnlyRepeater.SetBinding(RepeaterView<Item>.ItemsSourceProperty, new Binding("ValueOnlyItems2", BindingMode.OneWay));
                rightValueOnlyRepeater.SetValue(RepeaterView<Item>.ItemTemplateSelectorProperty, new GroupItemTemplateSelector());
                itemsGrid.Children.Add(rightValueOnlyRepeater);

                // An extra grid wraps the items grid. It adds one layout level and holds no other
                // child.
                var itemsContainer = new Grid();
                itemsContainer.Children.Add(itemsGrid);

                rootLayout.Children.Add(itemsContainer);
                return rootLayout;
            }
        }

        /// <summary>
        /// Builds the version-one series cell. Date sits over Time in column 0, and ValueOne sits
        /// in column 3, spanning both rows so it is vertically centred. Columns 1 and 2 stay empty
        /// but still take their share of the width.
        /// </summary>
        private ViewCell LoadValueTimeCell()
        {
            var grid = new Grid();
            // Parameterless row and column definitions default to one star each, so space is
            // shared equally. On a 320-wide cell, each of the four columns is 80 wide.
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            var dateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)Resources["WhiteValueStyle"],
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(dateLabel, 0);
            Grid.SetColumn(dateLabel, 0);
            dateLabel.SetBinding(Label.TextProperty, "Date");
            grid.Children.Add(dateLabel);

            var valueLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)Resources["WhiteValueStyle"],
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(valueLabel, 0);
            Grid.SetRowSpan(valueLabel, 2);
            Grid.SetColumn(valueLabel, 3);
            valueLabel.SetBinding(Label.TextProperty, "ValueOne");
            grid.Children.Add(valueLabel);

            var timeLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)Resources["WhiteValueStyle"],
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(timeLabel, 1);
            Grid.SetColumn(timeLabel, 0);
            timeLabel.SetBinding(Label.TextProperty, "Time");
            grid.Children.Add(timeLabel);

            return new ViewCell { View = grid };
        }

		private sealed partial class SeriesRecordv2Template
		{
			/// <summary>
			/// The parents the template is built in: the application, which holds the styles.
			/// </summary>
			private readonly object[] parentValues = { Application.Current };

			/// <summary>
			/// Builds the same grid as LoadValueTimeCell with ValueTwo added in column 2, and both
			/// values span the two rows. Styles are found through FindStyle instead of a direct
			/// dictionary index.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var grid = new Grid();
				grid.RowDefinitions.Add(new RowDefinition());
				grid.RowDefinitions.Add(new RowDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition());

				grid.Children.Add(CreateValueLabel("Date", 0, 0, 1));
				grid.Children.Add(CreateValueLabel("ValueTwo", 0, 2, 2));
				grid.Children.Add(CreateValueLabel("ValueOne", 0, 3, 2));
				grid.Children.Add(CreateValueLabel("Time", 1, 0, 1));

				var cell = new ViewCell();
				cell.View = grid;
				return cell;
			}

			/// <summary>
			/// Makes one centred label bound to path in the given cell. A span of 1 is the grid
			/// default, so SetRowSpan is called only for other spans, with the same result either
			/// way.
			/// </summary>
			private Label CreateValueLabel(string path, int row, int column, int rowSpan)
			{
				var label = new Label();
				Grid.SetRow(label, row);
				if (rowSpan != 1)
				{
					Grid.SetRowSpan(label, rowSpan);
				}
				Grid.SetColumn(label, column);
				label.HorizontalOptions = LayoutOptions.Center;
				label.Style = FindStyle("WhiteValueStyle");
				label.SetBinding(Label.TextProperty, path);
				label.VerticalOptions = LayoutOptions.Center;
				return label;
			}

			/// <summary>
			/// Looks up the style first in each captured parent and then in Application.Current,
			/// and returns the first entry found under the key. An Application is not a
			/// VisualElement, so for it the first check fails and the second one can match. A value
			/// of another type becomes null through the as cast, as does a key found nowhere, so
			/// the label is left with a null style instead of throwing.
			/// </summary>
			private Style FindStyle(string key)
			{
				object value;
				if (parentValues != null)
				{
					// The parents were captured when this object was created in the app
					// constructor. A null element fails both casts and is skipped.
					foreach (var parent in parentValues)
					{
						var element = parent as VisualElement;
						if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
						{
							return value as Style;
						}

						var application = parent as Application;
						if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out value))
						{
							return value as Style;
						}
					}
				}

				// Application.Current is read at build time, so this also covers an application
				// that became current after the parents were captured.
				var current = Application.Current;
				if (current != null && current.Resources != null && current.Resources.TryGetValue(key, out value))
				{
					return value as Style;
				}

				return null;
			}
		}

        private sealed partial class SeriesRecordv3Template
        {
            /// <summary>
            /// Adds a third value. Date and Time sit in column 0, and ValueThree, ValueTwo and
            /// ValueOne fill columns 1 to 3, each value spanning both rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                Grid grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                grid.Children.Add(CreateValueLabel(0, 1, 0, "Date"));
                grid.Children.Add(CreateValueLabel(0, 2, 1, "ValueThree"));
                grid.Children.Add(CreateValueLabel(0, 2, 2, "ValueTwo"));
                grid.Children.Add(CreateValueLabel(0, 2, 3, "ValueOne"));
                grid.Children.Add(CreateValueLabel(1, 2, 0, "Time"));

                ViewCell viewCell = new ViewCell();
                viewCell.View = grid;
                return viewCell;
            }

            /// <summary>
            /// The parameter order here is row, row span, column, path, unlike the v2 helper. The
            /// style is read with a direct cast, so a missing WhiteValueStyle throws instead of
            /// yielding null.
            /// </summary>
            private static Label CreateValueLabel(int row, int rowSpan, int column, string path)
            {
                Label label = new Label();
                Grid.SetRow(label, row);
                Grid.SetRowSpan(label, rowSpan);
                Grid.SetColumn(label, column);
                label.HorizontalOptions = LayoutOptions.Center;
                label.Style = (Style)Application.Current.Resources["WhiteValueStyle"];
                label.SetBinding(Label.TextProperty, path);
                label.VerticalOptions = LayoutOptions.Center;
                return label;
            }
        }

        /// <summary>
        /// Builds the smaller item registered under GroupItemTemplateDiagnosticInfo. An outer grid
        /// in the border color holds an inner grid whose bottom margin of 1 lets that color show as
        /// a one-unit line under the row. The variant from CreateSmallerValueItemTemplate, under
        /// the First key, also has a margin of 1 on top.
        /// </summary>
        private View LoadSmallerValueItem()
        {
            Grid grid = new Grid { BackgroundColor = (Color) Resources["FrameBorderColor"] };
            // Bound straight to IsAvailableAndWithValue, with no converter.
            grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAvailableAndWithValue"));
            Grid contentGrid = new Grid { Margin = new Thickness(0,0,0,1) };
            // The height cast unboxes RepeaterItemSmallerHeightDisplay, so that entry must be
            // stored as a double.
            AbsoluteLayout itemLayout = new AbsoluteLayout { BackgroundColor = (Color)Resources["FrameBackgroundColor"],HeightRequest = (double) Resources["RepeaterItemSmallerHeightDisplay"] };

            {
                Label label = new Label
                {
                    Style = (Style) Resources["BigWhiteHeaderStyle"],
                    YAlign = TextAlignment.Center
                };
                // With All flags the label is 0.8 of the width and half the height, centred. On a
                // 200-wide row it runs from x 20 to 180.
                AbsoluteLayout.SetLayoutBounds(label, new Rectangle(.5, .5, .8, .5));
                AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.All);
                label.SetBinding(Label.TextProperty, new Binding("Title"));
                itemLayout.Children.Add(label);
                NativeImage nimg = new NativeImage();
                // The image is 0.1 of the width, placed at 0.9 × (width − 0.1 × width). On a
                // 200-wide row it runs from 162 to 182, vertically centred.
                AbsoluteLayout.SetLayoutBounds(nimg, new Rectangle(.9, .5, .1, .5));
                AbsoluteLayout.SetLayoutFlags(nimg, AbsoluteLayoutFlags.All);
                // The image source is produced from ValueText by the converter registered as Isvc.
                nimg.SetBinding(Image.SourceProperty, new Binding("ValueText", converter: (IValueConverter)Resources["Isvc"]));
                itemLayout.Children.Add(nimg);
                contentGrid.Children.Add(itemLayout);
                grid.Children.Add(contentGrid);
                return grid;
            }
        }

        /// <summary>
        /// Builds the smaller repeater item: a framed row with the title on the left
        /// and the value shown as an image on the right.
        /// </summary>
        internal DataTemplate CreateSmallerValueItemTemplate()
        {
            // The lambda captures this application, so Resources are read each time the template
            // is instantiated, not when the DataTemplate is created.
            return new DataTemplate(() =>
            {
                var frameGrid = new Grid
                {
                    BackgroundColor = (Color)Resources["FrameBorderColor"]
                };
                frameGrid.SetBinding(VisualElement.IsVisibleProperty, "IsAvailableAndWithValue");

                // A margin of 1 on top and bottom lets the outer grid's border color show above
                // and below the row.
                var contentGrid = new Grid
                {
                    Margin = new Thickness(0, 1, 0, 1)
                };

                var itemLayout = new AbsoluteLayout
                {
                    BackgroundColor = (Color)Resources["FrameBackgroundColor"],
                    HeightRequest = (double)Resources["RepeaterItemSmallerHeightDisplay"]
                };

                var titleLabel = new Label();
                AbsoluteLayout.SetLayoutBounds(titleLabel, new Rectangle(0.5, 0.5, 0.8, 0.5));
                AbsoluteLayout.SetLayoutFlags(titleLabel, AbsoluteLayoutFlags.All);
                titleLabel.Style = (Style)Resources["BigWhiteHeaderStyle"];
                titleLabel.SetBinding(Label.TextProperty, "Title");
                // Centres the text within the label's half-height band. LoadSmallerValueItem sets
                // the same thing through the older YAlign property.
                titleLabel.VerticalTextAlignment = TextAlignment.Center;
                itemLayout.Children.Add(titleLabel);

                var valueImage = new NativeImage();
                AbsoluteLayout.SetLayoutBounds(valueImage, new Rectangle(0.9, 0.5, 0.1, 0.5));
                AbsoluteLayout.SetLayoutFlags(valueImage, AbsoluteLayoutFlags.All);
                valueImage.SetBinding(Image.SourceProperty, new Binding("ValueText", converter: (IValueConverter)Resources["Isvc"]));
                itemLayout.Children.Add(valueImage);

                contentGrid.Children.Add(itemLayout);
                frameGrid.Children.Add(contentGrid);

                return frameGrid;
            });
        }
	}
}
