using System.Collections.Generic;
using AquaMaster.Core.AmDevice;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// A configuration template was loaded onto the current device as its pending edits.
    /// </summary>
    public class TemplateLoadedEvent : MvxMessage
    {
        public TemplateLoadedEvent(object sender, IList<DeviceValue> editedConfigValues) : base(sender)
        {
            EditedConfigValues = editedConfigValues;
        }

        public IList<DeviceValue> EditedConfigValues { get; }
    }
}
