/*
 * Defines the kinds of configuration edit and the messenger message that carries one: which data
 * object and subsystem it addresses, the raw text value, a bit position and whether the device
 * answers.
 */
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    public enum ConfigValueChangedEventType
    {
        Changed,
        Removed,
        Cleared
    }

    /// <summary>
    /// An edit of one configuration data object: a new value, or the edit removed or cleared.
    /// </summary>
    public class ConfigValueChangedEvent : MvxMessage
    {
        /// <summary>
        /// Every value is fixed here; the properties have getters only.
        /// </summary>
        public ConfigValueChangedEvent(object sender, ConfigValueChangedEventType type, byte dataObjectIndex,
            byte subSysIndex, string rawValue, int bitPosition, bool responseExpected) : base(sender)
        {
            EventType = type;
            DataObjectIndex = dataObjectIndex;
            SubSysIndex = subSysIndex;
            // rawValue is kept as given, without parsing.
            NewValue = rawValue;
            BitPosition = bitPosition;
            ExpectedResponse = responseExpected;
        }

        public ConfigValueChangedEventType EventType { get; }

        public byte DataObjectIndex { get; }

        public byte SubSysIndex { get; }

        public string NewValue { get; }

        public int BitPosition { get; }

        public bool ExpectedResponse { get; }
    }
}
