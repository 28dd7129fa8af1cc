/*
 * Extends the one-value record with a second value, which the two-value factory overload fills.
 */
namespace AquaMaster.App.POs.SeriesRecord
{
    using System;

    public class SeriesRecordPOv2 : SeriesRecordPOv1
    {
        
        public Object ValueTwo { get; set; }
        

        public SeriesRecordPOv2(DateTime date) : base(date)
        {
        }
    }
}
