using System.Linq;

using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A communication controller of an ECU instance. Connectors of the same ECU instance and bus
    /// kind use it; <see cref="Connectors"/> references them and follows each connector's
    /// CommunicationController.
    /// </summary>
    public class CommunicationControllerValue : BaseElement
    {
        /// <summary>
        /// Creates a controller that no connector uses.
        /// </summary>
        public CommunicationControllerValue()
        {
            connectors = new EntityList<ObjectReference>(this);
        }

        /// <summary>
        /// Gets the references to the connectors that use the controller.
        /// </summary>
        public EntityList<ObjectReference> Connectors
        {
            get { return connectors; }
        }

        /// <summary>
        /// Gets the bus kind of the controller; connectors that use it are of the same kind.
        /// </summary>
        internal virtual BusKind BusKind
        {
            get { return BusKind.Plain; }
        }

        /// <summary>
        /// Answers whether the connector may use the controller: both are writeable, the connector
        /// is of the same ECU instance and bus kind and does not use the controller yet.
        /// </summary>
        public bool CheckAddConnector(CommunicationConnectorValue connector)
        {
            return ElementCheckResultHelper.CanChange(this) && connector != null && connector.IsWriteable &&
                   connector.CommunicationController != this && connector.GetControllerMisfit(this) == null;
        }

        /// <summary>
        /// Makes the connector use the controller (sets its CommunicationController) when
        /// <see cref="CheckAddConnector"/> allows it.
        /// </summary>
        public void AddConnector(CommunicationConnectorValue connector)
        {
            if (CheckAddConnector(connector))
            {
                connector.CommunicationController = this;
            }
        }

        /// <summary>
        /// Adds a reference to the connector unless there is one.
        /// </summary>
        internal void AddConnectorReference(CommunicationConnectorValue connector)
        {
            if (!connectors.Any(reference => reference.Target == connector))
            {
                connectors.Add(new ObjectReference(connector));
            }
        }

        /// <summary>
        /// Removes the references to the connector.
        /// </summary>
        internal void RemoveConnectorReference(CommunicationConnectorValue connector)
        {
            foreach (ObjectReference reference in connectors.Where(r => r.Target == connector).ToList())
            {
                connectors.Remove(reference);
            }
        }

        /// <summary>
        /// Removes the references to connectors that are deleted, do not use the controller or are
        /// not of its ECU instance.
        /// </summary>
        internal void ReconcileConnectorReferences()
        {
            EcuInstanceValue ecu = GetFirstOwnerOfType<EcuInstanceValue>();
            foreach (ObjectReference reference in connectors.ToList())
            {
                CommunicationConnectorValue connector = reference.Target as CommunicationConnectorValue;
                if (connector == null || connector.IsDeleted || connector.CommunicationController != this ||
                    connector.GetFirstOwnerOfType<EcuInstanceValue>() != ecu)
                {
                    connectors.Remove(reference);
                }
            }
        }

        /// <summary>
        /// A copy keeps only the connectors copied with it.
        /// </summary>
        internal override void OnCopied()
        {
            ReconcileConnectorReferences();
        }

        private readonly EntityList<ObjectReference> connectors;
    }
}
