using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Entities.EntityFoundation.Collections;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Core
{
    /// <summary>
    /// A folder node. It belongs to the nearest entity node above it, which answers its context
    /// menu, paste, drag-and-drop and moves; its children come from the collection that took it as
    /// its CollectionParentTreeNode.
    /// </summary>
    public class IntermediateTreeNode : EntityTreeNodeBase
    {
        public IntermediateTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }

        /// <summary>
        /// Gets or sets the collection whose nodes the folder holds.
        /// </summary>
        internal ITreeNodeCollection Collection { get; set; }

        /// <summary>
        /// Gets the entity node the folder belongs to.
        /// </summary>
        public EntityTreeNodeBase OwnerTreeNode
        {
            get
            {
                EntityTreeNodeBase node = Parent;
                while (node is IntermediateTreeNode)
                {
                    node = node.Parent;
                }
                return node;
            }
        }

        protected override bool CanCopyInternal { get { return false; } }
        protected override bool CanCutInternal { get { return false; } }
        protected override bool CanDeleteInternal { get { return false; } }
        protected override bool CanRenameInternal { get { return false; } }

        protected override bool CanPasteInternal
        {
            get { return OwnerTreeNode != null && OwnerTreeNode.CanPaste; }
        }

        public override bool BlockEditing
        {
            get { return true; }
        }

        public override void Paste()
        {
            if (OwnerTreeNode != null)
            {
                OwnerTreeNode.Paste();
            }
        }

        protected override void SynchronizeChildren(bool expanding)
        {
            if (Collection != null)
            {
                Collection.Synchronize(expanding);
            }
        }

        /// <summary>
        /// The owner's context menu, with the folder's Tag, or else its collection's list, as
        /// context object.
        /// </summary>
        public override void OnModifyContextMenu(object sender, IContextMenuItems contextMenuItems, object contextObject)
        {
            if (OwnerTreeNode != null)
            {
                OwnerTreeNode.OnModifyContextMenu(this, contextMenuItems, Tag ?? (Collection == null ? null : Collection.ContextList));
            }
        }

        public override void DragOver(object sender, DragEventArgs e)
        {
            if (OwnerTreeNode != null)
            {
                OwnerTreeNode.DragOver(this, e);
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        public override void DragDrop(object sender, DragEventArgs e)
        {
            if (OwnerTreeNode != null)
            {
                OwnerTreeNode.DragDrop(this, e);
            }
        }

        public override void MoveUp(EntityTreeNodeBase treeNodeToMove)
        {
            if (OwnerTreeNode != null)
            {
                OwnerTreeNode.MoveUp(treeNodeToMove);
            }
        }

        public override void MoveDown(EntityTreeNodeBase treeNodeToMove)
        {
            if (OwnerTreeNode != null)
            {
                OwnerTreeNode.MoveDown(treeNodeToMove);
            }
        }
    }
}
