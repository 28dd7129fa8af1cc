using System.Collections.Generic;

namespace AquaMaster.Core.Logger
{
    /// <summary>
    /// Records of one logger read-out, one series per recorded quantity, all sharing the same
    /// times. TranslatedTitles holds the column titles, among them "Timestamp".
    /// </summary>
    public class LoggerData
    {
        public LoggerRetrivalRequest Request { get; set; }

        public List<Series> Series { get; set; } = new List<Series>();

        public IDictionary<string, string> TranslatedTitles { get; set; } = new Dictionary<string, string>();
    }
}
