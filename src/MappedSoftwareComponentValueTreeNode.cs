using System;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.SoftwareSystems.SoftwareComponent;
using torneTec.SystemDesk.Entities.SoftwareSystems;
namespace torneTec.SystemDesk.Entities.Topology
{
    #region Class MappedSoftwareComponentValueTreeNode

    /// <summary>
    /// This class represents the tree node picture of the <see cref="SoftwareComponentValue"/> class.
    /// </summary>
    public class MappedSoftwareComponentValueTreeNode
        : ObjectReferenceTreeNode<SoftwareComponentValue>
    {
        #region Constructors
        /// <summary>
        /// The only constructor of this class.
        /// </summary>
        /// <param name="id">The ID of the new node.</param>
        /// <param name="owner">The tree node collection that
        /// shall contain the node.</param>
        public MappedSoftwareComponentValueTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }
        #endregion

        #region AllowOperations

        #region 1) File Operations
        /// <summary>
        /// This method returns whether the tree node can be copied.
        /// </summary>
        protected override bool CanCopyInternal
        {
            get { return false;  }
        }
        /// <summary>
        /// This method returns whether the tree node can be cut.
        /// </summary>
        protected override bool CanCutInternal
        {
            get { return false; }
        }
        #endregion

        #region 2) Edit Operations
        /// <summary>
        /// This method returns whether the tree node can be deleted.
        /// </summary>
        protected override bool CanDeleteInternal
        {
            // Delete is the only edit allowed. It unmaps the component from its ECU through the
            // handler attached in the Entity setter, not by removing the component itself.
            get { return true; }
        }
        /// <summary>
        /// This method returns whether the tree node can be pasted.
        /// </summary>
        protected override bool CanPasteInternal
        {
            get { return false;}
        }
        /// <summary>
        /// This method returns whether the tree node can be renamed.
        /// </summary>
        protected override bool CanRenameInternal
        {
            get { return false; }
        }
        #endregion

        #region 3) Context Menu Visibility
        /// <summary>
        /// This method returns whether the copy item shall be shown in a context menu.
        /// </summary>
        protected override bool ShowCopyContextMenuItem
        {
            get { return false; }
        }
        /// <summary>
        /// This method returns whether the cut item shall be shown in a context menu.
        /// </summary>
        protected override bool ShowCutContextMenuItem
        {
            get { return false; }
        }
        /// <summary>
        /// This method returns whether the delete item shall be shown in a context menu.
        /// </summary>
        protected override bool ShowDeleteContextMenuItem
        {
            // Kept in step with CanDeleteInternal, so the menu offers exactly the one allowed
            // action.
            get { return true; }
        }

        protected override bool ShowHelpContextMenuItem
        {
            get { return false; }
        }

        /// <summary>
        /// This method returns whether the paste item shall be shown in a context menu.
        /// </summary>
        protected override bool ShowPasteContextMenuItem
        {
            get { return false; }
        }
        /// <summary>
        /// This method returns whether the rename item shall be shown in a context menu.
        /// </summary>
        protected override bool ShowRenameContextMenuItem
        {
            get { return false; }
        }
        #endregion

        /// <summary>
        /// returns true if blocked
        /// </summary>
        public override bool BlockEditing
        {
            // Editing is still locked even though deletion is allowed, so the mapped component can
            // be removed but not changed here.
            get { return true; }
        }

        /// <summary>
        /// This method returns if the new element type can be inserted into a TreeList sorting method in sort way
        /// </summary>
        /// <param name="childEntityType">the new EntityType which will be inserted</param>
        /// <returns>returns true if the new element type can inserted into a TreeList sorting way</returns>
        public override bool AreChildTreeNodesSortable(Type childEntityType)
        {
            return false;
        }
        #endregion

        #region Clone And Copy Functions

        /// <summary>
        /// This getter/setter sets or gets the entity wrapped by this tree node.
        /// </summary>
        /// <value>The wrapped value.</value>
        public override SoftwareComponentValue Entity
        {
            set
            {
                // Assigning the current entity again does nothing, so its child nodes are not
                // cleared and the handler is not registered again.
                if (Entity != value)
                {
                    // The old handler is detached before the new entity is set. While Entity is
                    // non-null exactly one handler stays attached, so a delete unmaps only once.
                    // The children belonged to the old entity and are dropped.
                    if (Entity != null)
                    {
                        //Detach the entity
                        Nodes.Clear();
                        DetachFromDeleteEventHandler(
                            new EventHandler(unmapSwcGuiCommand_PrimaryEventHandler));
                    }

                    // The base setter runs between detach and attach, so the handler is never
                    // attached for an entity this node no longer wraps.
                    base.Entity = value;

                    // A null entity leaves no handler attached, so a delete then unmaps nothing
                    // through this node.
                    if (value != null)
                    {
                        AttachToDeleteEventHandler(
                            new EventHandler(unmapSwcGuiCommand_PrimaryEventHandler));
                    }
                }
            }
            get
            {
                return base.Entity;
            }
        }

        void unmapSwcGuiCommand_PrimaryEventHandler(object sender,
            EventArgs e)
        {
            // Entity is read when the delete fires, not when the handler is attached. Entity.Ecu
            // must be non-null at that point or this throws.
            this.Entity.Ecu.RemoveMappedSoftwareComponentValue(this.Entity);
        }

        #endregion
    }
    #endregion
}
