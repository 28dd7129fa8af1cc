using System.Collections.Generic;
using System.Xml.Serialization;

namespace AquaMaster.Core.AmDevice.Definition
{
    /// <summary>
    /// A titled group of items; Dependency names the security bit that unlocks it, null when the
    /// group is always shown.
    /// </summary>
    public class PageItemsGroup
    {
        [XmlAttribute("title")]
        public string GroupTitle { get; set; }

        [XmlAttribute("dependency")]
        public string Dependency { get; set; }

        [XmlElement("Item")]
        public List<GroupItem> GroupItems { get; set; } = new List<GroupItem>();
    }
}
