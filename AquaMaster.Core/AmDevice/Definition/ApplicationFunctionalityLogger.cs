using System.Collections.Generic;
using System.Xml.Serialization;

namespace AquaMaster.Core.AmDevice.Definition
{
    /// <summary>
    /// A logger the application can read out. Name has the form "Logger&lt;Type&gt;RecordRetrieval".
    /// </summary>
    public class ApplicationFunctionalityLogger
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        public LoggerDescription Logger { get; set; }
    }

    public class LoggerDescription
    {
        [XmlAttribute("title")]
        public string Title { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Security bit name that unlocks the logger; a logger without one is never offered.
        /// </summary>
        [XmlAttribute("dependency")]
        public string Dependency { get; set; }

        public LoggerRetrival Retrival { get; set; }

        public LoggerRecordFormat RecordFormat { get; set; }
    }

    /// <summary>
    /// The data object the logger records are read from.
    /// </summary>
    public class LoggerRetrival
    {
        [XmlAttribute("subsys")]
        public byte SubsysIndex { get; set; }

        [XmlAttribute("index")]
        public byte DataObjectIndex { get; set; }
    }

    public class LoggerRecordFormat
    {
        [XmlElement("Field")]
        public List<RecordField> Records { get; set; } = new List<RecordField>();
    }

    /// <summary>
    /// One field of a logger record, in record order; the DATE_TIME field is the record time.
    /// </summary>
    public class RecordField
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("type")]
        public string DataType { get; set; }

        [XmlAttribute("units")]
        public string Units { get; set; }
    }
}
