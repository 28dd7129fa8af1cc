/*
 * This view shows a logger's series as a list with a header row. Setting LoggerData, by binding or
 * by the setter, runs Refresh. Refresh wraps the series in a SeriesToListAdapter using Spacing and
 * labels up to three value columns.
 */
using AquaMaster.Core;
using Xamarin.Forms;
using AquaMaster.Core.Logger;
using Xamarin.Forms.Xaml;
using AquaMaster.App.Adapters;
using System.Linq;
using AquaMaster.Core.Extensions;

namespace AquaMaster.App.Visuals.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoggerSeriesList : ContentView
    {
        public static readonly BindableProperty LoggerDataProperty =
       BindableProperty.Create("LoggerData", typeof(LoggerData), typeof(LoggerSeriesList), null, BindingMode.OneWay, null, LoggerSeriesUpdated);



        public LoggerData LoggerData
        {
            get { return (LoggerData)GetValue(LoggerDataProperty); }
            // A direct set refreshes here, and the change callback also refreshes when the value
            // differs.
            set { SetValue(LoggerDataProperty, value); Refresh(); }
        }

        public int Spacing { get; set; }
        public string Date { get; set; }
        public string Header { get; set; }
        public string HeaderUnits { get; set; }

       


        /// <summary>
        /// This is rebuilt on each non-empty Refresh and is also used as the list's item source.
        /// </summary>
        public SeriesToListAdapter SeriesPO;

        static void LoggerSeriesUpdated(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((LoggerSeriesList)bindable).Refresh();
        }

        public LoggerSeriesList()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Spacing is read only here, so it must be set before LoggerData to take effect.
        /// </summary>
        public void Refresh()
        {
            // If the data or its series is null or empty, nothing changes and the previous list
            // and labels stay shown.
            if (LoggerData?.Series != null)
            if (LoggerData.Series.Any())
            {
                    SeriesPO = new SeriesToListAdapter(LoggerData.Series, this.Spacing);

                    ListPO.ItemsSource = SeriesPO;
                    DateLabel.Text = "Label.Date".Translate();
                    // The headers are cleared first so a shorter series list leaves no stale
                    // names. For example, with two series, ValueThree stays empty.
                    ValueOne.Text = "";
                    ValueTwo.Text = "";
                    ValueThree.Text = "";
                    
                    if (LoggerData.Series.Count >= 1)
                    {
                        // Each header reads "Name [Units]", and the series beyond the third get no
                        // header here.
                        ValueOne.Text = $"{LoggerData.Series[0].Name} [{LoggerData.Series[0].Units}]";
                    }
                    if (LoggerData.Series.Count >= 2)
                    {
                        ValueTwo.Text = $"{LoggerData.Series[1].Name} [{LoggerData.Series[1].Units}]";
                    }
                    if (LoggerData.Series.Count >= 3)
                    {
                        ValueThree.Text = $"{LoggerData.Series[2].Name} [{LoggerData.Series[2].Units}]";
                    }
                }
            
            
           
        }
    }
}
