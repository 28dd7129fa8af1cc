using System.Collections.Generic;
using System.Xml.Serialization;

namespace AquaMaster.Core.AmDevice.Definition
{
    /// <summary>
    /// The data object holding the device's unlocked access levels, and the bit of each
    /// dependency name in it.
    /// </summary>
    public class SecurityFeature
    {
        [XmlAttribute("subsys")]
        public byte SubsysIndex { get; set; }

        [XmlAttribute("index")]
        public byte DataObjectIndex { get; set; }

        [XmlElement("Bit")]
        public List<SecurityBit> Bits { get; set; } = new List<SecurityBit>();
    }

    public class SecurityBit
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("position")]
        public byte Position { get; set; }
    }
}
