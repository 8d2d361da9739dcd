using System.Collections;
using System.Linq;

using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EcuConfigurations;
using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.SoftwareSystems.SoftwareComponent;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// An ECU instance of a topology: its communication controllers and connectors, the software
    /// components mapped to it, its ECU configurations and the I-PDU groups it uses.
    /// </summary>
    public class EcuInstanceValue : BaseElement
    {
        #region Constructor

        /// <summary>
        /// Creates an empty ECU instance.
        /// </summary>
        public EcuInstanceValue()
        {
            communicationControllers = new EntityList<CommunicationControllerValue>(this);
            connectors = new EntityList<CommunicationConnectorValue>(this);
            mappedSoftwareComponents = new EntityList<ObjectReference>(this);
            ecuConfigurations = new EntityList<EcuConfiguration>(this);
            iPduGroups = new EntityList<ObjectReference>(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the communication controllers of the ECU instance.
        /// </summary>
        public EntityList<CommunicationControllerValue> CommunicationControllers
        {
            get { return communicationControllers; }
        }

        /// <summary>
        /// Gets the communication connectors of the ECU instance.
        /// </summary>
        public EntityList<CommunicationConnectorValue> Connectors
        {
            get { return connectors; }
        }

        /// <summary>
        /// Gets the references to the software components mapped explicitly to the ECU instance.
        /// </summary>
        public EntityList<ObjectReference> MappedSoftwareComponents
        {
            get { return mappedSoftwareComponents; }
        }

        /// <summary>
        /// Gets the ECU configurations of the ECU instance.
        /// </summary>
        public EntityList<EcuConfiguration> EcuConfigurations
        {
            get { return ecuConfigurations; }
        }

        /// <summary>
        /// Gets the references to the I-PDU groups the ECU instance uses.
        /// </summary>
        public EntityList<ObjectReference> IPduGroups
        {
            get { return iPduGroups; }
        }

        #endregion

        #region Controllers

        /// <summary>
        /// Answers whether a controller of kind T may be added: the ECU instance is writeable and
        /// not deleted.
        /// </summary>
        public bool CheckAddNewCommunicationController<T>() where T : CommunicationControllerValue, new()
        {
            return ElementCheckResultHelper.CanChange(this);
        }

        /// <summary>
        /// Creates a controller of kind T with a unique default name and adds it; returns null
        /// when <see cref="CheckAddNewCommunicationController{T}"/> refuses.
        /// </summary>
        public T AddNewCommunicationController<T>() where T : CommunicationControllerValue, new()
        {
            return ElementCheckResultHelper.AddNew<CommunicationControllerValue, T>(this, communicationControllers);
        }

        /// <summary>
        /// Answers whether the controller, e.g. one dragged from another ECU instance, may be
        /// added: the ECU instance is writeable, the controller is not deleted and not one of its
        /// own.
        /// </summary>
        public bool CheckAddCommunicationController(CommunicationControllerValue controller)
        {
            return ElementCheckResultHelper.CanChange(this) && controller != null && !controller.IsDeleted && !communicationControllers.Contains(controller);
        }

        /// <summary>
        /// Adds the controller (a copy without owner) when the ECU instance is writeable. The
        /// copy keeps only the connectors of this ECU instance that use it.
        /// </summary>
        public ElementCheckResult TryAddCommunicationController(CommunicationControllerValue controller)
        {
            return ElementCheckResultHelper.TryAdd<EcuInstanceValue, CommunicationControllerValue>(this, communicationControllers, controller, null);
        }

        /// <summary>
        /// Answers whether the controller may be moved from this ECU instance to the index of the
        /// target list, the controllers of this or another ECU instance.
        /// </summary>
        public ElementCheckResult CheckMoveCommunicationControllerTo(CommunicationControllerValue controller, EntityList<CommunicationControllerValue> target, int index)
        {
            return ElementCheckResultHelper.CheckMove<EcuInstanceValue, CommunicationControllerValue>(this, communicationControllers, controller, target, index, null);
        }

        /// <summary>
        /// Moves the controller when <see cref="CheckMoveCommunicationControllerTo"/> allows it and
        /// returns that result. Moved to another ECU instance, it loses the connectors of this one.
        /// </summary>
        public ElementCheckResult MoveCommunicationControllerTo(CommunicationControllerValue controller, EntityList<CommunicationControllerValue> target, int index)
        {
            return ElementCheckResultHelper.MoveTo<EcuInstanceValue, CommunicationControllerValue>(this, communicationControllers, controller, target, index, null);
        }

        #endregion

        #region Connectors

        /// <summary>
        /// Answers whether a connector of kind T may be added: the ECU instance is writeable and
        /// not deleted.
        /// </summary>
        public bool CheckAddNewConnector<T>() where T : CommunicationConnectorValue, new()
        {
            return ElementCheckResultHelper.CanChange(this);
        }

        /// <summary>
        /// Creates a connector of kind T with a unique default name and adds it; returns null
        /// when <see cref="CheckAddNewConnector{T}"/> refuses.
        /// </summary>
        public T AddNewConnector<T>() where T : CommunicationConnectorValue, new()
        {
            return ElementCheckResultHelper.AddNew<CommunicationConnectorValue, T>(this, connectors);
        }

        /// <summary>
        /// Answers whether the connector, e.g. one dragged from another ECU instance, may be
        /// added: the ECU instance is writeable, the connector is not deleted and not one of its
        /// own.
        /// </summary>
        public bool CheckAddConnector(CommunicationConnectorValue connector)
        {
            return ElementCheckResultHelper.CanChange(this) && connector != null && !connector.IsDeleted && !connectors.Contains(connector);
        }

        /// <summary>
        /// Adds the connector (a copy without owner) when the ECU instance is writeable. It keeps
        /// its controller only if that is a controller of this ECU instance, and its channel only
        /// if that is a channel of this topology.
        /// </summary>
        public ElementCheckResult TryAddConnector(CommunicationConnectorValue connector)
        {
            return ElementCheckResultHelper.TryAdd<EcuInstanceValue, CommunicationConnectorValue>(this, connectors, connector, null);
        }

        /// <summary>
        /// Answers whether the connector may be moved from this ECU instance to the index of the
        /// target list, the connectors of this or another ECU instance.
        /// </summary>
        public ElementCheckResult CheckMoveConnectorTo(CommunicationConnectorValue connector, EntityList<CommunicationConnectorValue> target, int index)
        {
            return ElementCheckResultHelper.CheckMove<EcuInstanceValue, CommunicationConnectorValue>(this, connectors, connector, target, index, null);
        }

        /// <summary>
        /// Moves the connector when <see cref="CheckMoveConnectorTo"/> allows it and returns that
        /// result. Moved to another ECU instance, it drops its controller (and its channel if that
        /// is not in the new topology).
        /// </summary>
        public ElementCheckResult MoveConnectorTo(CommunicationConnectorValue connector, EntityList<CommunicationConnectorValue> target, int index)
        {
            return ElementCheckResultHelper.MoveTo<EcuInstanceValue, CommunicationConnectorValue>(this, connectors, connector, target, index, null);
        }

        #endregion

        #region Software component mapping

        /// <summary>
        /// Answers whether the component may be mapped to this ECU instance: the ECU instance is
        /// writeable and the component is not deleted and not mapped explicitly to it already.
        /// Whether an existing mapping elsewhere is replaced is up to the caller.
        /// </summary>
        public bool CheckMapSoftwareComponentValue(SoftwareComponentValue component)
        {
            return ElementCheckResultHelper.CanChange(this) && component != null && !component.IsDeleted && component.Ecu != this;
        }

        /// <summary>
        /// Answers whether the component may be added to the mapped components: the ECU instance
        /// is writeable, the component is not deleted, not in the list and not mapped explicitly
        /// to another ECU instance (that mapping must be removed first).
        /// </summary>
        public bool CheckAddMappedSoftwareComponentValue(SoftwareComponentValue component)
        {
            return ElementCheckResultHelper.CanChange(this) && component != null && !component.IsDeleted &&
                   (component.Ecu == null || component.Ecu == this) && !IsReferenced(mappedSoftwareComponents, component);
        }

        /// <summary>
        /// Maps the component explicitly to this ECU instance: sets its Ecu and adds a reference to
        /// it, when <see cref="CheckAddMappedSoftwareComponentValue"/> allows it.
        /// </summary>
        public void AddMappedSoftwareComponentValue(SoftwareComponentValue component)
        {
            if (CheckAddMappedSoftwareComponentValue(component))
            {
                component.Ecu = this;
                mappedSoftwareComponents.Add(new ObjectReference(component));
            }
        }

        /// <summary>
        /// Answers whether the component may be removed from the mapped components: the ECU
        /// instance is writeable and the component is mapped to it.
        /// </summary>
        public bool CheckRemoveMappedSoftwareComponentValue(SoftwareComponentValue component)
        {
            return ElementCheckResultHelper.CanChange(this) && component != null &&
                   (component.Ecu == this || IsReferenced(mappedSoftwareComponents, component));
        }

        /// <summary>
        /// Unmaps the component from this ECU instance: clears its Ecu and removes its reference,
        /// when <see cref="CheckRemoveMappedSoftwareComponentValue"/> allows it. The component
        /// itself stays.
        /// </summary>
        public void RemoveMappedSoftwareComponentValue(SoftwareComponentValue component)
        {
            if (CheckRemoveMappedSoftwareComponentValue(component))
            {
                // The Ecu is cleared first: removing the reference re-filters the mapped
                // components, and an inner composition on this ECU must show then.
                if (component.Ecu == this)
                {
                    component.Ecu = null;
                }
                foreach (ObjectReference reference in mappedSoftwareComponents.Where(r => r.Target == component).ToList())
                {
                    mappedSoftwareComponents.Remove(reference);
                }
            }
        }

        #endregion

        #region I-PDU groups and ECU configurations

        /// <summary>
        /// Adds a reference to the I-PDU group unless the ECU instance already references it or
        /// is read-only or deleted.
        /// </summary>
        public void AddIPduGroup(IPduGroupValue group)
        {
            if (group != null && ElementCheckResultHelper.CanChange(this) && !IsReferenced(iPduGroups, group))
            {
                iPduGroups.Add(new ObjectReference(group));
            }
        }

        /// <summary>
        /// Creates an ECU configuration with a unique default name and adds it; returns null when
        /// the ECU instance is read-only or deleted.
        /// </summary>
        public EcuConfiguration AddNewEcuConfiguration()
        {
            return ElementCheckResultHelper.AddNew<EcuConfiguration, EcuConfiguration>(this, ecuConfigurations);
        }

        #endregion

        #region Links

        /// <summary>
        /// Makes the connectors drop links to controllers of other ECU instances and to channels
        /// of other topologies (or to deleted ones), and the controllers drop references to
        /// connectors that no longer use them.
        /// </summary>
        internal void ReconcileLinks()
        {
            foreach (CommunicationConnectorValue connector in connectors.ToList())
            {
                connector.ReconcileLinks();
            }
            foreach (CommunicationControllerValue controller in communicationControllers.ToList())
            {
                controller.ReconcileConnectorReferences();
            }
        }

        internal override void OnListItemInserted(IList list, BaseElement item)
        {
            if (list == connectors || list == communicationControllers)
            {
                ReconcileLinks();
            }
        }

        internal override void OnListItemRemoved(IList list, BaseElement item)
        {
            if (list == connectors || list == communicationControllers)
            {
                ReconcileLinks();
            }
        }

        /// <summary>
        /// A copy keeps no mapping: a component is mapped explicitly to one ECU instance only.
        /// </summary>
        internal override void OnCopied()
        {
            foreach (ObjectReference reference in mappedSoftwareComponents.ToList())
            {
                SoftwareComponentValue component = reference.Target as SoftwareComponentValue;
                if (component == null || component.Ecu != this)
                {
                    mappedSoftwareComponents.Remove(reference);
                }
            }
        }

        private static bool IsReferenced(EntityList<ObjectReference> references, BaseElement target)
        {
            return references.Any(reference => reference.Target == target);
        }

        #endregion

        #region Fields

        private readonly EntityList<CommunicationControllerValue> communicationControllers;
        private readonly EntityList<CommunicationConnectorValue> connectors;
        private readonly EntityList<ObjectReference> mappedSoftwareComponents;
        private readonly EntityList<EcuConfiguration> ecuConfigurations;
        private readonly EntityList<ObjectReference> iPduGroups;

        #endregion
    }
}
