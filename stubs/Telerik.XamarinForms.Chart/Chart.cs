// Stands in for Telerik's Xamarin.Forms chart (Telerik.XamarinForms.Chart): the chart, its axes, grid, behaviours and
// line series as plain Forms objects holding what the app sets. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Reflection;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Chart
{
    /// <summary>A chart with a horizontal and a vertical axis; its series are drawn against them.</summary>
    public class RadCartesianChart : View
    {
        public static readonly BindableProperty PaletteNameProperty =
            BindableProperty.Create(nameof(PaletteName), typeof(string), typeof(RadCartesianChart));

        public static readonly BindableProperty SelectionPaletteNameProperty =
            BindableProperty.Create(nameof(SelectionPaletteName), typeof(string), typeof(RadCartesianChart));

        public static readonly BindableProperty HorizontalAxisProperty =
            BindableProperty.Create(nameof(HorizontalAxis), typeof(CartesianAxis), typeof(RadCartesianChart));

        public static readonly BindableProperty VerticalAxisProperty =
            BindableProperty.Create(nameof(VerticalAxis), typeof(CartesianAxis), typeof(RadCartesianChart));

        public static readonly BindableProperty GridProperty =
            BindableProperty.Create(nameof(Grid), typeof(CartesianChartGrid), typeof(RadCartesianChart));

        public string PaletteName
        {
            get => (string)GetValue(PaletteNameProperty);
            set => SetValue(PaletteNameProperty, value);
        }

        public string SelectionPaletteName
        {
            get => (string)GetValue(SelectionPaletteNameProperty);
            set => SetValue(SelectionPaletteNameProperty, value);
        }

        public CartesianAxis HorizontalAxis
        {
            get => (CartesianAxis)GetValue(HorizontalAxisProperty);
            set => SetValue(HorizontalAxisProperty, value);
        }

        public CartesianAxis VerticalAxis
        {
            get => (CartesianAxis)GetValue(VerticalAxisProperty);
            set => SetValue(VerticalAxisProperty, value);
        }

        public CartesianChartGrid Grid
        {
            get => (CartesianChartGrid)GetValue(GridProperty);
            set => SetValue(GridProperty, value);
        }

        public ObservableCollection<CartesianSeries> Series { get; } = new ObservableCollection<CartesianSeries>();
    }

    /// <summary>A behaviour of the chart; it goes into the chart's Behaviors.</summary>
    public abstract class ChartBehavior : Behavior<RadCartesianChart>
    {
    }

    /// <summary>Lets the user pan and zoom the plot.</summary>
    public class ChartPanAndZoomBehavior : ChartBehavior
    {
        /// <summary>
        /// In this stub the behaviour attaches no gestures, and HandleDoubleTap is only stored.
        /// Telerik's behaviour pans and zooms the plot on the user's gestures.
        /// </summary>
        public static readonly BindableProperty HandleDoubleTapProperty =
            BindableProperty.Create(nameof(HandleDoubleTap), typeof(bool), typeof(ChartPanAndZoomBehavior), false);

        public bool HandleDoubleTap
        {
            get => (bool)GetValue(HandleDoubleTapProperty);
            set => SetValue(HandleDoubleTapProperty, value);
        }
    }

    public enum AxisLabelFitMode
    {
        None,
        MultiLine,
        Rotate,
    }

    /// <summary>
    /// This stub has only two modes, whereas Telerik's enum also has OnTicksPadded.
    /// </summary>
    public enum AxisPlotMode
    {
        BetweenTicks,
        OnTicks,
    }

    /// <summary>
    /// This stub has only three units, whereas Telerik's enum also has others such as Second, Week,
    /// Month and Year.
    /// </summary>
    public enum TimeInterval
    {
        Minute,
        Hour,
        Day,
    }

    [Flags]
    public enum GridLineVisibility
    {
        None = 0,
        X = 1,
        Y = 2,
        XY = X | Y,
    }

    public abstract class CartesianAxis : BindableObject
    {
        public static readonly BindableProperty LabelFitModeProperty =
            BindableProperty.Create(nameof(LabelFitMode), typeof(AxisLabelFitMode), typeof(CartesianAxis), AxisLabelFitMode.None);

        public static readonly BindableProperty LabelTextColorProperty =
            BindableProperty.Create(nameof(LabelTextColor), typeof(Color), typeof(CartesianAxis), Color.Default);

        public static readonly BindableProperty LabelFormatterProperty =
            BindableProperty.Create(nameof(LabelFormatter), typeof(IContentFormatter), typeof(CartesianAxis));

        public AxisLabelFitMode LabelFitMode
        {
            get => (AxisLabelFitMode)GetValue(LabelFitModeProperty);
            set => SetValue(LabelFitModeProperty, value);
        }

        public Color LabelTextColor
        {
            get => (Color)GetValue(LabelTextColorProperty);
            set => SetValue(LabelTextColorProperty, value);
        }

        /// <summary>Turns an axis value into its label text; null shows the value's own text.</summary>
        public IContentFormatter LabelFormatter
        {
            get => (IContentFormatter)GetValue(LabelFormatterProperty);
            set => SetValue(LabelFormatterProperty, value);
        }
    }

    /// <summary>A time axis whose labels sit every MajorStep units of MajorStepUnit.</summary>
    public class DateTimeContinuousAxis : CartesianAxis
    {
        public static readonly BindableProperty GapLengthProperty =
            BindableProperty.Create(nameof(GapLength), typeof(double), typeof(DateTimeContinuousAxis), 0d);

        public static readonly BindableProperty PlotModeProperty =
            BindableProperty.Create(nameof(PlotMode), typeof(AxisPlotMode), typeof(DateTimeContinuousAxis), AxisPlotMode.BetweenTicks);

        public static readonly BindableProperty MajorStepUnitProperty =
            BindableProperty.Create(nameof(MajorStepUnit), typeof(TimeInterval), typeof(DateTimeContinuousAxis), TimeInterval.Day);

        public static readonly BindableProperty MajorStepProperty =
            BindableProperty.Create(nameof(MajorStep), typeof(double), typeof(DateTimeContinuousAxis), 0d);

        public double GapLength
        {
            get => (double)GetValue(GapLengthProperty);
            set => SetValue(GapLengthProperty, value);
        }

        public AxisPlotMode PlotMode
        {
            get => (AxisPlotMode)GetValue(PlotModeProperty);
            set => SetValue(PlotModeProperty, value);
        }

        public TimeInterval MajorStepUnit
        {
            get => (TimeInterval)GetValue(MajorStepUnitProperty);
            set => SetValue(MajorStepUnitProperty, value);
        }

        public double MajorStep
        {
            get => (double)GetValue(MajorStepProperty);
            set => SetValue(MajorStepProperty, value);
        }
    }

    /// <summary>
    /// This class is empty in the stub, whereas Telerik's numerical axis also has range and step
    /// settings such as Minimum, Maximum and MajorStep.
    /// </summary>
    public class NumericalAxis : CartesianAxis
    {
    }

    /// <summary>The lines and stripes behind the plot.</summary>
    public class CartesianChartGrid : BindableObject
    {
        public static readonly BindableProperty MajorLineColorProperty =
            BindableProperty.Create(nameof(MajorLineColor), typeof(Color), typeof(CartesianChartGrid), Color.Default);

        public static readonly BindableProperty MajorLineThicknessProperty =
            BindableProperty.Create(nameof(MajorLineThickness), typeof(double), typeof(CartesianChartGrid), 1d);

        public static readonly BindableProperty MajorLinesVisibilityProperty =
            BindableProperty.Create(nameof(MajorLinesVisibility), typeof(GridLineVisibility), typeof(CartesianChartGrid), GridLineVisibility.None);

        public static readonly BindableProperty StripLinesVisibilityProperty =
            BindableProperty.Create(nameof(StripLinesVisibility), typeof(GridLineVisibility), typeof(CartesianChartGrid), GridLineVisibility.None);

        public Color MajorLineColor
        {
            get => (Color)GetValue(MajorLineColorProperty);
            set => SetValue(MajorLineColorProperty, value);
        }

        public double MajorLineThickness
        {
            get => (double)GetValue(MajorLineThicknessProperty);
            set => SetValue(MajorLineThicknessProperty, value);
        }

        public GridLineVisibility MajorLinesVisibility
        {
            get => (GridLineVisibility)GetValue(MajorLinesVisibilityProperty);
            set => SetValue(MajorLinesVisibilityProperty, value);
        }

        public GridLineVisibility StripLinesVisibility
        {
            get => (GridLineVisibility)GetValue(StripLinesVisibilityProperty);
            set => SetValue(StripLinesVisibilityProperty, value);
        }
    }

    /// <summary>Reads one value (category or value) of a data point from an item of a series.</summary>
    public abstract class DataPointBinding
    {
        public abstract object GetValue(object item);
    }

    /// <summary>Reads the public property of that name.</summary>
    public class PropertyNameDataPointBinding : DataPointBinding
    {
        public PropertyNameDataPointBinding(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }

        public override object GetValue(object item)
        {
            return item?.GetType().GetRuntimeProperty(PropertyName)?.GetValue(item);
        }
    }

    public abstract class CartesianSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CartesianSeries));

        public static readonly BindableProperty DisplayNameProperty =
            BindableProperty.Create(nameof(DisplayName), typeof(string), typeof(CartesianSeries));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string DisplayName
        {
            get => (string)GetValue(DisplayNameProperty);
            set => SetValue(DisplayNameProperty, value);
        }

        public DataPointBinding CategoryBinding { get; set; }

        public DataPointBinding ValueBinding { get; set; }
    }

    /// <summary>Points (category, value) of its items joined by a line.</summary>
    public class LineSeries : CartesianSeries
    {
        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Color), typeof(LineSeries), Color.Default);

        public static readonly BindableProperty StrokeThicknessProperty =
            BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(LineSeries), 1d);

        public Color Stroke
        {
            get => (Color)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }
    }

    /// <summary>Base of axis label formatters for values of type T.</summary>
    public abstract class LabelFormatterBase<T> : IContentFormatter
    {
        public abstract string FormatTypedValue(T value);

        public string FormatValue(object value)
        {
            return FormatTypedValue((T)value);
        }
    }
}
