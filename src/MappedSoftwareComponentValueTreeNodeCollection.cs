using System.Collections.Generic;
using DevExpress.XtraTreeList;
using torneTec.SystemDesk.Core;
using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.SoftwareSystems;
using torneTec.SystemDesk.Entities.SoftwareSystems.SoftwareComponent;

namespace torneTec.SystemDesk.Entities.Topology
{
    #region MappedSoftwareComponentValueTreeNodeCollection Class
    /// <summary>
    /// The class extends the <see cref="ObjectReferenceTreeNodeCollection{TreeNodeType, EntityType}"/> class.
    /// Additional data for these sub class is a filter delegate.
    /// </summary>
    /// <typeparam name="TreeNodeType">The tree node type.</typeparam>
    /// <typeparam name="EntityType">The entity type.</typeparam>
    public class MappedSoftwareComponentValueTreeNodeCollection<TreeNodeType, EntityType>
        : ObjectReferenceTreeNodeCollection<TreeNodeType, EntityType>
        where TreeNodeType : ObjectReferenceTreeNode<EntityType>
        where EntityType : SoftwareComponentValue
    {
        #region Fields
        /// <summary>
        /// This may be null through the FilterDelegate setter; a null filter keeps every node.
        /// </summary>
        private SoftwareComponentFilterDelegate filterDelegate;
        #endregion

        #region Constructor
        /// <summary>
        /// This is the simple constructor, which initializes
        /// the default filter.
        /// </summary>
        public MappedSoftwareComponentValueTreeNodeCollection()
        {
            // By default, compositions for which IsComponentNotRelevant returns true are removed
            // from the tree.
            filterDelegate = new SoftwareComponentFilterDelegate(IsComponentNotRelevant);
        }
        /// <summary>
        /// This is the constructor, which initializes
        /// the filter using the parameter.
        /// </summary>
        /// <param name="filter">The initial filter.</param>
        public MappedSoftwareComponentValueTreeNodeCollection(
            SoftwareComponentFilterDelegate filter)
            : this()
        {
            // A null filter is rejected here; only the FilterDelegate setter can clear the filter.
            DoAssert.IfArgumentNull(filter, "Filter");
            // This replaces the default filter that this() has just set.
            filterDelegate = filter;
        }
        #endregion

        #region Filter
        /// <summary>
        /// A getter and setter for the filter.
        /// </summary>
        /// <value>The filter.</value>
        public SoftwareComponentFilterDelegate FilterDelegate
        {
            get { return filterDelegate; }
            // Setting null turns off the removal done in CleanUpTreeNodes.
            set { filterDelegate = value; }
        }
        #endregion

        #region Expansion Handling
        /// <summary>
        /// Checks, if all parent tree nodes are expanded.
        /// </summary>
        /// <param name="node">The node to check.</param>
        /// <returns>A value indicating, if all parent tree nodes are expanded.</returns>
        private bool AllParentTreeNodesAreExpanded(EntityTreeNodeBase node)
        {
            // The result becomes false at the first collapsed node on the way up. Example: node
            // expanded, parent expanded, grandparent collapsed gives false.
            bool result = node.IsExpanded;

            if (result && node.Parent != null)
            {
                EntityTreeNodeBase parentNode = node.Parent as EntityTreeNodeBase;
                if (parentNode != null)
                {
                    result = AllParentTreeNodesAreExpanded(parentNode);
                }
                else
                {
                    // The walk stops at the first ancestor that is not an EntityTreeNodeBase, and
                    // everything checked up to it was expanded.
                    return true;
                }
            }
            return result;
        }
        #endregion

        #region Synchronize
        /// <summary>
        /// This method synchronizes the tree nodes with the underlying entities. If there is entity,
        /// for which no tree node is available, a tree node is created. If there is a tree node, which
        /// has no corresponding entity anymore, the tree node is removed.
        /// </summary>
        /// <param name="addedEntity">The entity added in this synchronization.</param>
        /// <param name="expanding">A value indicating if this synchronization is not an 
        /// initial synchronization.</param>
        protected override void SynchronizeInternal(EntityType addedEntity, bool expanding)
        {
            // The base creates a node for every entity, filtered ones included, so the cleanup
            // must run afterwards or those nodes would stay.
            base.SynchronizeInternal(addedEntity, expanding);

            CleanUpTreeNodes();
        }

        /// <summary>
        /// Removes the tree nodes of compositions which are matched by the filter.
        /// </summary>
        private void CleanUpTreeNodes()
        {
            // Nodes are collected first and removed after the loop, because removing while
            // enumerating CollectionParentTreeNode.Nodes would change the collection being
            // iterated.
            List<EntityTreeNodeBase> treeNodesToRemove = new List<EntityTreeNodeBase>();

            foreach (EntityTreeNodeBase node in CollectionParentTreeNode.Nodes)
            {
                if (node is TreeNodeType)
                {
                    TreeNodeType mappedSwcValueTreeNode = node as TreeNodeType;

                    // Only compositions are filtered; nodes for any other component type are
                    // always kept.
                    if (mappedSwcValueTreeNode.Entity is CompositionValue)
                    {
                        CompositionValue sw = mappedSwcValueTreeNode.Entity as CompositionValue;
                        // The filter returns true for nodes to remove, not for nodes to keep.
                        if (filterDelegate != null && filterDelegate(sw))
                            treeNodesToRemove.Add(node);
                    }
                }
            }

            foreach (var treeNode in treeNodesToRemove)
                RemoveTreeNode(treeNode);
        }
        #endregion

        #region Filter Implementation
        private bool IsComponentNotRelevant(SoftwareComponentValue component)
        {
            // Returns true for a component mapped explicitly to the same ECU as its owning
            // composition. Example: the composition and its owner are both on ECU1, so the node is
            // removed; if the owner is on ECU2, it stays.
            return (component.IsMappedExplicit()
                && (component.Ecu == component.GetEcuOfOwningCompositionValue()));
        }
        #endregion
    }
    #endregion
}
