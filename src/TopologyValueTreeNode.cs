/*
 * Represents a topology entity as an editor tree node with two folder children, one for
 * communication clusters and one for ECU instances. The constructor builds both child collections
 * and the add commands. Assigning Entity binds those collections to the entity's Clusters and Ecus
 * lists and creates the folder nodes with their paste handlers. Paste, drag-drop and the
 * context-menu commands all end in copy or move helpers. These pass CutCopyPasteHelper a callback
 * that adds to or moves into Entity, and a refused result is reported through
 * SubmitDisplayAddErrorMessage. Deleting the node clears HardwareTopology on the nearest owning
 * SystemValue.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

using DevExpress.XtraTreeList.Nodes;

using torneTec.Common.MessageHandler;
using torneTec.SystemDesk.Core;
using torneTec.SystemDesk.Components;

using torneTec.SystemDesk.Entities.Topology;
using torneTec.SystemDesk.Entities.Systems;
using torneTec.SystemDesk.Entities.Projects;

using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.Projects.Clipboard;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A tree node representing a topology TopologyValue entity.
    /// </summary>
    public class TopologyValueTreeNode : NamedEntityTreeNode<TopologyValue>
    {
        #region Constructor
        /// <summary>
        /// Constructs a TopologyValueTreeNode object.
        /// </summary>
        public TopologyValueTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
            // The collection is created before any entity exists and has no folder node or source
            // list yet; the Entity setter supplies both. LazyLoading is switched on, and
            // SynchronizeChildren later forwards the expanding flag to this collection.
            clusters = new EntityTreeNodeCollection<CommunicationClusterValueTreeNode, CommunicationClusterValue>(Properties.Resources.ClustersFolderName, 0);
            clusters.Owner = this;
            clusters.LazyLoading = true;
            // CreateEntity is the factory assigned to this collection; AddCluster creates a plain
            // CommunicationClusterValue on whatever Entity is bound at call time.
            clusters.CreateEntity = AddCluster;
            // The generic command goes through the collection's AddNewEntity. The CAN, LIN and
            // FlexRay commands instead call handlers that add to Entity directly and then select
            // the new child.
            addClusterGuiCommand = new GuiCommand(Properties.Resources.AddClusterMenuItem, Properties.Resources.AddClusterMenuDescription, Properties.Resources.AddClusterMenuToolTip, (sender, e) => clusters.AddNewEntity());
            addCanClusterGuiCommand = new GuiCommand(Properties.Resources.AddCanClusterMenuItem, Properties.Resources.AddCanClusterMenuDescription, Properties.Resources.AddCanClusterMenuToolTip, AddCanCluster);
            addLinClusterGuiCommand = new GuiCommand(Properties.Resources.AddLinClusterMenuItem, Properties.Resources.AddLinClusterMenuDescription, Properties.Resources.AddLinClusterMenuToolTip, AddLinCluster);
            addFlexRayClusterGuiCommand = new GuiCommand(Properties.Resources.AddFlexRayClusterMenuItem, Properties.Resources.AddFlexRayClusterMenuDescription, Properties.Resources.AddFlexRayClusterMenuToolTip, AddFlexRayCluster);

            // The ECU collection is set up the same way as the clusters, with AddEcu as its
            // factory and a single add command.
            ecus = new EntityTreeNodeCollection<EcuInstanceValueTreeNode, EcuInstanceValue>(Properties.Resources.EcusFolderName, 0);
            ecus.Owner = this;
            ecus.LazyLoading = true;
            ecus.CreateEntity = AddEcu;
            addEcuGuiCommand = new GuiCommand(Properties.Resources.AddEcuMenuItem, Properties.Resources.AddEcuMenuDescription, Properties.Resources.AddEcuMenuToolTip, (sender, e) => ecus.AddNewEntity());

            // The handler reads Entity when the delete event fires, not when it is attached, so it
            // acts on whatever entity is bound then. A topology with no SystemValue among its
            // owners is left as it is.
            AttachToDeleteEventHandler((sender, e) =>
                                           {
                                               SystemValue system = BaseElement.GetFirstOwnerOfType<SystemValue>(Entity);
                                               if (system != null)
                                               {
                                                   system.HardwareTopology = null;
                                               }
                                           }
                                       );

            // Pasting onto the topology node itself goes to CutCopyPaste, which handles both ECUs
            // and clusters. The folder nodes get their own, stricter handlers in the Entity
            // setter.
            AttachToPasteEventHandler(CutCopyPaste);
        }

        /// <summary>
        /// Determines whether fixed automatic sorting is enabled for the children of this tree node.
        /// </summary>
        /// <param name="childEntityType">The data type of the entity of the child tree node.</param>
        /// <returns>True, if it's enabled, otherwise false.</returns>
        public override bool AreChildTreeNodesSortable(Type childEntityType)
        {
            // Sorting is enabled for every child entity type; only a null type yields false.
            return childEntityType != null;
        }

        /// <summary>
        /// Moves up the child tree node.
        /// </summary>
        /// <param name="treeNodeToMove">The tree node to move.</param>
        public override void MoveUp(EntityTreeNodeBase treeNodeToMove)
        {
            // Index 0 is already the top of its folder, so it is ignored. The move is applied to
            // the entity collection, and the tree follows it.
            if (treeNodeToMove == null || (treeNodeToMove.Parent.Nodes.IndexOf(treeNodeToMove) < 1))
            {
                return;
            }

            // Only cluster and ECU nodes are moved; any other node type passes the guard and is
            // ignored. The guard dereferences Parent, so the node must have a parent.
            if (treeNodeToMove is CommunicationClusterValueTreeNode)
            {
                clusters.MoveUpEntity(((CommunicationClusterValueTreeNode)treeNodeToMove).Entity);
            }
            else if (treeNodeToMove is EcuInstanceValueTreeNode)
            {
                ecus.MoveUpEntity(((EcuInstanceValueTreeNode)treeNodeToMove).Entity);
            }
        }

        /// <summary>
        /// Moves down the child tree node.
        /// </summary>
        /// <param name="treeNodeToMove">The tree node to move.</param>
        public override void MoveDown(EntityTreeNodeBase treeNodeToMove)
        {
            // A bottom-most node is passed on to the collection, which leaves it in place.
            if (treeNodeToMove == null || (treeNodeToMove.Parent.Nodes.IndexOf(treeNodeToMove) < 0))
            {
                // IndexOf returns -1 only when the node is not among its parent's nodes, so that
                // is the only case this guard rejects; index 0 is allowed here, unlike in MoveUp.
                return;
            }

            // The move is made on the entity list through the collection, and the tree node
            // follows, as in MoveUp.
            if (treeNodeToMove is CommunicationClusterValueTreeNode)
            {
                clusters.MoveDownEntity(((CommunicationClusterValueTreeNode)treeNodeToMove).Entity);
            }
            else if (treeNodeToMove is EcuInstanceValueTreeNode)
            {
                ecus.MoveDownEntity(((EcuInstanceValueTreeNode)treeNodeToMove).Entity);
            }
        }
        #endregion

        #region Properties / Methods

        /// <summary>
        /// Indicates if the option to cut the tree node entities is available.
        /// </summary>
        protected override bool CanCutInternal
        {
            // Cut, copy and paste menu entries are always offered, whether or not Entity is
            // writeable; whether a paste is possible is decided in CanPasteInternal.
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Indicates if the option to cut the tree node entities is available. If true, then the Cut item will be added to the Object menu for this node in the UI. Cutting requires the pasting tree node to support it.
        /// </summary>
        protected override bool ShowCutContextMenuItem
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Indicates if the option to "Copy" is available if the tree node elements can be copied.
        /// </summary>
        protected override bool CanCopyInternal
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Indicates if the option to "Paste" is available if the tree node elements can be pasted.
        /// </summary>
        protected override bool ShowPasteContextMenuItem
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Indicates if the option to "Copy" is available if the tree node elements can be copied.
        /// </summary>
        protected override bool ShowCopyContextMenuItem
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Indicates whether rename action is allowed.
        /// </summary>
        protected override bool CanRenameInternal
        {
            get 
            {
                // Entity must be set when this is queried. A read-only topology cannot be renamed
                // even if the base allows it.
                return base.CanRenameInternal && Entity.IsWriteable;
            }
        }

        /// <summary>
        /// Gets or sets the source TopologyValue associated with the tree node. Reimplementation from NamedEntityTreeNode&lt;TopologyValue&gt;.
        /// </summary>
        [Browsable(false)]
        public override TopologyValue Entity
        {
            get
            {
                return base.Entity;
            }

            set
            {
                // Assigning the entity already bound does nothing, so the folders are not rebuilt.
                if (base.Entity != value)
                {
                    if (base.Entity != null)
                    {
                        // Both collections are unbound from the old entity's lists first, and then
                        // the old folder nodes are cleared.
                        ecus.SourceCollection = null;
                        clusters.SourceCollection = null;
                        // The old folders go; the new entity gets its own below.
                        Nodes.Clear();
                    }

                    base.Entity = value;
                    // A null value leaves the node with no folder children and both collections
                    // unbound.
                    if (value != null)
                    {
                        // The clusters folder is appended before the ECU folder. The factory
                        // passed to AppendNode builds a CollectionParentTreeNode that wraps the
                        // clusters collection.
                        CollectionParentTreeNode<CommunicationClusterValueTreeNode, CommunicationClusterValue> clustersNode =
                            TreeList.AppendNode(
                            new object[] { Properties.Resources.ClustersFolderName },
                            this,
                            (treelistId, treelistOwner) => new CollectionParentTreeNode<CommunicationClusterValueTreeNode, CommunicationClusterValue>(treelistId, treelistOwner, clusters));
                        // The link runs both ways: the collection learns its folder node, and only
                        // then is its source list set to the new entity's Clusters.
                        clusters.CollectionParentTreeNode = clustersNode;
                        clusters.SourceCollection = value.Clusters;
                        // The folder checks with CanPasteCluster and pastes through PasteCluster.
                        // Both of these accept single clusters only when they belong to this
                        // topology.
                        clustersNode.CanPasteEntity =
                            CanPasteCluster;
                        clustersNode.AttachToPasteEventHandler(PasteCluster);

                        // The ECU folder is built the same way and bound to value.Ecus, with
                        // CanPasteEcu and PasteEcu as its paste hooks.
                        CollectionParentTreeNode<EcuInstanceValueTreeNode, EcuInstanceValue> ecusNode =
                            TreeList.AppendNode(
                            new object[] { Properties.Resources.EcusFolderName },
                            this,
                            (treelistId, treelistOwner) => new CollectionParentTreeNode<EcuInstanceValueTreeNode, EcuInstanceValue>(treelistId, treelistOwner, ecus));
                        ecus.CollectionParentTreeNode = ecusNode;
                        ecus.SourceCollection = value.Ecus;
                        ecusNode.CanPasteEntity =
                            CanPasteEcu;
                        ecusNode.AttachToPasteEventHandler(PasteEcu);
                    }
                }
            }
        }
        #endregion

        #region UI

        #region Drag&Drop
        /// <summary>
        /// Gets an enumeration with all actions which can be performed with TreeListNodes.
        /// </summary>
        /// <returns>An enumeration with all actions which can be performed with TreeListNodes.</returns>
        public override DragDropEffects GetDragAction()
        {
            // Copy, move and link are all allowed when this node is dragged.
            return DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link;
        }

        /// <summary>
        /// Overwritten from TreeNodeBase.
        /// </summary>
        protected override void SynchronizeChildren(bool expanding)
        {
            // The base children are synchronized first, then the ECU collection, then the
            // clusters, each with the same expanding flag.
            base.SynchronizeChildren(expanding);
            ecus.Synchronize(expanding);
            clusters.Synchronize(expanding);
        }

        /// <summary>
        /// Adds the items of this tree node to the context menu.
        /// </summary>
        /// <param name="sender">The sender of the context menu request.</param>
        /// <param name="contextMenuItems">The context menu items to modify.</param>
        /// <param name="contextObject">The context object that is used for this context menu request.</param>
        public override void OnModifyContextMenu(object sender, IContextMenuItems contextMenuItems,
                                                          object contextObject)
        {
            // A list context object comes from one of the folder lists. The New drop-down then
            // gets only the commands for that list; any other IList gets the empty drop-down.
            if (contextObject is IList)
            {
                contextMenuItems.CreateOrGetContextDropDownMenuItem("AddMenuItem", Properties.Resources.NewMenuItem, 100000);
                    
                // Adding an ECU is always enabled in the menu; the license check happens on paste
                // and drop instead.
                if (contextObject is EntityList<EcuInstanceValue>)
                {
                    contextMenuItems.CreateOrGetStandardMenuItem("AddEcuContextMenuItem", 101000,
                                                    addEcuGuiCommand);

                    addEcuGuiCommand.Enabled = true;
                }
                else if (contextObject is EntityList<CommunicationClusterValue>)
                {
                    contextMenuItems.CreateOrGetStandardMenuItem("AddClusterContextMenuItem", 101000,
                                                    addClusterGuiCommand);
                    contextMenuItems.CreateOrGetStandardMenuItem("AddCanClusterContextMenuItem", 102000,
                                                    addCanClusterGuiCommand);
                    contextMenuItems.CreateOrGetStandardMenuItem("AddLinClusterContextMenuItem", 103000,
                                                    addLinClusterGuiCommand);
                    contextMenuItems.CreateOrGetStandardMenuItem("AddFlexRayClusterContextMenuItem", 104000,
                                                    addFlexRayClusterGuiCommand);

                    // Each cluster command is enabled per subtype. For example, if
                    // CheckAddNewCluster<LinClusterValue>() returns false, the LIN entry appears
                    // but is disabled. Entity must be non-null here.
                    addClusterGuiCommand.Enabled = Entity.CheckAddNewCluster<CommunicationClusterValue>();
                    addCanClusterGuiCommand.Enabled = Entity.CheckAddNewCluster<CanClusterValue>();
                    addLinClusterGuiCommand.Enabled = Entity.CheckAddNewCluster<LinClusterValue>();
                    addFlexRayClusterGuiCommand.Enabled = Entity.CheckAddNewCluster<FlexrayClusterValue>();
                }
            }
            else
            {
                // On the node itself, the base items are added first, then one New drop-down
                // holding the ECU command followed by all four cluster commands.
                base.OnModifyContextMenu(sender, contextMenuItems, contextObject);

                contextMenuItems.CreateOrGetContextDropDownMenuItem("AddMenuItem", Properties.Resources.NewMenuItem, 100000);

                contextMenuItems.CreateOrGetStandardMenuItem("AddEcuContextMenuItem", 101000,
                                               addEcuGuiCommand);

                contextMenuItems.CreateOrGetStandardMenuItem("AddClusterContextMenuItem", 102000,
                                               addClusterGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem("AddCanClusterContextMenuItem", 103000,
                                               addCanClusterGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem("AddLinClusterContextMenuItem", 104000,
                                               addLinClusterGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem("AddFlexRayClusterContextMenuItem", 105000,
                                               addFlexRayClusterGuiCommand);

                // The Enabled flags are recomputed each time the menu is built, so they reflect
                // the entity's state when the menu opens.
                addEcuGuiCommand.Enabled = true;
                addClusterGuiCommand.Enabled = Entity.CheckAddNewCluster<CommunicationClusterValue>();
                addCanClusterGuiCommand.Enabled = Entity.CheckAddNewCluster<CanClusterValue>();
                addLinClusterGuiCommand.Enabled = Entity.CheckAddNewCluster<LinClusterValue>();
                addFlexRayClusterGuiCommand.Enabled = Entity.CheckAddNewCluster<FlexrayClusterValue>();
            }
        }
        
        /// <summary>
        /// This relies on the menu's CheckAddNewCluster gating and calls AddNewCluster directly. It
        /// then asks the clusters collection to select the new child and start editing it.
        /// </summary>
        private void AddCanCluster(object sender, EventArgs e)
        {
            CanClusterValue newCluster = Entity.AddNewCluster<CanClusterValue>();

            clusters.SelectAndEditChild(newCluster);
        }

        private void AddLinCluster(object sender, EventArgs e)
        {
            LinClusterValue newCluster = Entity.AddNewCluster<LinClusterValue>();

            clusters.SelectAndEditChild(newCluster);
        }
        
        private void AddFlexRayCluster(object sender, EventArgs e)
        {
            FlexrayClusterValue newCluster = Entity.AddNewCluster<FlexrayClusterValue>();

            clusters.SelectAndEditChild(newCluster);
        }

        /// <summary>
        /// Paste handler for the ECU folder. It does nothing when no entity is bound or the entity
        /// is deleted.
        /// </summary>
        private void PasteEcu(object sender, EventArgs e)
        {
            if (Entity == null || Entity.IsDeleted)
            {
                return;
            }

            // The multi-selection callback returns false when the ECU license is refused and true
            // otherwise. Items that are not ECUs are skipped but still answer true.
            bool eatEvent = PasteMultiSelection(
            delegate(BaseElement entity)
            {
                if (entity is EcuInstanceValue)
                {
                    if (!Entity.CheckLicenseAddEcu())
                    {
                        return false;
                    }

                    CopyEcuInstanceValue((EcuInstanceValue)entity);
                }
                return true;
            });

            // A true result means the multi-selection path has handled the paste, so the
            // single-item path is not tried.
            if (eatEvent)
            {
                return;
            }

            // The single-item path runs only when pasting is allowed and the license is granted;
            // if either fails, it returns without showing a message.
            if (CanPasteEcu() &&
                Entity.CheckLicenseAddEcu())
            {
                // The ECU format holds a Guid, which is looked up in ProjectClipboard's data; the
                // entry found there is what gets copied.
                object o = Clipboard.GetData(ecuCF);
                if (o is Guid)
                {
                    Guid id = (Guid)o;
                    if (ProjectClipboard.ClipboardData.ContainsKey(id))
                    {
                        EcuInstanceValue ecu = ProjectClipboard.GetClipboardDataForPaste()[id] as EcuInstanceValue;
                        if (ecu != null)
                        {
                            CopyEcuInstanceValue(ecu);
                            return;
                        }
                    }
                }
                // Reached when the format data is not a Guid, the id is unknown, or the entry is
                // not an EcuInstanceValue. In each case a generic error without a message is
                // shown.
                SubmitDisplayAddErrorMessage(null);
            }
        }

        /// <summary>
        /// Paste handler for the clusters folder. It does nothing when no entity is bound or the
        /// entity is deleted.
        /// </summary>
        private void PasteCluster(object sender, EventArgs e)
        {
            if (Entity == null || Entity.IsDeleted)
            {
                return;
            }

            bool eatEvent = PasteMultiSelection(
            delegate(BaseElement entity)
            {
                // In the multi-selection path, clusters whose nearest owning TopologyValue is not
                // this entity are skipped silently; every item still answers true.
                if (entity is CommunicationClusterValue && IsValidCluster((CommunicationClusterValue)entity))
                {
                    CopyCommunicationClusterValue((CommunicationClusterValue)entity);
                }
                return true;
            });

            if (eatEvent)
            {
                return;
            }

            // The formats are checked in a fixed order: generic, CAN, LIN, FlexRay. The first one
            // present supplies the data.
            if (CanPasteCluster())
            {
                object o = null;
                if (Clipboard.ContainsData(clusterCF))
                {
                    o = Clipboard.GetData(clusterCF);
                }
                else if (Clipboard.ContainsData(canClusterCF))
                {
                    o = Clipboard.GetData(canClusterCF);
                }
                else if (Clipboard.ContainsData(linClusterCF))
                {
                    o = Clipboard.GetData(linClusterCF);
                }
                else if (Clipboard.ContainsData(flexrayClusterCF))
                {
                    o = Clipboard.GetData(flexrayClusterCF);
                }
                else
                {
                    // With no cluster format on the clipboard, the handler returns without an
                    // error message.
                    return;
                }

                // The Guid lookup matches PasteEcu. Because CanPasteCluster already required
                // IsValidCluster for this entry, only a cluster from this topology gets this far.
                if (o is Guid)
                {
                    Guid id = (Guid)o;
                    if (ProjectClipboard.ClipboardData.ContainsKey(id))
                    {
                        CommunicationClusterValue cluster = ProjectClipboard.GetClipboardDataForPaste()[id] as CommunicationClusterValue;
                        if (cluster != null)
                        {
                            CopyCommunicationClusterValue(cluster);
                            return;
                        }
                    }
                }
            }
            // This error is also shown when CanPasteCluster is false, for example for a single
            // cluster taken from another topology.
            SubmitDisplayAddErrorMessage(null);
        }



        /// <summary>
        /// A null ECU gives false; otherwise the ElementCheckResult of the copy is returned as a
        /// bool.
        /// </summary>
        private bool AddDraggedEcu(EcuInstanceValue ecu)
        {
            if (ecu == null)
            {
                return false;
            }
            return CopyEcuInstanceValueInternal(ecu);
        }

        /// <summary>
        /// This is the cluster counterpart of AddDraggedEcu: a null cluster gives false, otherwise
        /// the copy result is converted.
        /// </summary>
        private bool AddDraggedCluster(CommunicationClusterValue cluster)
        {
            if (cluster == null)
            {
                return false;
            }
            return CopyCommunicationClusterValueInternal(cluster);
        }

        /// <summary>
        /// A null ECU gives false; otherwise the move result is converted to a bool. Unlike
        /// MoveEcuInstanceValue, no error message is shown.
        /// </summary>
        private bool MoveDraggedEcu(EcuInstanceValue ecu)
        {
            if (ecu == null)
            {
                return false;
            }
            return MoveEcuInstanceValueInternal(ecu);
        }

        /// <summary>
        /// A null cluster gives false; otherwise the result of moving it into this topology is
        /// returned without any message.
        /// </summary>
        private bool MoveDraggedCluster(CommunicationClusterValue cluster)
        {
            if (cluster == null)
            {
                return false;
            }
            return MoveCommunicationClusterValueInternal(cluster);
        }

        #endregion

        #region Commands
        /// <summary>
        /// Factory for the ECU collection; it creates the ECU on the currently bound Entity, so
        /// Entity must be set.
        /// </summary>
        private EcuInstanceValue AddEcu()
        {
            return Entity.AddNewEcu();
        }

        /// <summary>
        /// Factory for the clusters collection; it always creates the base
        /// CommunicationClusterValue type.
        /// </summary>
        private CommunicationClusterValue AddCluster()
        {
            return Entity.AddNewCluster<CommunicationClusterValue>();
        }
        #endregion

        #region Helper
        /// <summary>
        /// Pasting is allowed when Entity is writeable and the clipboard holds either the ECU
        /// format or a multi-selection containing ECUs. The Guid itself is not validated here;
        /// PasteEcu does that.
        /// </summary>
        private bool CanPasteEcu()
        {
            return Entity.IsWriteable &&
                   (Clipboard.ContainsData(ecuCF) || ClipboardContainsMultiSelectionOf(typeof(EcuInstanceValue)));
        }

        /// <summary>
        /// A multi-selection of any cluster type is accepted without checking where its clusters
        /// came from. A single cluster must pass IsValidCluster instead.
        /// </summary>
        private bool CanPasteCluster()
        {
            if (Entity.IsWriteable)
            {
                if (ClipboardContainsMultiSelectionOf(typeof(CommunicationClusterValue),
                                                          typeof(CanClusterValue),
                                                          typeof(LinClusterValue),
                                                          typeof(FlexrayClusterValue)))
                {
                    return true;
                }

                // The format order matches PasteCluster's, so both methods read the same clipboard
                // entry.
                object o = null;
                if (Clipboard.ContainsData(clusterCF))
                {
                    o = Clipboard.GetData(clusterCF);
                }
                else if (Clipboard.ContainsData(canClusterCF))
                {
                    o = Clipboard.GetData(canClusterCF);
                }
                else if (Clipboard.ContainsData(linClusterCF))
                {
                    o = Clipboard.GetData(linClusterCF);
                }
                else if (Clipboard.ContainsData(flexrayClusterCF))
                {
                    o = Clipboard.GetData(flexrayClusterCF);
                }
                else
                {
                    return false;
                }

                if (o is Guid)
                {
                    Guid id = (Guid)o;
                    if (ProjectClipboard.ClipboardData.ContainsKey(id))
                    {
                        // The as-cast yields null for an entry that is not a cluster, and
                        // IsValidCluster then returns false.
                        return IsValidCluster(ProjectClipboard.GetClipboardDataForPaste()[id] as CommunicationClusterValue);
                    }
                }
            }
            // Also reached for a read-only entity, for non-Guid data, or for an id that
            // ProjectClipboard does not hold.
            return false;
        }

        /// <summary>
        /// A cluster is valid only if its nearest TopologyValue owner is this node's entity. For
        /// example, a cluster copied from topology A passes only in A's node. A null cluster is
        /// never valid.
        /// </summary>
        private bool IsValidCluster(CommunicationClusterValue cluster)
        {
            return
                cluster != null &&
                Entity == BaseElement.GetFirstOwnerOfType<TopologyValue>(cluster);
        }

        /// <summary>
        /// Determines whether entities can be pasted into this node.
        /// </summary>
        protected override bool CanPasteInternal
        {
            // Entity must be set. A writeable topology accepts a multi-selection, or a single
            // clipboard item, of ECUs or any cluster subtype; otherwise the base decides,
            // including for a read-only topology.
            get
            {
                if (Entity.IsWriteable)
                {
                    if (ClipboardContainsMultiSelectionOf(typeof(EcuInstanceValue), 
                                                          typeof(CommunicationClusterValue),
                                                          typeof(CanClusterValue),
                                                          typeof(LinClusterValue),
                                                          typeof(FlexrayClusterValue)))
                    {
                        return true;
                    }
                    if (IsTypeInClipboard<EcuInstanceValue>() || 
                        IsTypeInClipboard<CommunicationClusterValue>() ||
                        IsTypeInClipboard<CanClusterValue>() ||
                        IsTypeInClipboard<LinClusterValue>() ||
                        IsTypeInClipboard<FlexrayClusterValue>())
                    {
                        return true;
                    }
                }
                return base.CanPasteInternal;
            }
        }

        /// <summary>
        /// Paste handler for the topology node itself, which accepts both ECUs and clusters. Unlike
        /// the clusters folder, clusters here are copied without the IsValidCluster owner check.
        /// </summary>
        private void CutCopyPaste(object sender, EventArgs e)
        {
            if (PasteMultiSelection(
            delegate(BaseElement entity)
            {
                if (entity is EcuInstanceValue)
                {
                    // Each ECU asks for the license and is skipped when it is refused.
                    if (Entity.CheckLicenseAddEcu())
                    {
                        CopyEcuInstanceValue((EcuInstanceValue)entity);
                    }
                }
                else if (entity is CommunicationClusterValue)
                {
                    CopyCommunicationClusterValue((CommunicationClusterValue)entity);
                }
                return true;
            }))
            {
                return;
            }
            else if (IsTypeInClipboard<EcuInstanceValue>() && Entity.CheckLicenseAddEcu())
            {
                CopyEcuInstanceValue(GetDataFromClipboard<EcuInstanceValue>());
            }
            else if (IsTypeInClipboard<CanClusterValue>())
            {
                CopyCommunicationClusterValue(GetDataFromClipboard<CanClusterValue>());
            }
            else if (IsTypeInClipboard<LinClusterValue>())
            {
                CopyCommunicationClusterValue(GetDataFromClipboard<LinClusterValue>());
            }
            else if (IsTypeInClipboard<FlexrayClusterValue>())
            {
                CopyCommunicationClusterValue(GetDataFromClipboard<FlexrayClusterValue>());
            }
            else if (IsTypeInClipboard<CommunicationClusterValue>())
            {
                CopyCommunicationClusterValue(GetDataFromClipboard<CommunicationClusterValue>());
            }
        }

        /// <summary>
        /// CopyAndPaste is given the element, the target entity and a callback that adds the pasted
        /// item through TryAddEcu. Its result carries a message when the add is refused.
        /// </summary>
        private ElementCheckResult CopyEcuInstanceValueInternal(EcuInstanceValue element)
        {
            return CutCopyPasteHelper.CopyAndPaste(element,
                                                                      Entity,
                                                                      item => Entity.TryAddEcu(item as EcuInstanceValue));
        }

        /// <summary>
        /// A result that converts to false is reported with its own message.
        /// </summary>
        private void CopyEcuInstanceValue(EcuInstanceValue element)
        {
            ElementCheckResult result = CopyEcuInstanceValueInternal(element);
            if (!result)
            {
                SubmitDisplayAddErrorMessage(result.Message);
            }
        }

        /// <summary>
        /// The move callback needs the item to be an ECU owned directly by a TopologyValue.
        /// Otherwise it returns ElementCheckResult.Empty without moving anything.
        /// </summary>
        private ElementCheckResult MoveEcuInstanceValueInternal(EcuInstanceValue element)
        {
            return CutCopyPasteHelper.CutAndPaste(element,
                                                                     Entity,
                                                                     delegate(BaseElement item)
                                                                     {
                                                                         ElementCheckResult moveResult = ElementCheckResult.Empty;
                                                                         EcuInstanceValue ecu = item as EcuInstanceValue;
                                                                         TopologyValue parent = item.Owner as TopologyValue;
                                                                         if (ecu != null && parent != null)
                                                                         {
                                                                             // The target index is always Entity.Ecus.Count, so
                                                                             // the ECU is appended at the end; with three ECUs it
                                                                             // lands at index 3. The check runs first so that
                                                                             // nothing changes when the move is refused.
                                                                             moveResult = parent.CheckMoveEcuTo(ecu, Entity.Ecus, Entity.Ecus.Count);
                                                                             if (moveResult)
                                                                             {
                                                                                 parent.MoveEcuTo(ecu, Entity.Ecus, Entity.Ecus.Count);
                                                                             }
                                                                         }
                                                                         return moveResult;
                                                                     });
        }

        /// <summary>
        /// A refused move is reported with its message, as for copies.
        /// </summary>
        private void MoveEcuInstanceValue(EcuInstanceValue element)
        {
            ElementCheckResult result = MoveEcuInstanceValueInternal(element);
            if (!result)
            {
                SubmitDisplayAddErrorMessage(result.Message);
            }
        }

        /// <summary>
        /// This is the cluster counterpart of the ECU copy; TryAddCluster decides whether the
        /// pasted cluster can be added.
        /// </summary>
        private ElementCheckResult CopyCommunicationClusterValueInternal(CommunicationClusterValue element)
        {
            return CutCopyPasteHelper.CopyAndPaste(element,
                                                           Entity,
                                                           item => Entity.TryAddCluster(item as CommunicationClusterValue));
        }

        /// <summary>
        /// A result that converts to false is reported with its own message.
        /// </summary>
        private void CopyCommunicationClusterValue(CommunicationClusterValue element)
        {
            ElementCheckResult result = CopyCommunicationClusterValueInternal(element);
            if (!result)
            {
                SubmitDisplayAddErrorMessage(result.Message);
            }
        }

        /// <summary>
        /// The same pattern as the ECU move: the cluster must be owned directly by a TopologyValue,
        /// and it is appended after the last entry of Entity.Clusters.
        /// </summary>
        private ElementCheckResult MoveCommunicationClusterValueInternal(CommunicationClusterValue element)
        {
            return CutCopyPasteHelper.CutAndPaste(element,
                                                                     Entity,
                                                                     delegate(BaseElement item)
                                                                     {
                                                                         ElementCheckResult moveResult = ElementCheckResult.Empty;
                                                                         CommunicationClusterValue cluster = item as CommunicationClusterValue;
                                                                         TopologyValue parent = item.Owner as TopologyValue;
                                                                         if (cluster != null && parent != null)
                                                                         {
                                                                             // Checking before moving keeps both topologies
                                                                             // unchanged when the move is refused.
                                                                             moveResult = parent.CheckMoveClusterTo(cluster, Entity.Clusters, Entity.Clusters.Count);
                                                                             if (moveResult)
                                                                             {
                                                                                 parent.MoveClusterTo(cluster, Entity.Clusters, Entity.Clusters.Count);
                                                                             }
                                                                         }
                                                                         return moveResult;
                                                                     });
        }

        /// <summary>
        /// A refused cluster move is reported with its message.
        /// </summary>
        private void MoveCommunicationClusterValue(CommunicationClusterValue element)
        {
            ElementCheckResult result = MoveCommunicationClusterValueInternal(element);
            if (!result)
            {
                SubmitDisplayAddErrorMessage(result.Message);
            }
        }
        
        /// <summary>
        /// Only data under the CF_Entity format is considered. An item already owned by this entity
        /// is reported to DetermineDragDropEffect as not a move; any other data leaves Effect
        /// unchanged.
        /// </summary>
        public override void DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("CF_Entity"))
            {
                object data = e.Data.GetData("CF_Entity");
                if (data is EcuInstanceValue)
                {
                    EcuInstanceValue source = (EcuInstanceValue)data;

                    bool moveOperation = true;
                    if (source.Owner == Entity)
                    {
                        moveOperation = false;
                    }

                    e.Effect =
                       DetermineDragDropEffect(e, moveOperation);
                }
                else if (data is CommunicationClusterValue)
                {
                    CommunicationClusterValue source = (CommunicationClusterValue)data;

                    bool moveOperation = true;
                    if (source.Owner == Entity)
                    {
                        moveOperation = false;
                    }

                    e.Effect =
                       DetermineDragDropEffect(e, moveOperation);

                }
            }
        }
        /// <summary>
        /// Acts on the effect settled during DragOver. Link and every other effect do nothing.
        /// </summary>
        public override void DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("CF_Entity"))
            {
                object data = e.Data.GetData("CF_Entity");
                if (data is EcuInstanceValue)
                {
                    // ECUs need the add license for both move and copy, and nothing happens when
                    // it is refused.
                    if (Entity.CheckLicenseAddEcu())
                    {
                        if (e.Effect == DragDropEffects.Move)
                        {
                            MoveEcuInstanceValue((EcuInstanceValue)data);
                        }
                        else if (e.Effect == DragDropEffects.Copy)
                        {
                            CopyEcuInstanceValue((EcuInstanceValue)data);
                        }
                    }
                }
                else if (data is CommunicationClusterValue)
                {
                    // Clusters are moved or copied without any license or owner check here.
                    if (e.Effect == DragDropEffects.Move)
                    {
                        MoveCommunicationClusterValue((CommunicationClusterValue)data);
                    }
                    else if (e.Effect == DragDropEffects.Copy)
                    {
                        CopyCommunicationClusterValue((CommunicationClusterValue)data);
                    }
                }
            }
        }

        /// <summary>
        /// One clipboard format id per entity type, created once per class by CreateClipboardId.
        /// CanPasteCluster, PasteCluster, CanPasteEcu and PasteEcu all look data up under these
        /// ids.
        /// </summary>
        private static string clusterCF = CreateClipboardId<CommunicationClusterValue>();
        private static string canClusterCF = CreateClipboardId<CanClusterValue>();
        private static string linClusterCF = CreateClipboardId<LinClusterValue>();
        private static string flexrayClusterCF = CreateClipboardId<FlexrayClusterValue>();
        private static string ecuCF = CreateClipboardId<EcuInstanceValue>();

        #endregion

        #region Topology reference
        /// <summary>
        /// Follows the same steps as the delete handler registered in the constructor: the nearest
        /// owning SystemValue, if there is one, loses its HardwareTopology.
        /// </summary>
        private void ResetHardwareTopology(object sender, EventArgs e)
        {
            SystemValue system = BaseElement.GetFirstOwnerOfType<SystemValue>(Entity);
            if (system != null)
            {
                system.HardwareTopology = null;
            }
        }
        #endregion
        #endregion

        #region Fields

        /// <summary>
        /// The commands are created in the constructor, and their Enabled flags are reset each time
        /// OnModifyContextMenu builds a menu.
        /// </summary>
        private IGuiCommand addEcuGuiCommand = null;
        private IGuiCommand addClusterGuiCommand = null;
        private IGuiCommand addCanClusterGuiCommand = null;
        private IGuiCommand addLinClusterGuiCommand = null;
        private IGuiCommand addFlexRayClusterGuiCommand = null;
        /// <summary>
        /// Both collections exist for the node's whole lifetime; the Entity setter rebinds their
        /// source lists and folder nodes each time the entity changes.
        /// </summary>
        private EntityTreeNodeCollection<CommunicationClusterValueTreeNode, CommunicationClusterValue> clusters;
        private EntityTreeNodeCollection<EcuInstanceValueTreeNode, EcuInstanceValue> ecus;

        #endregion
    }
}
