using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Core;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.Projects.Clipboard;
using Xunit;

namespace torneTec.SystemDesk.Entities.Topology.Tests
{
    /// <summary>
    /// Does the navigator's part in the tests: a tree list with the host stand-ins as services,
    /// context menus, clicks, drags, and answers to modal dialogs.
    /// </summary>
    internal class Navigator
    {
        public Navigator()
        {
            Bsw = new Host.BswPluginManager();
            Ide = new Host.IdeAdapter("work");
            Services.AddService(typeof(IBswPluginManager), Bsw);
            Services.AddService(typeof(IIdeAdapter), Ide);
            Tree = new EntityTreeList(Services);
            ProjectClipboard.Clear();
            Clipboard.Clear();
            MessageForwarder.RemoveContext();
        }

        public ServiceContainer Services { get; } = new ServiceContainer();
        public Host.BswPluginManager Bsw { get; set; }
        public Host.IdeAdapter Ide { get; }
        public EntityTreeList Tree { get; }

        /// <summary>
        /// Appends a root node of the type and sets its entity.
        /// </summary>
        public TN Root<TN, TE>(TE entity) where TN : EntityTreeNode<TE>
        {
            TN node = Tree.AppendNode(new object[] { null }, null, (id, owner) => (TN)Activator.CreateInstance(typeof(TN), id, owner));
            node.Entity = entity;
            node.Expanded = true;
            return node;
        }

        /// <summary>
        /// Gets the menu the node (or folder) offers.
        /// </summary>
        public static ContextMenuItems Menu(EntityTreeNodeBase node)
        {
            ContextMenuItems items = new ContextMenuItems(new ContextMenuStrip());
            node.OnModifyContextMenu(node, items, null);
            return items;
        }

        /// <summary>
        /// Clicks the menu item of the key, as the user would.
        /// </summary>
        public static void Click(EntityTreeNodeBase node, string key)
        {
            ToolStripMenuItem item = Menu(node)[key];
            Assert.True(item != null, key);
            item.PerformClick();
        }

        /// <summary>
        /// Drags the entity over the node and drops it there; Ctrl held asks for a copy.
        /// </summary>
        public static DragDropEffects Drop(EntityTreeNodeBase node, object entity, bool ctrl = false)
        {
            DragEventArgs e = new DragEventArgs(new DataObject("CF_Entity", entity), ctrl ? 8 : 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            node.DragOver(node, e);
            if (e.Effect != DragDropEffects.None)
            {
                node.DragDrop(node, e);
            }
            return e.Effect;
        }

        /// <summary>
        /// Runs the action while every modal form that opens gets the answer.
        /// </summary>
        /// <returns>The texts of the forms answered.</returns>
        public static List<string> Answer(DialogResult answer, Action action, Action<Form> before = null)
        {
            List<string> answered = new List<string>();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList())
                    {
                        answered.Add(form.Text);
                        before?.Invoke(form);
                        form.DialogResult = answer;
                    }
                };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            return answered;
        }

        /// <summary>
        /// Gets the child node with the text.
        /// </summary>
        public static EntityTreeNodeBase Child(TreeListNode node, string text)
        {
            EntityTreeNodeBase child = node.Nodes.Cast<EntityTreeNodeBase>().FirstOrDefault(n => n.Text == text);
            Assert.True(child != null, "no child " + text + " in " + string.Join(", ", Texts(node)));
            child.Expanded = true;
            return child;
        }

        /// <summary>
        /// Gets the texts of the node's children.
        /// </summary>
        public static string[] Texts(TreeListNode node)
        {
            return node.Nodes.Cast<EntityTreeNodeBase>().Select(n => n.Text).ToArray();
        }
    }
}

namespace torneTec.SystemDesk.Entities.Topology.Tests
{
    using torneTec.SystemDesk.Entities.Systems;

    /// <summary>
    /// A small system: a topology with a CAN cluster and its channel, and two ECU instances.
    /// </summary>
    internal class Model
    {
        public Model()
        {
            System = new SystemValue();
            Topology = new TopologyValue();
            System.HardwareTopology = Topology;
            Cluster = Topology.AddNewCluster<CanClusterValue>();
            Channel = Cluster.AddNewPhysicalChannel();
            Ecu1 = Topology.AddNewEcu();
            Ecu2 = Topology.AddNewEcu();
        }

        public SystemValue System { get; }
        public TopologyValue Topology { get; }
        public CanClusterValue Cluster { get; }
        public PhysicalChannelValue Channel { get; }
        public EcuInstanceValue Ecu1 { get; }
        public EcuInstanceValue Ecu2 { get; }
    }
}
