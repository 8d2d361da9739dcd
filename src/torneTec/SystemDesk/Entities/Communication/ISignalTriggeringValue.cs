using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Communication
{
    /// <summary>
    /// The triggering of a signal on a physical channel. It references the signal and the connector
    /// ports that send or receive it.
    /// </summary>
    public class ISignalTriggeringValue : BaseElement
    {
        /// <summary>
        /// Creates a triggering without signal and ports.
        /// </summary>
        public ISignalTriggeringValue()
        {
            signalPorts = new EntityList<ObjectReference>(this);
        }

        /// <summary>
        /// Gets the triggered signal (a reference, kept by a copy).
        /// </summary>
        public ISignalValue ISignal { get; internal set; }

        /// <summary>
        /// Gets the references to the ports that use the triggering; the caller adds them.
        /// </summary>
        public EntityList<ObjectReference> SignalPorts
        {
            get { return signalPorts; }
        }

        private readonly EntityList<ObjectReference> signalPorts;
    }
}
