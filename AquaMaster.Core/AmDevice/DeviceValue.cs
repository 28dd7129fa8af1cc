namespace AquaMaster.Core.AmDevice
{
    /// <summary>
    /// The raw little-endian bytes of one data object, keyed by subsystem and data object index.
    /// </summary>
    public class DeviceValue
    {
        public byte DataObjectIndex { get; set; }

        public byte SubSysIndex { get; set; }

        public byte[] Value { get; set; }

        public bool ExpectResponse { get; set; }
    }
}
