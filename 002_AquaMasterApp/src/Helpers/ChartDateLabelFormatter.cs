/*
 * Formats DateTime chart axis labels with the format string given at construction, in the current
 * culture, so "HH:mm" turns five past two in the afternoon into "14:05".
 */
using Telerik.XamarinForms.Chart;

namespace AquaMaster.App.Helpers
{
    using System;

    public class ChartDateLabelFormatter : LabelFormatterBase<DateTime>
    {
        private string _format;

        public ChartDateLabelFormatter(string format)
        {
            this._format = format;
        }

        public override string FormatTypedValue(DateTime value)
        {
            return value.ToString(this._format);
        }

        public Type ValueType
        {
            get;
        }

        public object ConvertionContext
        {
            get;
        }
    }
}
