/*
 * A series record that carries a single value beside its formatted date and time.
 */
using System;

namespace AquaMaster.App.POs.SeriesRecord
{
    public class SeriesRecordPOv1 : SeriesRecordPO
    {
        public object ValueOne { get; set; }


        public SeriesRecordPOv1(DateTime date) : base(date)
        {
        }
    }
}
