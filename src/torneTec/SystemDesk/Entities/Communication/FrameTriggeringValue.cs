using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Communication
{
    /// <summary>
    /// The triggering of a frame on a physical channel. It references the frame and the connector
    /// ports that send or receive it.
    /// </summary>
    public class FrameTriggeringValue : BaseElement
    {
        /// <summary>
        /// Creates a triggering without frame and ports.
        /// </summary>
        public FrameTriggeringValue()
        {
            framePorts = new EntityList<ObjectReference>(this);
        }

        /// <summary>
        /// Gets the triggered frame (a reference, kept by a copy).
        /// </summary>
        public FrameValue Frame { get; internal set; }

        /// <summary>
        /// Gets the references to the ports that use the triggering; the caller adds them.
        /// </summary>
        public EntityList<ObjectReference> FramePorts
        {
            get { return framePorts; }
        }

        private readonly EntityList<ObjectReference> framePorts;
    }
}
