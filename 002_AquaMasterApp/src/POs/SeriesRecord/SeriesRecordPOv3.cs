/*
 * Adds a third value to the two-value record, and inherits ValueOne and ValueTwo.
 */
using System;

namespace AquaMaster.App.POs.SeriesRecord
{
    public class SeriesRecordPOv3 : SeriesRecordPOv2
    {
        public Object ValueThree { get; set; }


        public SeriesRecordPOv3(DateTime date) : base(date)
        {
        }
    }
}
