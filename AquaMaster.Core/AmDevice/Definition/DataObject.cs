using System.Xml.Serialization;

namespace AquaMaster.Core.AmDevice.Definition
{
    /// <summary>
    /// One data object of the device definition. Value is not part of the definition file: the
    /// presentation objects write the current device's bytes into it before decoding.
    /// </summary>
    public class DataObject
    {
        [XmlAttribute("subsys")]
        public byte SubsysIndex { get; set; }

        [XmlAttribute("index")]
        public byte DataObjectIndex { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// A valueDataType name of the definition vocabulary (see ValueDataTypeMap).
        /// </summary>
        [XmlAttribute("type")]
        public string DataType { get; set; }

        [XmlAttribute("precision")]
        public byte Precision { get; set; }

        /// <summary>
        /// Name of the enum table that translates the raw value, null when there is none.
        /// </summary>
        [XmlAttribute("enum")]
        public string EnumTableName { get; set; }

        [XmlAttribute("response")]
        public bool ResponseExpected { get; set; } = true;

        /// <summary>
        /// Whether the device accepts a write; a write to a read-only object is a permission error.
        /// </summary>
        [XmlAttribute("writable")]
        public bool Writable { get; set; }

        /// <summary>
        /// Smallest accepted value in invariant culture, null when unbounded; a write outside
        /// Minimum..Maximum is a range error.
        /// </summary>
        [XmlAttribute("min")]
        public string Minimum { get; set; }

        [XmlAttribute("max")]
        public string Maximum { get; set; }

        /// <summary>
        /// The value a new device holds, as text in invariant culture.
        /// </summary>
        [XmlAttribute("default")]
        public string Default { get; set; }

        [XmlIgnore]
        public byte[] Value { get; set; }
    }
}
