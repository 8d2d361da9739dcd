/*
 * Tests the generic tree-node behaviour, using topology and connector nodes to drive it. It covers
 * collections built on expand, folders that pass drops and pastes on, cut then paste, delete,
 * rename, drag effects, locate and help. The two private helpers call a node's label-edit and
 * drag-over handlers directly, as a tree control would. Drag data is wrapped as "CF_Entity" in a
 * DataObject.
 */
using System.Linq;
using System.Windows.Forms;
using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using Xunit;
using static torneTec.SystemDesk.Entities.Topology.Tests.Navigator;

namespace torneTec.SystemDesk.Entities.Topology.Tests
{
    /// <summary>
    /// The rules of the tree-node framework, driven through the topology's nodes.
    /// </summary>
    public class FrameworkTests
    {
        [Fact]
        public void Collections_BuildOnExpandAndKeepTheFilteredSourceOrder()
        {
            Model model = new Model();
            // Ecu1 and the third ECU get a connector on the model's channel, but Ecu2 does not.
            EcuInstanceValue third = model.Topology.AddNewEcu();
            model.Ecu1.AddNewConnector<CanCommunicationConnectorValue>().Channel = model.Channel;
            third.AddNewConnector<CanCommunicationConnectorValue>().Channel = model.Channel;
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            EntityTreeNodeBase ecus = node.Nodes.Cast<EntityTreeNodeBase>().Single(n => n.Text == "ECU Instances");

            // The collection stays empty until it is expanded.
            Assert.Empty(Texts(ecus));
            ecus.Expanded = true;
            Assert.Equal(new[] { model.Ecu1.Name, model.Ecu2.Name, third.Name }, Texts(ecus));
            // The cluster's ECU folder lists only Ecu1 and the third ECU, the two with a connector
            // on the model's channel.
            EntityTreeNodeBase filtered = Child(Child(Child(node, "Clusters"), model.Cluster.Name), "ECU Instances");
            Assert.Equal(new[] { model.Ecu1.Name, third.Name }, Texts(filtered));

            // Move(2,0) gives [third, Ecu1, Ecu2], and Move(2,1) then gives [third, Ecu2, Ecu1].
            // The filtered list follows this order as [third, Ecu1].
            model.Topology.Ecus.Move(2, 0);
            model.Topology.Ecus.Move(2, 1);
            Assert.Equal(new[] { third.Name, model.Ecu1.Name }, Texts(filtered));
            model.Topology.Ecus.Remove(third);
            Assert.Equal(new[] { model.Ecu1.Name }, Texts(filtered));
            Assert.Equal(new[] { model.Ecu2.Name, model.Ecu1.Name }, Texts(ecus));
        }

        [Fact]
        public void Folders_HandDropsAndPastesToTheirEntityNode()
        {
            Model model = new Model();
            CommunicationConnectorValue connector = model.Ecu1.AddNewConnector<CanCommunicationConnectorValue>();
            CommunicationConnectorValue other = model.Ecu2.AddNewConnector<CanCommunicationConnectorValue>();
            SignalPortValue signal = other.AddNewIncomingSignalPort();
            FramePortValue frame = other.AddNewOutgoingFramePort();
            Navigator navigator = new Navigator();
            CommunicationConnectorValueTreeNode node = navigator.Root<CommunicationConnectorValueTreeNode, CommunicationConnectorValue>(connector);
            EntityTreeNodeBase required = Child(node, "Required Ports");

            // The Required Ports folder refuses the signal port, but its I-Signal Ports subfolder
            // moves it. Ownership passes to the connector.
            Assert.Equal(DragDropEffects.None, Drop(required, signal));
            Assert.Equal(DragDropEffects.Move, Drop(Child(required, "I-Signal Ports"), signal));
            Assert.Same(connector, signal.Owner);

            // Paste is offered only after the frame port has been copied.
            Assert.False(required.CanPaste);
            EntityTreeNodeBase otherNode = navigator.Root<CommunicationConnectorValueTreeNode, CommunicationConnectorValue>(other);
            Child(Child(Child(otherNode, "Provided Ports"), "I-Frame ports"), frame.Name).Copy();
            Assert.True(required.CanPaste);
            // Pasting on Required Ports puts the frame port under Provided Ports, in the "I-Frame
            // ports" folder.
            required.Paste();
            Assert.Equal(new[] { frame.Name }, Texts(Child(Child(node, "Provided Ports"), "I-Frame ports")));
        }

        [Fact]
        public void CutThenPaste_DeletesAnOriginalOnlyOnceItIsPasted()
        {
            Model model = new Model();
            PhysicalChannelValue lin = model.Topology.AddNewCluster<LinClusterValue>().AddNewPhysicalChannel();
            PhysicalChannelValue can = model.Cluster.AddNewPhysicalChannel();
            CanClusterValue target = model.Topology.AddNewCluster<CanClusterValue>();
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            EntityTreeNodeBase clusters = Child(node, "Clusters");
            EntityTreeNodeBase channels = Child(Child(clusters, model.Cluster.Name), "Channels");

            // The cut takes a CAN and a LIN channel together. The paste on the CAN target takes
            // only the CAN one and deletes its original.
            EntityTreeNodeBase.CutMultiSelection(new[] { Child(channels, can.Name), Child(Child(Child(clusters, lin.Owner.Name), "Channels"), lin.Name) });
            // The LIN channel is not of the target's bus kind: it is left out, with no message.
            Assert.Empty(Answer(DialogResult.OK, () => Child(clusters, target.Name).Paste()));
            Assert.True(can.IsDeleted);
            Assert.False(lin.IsDeleted);
            Assert.NotNull(lin.Owner);

            Child(channels, model.Channel.Name).Cut();
            // A paste that fits nowhere leaves the cut original in place. The later paste on the
            // target deletes it.
            Assert.Empty(Answer(DialogResult.OK, () => Child(clusters, lin.Owner.Name).Paste()));
            Assert.False(model.Channel.IsDeleted);
            Child(clusters, target.Name).Paste();
            Assert.True(model.Channel.IsDeleted);
            Assert.Empty(Texts(channels));
            // The target now holds two channels, the CAN one from each paste. Once the paste has
            // deleted the cut original, paste is no longer offered.
            Assert.Equal(2, target.PhysicalChannels.Count);
            Assert.False(Child(clusters, target.Name).CanPaste);
        }

        [Fact]
        public void Delete_RemovesTheEntityWhenNoHandlerIsAttached()
        {
            Model model = new Model();
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            EntityTreeNodeBase ecus = Child(node, "ECU Instances");

            // Deleting the node deletes the ECU itself and removes its node from the list.
            Click(Child(ecus, model.Ecu1.Name), "DeleteMenuItem");
            Assert.True(model.Ecu1.IsDeleted);
            Assert.Equal(new[] { model.Ecu2.Name }, Texts(ecus));
        }

        [Fact]
        public void Rename_SetsTheNameUnlessBlocked()
        {
            Model model = new Model();
            model.Ecu1.AddNewConnector<CanCommunicationConnectorValue>().Channel = model.Channel;
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            EntityTreeNodeBase ecus = Child(node, "ECU Instances");
            EntityTreeNodeBase ecu = Child(ecus, model.Ecu1.Name);
            EntityTreeNodeBase reference = Child(Child(Child(Child(node, "Clusters"), model.Cluster.Name), "ECU Instances"), model.Ecu1.Name);

            // The Rename item puts the node into label editing.
            Click(ecu, "RenameMenuItem");
            Assert.Same(ecu, node.TreeList.EditingNode);
            // Renaming the ECU node renames the entity. The reference node under the cluster shows
            // the new name too.
            Assert.True(Rename(ecu, "Gateway"));
            Assert.Equal(new[] { "Gateway", "Gateway" }, new[] { model.Ecu1.Name, reference.Text });
            // The reference node and the folder both refuse renaming, so the folder texts are
            // unchanged.
            Assert.False(Rename(reference, "Blocked"));
            Assert.False(Rename(ecus, "Folder"));
            Assert.Equal(new[] { "Clusters", "ECU Instances" }, Texts(node));
            Assert.Equal(new[] { "Gateway", model.Ecu2.Name }, Texts(ecus));
        }

        [Fact]
        public void DragOver_CopiesWithCtrlElseMovesAsTheSourceAllows()
        {
            Model model = new Model();
            CommunicationClusterValue foreign = new Model().Cluster;
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);

            // Key state 8 is the Ctrl bit. A foreign cluster moves without Ctrl and copies with
            // it, when each effect is allowed. If only Move is allowed, Ctrl still moves; if only
            // Copy is allowed and Ctrl is up, the result is None.
            Assert.Equal(DragDropEffects.Move, Effect(node, foreign, 0, DragDropEffects.All));
            Assert.Equal(DragDropEffects.Copy, Effect(node, foreign, 8, DragDropEffects.All));
            Assert.Equal(DragDropEffects.Move, Effect(node, foreign, 8, DragDropEffects.Move));
            Assert.Equal(DragDropEffects.None, Effect(node, foreign, 0, DragDropEffects.Copy));
            // The topology's own cluster can only be copied with Ctrl. Moving it onto its own
            // topology gives None.
            Assert.Equal(DragDropEffects.Copy, Effect(node, model.Cluster, 8, DragDropEffects.Copy));
            Assert.Equal(DragDropEffects.None, Effect(node, model.Cluster, 0, DragDropEffects.All));
        }

        [Fact]
        public void L1_LocatesClustersAndEcusInThePackageManagerAndShowsHelp()
        {
            Model model = new Model();
            Navigator navigator = new Navigator();
            Host.PackageManager packages = new Host.PackageManager();
            navigator.Services.AddService(typeof(IPackageManager), packages);
            TopologyValueTreeNode node = navigator.Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            Host.HelpViewer viewer = new Host.HelpViewer();
            HelpManager.HelpViewer = viewer;
            // HelpViewer is static, so finally resets it and other tests do not see this viewer.
            try
            {
                Click(Child(Child(node, "Clusters"), model.Cluster.Name), "LocateMenuItem");
                Click(Child(Child(node, "ECU Instances"), model.Ecu1.Name), "LocateMenuItem");
                Assert.Null(Menu(node)["LocateMenuItem"]);
                Click(node, "HelpMenuItem");
            }
            finally
            {
                HelpManager.HelpViewer = null;
            }
            // Locate passes the cluster and then the ECU to the package manager, in click order.
            // The topology root has no Locate item. Help shows the topic named after
            // TopologyValue.
            Assert.Equal(new object[] { model.Cluster, model.Ecu1 }, packages.LocatedElements);
            Assert.Equal(new[] { nameof(TopologyValue) }, viewer.ShownTopics);
        }

        private static bool Rename(EntityTreeNodeBase node, string name)
        {
            // BeforeLabelEdit runs with a null label, and AfterLabelEdit runs with the name even
            // if the start was cancelled. The rename succeeds only if the start was not cancelled
            // and the node's Text became the name.
            EntityTreeNodeLabelEditEventArgs before = new EntityTreeNodeLabelEditEventArgs(null);
            node.BeforeLabelEdit(node, before);
            node.AfterLabelEdit(node, new EntityTreeNodeLabelEditEventArgs(name));
            return !before.Cancel && node.Text == name;
        }

        private static DragDropEffects Effect(EntityTreeNodeBase node, object entity, int keyState, DragDropEffects allowed)
        {
            // The data goes under "CF_Entity", with the given key state and allowed effects, and
            // the effect starts at None. DragOver decides the effect that is returned.
            DragEventArgs e = new DragEventArgs(new DataObject("CF_Entity", entity), keyState, 0, 0, allowed, DragDropEffects.None);
            node.DragOver(node, e);
            return e.Effect;
        }
    }
}
