/*
 * Messenger message that reports the new screen orientation in Current, as an Orientation value
 * given at construction.
 */
using AquaMaster.Core.Services.OrientationService;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Events.Logic
{
    /// <summary>
    /// The screen orientation has changed.
    /// </summary>
    public class OrientationChangedEvent : MvxMessage
    {
        public OrientationChangedEvent(object sender, Orientation current) : base(sender)
        {
            Current = current;
        }

        public Orientation Current { get; }
    }
}
