using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Communication
{
    /// <summary>
    /// The network communication of a system: its frames, I-PDUs, I-signals and I-PDU groups,
    /// which channels trigger and ECU instances use.
    /// </summary>
    public class CommunicationValue : BaseElement
    {
        /// <summary>
        /// Creates an empty network communication.
        /// </summary>
        public CommunicationValue()
        {
            frames = new EntityList<FrameValue>(this);
            iPdus = new EntityList<IPduValue>(this);
            iSignals = new EntityList<ISignalValue>(this);
            iPduGroups = new EntityList<IPduGroupValue>(this);
        }

        /// <summary>
        /// Gets the frames.
        /// </summary>
        public EntityList<FrameValue> Frames
        {
            get { return frames; }
        }

        /// <summary>
        /// Gets the I-PDUs.
        /// </summary>
        public EntityList<IPduValue> IPdus
        {
            get { return iPdus; }
        }

        /// <summary>
        /// Gets the I-signals.
        /// </summary>
        public EntityList<ISignalValue> ISignals
        {
            get { return iSignals; }
        }

        /// <summary>
        /// Gets the I-PDU groups.
        /// </summary>
        public EntityList<IPduGroupValue> IPduGroups
        {
            get { return iPduGroups; }
        }

        private readonly EntityList<FrameValue> frames;
        private readonly EntityList<IPduValue> iPdus;
        private readonly EntityList<ISignalValue> iSignals;
        private readonly EntityList<IPduGroupValue> iPduGroups;
    }
}
