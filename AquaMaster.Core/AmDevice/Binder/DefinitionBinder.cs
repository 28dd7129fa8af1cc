/*
 * Checks a deserialized definition and resolves its names in three passes. Enum tables become
 * lookup dictionaries, data objects are indexed by name, and each page item's value, units,
 * percentage and status names become a DataObjectHolder. It stops at the first bad entry, so on
 * false the definition may already have its EnumDictionaries replaced and some items bound; Parse
 * then returns null.
 */
using System.Collections.Generic;
using System.Linq;
using AquaMaster.Core.AmDevice.Definition;
using AquaMaster.Core.AmDevice.Definition.AquaMaster;

namespace AquaMaster.Core.AmDevice.Binder
{
    /// <summary>
    /// Links the names a definition file uses (item data objects, enum tables) to the objects they
    /// name.
    /// </summary>
    public static class DefinitionBinder
    {
        /// <summary>
        /// Fills EnumDictionaries and every item's DataObjectHolder; false when a name refers to
        /// nothing.
        /// </summary>
        public static bool Bind(DeviceDefinition definition)
        {
            // Built locally and assigned only after every table has passed.
            var enumDictionaries = new Dictionary<string, Dictionary<string, string>>();
            foreach (var table in definition.EnumTables)
            {
                // A table without a name, or a repeated name, rejects the whole definition.
                if (table.Name == null || enumDictionaries.ContainsKey(table.Name))
                    return false;
                // Entries without a value are dropped. For repeated values the first entry wins:
                // two entries valued "3" with texts A then B map "3" to A.
                enumDictionaries[table.Name] = table.Entries.Where(e => e.Value != null)
                    .GroupBy(e => e.Value)
                    .ToDictionary(g => g.Key, g => g.First().Text);
            }
            definition.EnumDictionaries = enumDictionaries;

            var dataObjects = new Dictionary<string, DataObject>();
            foreach (var dataObject in definition.DataObjects)
            {
                // Data objects must have a unique name and a data type. Any enum table they name
                // must be among the tables indexed above.
                if (dataObject.Name == null || dataObjects.ContainsKey(dataObject.Name) || dataObject.DataType == null)
                    return false;
                if (dataObject.EnumTableName != null && !enumDictionaries.ContainsKey(dataObject.EnumTableName))
                    return false;
                dataObjects[dataObject.Name] = dataObject;
            }

            // All three pages must be non-null; Parse checks this before calling Bind. Items from
            // every page share one data object index.
            var items = new[] { definition.ProcessValuesPage, definition.ConfigurationPage, definition.DiagnosticPage }
                .SelectMany(p => p.PageItemsGroups)
                .SelectMany(g => g.GroupItems);
            foreach (var item in items)
            {
                DataObject value, units, percentage, status;
                // Stops at the first name that cannot be resolved.
                if (!Find(dataObjects, item.ValueName, out value)
                    || !Find(dataObjects, item.UnitsName, out units)
                    || !Find(dataObjects, item.PercentageName, out percentage)
                    || !Find(dataObjects, item.StatusName, out status))
                    return false;

                item.DataObjectHolder = new DataObjectHolder
                {
                    Value = value,
                    Units = units,
                    PercentageValue = percentage,
                    Status = status,
                    BitPosition = item.BitPosition
                };
            }

            return true;
        }

        /// <summary>
        /// A null or empty name counts as found with a null object, so optional fields stay null. A
        /// non-empty name missing from the index fails.
        /// </summary>
        private static bool Find(Dictionary<string, DataObject> dataObjects, string name, out DataObject dataObject)
        {
            dataObject = null;
            return string.IsNullOrEmpty(name) || dataObjects.TryGetValue(name, out dataObject);
        }
    }
}
