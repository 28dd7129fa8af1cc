using System.Xml.Serialization;
using AquaMaster.Core.AmDevice.Binder;

namespace AquaMaster.Core.AmDevice.Definition
{
    /// <summary>
    /// One shown item. The definition file names its data objects (value, units, percentage,
    /// status); DefinitionBinder links them into DataObjectHolder.
    /// </summary>
    public class GroupItem
    {
        [XmlAttribute("title")]
        public string ItemTitle { get; set; }

        [XmlAttribute("format")]
        public string DisplayFormat { get; set; } = "VALUE_ONLY";

        [XmlAttribute("dependency")]
        public string Dependency { get; set; }

        [XmlAttribute("value")]
        public string ValueName { get; set; }

        [XmlAttribute("units")]
        public string UnitsName { get; set; }

        [XmlAttribute("percentage")]
        public string PercentageName { get; set; }

        [XmlAttribute("status")]
        public string StatusName { get; set; }

        /// <summary>
        /// Bit of a BITS value the item shows; 100 means none.
        /// </summary>
        [XmlAttribute("bit")]
        public byte BitPosition { get; set; } = 100;

        [XmlIgnore]
        public DataObjectHolder DataObjectHolder { get; set; }
    }
}
