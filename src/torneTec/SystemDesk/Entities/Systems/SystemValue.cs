using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.SoftwareSystems.SoftwareComponent;
using torneTec.SystemDesk.Entities.Topology;

namespace torneTec.SystemDesk.Entities.Systems
{
    /// <summary>
    /// A system: its hardware topology, its network communication and its software
    /// compositions.
    /// </summary>
    public class SystemValue : BaseElement
    {
        /// <summary>
        /// Creates a system without topology and compositions, with an empty network
        /// communication.
        /// </summary>
        public SystemValue()
        {
            networkCommunication = new CommunicationValue();
            networkCommunication.Owner = this;
            compositions = new EntityList<CompositionValue>(this);
        }

        /// <summary>
        /// Gets or sets the hardware topology, which the system owns; null when it has none.
        /// Setting it raises PropertyChanged ("HardwareTopology").
        /// </summary>
        public TopologyValue HardwareTopology
        {
            get { return hardwareTopology; }
            set { SetOwnedValue(ref hardwareTopology, value, "HardwareTopology"); }
        }

        /// <summary>
        /// Gets the network communication, which the system owns.
        /// </summary>
        public CommunicationValue NetworkCommunication
        {
            get { return networkCommunication; }
        }

        /// <summary>
        /// Gets the software compositions of the system.
        /// </summary>
        public EntityList<CompositionValue> Compositions
        {
            get { return compositions; }
        }

        private readonly EntityList<CompositionValue> compositions;
        private TopologyValue hardwareTopology;
        private CommunicationValue networkCommunication;
    }
}
