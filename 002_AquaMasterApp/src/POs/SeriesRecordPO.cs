/*
 * The base series record: the protected constructor formats the timestamp into Date and Time
 * strings, using the current culture's short date ("d") and long time ("T") patterns.
 */
using System;

namespace AquaMaster.App.POs
{
    public class SeriesRecordPO
    {
        public String Date { get; set; }
        public String Time { get; set; }

        protected SeriesRecordPO(DateTime date)
        {
            Date = date.ToString("d");
            Time = date.ToString("T");
        }
    }
}
