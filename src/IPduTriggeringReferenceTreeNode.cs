using System;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using torneTec.SystemDesk.Components;

namespace torneTec.SystemDesk.Entities.Topology
{
    #region Class IPduTriggeringReferenceTreeNode
    /// <summary>
    /// This class represents the tree node picture of the <see cref="IPduTriggeringValue"/> class.
    /// </summary>
    public class IPduTriggeringReferenceTreeNode : ObjectReferenceTreeNode<IPduTriggeringValue>
    {
        #region Constructors
        /// <summary>
        /// The only constructor of this class.
        /// </summary>
        /// <param name="id">The ID of the new node.</param>
        /// <param name="owner">The tree node collection that
        /// shall contain the node.</param>
        public IPduTriggeringReferenceTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }
        #endregion

        #region AllowOperations

        #region 1) File Operations
        /// <summary>
        /// As the value needs to be updated after any file operation, this method is
        /// overwritten.
        /// </summary>
        protected override bool CanCopyInternal
        {
            // Copying is always refused, so this PDU triggering reference never reaches the
            // clipboard.
            get { return false; }
        }
        /// <summary>
        /// As the value needs to be updated after any file operation, this method is
        /// overwritten.
        /// </summary>
        protected override bool CanCutInternal
        {
            // Cutting is refused as well, so the node can't be moved to another place in the tree.
            get { return false; }
        }
        #endregion

        #region 2) Edit Operations
        /// <summary>
        /// As the value needs to be updated after any edit operation, this method is
        /// overwritten.
        /// </summary>
        protected override bool CanDeleteInternal
        {
            // Deletion is always refused, so the referenced PDU triggering can't be removed
            // through this node.
            get { return false; }
        }
        /// <summary>
        /// As the value needs to be updated after any edit operation, this method is
        /// overwritten.
        /// </summary>
        protected override bool CanPasteInternal
        {
            // Pasting is refused, so nothing can be added beneath this node from the clipboard.
            get { return false; }
        }
        /// <summary>
        /// As the value needs to be updated after any edit operation, this method is
        /// overwritten.
        /// </summary>
        protected override bool CanRenameInternal
        {
            // Renaming is refused here and BlockEditing also returns true, so the name can't be
            // changed in two separate ways.
            get { return false; }
        }
        #endregion

        #region 3) Context Menu Visibility
        /// <summary>
        /// As the value needs to be updated after any visual / file / edit operation,
        /// this method is overwritten.
        /// </summary>
        protected override bool ShowCopyContextMenuItem
        {
            // Kept in step with CanCopyInternal, so the menu never offers an action that would be
            // refused.
            get { return false; }
        }
        /// <summary>
        /// As the value needs to be updated after any visual / file / edit operation,
        /// this method is overwritten.
        /// </summary>
        protected override bool ShowCutContextMenuItem
        {
            // Kept in step with CanCutInternal.
            get { return false; }
        }

        /// <summary>
        /// As the value needs to be updated after any visual / file / edit operation,
        /// this method is overwritten.
        /// </summary>
        protected override bool ShowDeleteContextMenuItem
        {
            // Kept in step with CanDeleteInternal, so no delete item appears.
            get { return false; }
        }

        /// <summary>
        /// No help item is offered for this node type.
        /// </summary>
        protected override bool ShowHelpContextMenuItem
        {
            get { return false; }
        }

        /// <summary>
        /// As the value needs to be updated after any visual / file / edit operation,
        /// this method is overwritten.
        /// </summary>
        protected override bool ShowPasteContextMenuItem
        {
            // Kept in step with CanPasteInternal.
            get { return false; }
        }
        /// <summary>
        /// As the value needs to be updated after any visual / file / edit operation,
        /// this method is overwritten.
        /// </summary>
        protected override bool ShowRenameContextMenuItem
        {
            // Kept in step with CanRenameInternal.
            get { return false; }
        }
        #endregion

        /// <summary>
        /// returns true if blocked
        /// </summary>
        public override bool BlockEditing
        {
            // Always true, so in-place cell editing is locked for every column.
            get { return true; }
        }

        /// <summary>
        /// This function does not allow the sorted manipulation of the children tree
        /// nodes.
        /// </summary>
        /// <param name="childEntityType"></param>
        /// <returns>Returns always false.</returns>
        public override bool AreChildTreeNodesSortable(Type childEntityType)
        {
            // Children keep their insertion order; no child type is ever sorted.
            return false;
        }

        #region Overrides of EntityTreeNode

        /// <summary>
        /// This function implements the customization of the default ECU simulator
        /// configurations GUI command.
        /// </summary>
        /// <param name="sender">The 'sender' of the event.</param>
        /// <param name="defaultGuiCommands">The object containing all the customization
        /// conditions.</param>
        /// <param name="contextObject">Context object provided by the application.
        /// Usually this is a <see cref="TreeListColumn"/>.</param>
        public override void OnGetDefaultGuiCommand(object sender, IDefaultGuiCommands defaultGuiCommands, object contextObject)
        {
            // no commands are customized yet, so nothing is done here
        }

        #endregion

        #endregion

        #region Synchronize Child Tree Nodes

        /// <summary>
        /// This has no effect; calling it leaves the node's children as they are.
        /// </summary>
        internal void SynchronizeContainedLists()
        {
        }

        #endregion
    }
    #endregion
}
