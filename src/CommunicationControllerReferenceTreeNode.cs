using DevExpress.XtraTreeList.Nodes;

using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.EntityFoundation.Collections;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// Reference tree node for communication controllers.
    /// </summary>
    public class CommunicationControllerReferenceTreeNode : ObjectReferenceTreeNode<CommunicationControllerValue>
    {
        #region Private data fields

        /// <summary>
        /// Child tree node collection.
        /// </summary>
        private FilteredEntityTreeNodeCollection<PhysicalChannelReferenceTreeNode, PhysicalChannelValue> channels;

        #endregion

        #region Private methods

        /// <summary>
        /// Match function for physical channels.
        /// </summary>
        private bool FindMatchingChannels(PhysicalChannelValue channel)
        {
            // With no controller every channel is rejected, so the node lists no children.
            if ( Entity != null )
            {
                foreach ( ObjectReference objectReference in Entity.Connectors )
                {
                    // Connectors whose target cannot be resolved are skipped and count as no
                    // match, rather than failing the whole filter.
                    if ( objectReference.CheckGetTarget() )
                    {
                        // Targets that are not communication connectors are ignored.
                        CommunicationConnectorValue connector = objectReference.Target as CommunicationConnectorValue;
                        // The match compares references, so a channel shows up only when it is the
                        // same object as the connector's channel. A channel reached by several
                        // connectors still answers true once, giving one child node.
                        if ( connector != null && connector.Channel == channel )
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a communication controller reference tree node.
        /// </summary>
        public CommunicationControllerReferenceTreeNode( int id, TreeListNodes owner )
            : base( id, owner )
        {
            // populate child nodes by filtering all physical channels of the cluster
            this.channels = new FilteredEntityTreeNodeCollection<PhysicalChannelReferenceTreeNode, PhysicalChannelValue>( FindMatchingChannels );
            // Setting the owner ties the filtered child nodes to this node.
            this.channels.Owner = this;
            // With lazy loading the child nodes are built only when they are needed, such as when
            // the node is expanded.
            this.channels.LazyLoading = true;
        }

        #endregion

        #region EntityTreeNode Members

        /// <summary>
        /// Returns whether copying is possible for this node.
        /// </summary>
        protected override bool CanCopyInternal
        {
            get { return false; }
        }

        /// <summary>
        /// Returns whether cutting is possible for this node.
        /// </summary>
        protected override bool CanCutInternal
        {
            get { return false; }
        }

        /// <summary>
        /// Returns whether deletion is possible for this node.
        /// </summary>
        protected override bool CanDeleteInternal
        {
            get { return false; }
        }

        /// <summary>
        /// Returns whether pasting is possible for this node.
        /// </summary>
        protected override bool CanPasteInternal
        {
            get { return false; }
        }

        /// <summary>
        /// Returns whether renaming is possible for this node.
        /// </summary>
        protected override bool CanRenameInternal
        {
            get { return false; }
        }

        /// <summary>
        /// Can show copy context menu command.
        /// </summary>
        protected override bool ShowCopyContextMenuItem
        {
            get { return false; }
        }

        /// <summary>
        /// Can show cut context menu command.
        /// </summary>
        protected override bool ShowCutContextMenuItem
        {
            get { return false; }
        }

        /// <summary>
        /// Can show delete context menu command.
        /// </summary>
        protected override bool ShowDeleteContextMenuItem
        {
            get { return false; }
        }

        /// <summary>
        /// Can show help context menu command.
        /// </summary>
        protected override bool ShowHelpContextMenuItem
        {
            get { return false; }
        }

        /// <summary>
        /// Can show paste context menu command.
        /// </summary>
        protected override bool ShowPasteContextMenuItem
        {
            get { return false; }
        }

        /// <summary>
        /// Can show rename context menu command.
        /// </summary>
        protected override bool ShowRenameContextMenuItem
        {
            get { return false; }
        }

        /// <summary>
        /// Determines if the tree node can be edited.
        /// </summary>
        public override bool BlockEditing
        {
            get
            {
                // Returning true blocks in-place editing of the node.
                return true;
            }
        }

        /// <summary>
        /// Determines if the child nodes can own user-defined sort order.
        /// </summary>
        /// <param name="childEntityType">Entity type of the children for which this call asks if the children can
        /// have their own sort order.</param>
        /// <returns>True if the childEntityType can own user-defined sort order.</returns>
        public override bool AreChildTreeNodesSortable( System.Type childEntityType )
        {
            // A false result means the channel children keep the order the filtered collection
            // produces, with no user-defined order.
            return false;
        }

        /// <summary>
        /// Gets or sets the referenced communication controller.
        /// </summary>
        public override CommunicationControllerValue Entity
        {
            get { return base.Entity; }
            set
            {
                // Assigning the same controller again does nothing, which avoids detaching and
                // reloading the children.
                if ( Entity != value )
                {
                    // detach from old cluster collection
                    if ( Entity != null )
                    {
                        // Clearing the source first detaches the filtered collection from the old
                        // cluster's channels, so nodes for the previous controller's channels do
                        // not stay listed under the new one.
                        channels.SourceCollection = null;
                    }

                    // The new entity must be stored before the source is set, because assigning
                    // the source runs the filter, and FindMatchingChannels reads the connectors of
                    // Entity.
                    base.Entity = value;

                    // attach to cluster object
                    if ( value != null )
                    {
                        // The cluster comes from the nearest ancestor tree node, not from the
                        // controller itself, so the node must already sit under its parent when
                        // Entity is set. Otherwise no cluster is found and the node shows no
                        // channels.
                        CommunicationClusterValue cluster = FindReferencedCluster();
                        // Without a cluster ancestor the source stays null and the node has no
                        // channel children, even if the controller has connectors.
                        if ( cluster != null )
                        {
                            // set filtered node source - this will update the tree node child collection
                            channels.SourceCollection = cluster.PhysicalChannels;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Synchronizes child tree nodes (event handler called by EntityTreeNode).
        /// </summary>
        protected override void SynchronizeChildren( bool expanding )
        {
            // The base synchronization runs first, and the filtered channel collection is
            // refreshed after it.
            base.SynchronizeChildren( expanding );
            // synchronize the filter soure collection of the filtered tree node,
            // and if the is expanded (successive) synchronize the child nodes
            this.channels.SynchronizeFilterSourceCollection();
            // The filter source is resynchronized before the nodes, so channels added to or
            // removed from the cluster are seen before the child nodes are rebuilt.
            this.channels.Synchronize( expanding );
        }

        /// <summary>
        /// Gets the command which is executed when the node is double clicked.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="defaultGuiCommands">The default gui commands service interface.</param>
        /// <param name="contextObject">Context object.</param>
        public override void OnGetDefaultGuiCommand( object sender, torneTec.SystemDesk.Components.IDefaultGuiCommands defaultGuiCommands, object contextObject )
        {
        }

        /// <summary>
        /// Returns the communication cluster value referenced by a node.
        /// </summary>
        /// <returns>Referenced cluster if existing, or null otherwise.</returns>
        private CommunicationClusterValue FindReferencedCluster()
        {
            // search upwards to find the first tree node referencing a cluster
            EntityTreeNodeBase parent = Parent;
            // The walk climbs until it reaches the tree root, where Parent is null.
            while ( parent != null )
            {
                CommunicationClusterValueTreeNode clusterTreeNode = parent as CommunicationClusterValueTreeNode;
                if ( clusterTreeNode != null )
                {
                    // The nearest cluster ancestor wins, so nested clusters resolve to the
                    // innermost one.
                    return clusterTreeNode.Entity;
                }

                parent = parent.Parent;
            }

            // no CommunicationClusterValueTreeNode above found
            return null;
        }

        /// <summary>
        /// Synchronizes any lists depending on other data versions.
        /// </summary>
        internal void SynchronizeContainedLists()
        {
            // Children are rebuilt only when the node is expanded, which matches the lazy loading
            // set in the constructor.
            SynchronizeChildren( IsExpanded );

            // Collapsed nodes skip the recursion, so the grandchild lists are refreshed when they
            // are next expanded.
            if ( IsExpanded )
            {
                foreach ( EntityTreeNodeBase childNode in this.Nodes )
                {
                    // Other child node types are passed over, and only channel reference nodes get
                    // the nested refresh.
                    if ( childNode is PhysicalChannelReferenceTreeNode )
                    {
                        ( childNode as PhysicalChannelReferenceTreeNode ).SynchronizeContainedLists();
                    }
                }
            }
        }

        #endregion
    }
}
