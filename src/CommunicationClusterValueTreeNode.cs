/*
 * Shows a communication cluster as a tree node with two lazily loaded folders: the cluster's
 * physical channels, and those ECUs of the owning topology that have a connector on one of its
 * channels. Assigning Entity builds both folders and subscribes to the channel list's ListChanged,
 * so any channel change resynchronises both folders; ECU membership depends on the current channel
 * set. Channels enter the cluster through the context menu command, drag and drop (move or copy)
 * or paste. Every one of these routes checks that the channel kind fits the cluster kind before it
 * calls the cluster's own add or move methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections;
using System.Windows.Forms;

using DevExpress.XtraTreeList.Nodes;

using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Entities;
using torneTec.SystemDesk.Entities.Topology;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.Communication.Presentation;
using torneTec.SystemDesk.Entities.Projects.Clipboard;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// TreeNode class for the <see cref="CommunicationClusterValue"/> type
    /// </summary>
    public class CommunicationClusterValueTreeNode : NamedEntityTreeNode<CommunicationClusterValue>
    {
        /// <summary>
        /// One command instance serves the context menu; its Enabled state is recomputed each time
        /// the menu is built.
        /// </summary>
        private IGuiCommand addChannelGuiCommand;

        #region Child TreeNode Collections
        /// <summary>
        /// Mirrors the cluster's PhysicalChannels once Entity is set; it starts empty and
        /// unattached.
        /// </summary>
        private EntityTreeNodeCollection<PhysicalChannelValueTreeNode, PhysicalChannelValue> channels;
        /// <summary>
        /// Filtered view over the topology's ECUs, narrowed by FindMatchingEcus.
        /// </summary>
        private FilteredEntityTreeNodeCollection<EcuInstanceReferenceTreeNode, EcuInstanceValue> ecus;
        #endregion

        #region Constructors

        /// <summary>
        /// Filter predicate that is true as soon as any connector of the ECU points at a channel of
        /// this cluster. For example, with cluster channels {A, B}, an ECU with connectors to X and
        /// A matches, while one with only X, or with no connectors, does not. It reads this.Entity
        /// on each call, so the result follows the current channel set.
        /// </summary>
        private bool FindMatchingEcus(EcuInstanceValue ecu)
        {
            CommunicationClusterValue cluster = this.Entity;

            foreach (CommunicationConnectorValue connector in ecu.Connectors)
            {
                if (cluster.PhysicalChannels.Contains(connector.Channel))
                {
                    // found a connector to one of the cluster's channels
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates a new instance and returns it
        /// </summary>
        /// <param name="id">ID of the TreeList</param>
        /// <param name="owner">The TreeListNodes which owns this node</param>
        public CommunicationClusterValueTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
            this.channels = new EntityTreeNodeCollection<PhysicalChannelValueTreeNode, PhysicalChannelValue>(Properties.Resources.ChannelFolderName, 0);
            this.channels.Owner = this;
            this.channels.LazyLoading = true;
            // AddNewEntity on the collection calls back into AddChannel, so the cluster itself
            // creates the new channel.
            this.channels.CreateEntity = AddChannel;
            // The menu command goes through the collection instead of calling the cluster
            // directly, so the new channel is handled by the collection's AddNewEntity.
            this.addChannelGuiCommand = new GuiCommand(Properties.Resources.AddChannelMenuItem, Properties.Resources.AddChannelMenuDescription, Properties.Resources.AddChannelMenuToolTip, (sender, e) => this.channels.AddNewEntity());

            // FindMatchingEcus decides which topology ECUs appear under this cluster.
            this.ecus = new FilteredEntityTreeNodeCollection<EcuInstanceReferenceTreeNode, EcuInstanceValue>(Properties.Resources.EcusFolderName, 0, FindMatchingEcus);
            this.ecus.Owner = this;
            this.ecus.LazyLoading = true;

            // Registers CutCopyPaste as the handler for paste operations on this node.
            this.AttachToPasteEventHandler(CutCopyPaste);
        }

        /// <summary>
        /// Subscribed to the channel list in the Entity setter; a channel change can change which
        /// ECUs match, so the whole node is resynchronised, not only the channel folder.
        /// </summary>
        void SourceCollection_ListChanged(object sender, ListChangedEventArgs e)
        {
            SynchronizeContainedLists();
        }
        #endregion

        #region NamedEntityTreeNode overrides

        /// <summary>
        /// Sorting is allowed only when no child entity type is given.
        /// </summary>
        public override bool AreChildTreeNodesSortable(Type childEntityType)
        {
            // Disable sorting if the child TreeNodes are shown because
            // the TreeNodeCollection's ListChanged event doesn't reflect
            // the original collection.
            return (childEntityType == null);
        }

        public override void MoveUp(EntityTreeNodeBase treeNodeToMove)
        {
            // IndexOf below 1 covers both a node that is not in the channel folder (-1) and one
            // that is already first (0), so there is nothing to move up.
            if (treeNodeToMove == null || this.channels.CollectionParentTreeNode.Nodes.IndexOf(treeNodeToMove) < 1)
            {
                return;
            }

            // Only channel nodes are reordered; ECU reference nodes are ignored here.
            if (treeNodeToMove is PhysicalChannelValueTreeNode)
            {
                this.channels.MoveUpEntity(((PhysicalChannelValueTreeNode)treeNodeToMove).Entity);
            }
        }

        public override void MoveDown(EntityTreeNodeBase treeNodeToMove)
        {
            // Returns for null or for a node that is not found in the channel folder.
            if (treeNodeToMove == null || this.channels.CollectionParentTreeNode.Nodes.IndexOf(treeNodeToMove) < 0)
            {
                return;
            }

            if (treeNodeToMove is PhysicalChannelValueTreeNode)
            {
                this.channels.MoveDownEntity(((PhysicalChannelValueTreeNode)treeNodeToMove).Entity);
            }
        }

        #endregion

        #region Properties
        public override CommunicationClusterValue Entity
        {
            get
            {
                return base.Entity;
            }

            set
            {
                // Acts only on a real change, so assigning the same cluster again does not rebuild
                // the folders.
                if (this.Entity != value)
                {
                    if (this.Entity != null)
                    {
                        // Unsubscribes before detaching, so the old cluster's channel list no
                        // longer triggers resynchronisation of this node.
                        this.channels.SourceCollection.ListChanged -= SourceCollection_ListChanged;

                        this.channels.SourceCollection = null;
                        this.ecus.SourceCollection = null;
                        // The old folders go; the new entity gets its own below.
                        this.Nodes.Clear();
                    }

                    base.Entity = value;

                    if (value != null)
                    {
                        // The channel folder is appended first, so it appears above the ECU
                        // folder.
                        IntermediateTreeNode parent = this.TreeList.AppendNode(new object[] { Properties.Resources.ChannelFolderName }, this, (treelistId, treelistOwner) => new IntermediateTreeNode(treelistId, treelistOwner));
                        this.channels.CollectionParentTreeNode = parent;
                        this.channels.SourceCollection = value.PhysicalChannels;

                        parent = this.TreeList.AppendNode(new object[] { Properties.Resources.EcusFolderName }, this, (treelistId, treelistOwner) => new IntermediateTreeNode(treelistId, treelistOwner));
                        this.ecus.CollectionParentTreeNode = parent;
                        // ECUs are drawn from the cluster's owner taken as a TopologyValue;
                        // FindMatchingEcus then narrows them to this cluster.
                        this.ecus.SourceCollection = (Entity.Owner as TopologyValue).Ecus;

                        // Subscribes only after both collections have their sources, so the
                        // handler always sees fully wired folders.
                        this.channels.SourceCollection.ListChanged += SourceCollection_ListChanged;
                    }
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Synchronize the TreeNodeCollections due to a change of the data model. Can be called directly as well.
        /// </summary>
        /// <param name="expanding">Flag to indicate whether TreeNode is just about to be expanded or the method is invoked by other means</param>
        protected override void SynchronizeChildren(bool expanding)
        {
            // Base synchronisation runs before the two child collections are synchronised.
            base.SynchronizeChildren(expanding);

            this.channels.Synchronize(expanding);
            // Reapplies FindMatchingEcus before Synchronize, so the ECU folder reflects the
            // current channels rather than a stale filter result.
            this.ecus.SynchronizeFilterSourceCollection(); // we're using a "filter" here
            this.ecus.Synchronize(expanding);
        }

        /// <summary>
        /// Optional override that gets called in order to add or modify custom context menu items
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="contextMenuItems">A collection of context menu items to be extended</param>
        /// <param name="contextObject">Can contain an IList or an object</param>
        public override void OnModifyContextMenu(object sender, IContextMenuItems contextMenuItems, object contextObject)
        {
            // Base menu items are added only when the context is a single object, not a list.
            if (!(contextObject is IList))
            {
                base.OnModifyContextMenu(sender, contextMenuItems, contextObject);
            }

            // create new command items
            if (!(contextObject is IEntityList<EcuInstanceValue>))
            {
                // new
                contextMenuItems.CreateOrGetContextDropDownMenuItem("AddMenuItem", Properties.Resources.NewMenuItem, 100000);

                // The command is placed under the "New" drop-down created just above.
                contextMenuItems.CreateOrGetStandardMenuItem("AddChannelMenuItem", 101000, this.addChannelGuiCommand);
                // Enabling is decided by the cluster each time the menu opens, so a cluster that
                // refuses more channels shows a disabled item.
                this.addChannelGuiCommand.Enabled = this.Entity.CheckAddNewPhysicalChannel();
            }
            else
            {
                // don't allow adding of ecus - they can only be added by adding connectors to the channels
                contextMenuItems.Clear();
            }
        }
    
        /// <summary>
        /// Sets Effect only when the cluster is writable and an entity is being dragged; otherwise
        /// Effect is left as it is.
        /// </summary>
        public override void DragOver(object sender, DragEventArgs e)
        {
            if (this.Entity.IsWriteable && e.Data.GetDataPresent("CF_Entity"))
            {
                PhysicalChannelValue channel = e.Data.GetData("CF_Entity") as PhysicalChannelValue;

                // Rejects nulls, channels of another kind and channels from another topology.
                if (!IsValidChannel(channel))
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }

                // move or copy?
                if (((e.KeyState & 8) == 8) && (e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
                {
                    // KeyState bit 8 is the CTRL key: CTRL held and copying allowed by the source
                    // gives a copy.
                    e.Effect = DragDropEffects.Copy;
                }
                // Check for CTRL Key
                else if (((e.KeyState & 8) != 8) && (e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
                {
                    // Without CTRL, a channel that already belongs to this cluster cannot be moved
                    // onto it.
                    if (this.Entity.PhysicalChannels.Contains(channel))
                    {
                        e.Effect = DragDropEffects.None; // disable drop in same node
                    }
                    else
                    {
                        e.Effect = DragDropEffects.Move;
                    }
                }
                else
                {
                    // Reached when the effect the key state calls for is not allowed by the
                    // source.
                    e.Effect = DragDropEffects.None;
                }
            }
        }

        /// <summary>
        /// Acts on the Effect chosen in DragOver and does not repeat IsValidChannel; only a null
        /// channel is rejected here.
        /// </summary>
        public override void DragDrop(object sender, DragEventArgs e)
        {
            if (this.Entity.IsWriteable && e.Data.GetDataPresent("CF_Entity"))
            {
                PhysicalChannelValue channel = e.Data.GetData("CF_Entity") as PhysicalChannelValue;

                if (channel == null)
                {
                    return;
                }

                // A move removes the channel from its old cluster; a copy leaves the source
                // untouched.
                if (e.Effect == DragDropEffects.Move)
                {
                    MovePhysicalChannelValue(channel);
                }
                else if (e.Effect == DragDropEffects.Copy)
                {
                    CopyPhysicalChannelValue(channel);
                }
            }
        }

        /// <summary>
        /// Pasting needs the clipboard to hold the channel type that fits the cluster subtype, as
        /// one item or as a multi-selection; for example, a LIN cluster accepts only LIN channels.
        /// </summary>
        protected override bool CanPasteInternal
        {
            get
            {
                if (this.Entity.IsWriteable)
                {
                    if (this.Entity is CanClusterValue)
                    {
                        return IsTypeInClipboard<CanPhysicalChannelValue>() || ClipboardContainsMultiSelectionOf(typeof(CanPhysicalChannelValue));    
                    }
                    else if (this.Entity is LinClusterValue)
                    {
                        return IsTypeInClipboard<LinPhysicalChannelValue>() || ClipboardContainsMultiSelectionOf(typeof(LinPhysicalChannelValue));    
                    } 
                    else if (this.Entity is FlexrayClusterValue)
                    {
                        return IsTypeInClipboard<FlexrayPhysicalChannelValue>() || ClipboardContainsMultiSelectionOf(typeof(FlexrayPhysicalChannelValue));    
                    }
                    else
                    {
                        // Any other cluster type takes the general channel type.
                        return IsTypeInClipboard<PhysicalChannelValue>() || ClipboardContainsMultiSelectionOf(typeof(PhysicalChannelValue));    
                    } 
                }

                // A read-only cluster falls back to the base rule.
                return base.CanPasteInternal;
            }
        }

        /// <summary>
        /// Tries a multi-selection paste first; if that handles the clipboard, the single-item path
        /// below is skipped.
        /// </summary>
        private void CutCopyPaste(object sender, EventArgs e)
        {
            if (PasteMultiSelection(entity =>
                                        {
                                            // Items whose kind does not fit the cluster are
                                            // skipped, but the callback still returns true, so the
                                            // rest of the selection is processed.
                                            if (this.Entity is CanClusterValue && entity is CanPhysicalChannelValue ||
                                                this.Entity is LinClusterValue && entity is LinPhysicalChannelValue ||
                                                this.Entity is FlexrayClusterValue && entity is FlexrayPhysicalChannelValue ||
                                                this.Entity.GetType() == typeof(CommunicationClusterValue) && entity is PhysicalChannelValue)
                                            {
                                                CopyPhysicalChannelValue((PhysicalChannelValue)entity);
                                            }

                                            return true;
                                        }
                ))
            {
                return;
            }

            // Single items are tested from the specific channel types to the general one, and only
            // the first match is pasted.
            if (IsTypeInClipboard<CanPhysicalChannelValue>())
            {
                CopyPhysicalChannelValue(GetDataFromClipboard<CanPhysicalChannelValue>());
            }
            else if (IsTypeInClipboard<LinPhysicalChannelValue>())
            {
                CopyPhysicalChannelValue(GetDataFromClipboard<LinPhysicalChannelValue>());
            }
            else if (IsTypeInClipboard<FlexrayPhysicalChannelValue>())
            {
                CopyPhysicalChannelValue(GetDataFromClipboard<FlexrayPhysicalChannelValue>());
            }
            else if (IsTypeInClipboard<PhysicalChannelValue>())
            {
                CopyPhysicalChannelValue(GetDataFromClipboard<PhysicalChannelValue>());
            }
        }

        /// <summary>
        /// The helper gets the source element, this cluster as target and a callback that tries to
        /// add the copied item; a failed result is shown to the user with its message.
        /// </summary>
        private void CopyPhysicalChannelValue(PhysicalChannelValue element)
        {
            ElementCheckResult result = CutCopyPasteHelper.CopyAndPaste(element, this.Entity,
                                                                        item =>
                                                                        this.Entity.TryAddPhysicalChannel(item as PhysicalChannelValue));

            if (!result)
            {
                SubmitDisplayAddErrorMessage(result.Message);
            }
        }

        /// <summary>
        /// The callback asks the channel's current cluster to check the move first and performs it
        /// only if the check passes. The target index is the current count, so with three channels
        /// the moved one lands at index 3, at the end.
        /// </summary>
        private void MovePhysicalChannelValue(PhysicalChannelValue element)
        {
            ElementCheckResult result = CutCopyPasteHelper.CutAndPaste(element, this.Entity,
                                                                       item =>
                                                                           {
                ElementCheckResult checkResult = ElementCheckResult.Empty;
                PhysicalChannelValue channel = item as PhysicalChannelValue;
                CommunicationClusterValue oldOwner = item.Owner as CommunicationClusterValue;

                // Items that are not channels, or whose owner is not a cluster, leave the result
                // as ElementCheckResult.Empty.
                if (channel != null && oldOwner != null)
                {
                    checkResult = oldOwner.CheckMovePhysicalChannelTo(channel, this.Entity.PhysicalChannels, this.Entity.PhysicalChannels.Count);
                    if (checkResult)
                    {
                        oldOwner.MovePhysicalChannelTo(channel, this.Entity.PhysicalChannels, this.Entity.PhysicalChannels.Count);
                    }
                }

                return checkResult;
            });

            if (!result)
            {
                SubmitDisplayAddErrorMessage(result.Message);
            }
        }

        /// <summary>
        /// Checks in order: null, kind match between cluster and channel, then same topology. For
        /// example, a CAN cluster with a LIN channel returns false at the second step.
        /// </summary>
        private bool IsValidChannel(PhysicalChannelValue channel)
        {
            if (channel == null)
            {
                return false;
            }

            if (this.Entity is CanClusterValue && !(channel is CanPhysicalChannelValue))
            {
                return false;
            }
            else if (this.Entity is LinClusterValue && !(channel is LinPhysicalChannelValue))
            {
                return false;
            }
            else if (this.Entity is FlexrayClusterValue && !(channel is FlexrayPhysicalChannelValue))
            {
                return false;
            }
            else if (this.Entity.GetType() == typeof(CommunicationClusterValue) && channel.GetType() != typeof(PhysicalChannelValue))
            {
                return false;
            }

            // Compares the nearest TopologyValue owners by reference, so a channel from another
            // topology is rejected.
            if (this.Entity.GetFirstOwnerOfType<TopologyValue>() != channel.GetFirstOwnerOfType<TopologyValue>())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called by the generic tree node management in case the user wants to add a new channel to a cluster.
        /// </summary>
        private PhysicalChannelValue AddChannel()
        {
            return this.Entity.AddNewPhysicalChannel();
        }

        /// <summary>
        /// Clears and recreates child TreeNodes from the contained collections.
        /// </summary>
        internal void SynchronizeContainedLists()
        {
            // Passes the expansion state so a collapsed node can take the lazy-loading path.
            this.SynchronizeChildren(this.IsExpanded);

            if (this.IsExpanded)
            {
                // Synchronize child-childs
                var folder = this.Nodes.Cast<EntityTreeNodeBase>().Where(tn => tn.Text == Properties.Resources.EcusFolderName).FirstOrDefault();
                if (folder != null)
                {
                    foreach (var childTreeNode in folder.Nodes.OfType<EcuInstanceReferenceTreeNode>())
                    {
                        // Each ECU reference node then resynchronises its own lists, but only
                        // while this node is expanded.
                        childTreeNode.SynchronizeContainedLists();
                    }
                }
            }
        }
        #endregion

        protected override bool ShowLocateInPackageManagerContextMenuItem
        {
            // This node always offers the locate-in-package-manager menu item.
            get { return true; }
        }
    }
}
