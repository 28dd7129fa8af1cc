using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

using AquaMaster.Core.Extensions;
using AquaMaster.App.Behaviors;
using AquaMaster.App.Visuals.Controls;
using AquaMaster.Core.Controls;
using AquaMaster.App.Converters;
using AquaMaster.Core.Converters;
using GestureRecognizer=Xamarin.Forms.GestureRecognizer;
using TapGestureRecognizer=Xamarin.Forms.TapGestureRecognizer;
using Orientation=AquaMaster.App.Visuals.Controls.Orientation;
using ScrollToPosition=Xamarin.Forms.ScrollToPosition;
using AquaMaster.App.Visuals.Helpers;

namespace AquaMaster.App
{
    public partial class AquaMasterApp : global::Xamarin.Forms.Application
    {
        /// <summary>
        /// Builds one list row: date over time in the first column, and the value centred across
        /// both rows in the last column.
        /// </summary>
        private ViewCell LoadValueTimeCell()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            // Four default columns share the width equally, so each gets a quarter. Columns 1 and
            // 2 hold nothing and only separate the date and time from the value.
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
            // These paths resolve against the cell's binding context. A misspelt name leaves the
            // label blank instead of failing.
            dateLabel.SetBinding(Label.TextProperty, "Date");
            grid.Children.Add(dateLabel);

            var valueLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)Resources["WhiteValueStyle"],
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(valueLabel, 0);
            // Spanning both rows centres the value between the date and time lines.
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
    }
}
