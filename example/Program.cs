/*
 * Builds a small system in memory, shows its topology in an EntityTreeList and prints the tree,
 * then changes the model only through the tree nodes and prints the tree again. The topology has
 * one CAN cluster with one channel and two ECUs. The gateway reaches the channel through a
 * connector and a controller, and it hosts the composition. The host services go into a
 * ServiceContainer before the tree is built from it. The root node is created by a factory and
 * bound to the topology afterwards. Find, Click, ExpandAll and Print all walk the same node tree.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.SoftwareSystems.SoftwareComponent;
using torneTec.SystemDesk.Entities.Systems;
using torneTec.SystemDesk.Entities.Topology;

namespace Example
{
    /// <summary>
    /// Does the navigator's part: builds a small system, shows its topology in the tree, runs
    /// context-menu commands and a drag-and-drop through the nodes, and prints the tree before
    /// and after.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            SystemValue system = new SystemValue { Name = "System" };
            TopologyValue topology = new TopologyValue { Name = "Vehicle" };
            // The topology only becomes part of the system through this assignment; the cluster
            // and ECUs below are created through the topology.
            system.HardwareTopology = topology;
            CanClusterValue cluster = topology.AddNewCluster<CanClusterValue>();
            PhysicalChannelValue channel = cluster.AddNewPhysicalChannel();
            EcuInstanceValue gateway = topology.AddNewEcu();
            gateway.Name = "Gateway";
            EcuInstanceValue sensor = topology.AddNewEcu();
            sensor.Name = "Sensor";
            CanCommunicationConnectorValue connector = gateway.AddNewConnector<CanCommunicationConnectorValue>();
            connector.Channel = channel;
            // The connector gets both its channel and a controller of its own ECU, so the gateway
            // is fully wired to the CAN channel while the sensor has nothing yet.
            connector.CommunicationController = gateway.AddNewCommunicationController<CanCommunicationControllerValue>();
            CompositionValue application = new CompositionValue { Name = "Application" };
            system.Compositions.Add(application);
            gateway.AddMappedSoftwareComponentValue(application);

            ServiceContainer services = new ServiceContainer();
            services.AddService(typeof(IBswPluginManager), new Host.BswPluginManager());
            services.AddService(typeof(IIdeAdapter), new Host.IdeAdapter("work"));
            EntityTreeList tree = new EntityTreeList(services);
            // The root is appended with one null cell value and a null parent, and the factory
            // decides the node type; the entity is assigned only after the node exists.
            TopologyValueTreeNode root = tree.AppendNode(new object[] { null }, null, (id, owner) => new TopologyValueTreeNode(id, owner));
            root.Entity = topology;

            ExpandAll(root);
            Console.WriteLine("Before:");
            Print(tree.Nodes, 1);

            // "New > LIN Cluster" on the Clusters folder, "New > CAN Controller" on the sensor,
            // then the CAN channel dragged onto the sensor: a connector bound to it.
            Click(Find(root, "Clusters"), "AddLinClusterContextMenuItem");
            // Find returns the first node whose text matches, so the ECU names must be unique in
            // the tree.
            EntityTreeNodeBase sensorNode = Find(root, "Sensor");
            Click(sensorNode, "AddCanControllerMenuItem");
            // The channel travels under the "CF_Entity" format with no key state at position 0,0;
            // every effect is allowed and the current effect starts at None.
            DragEventArgs drag = new DragEventArgs(new DataObject("CF_Entity", channel), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            // DragOver and DragDrop get the same args object, as in a real drag, so the effect
            // DragOver sets is the one DragDrop sees.
            sensorNode.DragOver(sensorNode, drag);
            sensorNode.DragDrop(sensorNode, drag);

            // The tree is expanded again so nodes added by the commands are opened before the
            // second print.
            ExpandAll(root);
            Console.WriteLine("After:");
            Print(tree.Nodes, 1);
        }

        /// <summary>
        /// A fresh menu is built for each click and filled by the node itself; the key must be one
        /// the node adds.
        /// </summary>
        private static void Click(EntityTreeNodeBase node, string key)
        {
            ContextMenuItems items = new ContextMenuItems(new ContextMenuStrip());
            node.OnModifyContextMenu(node, items, null);
            items[key].PerformClick();
        }

        /// <summary>
        /// Searches depth-first in pre-order and returns the first match, or null when no node in
        /// the subtree has the text; every child must be an EntityTreeNodeBase or the foreach cast
        /// throws.
        /// </summary>
        private static EntityTreeNodeBase Find(TreeListNode node, string text)
        {
            foreach (EntityTreeNodeBase child in node.Nodes)
            {
                EntityTreeNodeBase found = child.Text == text ? child : Find(child, text);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static void ExpandAll(TreeListNode node)
        {
            node.Expanded = true;
            // The children are copied to a list first, so the loop doesn't break if expanding a
            // child changes this collection.
            foreach (TreeListNode child in node.Nodes.Cast<TreeListNode>().ToList())
            {
                ExpandAll(child);
            }
        }

        /// <summary>
        /// Indents by two spaces per level. Called with depth 1, the roots get 2 spaces and their
        /// grandchildren get 6.
        /// </summary>
        private static void Print(TreeListNodes nodes, int depth)
        {
            foreach (EntityTreeNodeBase node in nodes)
            {
                Console.WriteLine(new string(' ', 2 * depth) + node.Text);
                Print(node.Nodes, depth + 1);
            }
        }
    }
}
