using System;
using System.Linq;
using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// Tree node class for ECU instance reference entities.
    /// </summary>
    public class EcuInstanceReferenceTreeNode : ObjectReferenceTreeNode<EcuInstanceValue>
    {
        /// <summary>
        /// Collection used for displaying this references communication controllers.
        /// </summary>
        private FilteredEntityTreeNodeCollection<CommunicationControllerReferenceTreeNode, CommunicationControllerValue> controllers;

        /// <summary>
        /// The cluster that contains this ECU reference.
        /// </summary>
        private CommunicationClusterValue referencedCluster;

        /// <summary>Finds the cluster that contains this ECU reference.</summary>
        private void FindReferencedCluster()
        {
            // Walks up from the direct parent, and the nearest enclosing
            // CommunicationClusterValueTreeNode wins because the loop ends once referencedCluster
            // is set. If the field was already set by an earlier call, the walk does nothing and
            // the earlier cluster is kept. With no cluster node among the ancestors, the field
            // stays null.
            EntityTreeNodeBase uptree = Parent;
            while (referencedCluster == null && (uptree != null))
            {
                if (uptree is CommunicationClusterValueTreeNode)
                {
                    this.referencedCluster = ((CommunicationClusterValueTreeNode)uptree).Entity;
                }
                uptree = uptree.Parent;
            }
        }

        /// <summary>Checks if the communication controller is of a supported protocol type for the referenced cluster.</summary>
        /// <param name="controller">Communication controller to be checked.</param>
        /// <returns>True, if the communication controller can be added.</returns>
        private  bool FindMatchingControllers(CommunicationControllerValue controller)
        {
            FindReferencedCluster();
            if (referencedCluster is CanClusterValue)
            {
                return controller is CanCommunicationControllerValue;
            }
            if (referencedCluster is LinClusterValue)
            {
                return controller is LinMasterValue || controller is LinSlaveValue;
            }
            if (referencedCluster is FlexrayClusterValue)
            {
                return controller is FlexrayCommunicationControllerValue;
            }
            // A plain cluster takes only plain controllers.
            return referencedCluster != null && controller.GetType() == typeof(CommunicationControllerValue);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EcuInstanceReferenceTreeNode"/> class.
        /// </summary>
        /// <param name="id">The TreeListNode id.</param>
        /// <param name="owner">The TreeListNodes owner.</param>
        public EcuInstanceReferenceTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
            // FindMatchingControllers is the filter that decides which controllers from the source
            // collection get child nodes. The source collection is attached later, in the Entity
            // setter, so this collection shows nothing until an entity is assigned. Lazy loading
            // defers creating those child nodes.
            controllers = new FilteredEntityTreeNodeCollection<CommunicationControllerReferenceTreeNode, CommunicationControllerValue>(FindMatchingControllers);
            controllers.Owner = this;
            controllers.LazyLoading = true;
        }

        /// <summary>
        /// Indicates whether the selected node supports copying.
        /// </summary>
        protected override bool CanCopyInternal
        {
            // Copy, cut, delete, paste and rename are all refused here, and the matching context
            // menu items below are hidden. This leaves the reference node view-only.
            get { return false; }
        }

        /// <summary>
        /// Indicates whether the selected node supports cutting.
        /// </summary>
        protected override bool CanCutInternal
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates whether the selected node supports deletion.
        /// </summary>
        protected override bool CanDeleteInternal
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates whether the selected node supports pasting.
        /// </summary>
        protected override bool CanPasteInternal
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates whether the selected node supports renaming.
        /// </summary>
        protected override bool CanRenameInternal
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates whether to display the copy item in the context menu.
        /// </summary>
        protected override bool ShowCopyContextMenuItem
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates whether to display the cut item in the context menu.
        /// </summary>
        protected override bool ShowCutContextMenuItem
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates whether to display the delete item in the context menu.
        /// </summary>
        protected override bool ShowDeleteContextMenuItem
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates whether to display the help item in the context menu.
        /// </summary>
        protected override bool ShowHelpContextMenuItem
        {
            // Help is hidden as well, so this node offers no items of its own in the context menu.
            get { return false; }
        }

        /// <summary>
        /// Indicates whether to display the paste item in the context menu.
        /// </summary>
        protected override bool ShowPasteContextMenuItem
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates whether to display the rename item in the context menu.
        /// </summary>
        protected override bool ShowRenameContextMenuItem
        {
            get { return false; }
        }

        /// <summary>
        /// Blocks all edit operations.
        /// </summary>
        public override bool BlockEditing
        {
            // Blocks edit operations on this node no matter what the individual flags above
            // return.
            get { return true; }
        }

        /// <summary>
        /// Determines whether all children of specified type in this entity tree node can be sorted in the navigation tree.
        /// </summary>
        /// <param name="childEntityType">Type of the child.</param>
        /// <returns>True if generic tree node children of specified type can be sorted, False otherwise.</returns>
        public override bool AreChildTreeNodesSortable(Type childEntityType)
        {
            // Child nodes are never offered for sorting, whatever their entity type.
            return false;
        }

        /// <summary>
        /// Gets or sets the Entity.
        /// </summary>
        public override EcuInstanceValue Entity
        {
            get { return base.Entity; }
            set
            {
                // Assigning the entity this node already holds does nothing, so the filtered
                // collection is not rebuilt.
                if (this.Entity != value)
                {
                    // Handle old entity.
                    if (this.Entity != null)
                    {
                        // Detaches the old entity's controllers before switching, so the
                        // collection never keeps showing them. Assigning null leaves the
                        // collection without a source and therefore empty.
                        controllers.SourceCollection = null;
                    }

                    base.Entity = value;

                    if (value != null)
                    {
                        // From here on, the child list follows the new entity's
                        // CommunicationControllers through the filter.
                        controllers.SourceCollection = value.CommunicationControllers;
                    }
                }
            }
        }
        /// <summary>
        /// Selects the appropriate synchronization strategy and synchronizes the children tree node collection with the 
        /// primary entity collections.
        /// </summary>
        /// <param name="expanding">Specifies whether the treenode general expanding state.</param>
        protected override void SynchronizeChildren(bool expanding)
        {
            // The base children are synchronized first. The filter source is refreshed before
            // Synchronize so the child nodes are built from the current contents of the source
            // collection.
            base.SynchronizeChildren(expanding);

            // Sync filter source.
            controllers.SynchronizeFilterSourceCollection();
            // Sync children.
            controllers.Synchronize(expanding);
        }

        /// <summary>
        /// Raised by components to find out which GUI elements the current tree node is going to provide. 
        /// Each node is allowed to add or remove GUI elements (like commands for context menus).
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="defaultGuiCommands">The available GUI element collection.</param>
        /// <param name="contextObject">Optional context object.</param>
        /// <remarks>
        /// The elements provided by a tree node are merged with the elements provided by the other nodes of the current 
        /// navigation tree. The sender object can be safely cast to the application-specific GUI session type.
        /// </remarks>
        public override void OnGetDefaultGuiCommand(object sender, IDefaultGuiCommands defaultGuiCommands, object contextObject)
        {
        }

        /// <summary>
        /// Refreshes this node and, only while it is expanded, each controller reference child
        /// beneath it; collapsed subtrees are left untouched.
        /// </summary>
        internal void SynchronizeContainedLists()
        {
            SynchronizeChildren(this.IsExpanded);
            // Tests IsExpanded again after synchronizing, so only the child nodes produced by that
            // synchronization are refreshed in turn.
            if (this.IsExpanded)
            {
                foreach (CommunicationControllerReferenceTreeNode node in this.Nodes.OfType<CommunicationControllerReferenceTreeNode>())
                {
                    node.SynchronizeContainedLists();
                }
            }
        }
    }
}
