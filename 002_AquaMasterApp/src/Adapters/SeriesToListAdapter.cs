/*
 * Presents a list of series as a read-only list of records, one per time step, where record i
 * combines the value at index i from every series. Records are built on first access and cached in
 * an array sized from the first series' record count. All series are indexed in step, and the time
 * of each record comes from the first series. The number of series, one to three, picks which
 * record type is built.
 */
using System.Linq;
using System.Collections.Generic;
using AquaMaster.Core.Logger;
using AquaMaster.App.POs;
using AquaMaster.App.POs.SeriesRecord;

namespace AquaMaster.App.Adapters
{
    public class SeriesToListAdapter : IList<SeriesRecordPO>
    {
        /// <summary>
        /// Source series. Record i of each series goes into output record i.
        /// </summary>
        private IList<Series> _series;
        private readonly int _spacing;
        /// <summary>
        /// Stays zero when no series are given, so the list is then empty.
        /// </summary>
        private int _count;
        /// <summary>
        /// Cache of built records. A null slot means the record has not been built yet.
        /// </summary>
        private SeriesRecordPO[] _seriesPO;

        #region IEnumerable<SeriesRecordPO> implementation

        /// <summary>
        /// Goes through GetRecord, so enumerating the list also fills the cache.
        /// </summary>
        public IEnumerator<SeriesRecordPO> GetEnumerator()
        {
            for (int i = 0; i < _count; i++)
            {
                yield return GetRecord(i);
            }
        }

        #endregion

        #region IEnumerable implementation

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        public SeriesToListAdapter(IList<Series> series, int spacing)
        {
            _series = series;
            _spacing = spacing;

            if (_series.Any())
            {
                // Only the first series sets the count, so every other series must have at least
                // this many records or GetRecord fails when it indexes them.
                _count = _series[0].Records.Count;
            }

            _seriesPO = new SeriesRecordPO [_count];
        }

        public void Add(SeriesRecordPO item)
        {
            throw new System.NotImplementedException();
        }

        public void Clear()
        {
            throw new System.NotImplementedException();
        }

        public bool Contains(SeriesRecordPO item)
        {
            throw new System.NotImplementedException();
        }

        public void CopyTo(SeriesRecordPO[] array, int arrayIndex)
        {
            throw new System.NotImplementedException();
        }

        public bool Remove(SeriesRecordPO item)
        {
            throw new System.NotImplementedException();
        }

        public int Count
        {
            get { return _count; }
        }

        public bool IsReadOnly
        {
            // Always true, so callers should not expect to add, remove or replace records.
            get { return true; }
        }

        public int IndexOf(SeriesRecordPO item)
        {
            throw new System.NotImplementedException();
        }

        public void Insert(int index, SeriesRecordPO item)
        {
            throw new System.NotImplementedException();
        }

        public void RemoveAt(int index)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Reads go through the same lazy cache as enumeration.
        /// </summary>
        public SeriesRecordPO this[int index]
        {
            get { return GetRecord(index); }
            set { throw new System.NotImplementedException(); }
        }

        /// <summary>
        /// Builds the record for an index on first request and returns the cached one afterwards.
        /// An index at or past the count skips the build, and the array access then throws
        /// IndexOutOfRangeException, as does a negative index. With four or more series no branch
        /// matches, so null is stored and returned.
        /// </summary>
        private SeriesRecordPO GetRecord (int index)
        {
            if (index < _count
                && _seriesPO[index] == null)
            {
                SeriesRecordPO seriesRecordPO = null; 
                var time = _series [0].Records [index].Time;

                // For example, with two series and index 3, this builds a SeriesRecordPOv2 with
                // series 0's time at record 3, ValueOne from series 0 record 3 and ValueTwo from
                // series 1 record 3.
                if (_series.Count == 1)
                {
                    seriesRecordPO = new SeriesRecordPOv1(time)
                    {
                        ValueOne = _series [0].Records [index].Value,
                    };          
                }
                else if (_series.Count == 2)
                {
                    seriesRecordPO = new SeriesRecordPOv2(time)
                    {
                        ValueOne = _series [0].Records [index].Value,
                        ValueTwo = _series [1].Records [index].Value,
                    };  
                }
                else if (_series.Count == 3)
                {
                    seriesRecordPO = new SeriesRecordPOv3(time)
                    {
                        ValueOne = _series [0].Records [index].Value,
                        ValueTwo = _series [1].Records [index].Value,
                        ValueThree = _series [2].Records [index].Value,  
                    };  
                }

                _seriesPO [index] = seriesRecordPO;
            }

            return _seriesPO [index];
        }
    }
}
