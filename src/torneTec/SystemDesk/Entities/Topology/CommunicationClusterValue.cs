using System.Collections;

using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A communication cluster of a topology, holding its physical channels. A cluster takes only
    /// channels of its own bus kind; a plain cluster (of exactly this type) takes plain channels.
    /// </summary>
    public class CommunicationClusterValue : BaseElement
    {
        /// <summary>
        /// Creates a cluster without channels.
        /// </summary>
        public CommunicationClusterValue()
        {
            physicalChannels = new EntityList<PhysicalChannelValue>(this);
        }

        /// <summary>
        /// Gets the physical channels of the cluster.
        /// </summary>
        public EntityList<PhysicalChannelValue> PhysicalChannels
        {
            get { return physicalChannels; }
        }

        /// <summary>
        /// Gets the bus kind of the cluster; its channels are of the same kind.
        /// </summary>
        internal virtual BusKind BusKind
        {
            get { return BusKind.Plain; }
        }

        /// <summary>
        /// Answers whether a channel may be added: the cluster is writeable and not deleted.
        /// </summary>
        public bool CheckAddNewPhysicalChannel()
        {
            return ElementCheckResultHelper.CanChange(this);
        }

        /// <summary>
        /// Creates a channel of the cluster's bus kind with a unique default name and adds it;
        /// returns null when <see cref="CheckAddNewPhysicalChannel"/> refuses.
        /// </summary>
        public PhysicalChannelValue AddNewPhysicalChannel()
        {
            switch (BusKind)
            {
                case BusKind.Can:
                    return ElementCheckResultHelper.AddNew<PhysicalChannelValue, CanPhysicalChannelValue>(this, physicalChannels);
                case BusKind.Lin:
                    return ElementCheckResultHelper.AddNew<PhysicalChannelValue, LinPhysicalChannelValue>(this, physicalChannels);
                case BusKind.Flexray:
                    return ElementCheckResultHelper.AddNew<PhysicalChannelValue, FlexrayPhysicalChannelValue>(this, physicalChannels);
                default:
                    return ElementCheckResultHelper.AddNew<PhysicalChannelValue, PhysicalChannelValue>(this, physicalChannels);
            }
        }

        /// <summary>
        /// Adds the channel (a copy without owner) when it is of the cluster's bus kind.
        /// </summary>
        public ElementCheckResult TryAddPhysicalChannel(PhysicalChannelValue channel)
        {
            return ElementCheckResultHelper.TryAdd(this, physicalChannels, channel, GetKindMisfit);
        }

        /// <summary>
        /// Answers whether the channel may be moved from this cluster to the index of the target
        /// list: the target cluster is of the channel's bus kind and in the same topology.
        /// </summary>
        public ElementCheckResult CheckMovePhysicalChannelTo(PhysicalChannelValue channel, EntityList<PhysicalChannelValue> target, int index)
        {
            return ElementCheckResultHelper.CheckMove(this, physicalChannels, channel, target, index, GetMoveMisfit);
        }

        /// <summary>
        /// Moves the channel when <see cref="CheckMovePhysicalChannelTo"/> allows it and returns
        /// that result.
        /// </summary>
        public ElementCheckResult MovePhysicalChannelTo(PhysicalChannelValue channel, EntityList<PhysicalChannelValue> target, int index)
        {
            return ElementCheckResultHelper.MoveTo(this, physicalChannels, channel, target, index, GetMoveMisfit);
        }

        /// <summary>
        /// A channel that leaves the cluster leaves the topology: connectors drop their link to it.
        /// A channel moved to another cluster of the topology keeps its links, as the links are
        /// reconciled once the move is complete.
        /// </summary>
        internal override void OnListItemRemoved(IList list, BaseElement item)
        {
            TopologyValue topology = GetFirstOwnerOfType<TopologyValue>();
            if (topology != null)
            {
                topology.ReconcileLinks();
            }
        }

        private static string GetKindMisfit(CommunicationClusterValue cluster, PhysicalChannelValue channel)
        {
            if (cluster.BusKind != channel.BusKind)
            {
                return "the cluster takes only channels of the bus kind " + cluster.BusKind;
            }
            return null;
        }

        private static string GetMoveMisfit(CommunicationClusterValue cluster, PhysicalChannelValue channel)
        {
            string misfit = GetKindMisfit(cluster, channel);
            if (misfit == null && !ElementCheckResultHelper.AreFirstOwnersOfTypeIdentically<TopologyValue>(cluster, channel))
            {
                misfit = "the channel belongs to another topology";
            }
            return misfit;
        }

        private readonly EntityList<PhysicalChannelValue> physicalChannels;
    }
}
