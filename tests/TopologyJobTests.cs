/*
 * Exercises the tree node for a hardware topology through seven jobs, each xUnit fact building a
 * fresh Model and mounting its topology as a root node through a Navigator. The facts act only
 * through the node's own API, its context menus, clipboard and drag-and-drop helpers, then check
 * both the model collections and the child texts of the "Clusters" and "ECU Instances" folders.
 * Refused ECU operations are detected by counting LicenseNotAvailableErrorMessage entries in
 * MessageForwarder.Messages. A second Model is often mounted beside the first, so that effects can
 * be shown to stay within one topology.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using torneTec.SystemDesk.Core;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.Topology.TreeNodes.Messages;
using Xunit;
using static torneTec.SystemDesk.Entities.Topology.Tests.Navigator;

namespace torneTec.SystemDesk.Entities.Topology.Tests
{
    /// <summary>
    /// The jobs of the topology node (T1 to T7).
    /// </summary>
    public class TopologyJobTests
    {
        [Fact]
        public void T1_ShowsFoldersFollowingAddsRemovesAndReorders()
        {
            Model model = new Model();
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);

            Assert.Equal(new[] { "Clusters", "ECU Instances" }, Texts(node));
            EntityTreeNodeBase ecus = Child(node, "ECU Instances");
            Assert.Equal(new[] { model.Ecu1.Name, model.Ecu2.Name }, Texts(ecus));

            // Starting from [Ecu1, Ecu2], adding gives [Ecu1, Ecu2, third] and removing gives
            // [Ecu2, third]. Move(1, 0) then gives [third, Ecu2], which the folder must mirror
            // without being fetched again.
            EcuInstanceValue third = model.Topology.AddNewEcu();
            model.Topology.Ecus.Remove(model.Ecu1);
            model.Topology.Ecus.Move(1, 0);
            Assert.Equal(new[] { third.Name, model.Ecu2.Name }, Texts(ecus));
            Assert.Equal(new[] { model.Cluster.Name }, Texts(Child(node, "Clusters")));

            // Swapping the Entity must rebuild the two folders for the new topology rather than
            // leave the old children in place.
            node.Entity = new Model().Topology;
            Assert.Equal(new[] { "Clusters", "ECU Instances" }, Texts(node));
        }

        [Fact]
        public void T2_AddsEcusAndClustersFromTheMenusSelectedForRenaming()
        {
            Navigator nav = new Navigator();
            Model model = new Model();
            TopologyValueTreeNode node = nav.Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            EntityTreeNodeBase clusters = Child(node, "Clusters"), ecus = Child(node, "ECU Instances");
            string[] clusterKeys = { "AddClusterContextMenuItem", "AddCanClusterContextMenuItem", "AddLinClusterContextMenuItem", "AddFlexRayClusterContextMenuItem" };

            // Both the root node and the ECU folder offer the add item, so two ECUs are added and
            // the count goes from 2 to 4. Each new ECU must open in label edit under the ECU
            // folder.
            foreach (EntityTreeNodeBase target in new[] { node, ecus })
            {
                Click(target, "AddEcuContextMenuItem");
                AssertEditing(nav, ecus, model.Topology.Ecus.Last());
            }
            foreach (EntityTreeNodeBase target in new[] { node, clusters })
            {
                foreach (string key in clusterKeys)
                {
                    Click(target, key);
                    AssertEditing(nav, clusters, model.Topology.Clusters.Last());
                }
            }
            Type[] kinds = { typeof(CommunicationClusterValue), typeof(CanClusterValue), typeof(LinClusterValue), typeof(FlexrayClusterValue) };
            // The expected sequence is the model's initial CAN cluster, then the four kinds in the
            // order of clusterKeys, once for the root and once for the folder: nine clusters. The
            // plain add item creates a base CommunicationClusterValue.
            Assert.Equal(new[] { typeof(CanClusterValue) }.Concat(kinds).Concat(kinds), model.Topology.Clusters.Select(c => c.GetType()));
            Assert.Equal(4, model.Topology.Ecus.Count);

            // A read-only topology takes no clusters: their items are disabled.
            model.Topology.ReadOnly = true;
            // The two Enabled flags are joined with OR, so the assertion fails if either menu
            // still enables the item. The key is passed as the failure message.
            Assert.All(clusterKeys, key => Assert.False(Menu(node)[key].Enabled || Menu(clusters)[key].Enabled, key));
        }

        [Fact]
        public void T3_PastesClustersOnNodeAndFoldersAndEcusOnlyWithALicence()
        {
            Navigator nav = new Navigator();
            Model model = new Model(), other = new Model();
            TopologyValueTreeNode node = nav.Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            LinClusterValue lin = model.Topology.AddNewCluster<LinClusterValue>();
            EntityTreeNodeBase clusters = Child(node, "Clusters"), ecus = Child(node, "ECU Instances");

            // The count starts at 2, Cluster and lin. Pasting the copied lin on the root and then
            // on the folder raises it to 4.
            Child(clusters, lin.Name).Copy();
            node.Paste();
            clusters.Paste();
            // Pasting a cut moves the clusters: both originals are marked deleted and their copies
            // are added, so the count stays at 4. Copying the first two and pasting them on the
            // root gives 6, and a single cut and paste keeps it at 6.
            EntityTreeNodeBase.CutMultiSelection(new[] { Child(clusters, model.Cluster.Name), Child(clusters, lin.Name) });
            clusters.Paste();
            Assert.True(model.Cluster.IsDeleted && lin.IsDeleted);
            EntityTreeNodeBase.CopyMultiSelection(clusters.Nodes.Cast<EntityTreeNodeBase>().Take(2));
            node.Paste();
            Child(clusters, model.Topology.Clusters[0].Name).Cut();
            node.Paste();
            Assert.Equal(6, model.Topology.Clusters.Count);
            // The folder's children must stay in step with the model's cluster order after all
            // these pastes.
            Assert.Equal(Texts(clusters), model.Topology.Clusters.Select(c => c.Name));
            // A cut cluster pasted back keeps its name.
            string name = model.Topology.Clusters[0].Name;
            Child(clusters, name).Cut();
            clusters.Paste();
            Assert.Equal(name, model.Topology.Clusters.Last().Name);

            // ECUs are pasted only with a licence, which is refused here; the clusters beside
            // them still are.
            Child(ecus, model.Ecu1.Name).Copy();
            // Three ECU pastes follow: a copy onto the root, a cut of the whole ECU folder onto
            // itself, and a mixed copy onto the root. Each one raises one licence message, which
            // gives the 3 asserted below.
            node.Paste();
            EntityTreeNodeBase.CutMultiSelection(ecus.Nodes.Cast<EntityTreeNodeBase>());
            ecus.Paste();
            EntityTreeNodeBase.CopyMultiSelection(new[] { Child(ecus, model.Ecu1.Name), Child(clusters, name) });
            node.Paste();
            Assert.Equal(3, MessageForwarder.Messages.OfType<LicenseNotAvailableErrorMessage>().Count());
            // The cut ECUs are neither removed nor marked deleted when their paste is refused.
            Assert.Equal(new[] { model.Ecu1, model.Ecu2 }, model.Topology.Ecus);
            Assert.False(model.Ecu1.IsDeleted);
            // In the mixed selection only the cluster is pasted, so the count goes from 6 to 7.
            Assert.Equal(7, model.Topology.Clusters.Count);

            // A single cluster of another topology is not pasted into the Clusters folder.
            TopologyValueTreeNode foreign = nav.Root<TopologyValueTreeNode, TopologyValue>(other.Topology);
            Child(Child(foreign, "Clusters"), other.Cluster.Name).Copy();
            clusters.Paste();
            // A cluster copied from the second model's tree is refused on the Clusters folder, so
            // the count stays at 7.
            Assert.Equal(7, model.Topology.Clusters.Count);
        }

        [Fact]
        public void T4_DropsClustersMovedOrCopiedAndEcusOnlyWithALicence()
        {
            Model model = new Model(), other = new Model();
            LinClusterValue lin = other.Topology.AddNewCluster<LinClusterValue>();
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            EntityTreeNodeBase clusters = Child(node, "Clusters"), ecus = Child(node, "ECU Instances");

            // Dropping another topology's cluster on the root moves it. With true as the third
            // argument, the drop of lin reports Copy, so lin stays in the other topology.
            Assert.Equal(DragDropEffects.Move, Drop(node, other.Cluster));
            Assert.Equal(DragDropEffects.Copy, Drop(clusters, lin, true));
            Assert.Equal(new[] { lin }, other.Topology.Clusters);
            // The model's clusters are now [Cluster, the moved other.Cluster, a new
            // LinClusterValue copy].
            Assert.Same(other.Cluster, model.Topology.Clusters[1]);
            Assert.IsType<LinClusterValue>(model.Topology.Clusters[2]);
            // A cluster of the topology itself is not moved onto it.
            Assert.Equal(DragDropEffects.None, Drop(node, model.Cluster));
            Assert.Equal(3, Texts(clusters).Length);

            // ECUs are dropped only with a licence, which is refused here.
            Drop(ecus, other.Ecu1);
            Drop(node, other.Ecu2, true);
            Assert.Equal(2, MessageForwarder.Messages.OfType<LicenseNotAvailableErrorMessage>().Count());
            Assert.Equal(2, model.Topology.Ecus.Count);
            Assert.Equal(2, other.Topology.Ecus.Count);
        }

        [Fact]
        public void T5_MovesEcusAndClustersUpAndDown()
        {
            Model model = new Model();
            LinClusterValue lin = model.Topology.AddNewCluster<LinClusterValue>();
            TopologyValueTreeNode node = new Navigator().Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            EntityTreeNodeBase clusters = Child(node, "Clusters"), ecus = Child(node, "ECU Instances");

            // The moves are called on the root node with a node from a folder. The ECUs go from
            // [Ecu1, Ecu2] to [Ecu2, Ecu1], and a second MoveUp at the top changes nothing.
            node.MoveUp(Child(ecus, model.Ecu2.Name));
            // The top one stays on top.
            node.MoveUp(Child(ecus, model.Ecu2.Name));
            Assert.Equal(new[] { model.Ecu2, model.Ecu1 }, model.Topology.Ecus);
            node.MoveDown(Child(ecus, model.Ecu2.Name));
            Assert.Equal(new[] { model.Ecu1.Name, model.Ecu2.Name }, Texts(ecus));

            // The clusters go from [Cluster, lin] to [lin, Cluster]. The second MoveDown, at the
            // bottom, changes nothing, and MoveUp then restores the original order.
            node.MoveDown(Child(clusters, model.Cluster.Name));
            node.MoveDown(Child(clusters, model.Cluster.Name));
            Assert.Equal(new[] { lin.Name, model.Cluster.Name }, Texts(clusters));
            node.MoveUp(Child(clusters, model.Cluster.Name));
            Assert.Equal(new CommunicationClusterValue[] { model.Cluster, lin }, model.Topology.Clusters);
        }

        [Fact]
        public void T6_DeletingTheNodeClearsTheSystemsTopology()
        {
            Navigator nav = new Navigator();
            Model model = new Model(), other = new Model();
            TopologyValueTreeNode node = nav.Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            // The second root is mounted so that the test can show that deleting one node leaves
            // the other system's topology in place.
            nav.Root<TopologyValueTreeNode, TopologyValue>(other.Topology);

            // A read-only topology is not deleted.
            model.Topology.ReadOnly = true;
            Assert.False(Menu(node)["DeleteMenuItem"].Enabled);
            // A direct Delete call is refused as well, not only the disabled menu item.
            node.Delete();
            Assert.Same(model.Topology, model.System.HardwareTopology);

            model.Topology.ReadOnly = false;
            Click(node, "DeleteMenuItem");
            Assert.Null(model.System.HardwareTopology);
            Assert.Same(other.Topology, other.System.HardwareTopology);
        }

        [Fact]
        public void T7_RenamesTheTopologyOnlyWhenWriteable()
        {
            Navigator nav = new Navigator();
            Model model = new Model(), other = new Model();
            TopologyValueTreeNode node = nav.Root<TopologyValueTreeNode, TopologyValue>(model.Topology);
            TopologyValueTreeNode locked = nav.Root<TopologyValueTreeNode, TopologyValue>(other.Topology);
            other.Topology.ReadOnly = true;

            Assert.True(Rename(node, "Body"));
            Assert.Equal("Body", model.Topology.Name);
            Assert.Equal("Body", node.Text);
            Assert.False(Rename(locked, "Chassis"));
            // The other model's topology starts with a null name, and the refused rename leaves it
            // null.
            Assert.Null(other.Topology.Name);
            Assert.False(Menu(locked)["RenameMenuItem"].Enabled);
        }

        private static void AssertEditing(Navigator nav, EntityTreeNodeBase folder, BaseElement added)
        {
            // After an add, the tree must be editing the label of the focused node, placed under
            // the expected folder and showing the new element's name.
            EntityTreeNodeBase editing = (EntityTreeNodeBase)nav.Tree.EditingNode;
            Assert.Same(nav.Tree.FocusedNode, editing);
            Assert.Same(folder, editing.Parent);
            Assert.Equal(added.Name, editing.Text);
        }

        private static bool Rename(EntityTreeNodeBase node, string name)
        {
            // BeforeLabelEdit receives a null label, and its Cancel flag is what reports a refused
            // rename. AfterLabelEdit is called either way, so the model staying unchanged is also
            // checked when the rename is refused.
            EntityTreeNodeLabelEditEventArgs before = new EntityTreeNodeLabelEditEventArgs(null);
            node.BeforeLabelEdit(node, before);
            node.AfterLabelEdit(node, new EntityTreeNodeLabelEditEventArgs(name));
            return !before.Cancel;
        }
    }
}
