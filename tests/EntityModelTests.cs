/*
 * Checks the rules of the entity model directly, without building any tree nodes. It covers
 * bus-kind matching between clusters, channels, controllers and connectors, and Try and Check
 * calls that refuse without side effects. It also covers two-way controller and connector links,
 * explicit and implicit mapping, references that stop resolving after deletion, and deep copy.
 * Each test builds its own TopologyValue or SystemValue.
 */
using System.Collections.Generic;
using System.Linq;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.SoftwareSystems.SoftwareComponent;
using torneTec.SystemDesk.Entities.Systems;
using Xunit;

namespace torneTec.SystemDesk.Entities.Topology.Tests
{
    /// <summary>
    /// The rules of the entity model, without the tree.
    /// </summary>
    public class EntityModelTests
    {
        [Fact]
        public void BusKindsMustMatch()
        {
            TopologyValue topology = new TopologyValue();
            CanClusterValue can = topology.AddNewCluster<CanClusterValue>();
            CommunicationClusterValue plain = topology.AddNewCluster<CommunicationClusterValue>();
            // A CAN cluster creates CAN channels and refuses a LIN channel.
            Assert.IsType<CanPhysicalChannelValue>(can.AddNewPhysicalChannel());
            Assert.False(can.TryAddPhysicalChannel(new LinPhysicalChannelValue()));
            // A plain cluster takes exactly plain channels, not the derived kinds.
            Assert.False(plain.TryAddPhysicalChannel(new CanPhysicalChannelValue()));
            Assert.True(plain.TryAddPhysicalChannel(new PhysicalChannelValue()));

            EcuInstanceValue ecu = topology.AddNewEcu();
            LinCommunicationConnectorValue lin = ecu.AddNewConnector<LinCommunicationConnectorValue>();
            // A LIN connector accepts both LIN master and LIN slave controllers but refuses a CAN
            // controller. It also refuses a CAN channel, which a CAN connector accepts.
            Assert.True(lin.CheckSetCommunicationController(ecu.AddNewCommunicationController<LinMasterValue>()));
            Assert.True(lin.CheckSetCommunicationController(ecu.AddNewCommunicationController<LinSlaveValue>()));
            Assert.False(lin.CheckSetCommunicationController(ecu.AddNewCommunicationController<CanCommunicationControllerValue>()));
            Assert.False(lin.CheckSetChannel(can.PhysicalChannels[0]));
            Assert.True(ecu.AddNewConnector<CanCommunicationConnectorValue>().CheckSetChannel(can.PhysicalChannels[0]));
        }

        [Fact]
        public void TryAddAndMoveActOnlyWhenTheirCheckPasses()
        {
            TopologyValue topology = new TopologyValue();
            EcuInstanceValue ecu = topology.AddNewEcu();
            // A read-only topology refuses the ECU. The returned ElementCheckResult converts to
            // false and carries a non-empty message.
            topology.ReadOnly = true;
            ElementCheckResult refused = topology.TryAddEcu(new EcuInstanceValue());
            Assert.False(refused);
            Assert.False(string.IsNullOrEmpty(refused.Message));
            // Nothing was added by the refused call, and AddNewEcu returns null instead of
            // creating an ECU.
            Assert.Single(topology.Ecus);
            Assert.Null(topology.AddNewEcu());
            topology.ReadOnly = false;
            // An element owned elsewhere is not added a second time.
            Assert.False(new TopologyValue().TryAddEcu(ecu));

            CanClusterValue can = topology.AddNewCluster<CanClusterValue>();
            LinClusterValue lin = topology.AddNewCluster<LinClusterValue>();
            PhysicalChannelValue channel = can.AddNewPhysicalChannel();
            // A move is refused when the target cluster has another bus kind or belongs to another
            // topology. The channel keeps its owner and both targets stay empty.
            Assert.False(can.MovePhysicalChannelTo(channel, lin.PhysicalChannels, 0));
            CanClusterValue foreign = new TopologyValue().AddNewCluster<CanClusterValue>();
            Assert.False(can.MovePhysicalChannelTo(channel, foreign.PhysicalChannels, 0));
            Assert.Same(can, channel.Owner);
            Assert.Empty(lin.PhysicalChannels);
            Assert.Empty(foreign.PhysicalChannels);

            CanClusterValue other = topology.AddNewCluster<CanClusterValue>();
            // A CAN cluster in the same topology accepts the channel at index 0. Ownership changes
            // and the source list is emptied.
            Assert.True(can.MovePhysicalChannelTo(channel, other.PhysicalChannels, 0));
            Assert.Same(other, channel.Owner);
            Assert.Empty(can.PhysicalChannels);
        }

        [Fact]
        public void ControllerAndConnectorStayInStepFromBothSides()
        {
            TopologyValue topology = new TopologyValue();
            EcuInstanceValue ecu = topology.AddNewEcu();
            CanCommunicationControllerValue first = ecu.AddNewCommunicationController<CanCommunicationControllerValue>();
            CanCommunicationControllerValue second = ecu.AddNewCommunicationController<CanCommunicationControllerValue>();
            CanCommunicationConnectorValue connector = ecu.AddNewConnector<CanCommunicationConnectorValue>();

            // Linking from the controller side also sets the connector's CommunicationController.
            first.AddConnector(connector);
            Assert.Same(first, connector.CommunicationController);
            // Setting the link from the connector side removes it from the old controller and adds
            // a reference on the new one.
            connector.CommunicationController = second;
            Assert.Empty(first.Connectors);
            Assert.Same(connector, second.Connectors.Single().Target);

            CanCommunicationControllerValue foreign = topology.AddNewEcu().AddNewCommunicationController<CanCommunicationControllerValue>();
            // A controller of another ECU cannot take the connector.
            Assert.False(foreign.CheckAddConnector(connector));

            List<string> changes = new List<string>();
            connector.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
            // Deleting the controller clears the connector's link and raises PropertyChanged for
            // CommunicationController.
            second.Delete();
            Assert.Null(connector.CommunicationController);
            Assert.Contains("CommunicationController", changes);

            first.AddConnector(connector);
            // Deleting the connector removes its reference from the controller.
            connector.Delete();
            Assert.Empty(first.Connectors);
        }

        [Fact]
        public void MappingIsExplicitOrThroughAMappedComposition()
        {
            SystemValue system = new SystemValue();
            system.HardwareTopology = new TopologyValue();
            EcuInstanceValue ecu = system.HardwareTopology.AddNewEcu();
            EcuInstanceValue other = system.HardwareTopology.AddNewEcu();
            CompositionValue outer = new CompositionValue();
            CompositionValue inner = new CompositionValue();
            AtomicSoftwareComponentValue atomic = new AtomicSoftwareComponentValue();
            system.Compositions.Add(outer);
            outer.CompositionValues.Add(inner);
            inner.AtomicSoftwareComponentValues.Add(atomic);

            // Mapping Outer explicitly makes Atomic, two levels down, implicitly mapped. Its ECU
            // is found through the owning compositions.
            ecu.AddMappedSoftwareComponentValue(outer);
            Assert.True(outer.IsMappedExplicit());
            Assert.True(atomic.IsMappedImplicit());
            Assert.Same(ecu, atomic.GetEcuOfOwningCompositionValue());
            // Mapping Outer again is refused, both on the same ECU and on another ECU.
            Assert.False(ecu.CheckMapSoftwareComponentValue(outer));
            Assert.False(other.CheckAddMappedSoftwareComponentValue(outer));

            // Unmapping clears Outer's ECU, the ECU's list, and Atomic's implicit mapping.
            ecu.RemoveMappedSoftwareComponentValue(outer);
            Assert.Null(outer.Ecu);
            Assert.Empty(ecu.MappedSoftwareComponents);
            Assert.False(atomic.IsMappedImplicit());
        }

        [Fact]
        public void ReferenceToADeletedElementDoesNotResolve()
        {
            SystemValue system = new SystemValue();
            IPduGroupValue group = new IPduGroupValue();
            system.NetworkCommunication.IPduGroups.Add(group);
            EcuInstanceValue ecu = new EcuInstanceValue();
            // Adding the same group twice leaves a single reference.
            ecu.AddIPduGroup(group);
            ecu.AddIPduGroup(group);
            ObjectReference reference = ecu.IPduGroups.Single();
            Assert.True(reference.CheckGetTarget());

            bool notified = false;
            group.NotifyDeleted += (sender, e) => notified = true;
            // Deleting the owning NetworkCommunication also deletes the group, which raises
            // NotifyDeleted. The system's property is then null.
            system.NetworkCommunication.Delete();
            Assert.True(notified);
            Assert.False(reference.CheckGetTarget());
            Assert.Null(system.NetworkCommunication);
        }

        [Fact]
        public void CopyDuplicatesOwnedChildrenAndKeepsReferences()
        {
            TopologyValue topology = new TopologyValue();
            PhysicalChannelValue channel = topology.AddNewCluster<CanClusterValue>().AddNewPhysicalChannel();
            EcuInstanceValue ecu = topology.AddNewEcu();
            CanCommunicationControllerValue controller = ecu.AddNewCommunicationController<CanCommunicationControllerValue>();
            CanCommunicationConnectorValue connector = ecu.AddNewConnector<CanCommunicationConnectorValue>();
            controller.AddConnector(connector);
            connector.Channel = channel;
            connector.AddNewOutgoingFramePort();

            // The copy starts with no owner. Owned children are duplicated, but the channel
            // reference still points to the original channel.
            EcuInstanceValue copy = (EcuInstanceValue)ecu.Copy();
            Assert.Null(copy.Owner);
            CommunicationConnectorValue copiedConnector = copy.Connectors.Single();
            Assert.NotSame(connector, copiedConnector);
            Assert.Same(channel, copiedConnector.Channel);
            // The copied connector uses the copied controller, and only that one lists it.
            Assert.Same(copy.CommunicationControllers.Single(), copiedConnector.CommunicationController);
            Assert.Same(copiedConnector, copy.CommunicationControllers.Single().Connectors.Single().Target);
            Assert.Same(connector, controller.Connectors.Single().Target);
            // The copied port keeps its OUT direction but is a new object.
            Assert.Equal(CommunicationDirectionType.OUT, copiedConnector.OutgoingFramePorts.Single().CommunicationDirection);
            Assert.NotSame(connector.OutgoingFramePorts[0], copiedConnector.OutgoingFramePorts[0]);

            // A copy in another topology drops the channel of this one.
            Assert.True(new TopologyValue().TryAddEcu(copy));
            Assert.Null(copiedConnector.Channel);
        }
    }
}
