using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Communication
{
    /// <summary>
    /// The triggering of a PDU on a physical channel. It references the PDU and the connector
    /// ports that send or receive it.
    /// </summary>
    public class IPduTriggeringValue : BaseElement
    {
        /// <summary>
        /// Creates a triggering without PDU and ports.
        /// </summary>
        public IPduTriggeringValue()
        {
            iPduPorts = new EntityList<ObjectReference>(this);
        }

        /// <summary>
        /// Gets the triggered PDU (a reference, kept by a copy).
        /// </summary>
        public IPduValue IPdu { get; internal set; }

        /// <summary>
        /// Gets the references to the ports that use the triggering; the caller adds them.
        /// </summary>
        public EntityList<ObjectReference> IPduPorts
        {
            get { return iPduPorts; }
        }

        private readonly EntityList<ObjectReference> iPduPorts;
    }
}
