using System.Collections.Generic;
using System.Xml.Serialization;

namespace AquaMaster.Core.AmDevice.Definition
{
    /// <summary>
    /// One page of the device definition (process values, configuration or diagnostics).
    /// </summary>
    public class PageDefinition
    {
        [XmlElement("Group")]
        public List<PageItemsGroup> PageItemsGroups { get; set; } = new List<PageItemsGroup>();
    }
}
