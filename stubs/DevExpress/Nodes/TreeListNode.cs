// Stand-in for the DevExpress XtraTreeList types, written from the callers in this project.
// It keeps the tree as data and draws nothing.
using System.Collections.Generic;

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>One node of a <see cref="XtraTreeList.TreeList"/>: column values, a tag, children.</summary>
    public class TreeListNode
    {
        private readonly List<object> values = new List<object>();
        private bool expanded;

        /// <summary>Stores the id and the owner; the node joins the owner only when AppendNode adds it.</summary>
        public TreeListNode(int id, TreeListNodes owner)
        {
            Id = id;
            Owner = owner;
            Nodes = new TreeListNodes(owner?.TreeList, this);
        }

        public int Id { get; }

        /// <summary>The sibling list the node belongs (or is to belong) to.</summary>
        public TreeListNodes Owner { get; }

        /// <summary>The child nodes.</summary>
        public TreeListNodes Nodes { get; }

        public TreeList TreeList => Owner?.TreeList;

        /// <summary>The parent node, null for a root node.</summary>
        public TreeListNode ParentNode => Owner?.ParentNode;

        /// <summary>The previous sibling, null for the first.</summary>
        public TreeListNode PrevNode
        {
            get
            {
                int index = Owner == null ? -1 : Owner.IndexOf(this);
                return index > 0 ? Owner[index - 1] : null;
            }
        }

        /// <summary>The next sibling, null for the last.</summary>
        public TreeListNode NextNode
        {
            get
            {
                int index = Owner == null ? -1 : Owner.IndexOf(this);
                return index >= 0 && index < Owner.Count - 1 ? Owner[index + 1] : null;
            }
        }

        public object Tag { get; set; }

        /// <summary>Turning it true raises the tree list's AfterExpand.</summary>
        public bool Expanded
        {
            get { return expanded; }
            set
            {
                bool wasExpanded = expanded;
                expanded = value;
                if (value && !wasExpanded)
                {
                    TreeList?.RaiseAfterExpand(this);
                }
            }
        }

        /// <summary>The value of a column, null when none was set.</summary>
        public object GetValue(int columnIndex)
        {
            return columnIndex >= 0 && columnIndex < values.Count ? values[columnIndex] : null;
        }

        public void SetValue(int columnIndex, object value)
        {
            while (values.Count <= columnIndex)
            {
                values.Add(null);
            }
            values[columnIndex] = value;
        }
    }
}
