using System;

namespace AquaMaster.Core.Logger
{
    /// <summary>
    /// One logged value; Value is a boxed float or double.
    /// </summary>
    public class Record
    {
        public DateTime Time { get; set; }

        public object Value { get; set; }

        public string Units { get; set; }
    }
}
