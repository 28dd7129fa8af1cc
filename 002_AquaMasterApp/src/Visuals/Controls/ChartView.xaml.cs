/*
 * Draws logger data as a line chart with a matching colour legend, and picks the time axis's major
 * step from the view's width. When LoggerData is set, Refresh rebuilds one LineSeries and one
 * legend entry per series, colouring both from a three-colour palette loaded at construction. When
 * the view is given a size, the width is divided into 40-unit slots and the first series' time
 * range is spread across them to choose a day, hour or minute step for the axis.
 */
using System;
using System.Linq;
using AquaMaster.App.Helpers;
using AquaMaster.Core.Parsers;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Telerik.XamarinForms.Chart;
using AquaMaster.Core.Logger;

namespace AquaMaster.App.Visuals.Controls
{
    public partial class ChartView : ContentView
    {
        #region Private variables

        private const string ColorKey = "ChartColorSeries";

        /// <summary>
        /// Width in layout units given to each horizontal-axis step; OnSizeAllocated divides the
        /// view width by it.
        /// </summary>
        private const int Spacing = 40;
        /// <summary>
        /// Filled once by InitializeColors; Refresh and AddLegendLabel index it with the same
        /// counter so a line and its legend entry share a colour.
        /// </summary>
        private Color[] _colorSheme;
        private Color _oneSerieStroke;

        #endregion

        #region Constructor

        public ChartView()
        {
            // Must run first: it creates Chart and Legend, which Refresh and CalculateMajorUnit
            // use.
            InitializeComponent();

            InitializeColors();
        }

        #endregion
        #region Public properties

        public LoggerData LoggerData
        {
            get { return (LoggerData)GetValue(LoggerDataProperty); }
            set
            {
                SetValue(LoggerDataProperty, value);
                Refresh();
            }
        }
        #endregion

        #region Binding events

        public static readonly BindableProperty LoggerDataProperty =
            BindableProperty.Create("LoggerData", typeof(LoggerData), typeof(ChartView), null,
                propertyChanged: LoggerDataChanged);

        private static void LoggerDataChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((ChartView)bindable).Refresh();
        }

        #endregion

        #region Overrides

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Returns only when both sizes are non-positive; a zero width with a positive height
            // still reaches CalculateMajorUnit, which stops on zero steps.
            if (width <= 0 && height <= 0)
            {
                return;
            }

            // The width is truncated before integer division, so a width of 399.7 gives 399 / 40 =
            // 9 steps.
            var rects = (int)width / Spacing;
            CalculateMajorUnit(rects);
        }

        private void CalculateMajorUnit(int steps)
        {
            if (LoggerData?.Series == null || !LoggerData.Series.Any() || !LoggerData.Series[0].Records.Any())
            {
                return;
            }

            if (steps <= 0) return;

            // The first and last records of the first series are taken as the range, so records
            // are treated as time-ordered and other series don't affect the axis.
            var startTime = LoggerData.Series[0].Records[0].Time;
            var endTime = LoggerData.Series[0].Records[LoggerData.Series[0].Records.Count - 1].Time;
            // Example: a 10-hour range over 10 steps gives exactly 1 hour, which is not greater
            // than an hour, so the minute branch runs with a major step of 60.
            var difference = (endTime.Ticks - startTime.Ticks) / steps;
            var timeStep = new TimeSpan(difference);

            // Stops when the range is shorter than one tick per step or the last record is earlier
            // than the first.
            if (timeStep.Ticks <= 0) return;

            // The branches below assume the XAML defines the horizontal axis as a
            // DateTimeContinuousAxis.
            var axis = Chart.HorizontalAxis as DateTimeContinuousAxis;

            // Only the whole part of the step in the chosen unit is kept, so a step of 1 day 20
            // hours becomes a major step of 1 day; a step under a minute becomes 1 minute.
            if (timeStep > TimeSpan.FromDays(1))
            {
                axis.MajorStepUnit = TimeInterval.Day;
                axis.LabelFormatter = new ChartDateLabelFormatter("HH:mm dd/MM/yy");
                axis.MajorStep = timeStep.Days;
            }
            else if (timeStep > TimeSpan.FromHours(1))
            {
                axis.MajorStepUnit = TimeInterval.Hour;
                axis.LabelFormatter = new ChartDateLabelFormatter("HH:mm dd/MM/yy");
                axis.MajorStep = (int)timeStep.TotalHours;
            }
            else
            {
                axis.MajorStepUnit = TimeInterval.Minute;
                axis.LabelFormatter = new ChartDateLabelFormatter("HH:mm:ss dd/MM/yy");
                axis.MajorStep = Math.Max(1, (int)timeStep.TotalMinutes);
            }



        }

        #endregion

        #region Private methods

        /// <summary>
        /// Reads application resources, so Application.Current must exist and hold these three
        /// colour keys before a ChartView is built.
        /// </summary>
        private void InitializeColors()
        {
            // The palette has only three entries; each series takes the next one in order, and a
            // fourth series starts again at the first.
            _colorSheme = new[]
            {
                (Color)Application.Current.Resources["ChartColorSeries1"],
                (Color)Application.Current.Resources["ChartColorSeries2"],
                (Color)Application.Current.Resources["ChartColorSeries3"]
            };
        }

        public void Refresh()
        {
            // Clearing before the null check leaves an empty chart and legend when there is no
            // data, and keeps repeat calls from adding duplicates.
            Chart.Series.Clear();
            Legend.Children.Clear();

            if (LoggerData?.Series == null || !LoggerData.Series.Any())
            {
                return;
            }

            var series = LoggerData.Series;
            int colorCounter = 0;
            foreach (var serieData in series)
            {
                var chartSeries = Chart.Series;

                // Each record is bound by property name, so record items must expose Time and
                // Value.
                var lineSeries = new LineSeries()
                {
                    ItemsSource = serieData.Records,
                    CategoryBinding = new PropertyNameDataPointBinding("Time"),
                    ValueBinding = new PropertyNameDataPointBinding("Value"),
                    StrokeThickness = 2,
                    Stroke = _colorSheme[colorCounter],
                    DisplayName = serieData.Name,
                };

                chartSeries.Add(lineSeries);
                // Legend text joins name and units, e.g. a series "Temp" in "C" shows "Temp [ C
                // ]".
                AddLegendLabel(colorCounter, $"{serieData.Name} [ {serieData.Units} ]");
                colorCounter = (colorCounter + 1) % _colorSheme.Length;
            }
        }

        private void AddLegendLabel(int colorIndex, string seriesName)
        {
            Legend.Children.Add(new ChartSeriesLegend()
            {
                SeriesName = seriesName,
                SeriesColor = _colorSheme[colorIndex]
            });
        }

        #endregion
    }
}
