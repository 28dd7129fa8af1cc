/*
 * Code-behind for a legend entry that shows a series colour and name. The view binds its XAML to
 * itself, so setting SeriesColor or SeriesName changes what it displays.
 */
using Xamarin.Forms;

namespace AquaMaster.App.Visuals.Controls
{
    public partial class ChartSeriesLegend : ContentView
    {
        public BindableProperty SeriesColorProperty = BindableProperty.Create(
            "SeriesColor",
            typeof(Color),
            typeof(ChartSeriesLegend),
            Color.White,
            BindingMode.TwoWay);

        public BindableProperty SeriesNameProperty = BindableProperty.Create(
            "SeriesName",
            typeof(string),
            typeof(ChartSeriesLegend),
            string.Empty,
            BindingMode.TwoWay);

        public ChartSeriesLegend()
        {
            InitializeComponent();

            // Makes the XAML bindings resolve against this control's own properties. SeriesColor
            // defaults to white and SeriesName to an empty string.
            BindingContext = this;
        }

        public Color SeriesColor
        {
            get { return (Color)GetValue(SeriesColorProperty); }
            set { SetValue(SeriesColorProperty, value); }
        }

        public string SeriesName
        {
            get { return (string)GetValue(SeriesNameProperty); }
            set { SetValue(SeriesNameProperty, value); }
        }
    }
}
