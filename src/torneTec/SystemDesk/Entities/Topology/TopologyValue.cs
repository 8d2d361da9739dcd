using System.Collections;

using Licensing;

using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.Topology.TreeNodes.Messages;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// The hardware topology of a system: its communication clusters and ECU instances.
    /// </summary>
    public class TopologyValue : BaseElement
    {
        #region Constructor

        /// <summary>
        /// Creates an empty topology.
        /// </summary>
        public TopologyValue()
        {
            clusters = new EntityList<CommunicationClusterValue>(this);
            ecus = new EntityList<EcuInstanceValue>(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the communication clusters of the topology.
        /// </summary>
        public EntityList<CommunicationClusterValue> Clusters
        {
            get { return clusters; }
        }

        /// <summary>
        /// Gets the ECU instances of the topology.
        /// </summary>
        public EntityList<EcuInstanceValue> Ecus
        {
            get { return ecus; }
        }

        #endregion

        #region Clusters

        /// <summary>
        /// Answers whether a cluster of kind T may be added: the topology is writeable and not
        /// deleted.
        /// </summary>
        public bool CheckAddNewCluster<T>() where T : CommunicationClusterValue, new()
        {
            return ElementCheckResultHelper.CanChange(this);
        }

        /// <summary>
        /// Creates a cluster of kind T with a unique default name and adds it; returns null when
        /// <see cref="CheckAddNewCluster{T}"/> refuses.
        /// </summary>
        public T AddNewCluster<T>() where T : CommunicationClusterValue, new()
        {
            return ElementCheckResultHelper.AddNew<CommunicationClusterValue, T>(this, clusters);
        }

        /// <summary>
        /// Adds the cluster (a copy without owner) when the topology is writeable.
        /// </summary>
        public ElementCheckResult TryAddCluster(CommunicationClusterValue cluster)
        {
            return ElementCheckResultHelper.TryAdd<TopologyValue, CommunicationClusterValue>(this, clusters, cluster, null);
        }

        /// <summary>
        /// Answers whether the cluster may be moved from this topology to the index of the target
        /// list, the clusters of this or another topology.
        /// </summary>
        public ElementCheckResult CheckMoveClusterTo(CommunicationClusterValue cluster, EntityList<CommunicationClusterValue> target, int index)
        {
            return ElementCheckResultHelper.CheckMove<TopologyValue, CommunicationClusterValue>(this, clusters, cluster, target, index, null);
        }

        /// <summary>
        /// Moves the cluster when <see cref="CheckMoveClusterTo"/> allows it and returns that
        /// result. Connectors of this topology drop their links to the channels of a cluster that
        /// moves to another topology.
        /// </summary>
        public ElementCheckResult MoveClusterTo(CommunicationClusterValue cluster, EntityList<CommunicationClusterValue> target, int index)
        {
            return ElementCheckResultHelper.MoveTo<TopologyValue, CommunicationClusterValue>(this, clusters, cluster, target, index, null);
        }

        #endregion

        #region ECU instances

        /// <summary>
        /// Creates an ECU instance with a unique default name and adds it; returns null when the
        /// topology is read-only or deleted. No licence is asked for.
        /// </summary>
        public EcuInstanceValue AddNewEcu()
        {
            return ElementCheckResultHelper.AddNew<EcuInstanceValue, EcuInstanceValue>(this, ecus);
        }

        /// <summary>
        /// Asks the licence server for the licence that adding an ECU instance by paste or drop
        /// needs. On refusal the licence message is submitted to the message forwarder (and not
        /// displayed) and false is returned.
        /// </summary>
        public bool CheckLicenseAddEcu()
        {
            if (LicenseServer.RequestLicense(EcuLicenseName))
            {
                return true;
            }
            torneTec.SystemDesk.Core.MessageForwarder.SubmitAndReturnMessage(new LicenseNotAvailableErrorMessage(AddEcuActionName, EcuLicenseName));
            return false;
        }

        /// <summary>
        /// Adds the ECU instance (a copy without owner) when the topology is writeable. Its
        /// connectors drop links to channels of other topologies.
        /// </summary>
        public ElementCheckResult TryAddEcu(EcuInstanceValue ecu)
        {
            return ElementCheckResultHelper.TryAdd<TopologyValue, EcuInstanceValue>(this, ecus, ecu, null);
        }

        /// <summary>
        /// Answers whether the ECU instance may be moved from this topology to the index of the
        /// target list, the ECU instances of this or another topology.
        /// </summary>
        public ElementCheckResult CheckMoveEcuTo(EcuInstanceValue ecu, EntityList<EcuInstanceValue> target, int index)
        {
            return ElementCheckResultHelper.CheckMove<TopologyValue, EcuInstanceValue>(this, ecus, ecu, target, index, null);
        }

        /// <summary>
        /// Moves the ECU instance when <see cref="CheckMoveEcuTo"/> allows it and returns that
        /// result. In another topology its connectors drop their links to channels of this one.
        /// </summary>
        public ElementCheckResult MoveEcuTo(EcuInstanceValue ecu, EntityList<EcuInstanceValue> target, int index)
        {
            return ElementCheckResultHelper.MoveTo<TopologyValue, EcuInstanceValue>(this, ecus, ecu, target, index, null);
        }

        #endregion

        #region Links

        /// <summary>
        /// Makes every connector of the topology's ECU instances drop the links that left its ECU
        /// instance or the topology.
        /// </summary>
        internal void ReconcileLinks()
        {
            foreach (EcuInstanceValue ecu in ecus)
            {
                ecu.ReconcileLinks();
            }
        }

        internal override void OnListItemInserted(IList list, BaseElement item)
        {
            ReconcileLinks();
        }

        internal override void OnListItemRemoved(IList list, BaseElement item)
        {
            ReconcileLinks();
        }

        #endregion

        #region Fields

        /// <summary>
        /// The licence that adding an ECU instance by paste or drop needs.
        /// </summary>
        private const string EcuLicenseName = "AUTOSAR import";

        /// <summary>
        /// The action named in the licence message.
        /// </summary>
        private const string AddEcuActionName = "Adding an ECU instance";

        private readonly EntityList<CommunicationClusterValue> clusters;
        private readonly EntityList<EcuInstanceValue> ecus;

        #endregion
    }
}
