/*
 * One quantity of a logger read-out with its translated units; Records holds one value per record
 * time, the times matching the other series.
 */
using System.Collections.Generic;

namespace AquaMaster.Core.Logger
{
    public class Series
    {
        /// <summary>
        /// The capacity only presizes the list; the logger service passes 0 and lets it grow.
        /// </summary>
        public Series(int capacity)
        {
            Records = new List<Record>(capacity);
        }

        public string Name { get; set; }

        public string Units { get; set; }

        public double Offset { get; set; }

        public Dictionary<string, string> UnitsDictionary { get; set; } = new Dictionary<string, string>();

        public List<Record> Records { get; set; }
    }
}
