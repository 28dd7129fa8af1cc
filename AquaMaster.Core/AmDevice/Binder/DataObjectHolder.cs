using AquaMaster.Core.AmDevice.Definition;

namespace AquaMaster.Core.AmDevice.Binder
{
    /// <summary>
    /// The data objects one item shows; any of them may be null. BitPosition 100 means no bit.
    /// </summary>
    public class DataObjectHolder
    {
        public DataObject Value { get; set; }

        public DataObject Units { get; set; }

        public DataObject PercentageValue { get; set; }

        public DataObject Status { get; set; }

        public byte BitPosition { get; set; } = 100;
    }
}
