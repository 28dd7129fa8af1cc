using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using AquaMaster.Core.AmDevice.Binder;

namespace AquaMaster.Core.AmDevice.Definition.AquaMaster
{
    /// <summary>
    /// A device description file (DDF): the device's data objects, enum tables, the three pages,
    /// its security feature, its loggers and its own translations. Read with Parse.
    /// </summary>
    [XmlRoot("DeviceDefinition")]
    public class DeviceDefinition
    {
        /// <summary>
        /// Security bit returned for a dependency name the definition does not know; it is never
        /// unlocked.
        /// </summary>
        public const byte UnknownSecurityBit = 255;

        private const string DefaultLanguage = "en";

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(DeviceDefinition));

        /// <summary>
        /// Image shown for each notification display format when the notification is active.
        /// </summary>
        public static IDictionary<string, string> NamurImages { get; } = new Dictionary<string, string>
        {
            { "NAMUR_FAILURE_NOTIFICATION", "namur_failure.png" },
            { "NAMUR_CHECK_NOTIFICATION", "namur_check.png" },
            { "NAMUR_OUT_OF_SPEC_NOTIFICATION", "namur_out_of_spec.png" },
            { "NAMUR_MAINTENANCE_NOTIFICATION", "namur_maintenance.png" }
        };

        private Dictionary<string, Dictionary<string, string>> _translations;

        public string DeviceTypeName { get; set; }

        public string DeviceTypeCode { get; set; }

        public string DeviceDescriptionVersion { get; set; }

        public SecurityFeature SecurityFeature { get; set; }

        [XmlArray("DataObjects"), XmlArrayItem("DataObject")]
        public List<DataObject> DataObjects { get; set; } = new List<DataObject>();

        [XmlArray("EnumTables"), XmlArrayItem("EnumTable")]
        public List<EnumTable> EnumTables { get; set; } = new List<EnumTable>();

        public PageDefinition ProcessValuesPage { get; set; }

        public PageDefinition ConfigurationPage { get; set; }

        public PageDefinition DiagnosticPage { get; set; }

        [XmlArray("Loggers"), XmlArrayItem("Functionality")]
        public List<ApplicationFunctionalityLogger> ApplicationLoggerFunctionalities { get; set; } =
            new List<ApplicationFunctionalityLogger>();

        [XmlArray("Translations"), XmlArrayItem("Language")]
        public List<DdfLanguage> Translations { get; set; } = new List<DdfLanguage>();

        /// <summary>
        /// Enum table name to (raw value text to translation id).
        /// </summary>
        [XmlIgnore]
        public IDictionary<string, Dictionary<string, string>> EnumDictionaries { get; set; } =
            new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// The bit of the security value that unlocks the dependency; UnknownSecurityBit when the
        /// name is unknown.
        /// </summary>
        public byte GetSecurityBit(string dependency)
        {
            var bit = SecurityFeature?.Bits.FirstOrDefault(b => b.Name == dependency);
            return bit?.Position ?? UnknownSecurityBit;
        }

        /// <summary>
        /// The definition's text for the id in that language, null when it has none.
        /// </summary>
        public string GetTranslationFromDdf(string lang, string id)
        {
            if (lang == null || id == null)
                return null;

            if (_translations == null)
            {
                _translations = new Dictionary<string, Dictionary<string, string>>();
                foreach (var language in Translations.Where(l => l.Code != null))
                {
                    Dictionary<string, string> texts;
                    if (!_translations.TryGetValue(language.Code, out texts))
                        _translations[language.Code] = texts = new Dictionary<string, string>();
                    foreach (var text in language.Texts.Where(t => t.Id != null))
                        texts[text.Id] = text.Value ?? string.Empty;
                }
            }

            // A language the definition does not have at all falls back to its English texts.
            Dictionary<string, string> languageTexts;
            string translation;
            return (_translations.TryGetValue(lang, out languageTexts) || _translations.TryGetValue(DefaultLanguage, out languageTexts))
                   && languageTexts.TryGetValue(id, out translation)
                ? translation
                : null;
        }

        /// <summary>
        /// Reads a definition file and links its references; null when the text is not a complete
        /// definition (no type name or version, no pages, or a reference to a missing data object
        /// or enum table).
        /// </summary>
        public static DeviceDefinition Parse(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return null;

            try
            {
                DeviceDefinition definition;
                using (var reader = new StringReader(xml))
                {
                    definition = (DeviceDefinition)Serializer.Deserialize(reader);
                }

                if (string.IsNullOrEmpty(definition?.DeviceTypeName)
                    || string.IsNullOrEmpty(definition.DeviceDescriptionVersion)
                    || definition.ProcessValuesPage == null
                    || definition.ConfigurationPage == null
                    || definition.DiagnosticPage == null)
                    return null;

                return DefinitionBinder.Bind(definition) ? definition : null;
            }
            catch (InvalidOperationException)
            {
                // XmlSerializer reports malformed or foreign XML this way.
                return null;
            }
        }
    }
}
