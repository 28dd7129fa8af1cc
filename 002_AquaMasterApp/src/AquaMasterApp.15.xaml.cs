using Xamarin.Forms;

namespace AquaMaster.App
{
	public partial class AquaMasterApp : Application
    {
        private sealed partial class z
        {
            /// <summary>
            /// Builds the row cell: a 2x4 grid where column 0 stacks date over time and columns 1
            /// to 3 hold values spanning both rows. The order is ValueThree, ValueTwo, ValueOne
            /// from left to right.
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
                // Time sits in row 1 of column 0, under Date, so Date spans only one row.
                grid.Children.Add(CreateValueLabel(1, 2, 0, "Time"));

                ViewCell viewCell = new ViewCell();
                viewCell.View = grid;
                return viewCell;
            }

            private static Label CreateValueLabel(int row, int rowSpan, int column, string path)
            {
                Label label = new Label();
                Grid.SetRow(label, row);
                Grid.SetRowSpan(label, rowSpan);
                Grid.SetColumn(label, column);
                label.HorizontalOptions = LayoutOptions.Center;
                // Throws if the app resources lack "WhiteValueStyle" when the template is loaded.
                label.Style = (Style)Application.Current.Resources["WhiteValueStyle"];
                // Binds against the row's binding context, so each item needs these property
                // names.
                label.SetBinding(Label.TextProperty, path);
                label.VerticalOptions = LayoutOptions.Center;
                return label;
            }
        }
    }
}
