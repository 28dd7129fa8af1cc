namespace AquaMaster.App
{
	using Xamarin.Forms;

	public partial class AquaMasterApp : global::Xamarin.Forms.Application
	{
		private sealed partial class w
		{
			/// <summary>
			/// Builds the list cell: a 2x4 grid with Date over Time in column 0 and ValueTwo,
			/// ValueOne in columns 2 and 3 spanning both rows. Column 1 holds no label and stays as
			/// a spacer.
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

			private Label CreateValueLabel(string path, int row, int column, int rowSpan)
			{
				var label = new Label();
				Grid.SetRow(label, row);
				if (rowSpan != 1)
				{
					// Only spans other than 1 are set, since 1 is already the grid default.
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
			/// Searches parentValues in order, first match wins, then Application.Current; returns
			/// null when no resource has the key, leaving the label unstyled.
			/// </summary>
			private Style FindStyle(string key)
			{
				object value;
				if (parentValues != null)
				{
					foreach (var parent in parentValues)
					{
						var element = parent as VisualElement;
						if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out value))
						{
							// A resource under the key that is not a Style also yields null here,
							// and ends the search.
							return value as Style;
						}

						var application = parent as Application;
						if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out value))
						{
							return value as Style;
						}
					}
				}

				var current = Application.Current;
				if (current != null && current.Resources != null && current.Resources.TryGetValue(key, out value))
				{
					return value as Style;
				}

				return null;
			}
		}
	}
}
