using System.Collections.Generic;
using System.Xml.Serialization;

namespace AquaMaster.Core.AmDevice.Definition
{
    /// <summary>
    /// Raw value text (as the value converter shows it, e.g. "2") to the translation id shown.
    /// </summary>
    public class EnumTable
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("Entry")]
        public List<EnumEntry> Entries { get; set; } = new List<EnumEntry>();
    }

    public class EnumEntry
    {
        [XmlAttribute("value")]
        public string Value { get; set; }

        [XmlAttribute("text")]
        public string Text { get; set; }
    }

    /// <summary>
    /// The definition's own texts in one language.
    /// </summary>
    public class DdfLanguage
    {
        [XmlAttribute("Code")]
        public string Code { get; set; }

        [XmlElement("Text")]
        public List<DdfText> Texts { get; set; } = new List<DdfText>();
    }

    public class DdfText
    {
        [XmlAttribute("Id")]
        public string Id { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
