/*
 * Picks the record class by how many values a sample has: one value gives SeriesRecordPOv1 and two
 * give SeriesRecordPOv2. No overload here builds SeriesRecordPOv3.
 */
using System;

namespace AquaMaster.App.POs.SeriesRecord
{
    public static class SeriesRecordFactory
    {
        public static SeriesRecordPO Get(DateTime dateTime, Object value)
        {
            return new SeriesRecordPOv1(dateTime) {ValueOne = value};
        }

        public static SeriesRecordPO Get(DateTime dateTime, Object value, Object value2)
        {
            return new SeriesRecordPOv2(dateTime) {ValueOne = value, ValueTwo = value2};
        }
    }
}
