// Stand-in for the DevExpress XtraTreeList types, written from the callers in this project.
// It keeps the tree as data and draws nothing.
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>
    /// An ordered list of sibling nodes: the root nodes of a tree list or the children of a node.
    /// Enumerates a snapshot, so nodes may be removed while enumerating.
    /// </summary>
    public class TreeListNodes : IEnumerable
    {
        private readonly List<TreeListNode> nodes = new List<TreeListNode>();

        public TreeListNodes(TreeList treeList, TreeListNode parentNode)
        {
            TreeList = treeList;
            ParentNode = parentNode;
        }

        public TreeList TreeList { get; }

        /// <summary>The node whose children these are, null for the root nodes.</summary>
        public TreeListNode ParentNode { get; }

        public int Count => nodes.Count;

        public TreeListNode this[int index] => nodes[index];

        public int IndexOf(TreeListNode node)
        {
            return nodes.IndexOf(node);
        }

        /// <summary>Removes all children.</summary>
        public void Clear()
        {
            TreeListNode[] removed = nodes.ToArray();
            nodes.Clear();
            foreach (TreeListNode node in removed)
            {
                TreeList?.ForgetFocusWithin(node);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return nodes.ToArray().GetEnumerator();
        }

        internal void Add(TreeListNode node)
        {
            nodes.Add(node);
        }

        internal void Remove(TreeListNode node)
        {
            nodes.Remove(node);
        }

        internal void Move(TreeListNode node, int index)
        {
            if (!nodes.Remove(node))
            {
                return;
            }
            if (index < 0)
            {
                index = 0;
            }
            if (index > nodes.Count)
            {
                index = nodes.Count;
            }
            nodes.Insert(index, node);
        }
    }
}
