using torneTec.SystemDesk.Entities.EntityFoundation.Collections;

namespace torneTec.SystemDesk.Entities.SoftwareSystems.SoftwareComponent
{
    /// <summary>
    /// A composition of software components: atomic, adapter and calibration components and
    /// nested compositions. Mapping it maps its components implicitly.
    /// </summary>
    public class CompositionValue : SoftwareComponentValue
    {
        /// <summary>
        /// Creates an empty composition.
        /// </summary>
        public CompositionValue()
        {
            atomicSoftwareComponentValues = new EntityList<AtomicSoftwareComponentValue>(this);
            adapterSoftwareComponentValues = new EntityList<AdapterSoftwareComponentValue>(this);
            calibrationComponentValues = new EntityList<CalibrationComponentValue>(this);
            compositionValues = new EntityList<CompositionValue>(this);
        }

        /// <summary>
        /// Gets the atomic software components of the composition.
        /// </summary>
        public EntityList<AtomicSoftwareComponentValue> AtomicSoftwareComponentValues
        {
            get { return atomicSoftwareComponentValues; }
        }

        /// <summary>
        /// Gets the adapter software components of the composition.
        /// </summary>
        public EntityList<AdapterSoftwareComponentValue> AdapterSoftwareComponentValues
        {
            get { return adapterSoftwareComponentValues; }
        }

        /// <summary>
        /// Gets the calibration components of the composition.
        /// </summary>
        public EntityList<CalibrationComponentValue> CalibrationComponentValues
        {
            get { return calibrationComponentValues; }
        }

        /// <summary>
        /// Gets the nested compositions.
        /// </summary>
        public EntityList<CompositionValue> CompositionValues
        {
            get { return compositionValues; }
        }

        private readonly EntityList<AtomicSoftwareComponentValue> atomicSoftwareComponentValues;
        private readonly EntityList<AdapterSoftwareComponentValue> adapterSoftwareComponentValues;
        private readonly EntityList<CalibrationComponentValue> calibrationComponentValues;
        private readonly EntityList<CompositionValue> compositionValues;
    }
}
