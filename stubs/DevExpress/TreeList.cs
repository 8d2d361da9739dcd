// Stand-in for the DevExpress XtraTreeList types, written from the callers in this project.
// It keeps the tree as data and draws nothing.
using System;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    /// <summary>Handles an event about one node.</summary>
    public delegate void NodeEventHandler(object sender, NodeEventArgs e);

    /// <summary>Names the node an event is about.</summary>
    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node)
        {
            Node = node;
        }

        public TreeListNode Node { get; }
    }

    /// <summary>
    /// The tree list as data: root nodes, the focused node, the node being edited.
    /// </summary>
    public class TreeList
    {
        private int nextId;
        private TreeListNode focusedNode;

        public TreeList()
        {
            Nodes = new TreeListNodes(this, null);
        }

        /// <summary>The root nodes.</summary>
        public TreeListNodes Nodes { get; }

        /// <summary>The focused node; focusing another node ends editing.</summary>
        public TreeListNode FocusedNode
        {
            get { return focusedNode; }
            set
            {
                if (value != focusedNode)
                {
                    EditingNode = null;
                }
                focusedNode = value;
            }
        }

        /// <summary>The node whose editor <see cref="ShowEditor"/> opened, or null.</summary>
        public TreeListNode EditingNode { get; private set; }

        /// <summary>Raised after a node's <see cref="TreeListNode.Expanded"/> turned true.</summary>
        public event NodeEventHandler AfterExpand;

        /// <summary>
        /// Creates a node through <see cref="CreateNode"/>, sets its column values from
        /// <paramref name="nodeData"/> (an object[] gives one value per column, any other
        /// object is column 0) and adds it at the end of the parent's children (the root
        /// nodes when <paramref name="parentNode"/> is null).
        /// </summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            TreeListNodes owner = parentNode?.Nodes ?? Nodes;
            TreeListNode node = CreateNode(nextId++, owner, null);
            if (nodeData is object[] values)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    node.SetValue(i, values[i]);
                }
            }
            else if (nodeData != null)
            {
                node.SetValue(0, nodeData);
            }
            owner.Add(node);
            return node;
        }

        /// <summary>Creates the node object that <see cref="AppendNode"/> adds.</summary>
        protected virtual TreeListNode CreateNode(int nodeID, TreeListNodes owner, object tag)
        {
            return new TreeListNode(nodeID, owner) { Tag = tag };
        }

        /// <summary>Moves the node to <paramref name="index"/> within its own siblings (a null node is ignored).</summary>
        public void SetNodeIndex(TreeListNode node, int index)
        {
            node?.Owner?.Move(node, index);
        }

        /// <summary>Removes the node from its owner; unfocuses it if the focused node was it or below it.</summary>
        public void DeleteNode(TreeListNode node)
        {
            if (node == null)
            {
                return;
            }
            node.Owner?.Remove(node);
            ForgetFocusWithin(node);
        }

        /// <summary>Makes the focused node the one being edited.</summary>
        public void ShowEditor()
        {
            EditingNode = focusedNode;
        }

        internal void ForgetFocusWithin(TreeListNode removed)
        {
            for (TreeListNode n = focusedNode; n != null; n = n.ParentNode)
            {
                if (n == removed)
                {
                    FocusedNode = null;
                    return;
                }
            }
        }

        internal void RaiseAfterExpand(TreeListNode node)
        {
            AfterExpand?.Invoke(this, new NodeEventArgs(node));
        }
    }
}
