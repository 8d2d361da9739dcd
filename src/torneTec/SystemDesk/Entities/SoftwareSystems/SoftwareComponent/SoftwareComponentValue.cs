using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.Topology;

namespace torneTec.SystemDesk.Entities.SoftwareSystems.SoftwareComponent
{
    /// <summary>
    /// A software component. It is mapped explicitly to an ECU instance through that ECU
    /// instance's AddMappedSoftwareComponentValue, or implicitly through a mapped composition
    /// that owns it.
    /// </summary>
    public class SoftwareComponentValue : BaseElement
    {
        /// <summary>
        /// Gets the ECU instance the component is mapped to explicitly, or null. A copy keeps it.
        /// </summary>
        public EcuInstanceValue Ecu
        {
            get
            {
                return ecu;
            }

            internal set
            {
                if (ecu != value)
                {
                    ecu = value;
                    OnPropertyChanged("Ecu");
                }
            }
        }

        /// <summary>
        /// Returns whether the component is mapped explicitly to an ECU instance.
        /// </summary>
        public bool IsMappedExplicit()
        {
            return ecu != null;
        }

        /// <summary>
        /// Returns whether the component is mapped only implicitly: not explicitly, but a
        /// composition that owns it is mapped.
        /// </summary>
        public bool IsMappedImplicit()
        {
            return !IsMappedExplicit() && GetEcuOfOwningCompositionValue() != null;
        }

        /// <summary>
        /// Returns the ECU instance of the nearest owning composition that is mapped, or null when
        /// no owning composition is mapped.
        /// </summary>
        public EcuInstanceValue GetEcuOfOwningCompositionValue()
        {
            for (CompositionValue composition = GetFirstOwnerOfType<CompositionValue>(); composition != null; composition = composition.GetFirstOwnerOfType<CompositionValue>())
            {
                if (composition.Ecu != null)
                {
                    return composition.Ecu;
                }
            }
            return null;
        }

        private EcuInstanceValue ecu;
    }
}
