/*
 * Holds the type name, type code and description version copied from a device definition, with an
 * optional command for a per-item delete action.
 */
using System.Windows.Input;

namespace AquaMaster.App.Logic.Presentation.PresentationObjects
{
    public class DeviceDefinitionPO
    {
        public DeviceDefinitionPO()
        {
        }

        public DeviceDefinitionPO(AquaMaster.Core.AmDevice.Definition.AquaMaster.DeviceDefinition device)
        {
            DeviceTypeName = device.DeviceTypeName;
            DeviceTypeCode = device.DeviceTypeCode;
            DeviceDescriptionVersion = device.DeviceDescriptionVersion;
        }

        /// <summary>
        /// Chains to the copying constructor and then stores the command; the parameterless
        /// constructor leaves every property null.
        /// </summary>
        public DeviceDefinitionPO(AquaMaster.Core.AmDevice.Definition.AquaMaster.DeviceDefinition device,
            ICommand buttonCommand) :
                this(device)
        {
            DeleteButtonCommand = buttonCommand;
        }

        public ICommand DeleteButtonCommand { get; set; }

        public string DeviceTypeName { get; set; }

        public string DeviceTypeCode { get; set; }

        public string DeviceDescriptionVersion { get; set; }
    }
}
