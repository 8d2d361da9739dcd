/*
 * Shows a communication connector as a tree-list node with two folders, inports and outports, each
 * holding lazily loaded frame, PDU and signal port collections. Setting Entity removes the
 * previous folders and event subscriptions, then rebuilds the folders, binds each collection
 * wrapper to the matching port list, and subscribes to the connector, its controller and its
 * channel. The label shows the connector name followed by the controller and channel names, and it
 * is refreshed whenever either of those changes or is deleted. The context menu, move up/down,
 * drag-and-drop and paste all route to the six wrappers or to the entity's check, add and move
 * methods. Controller, channel or deletion events also ask the cluster nodes under the nearest
 * topology node to resynchronize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Entities.Communication;

using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.Projects.Clipboard;
using torneTec.SystemDesk.Entities.Topology.Properties;
using torneTec.SystemDesk.Entities.EcuConfigurations;
using torneTec.SystemDesk.Entities.Systems;


namespace torneTec.SystemDesk.Entities.Topology
{
    public class CommunicationConnectorValueTreeNode : NamedEntityTreeNode<CommunicationConnectorValue>
    {
        /// <summary>
        /// The six add commands are created once in the constructor. Each one calls AddNewEntity on
        /// its matching wrapper. OnModifyContextMenu resets their Enabled flags each time it places
        /// them in a menu.
        /// </summary>
        IGuiCommand addInFramePortGuiCommand;
        IGuiCommand addInPduPortGuiCommand;
        IGuiCommand addInSignalPortGuiCommand;
        IGuiCommand addOutFramePortGuiCommand;
        IGuiCommand addOutPduPortGuiCommand;
        IGuiCommand addOutSignalPortGuiCommand;

        /// <summary>
        /// These folder nodes stay null until a non-null entity is first assigned. Their Tag holds
        /// the entity's InPorts or OutPorts, and OnModifyContextMenu compares against that Tag to
        /// recognise a folder.
        /// </summary>
        IntermediateTreeNode inports;
        IntermediateTreeNode outports;
        /// <summary>
        /// There is one wrapper per direction and port kind. The in and out wrappers of the same
        /// kind share a folder title, so the tree tells them apart only by the folder they sit
        /// under.
        /// </summary>
        EntityTreeNodeCollection<FramePortValueTreeNode, FramePortValue> inFramePorts;
        EntityTreeNodeCollection<IPduPortValueTreeNode, IPduPortValue> inPduPorts;
        EntityTreeNodeCollection<SignalPortValueTreeNode, SignalPortValue> inSignalPorts;
        EntityTreeNodeCollection<FramePortValueTreeNode, FramePortValue> outFramePorts;
        EntityTreeNodeCollection<IPduPortValueTreeNode, IPduPortValue> outPduPorts;
        EntityTreeNodeCollection<SignalPortValueTreeNode, SignalPortValue> outSignalPorts;

        /// <summary>
        ///  Creates a tree node representing a <see cref = "CommunicationConnectorValue"/> instance.
        /// </summary>
        /// <param name = "id">The TreeList's internal node ID.</param>
        /// <param name = "owner">The <see cref = "TreeListNodes">TreeListNodes</see> this node belongs to.</param>
        public CommunicationConnectorValueTreeNode (int id, TreeListNodes owner)
            : base(id, owner) {

            // Each of the six blocks follows the same recipe: create the wrapper with its folder
            // title, turn on lazy loading, point CreateEntity at the matching Add method below,
            // and build a command whose click handler calls that wrapper's AddNewEntity.
            this.inFramePorts = new EntityTreeNodeCollection<FramePortValueTreeNode, FramePortValue>(Resources.FramePortsFolderName, 0);
            this.inFramePorts.LazyLoading = true;
            this.inFramePorts.CreateEntity = AddInFramePort;
            this.addInFramePortGuiCommand = new GuiCommand(Resources.AddInFramePortMenuItem, Resources.AddInFramePortMenuDescription, Resources.AddInFramePortMenuToolTip, (sender, e) => this.inFramePorts.AddNewEntity());

            this.inPduPorts = new EntityTreeNodeCollection<IPduPortValueTreeNode, IPduPortValue>(Resources.IPduPortsFolderName, 0);
            this.inPduPorts.LazyLoading = true;
            this.inPduPorts.CreateEntity = AddInPduPort;
            this.addInPduPortGuiCommand = new GuiCommand(Resources.AddInPduPortMenuItem, Resources.AddInPduPortMenuDescription, Resources.AddInPduPortMenuToolTip, (sender, e) => this.inPduPorts.AddNewEntity());

            this.inSignalPorts = new EntityTreeNodeCollection<SignalPortValueTreeNode, SignalPortValue>(Resources.SignalPortsFolderName, 0);
            this.inSignalPorts.LazyLoading = true;
            this.inSignalPorts.CreateEntity = AddInSignalPort;
            this.addInSignalPortGuiCommand = new GuiCommand(Resources.AddInSignalPortMenuItem, Resources.AddInSignalPortMenuDescription, Resources.AddInSignalPortMenuToolTip, (sender, e) => this.inSignalPorts.AddNewEntity());

            this.outFramePorts = new EntityTreeNodeCollection<FramePortValueTreeNode, FramePortValue>(Resources.FramePortsFolderName, 0);
            this.outFramePorts.LazyLoading = true;
            this.outFramePorts.CreateEntity = AddOutFramePort;
            this.addOutFramePortGuiCommand = new GuiCommand(Resources.AddOutFramePortMenuItem, Resources.AddOutFramePortMenuDescription, Resources.AddOutFramePortMenuToolTip, (sender, e) => this.outFramePorts.AddNewEntity());

            this.outPduPorts = new EntityTreeNodeCollection<IPduPortValueTreeNode, IPduPortValue>(Resources.IPduPortsFolderName, 0);
            this.outPduPorts.LazyLoading = true;
            this.outPduPorts.CreateEntity = AddOutPduPort;
            this.addOutPduPortGuiCommand = new GuiCommand(Resources.AddOutPduPortMenuItem, Resources.AddOutPduPortMenuDescription, Resources.AddOutPduPortMenuToolTip, (sender, e) => this.outPduPorts.AddNewEntity());

            this.outSignalPorts = new EntityTreeNodeCollection<SignalPortValueTreeNode, SignalPortValue>(Resources.SignalPortsFolderName, 0);
            this.outSignalPorts.LazyLoading = true;
            this.outSignalPorts.CreateEntity = AddOutSignalPort;
            this.addOutSignalPortGuiCommand = new GuiCommand(Resources.AddOutSignalPortMenuItem, Resources.AddOutSignalPortMenuDescription, Resources.AddOutSignalPortMenuToolTip, (sender, e) => this.outSignalPorts.AddNewEntity());

            // Paste requests on this node are handled by CutCopyPaste below.
            this.AttachToPasteEventHandler(CutCopyPaste);
        }

        /// <summary>
        /// Gets or sets the <see cref="CommunicationConnectorValue"/> instance to be associated with
        /// this tree node.
        /// </summary>
        public override CommunicationConnectorValue Entity {
            get {
                return base.Entity;
            }
            set {
                // Assigning the entity that is already set does nothing, so the folders and
                // subscriptions are not rebuilt.
                if (this.Entity != value) {
                    if (this.Entity != null) {
                        // The wrappers are detached from the old entity's lists before the folder
                        // nodes are cleared, so no wrapper keeps feeding a removed node.
                        this.inFramePorts.SourceCollection = null;
                        this.inPduPorts.SourceCollection = null;
                        this.inSignalPorts.SourceCollection = null;
                        this.outFramePorts.SourceCollection = null;
                        this.outPduPorts.SourceCollection = null;
                        this.outSignalPorts.SourceCollection = null;

                        // Clearing the Tags keeps a stale InPorts or OutPorts reference from
                        // matching in OnModifyContextMenu.
                        this.inports.Tag = null;
                        this.outports.Tag = null;
                        // The old folders go; the new entity gets its own below.
                        this.Nodes.Clear();

                        // These unsubscriptions mirror the subscriptions made for a new value at
                        // the end of this setter. They use the controller and channel the old
                        // entity references at this moment.
                        this.Entity.NotifyDeleted -= this.NotifyDeleted;
                        if (this.Entity.CommunicationController != null) {
                            this.Entity.CommunicationController.PropertyChanged -= Controller_PropertyChanged;
                            this.Entity.CommunicationController.NotifyDeleted -= Controller_NotifyDeleted;
                        }

                        if (this.Entity.Channel != null) {
                            this.Entity.Channel.PropertyChanged -= Channel_PropertyChanged;
                            this.Entity.Channel.NotifyDeleted -= Channel_NotifyDeleted;
                        }
                    }

                    // The base entity is replaced only after teardown, because every step above
                    // reads this.Entity as the old connector.
                    base.Entity = value;

                    if (value != null) {

                        // Each assignment of a non-null entity appends fresh inports and outports
                        // folders under this node. The folders of the old entity were removed
                        // above.
                        inports = TreeList.AppendNode(new object[] { Resources.InportsFolderName }, this,
                            (treelistId, treelistOwner) => new IntermediateTreeNode(treelistId, treelistOwner));
                        // OnModifyContextMenu compares its context object against this Tag to
                        // offer the three incoming add commands together.
                        inports.Tag = value.InPorts;
                        // For each port kind, this step appends the collection parent node under
                        // the folder, binds the wrapper to the entity's list, and tags the node
                        // with that same list. The node is created before SourceCollection is set,
                        // so the wrapper already has a parent to fill.
                        this.inFramePorts.CollectionParentTreeNode = TreeList.AppendNode(new object[] { Resources.FramePortsFolderName }, inports,
                            (treelistId, treelistOwner) => new CollectionParentTreeNode<FramePortValueTreeNode, FramePortValue>(treelistId, treelistOwner, this.inFramePorts));
                        this.inFramePorts.SourceCollection = value.IncomingFramePorts;
                        this.inFramePorts.CollectionParentTreeNode.Tag = value.IncomingFramePorts;
                        this.inPduPorts.CollectionParentTreeNode = TreeList.AppendNode(new object[] { Resources.IPduPortsFolderName }, inports,
                            (treelistId, treelistOwner) => new CollectionParentTreeNode<IPduPortValueTreeNode, IPduPortValue>(treelistId, treelistOwner, this.inPduPorts));
                        this.inPduPorts.SourceCollection = value.IncomingIPduPorts;
                        this.inPduPorts.CollectionParentTreeNode.Tag = value.IncomingIPduPorts;
                        this.inSignalPorts.CollectionParentTreeNode = TreeList.AppendNode(new object[] { Resources.SignalPortsFolderName }, inports,
                            (treelistId, treelistOwner) => new CollectionParentTreeNode<SignalPortValueTreeNode, SignalPortValue>(treelistId, treelistOwner, this.inSignalPorts));
                        this.inSignalPorts.SourceCollection = value.IncomingSignalPorts;
                        this.inSignalPorts.CollectionParentTreeNode.Tag = value.IncomingSignalPorts;

                        // The outports folder is built the same way as inports, from the entity's
                        // outgoing lists.
                        outports = TreeList.AppendNode(new object[] { Resources.OutportsFolderName }, this,
                            (treelistId, treelistOwner) => new IntermediateTreeNode(treelistId, treelistOwner));
                        outports.Tag = value.OutPorts;
                        this.outFramePorts.CollectionParentTreeNode = TreeList.AppendNode(new object[] { Resources.FramePortsFolderName }, outports,
                            (treelistId, treelistOwner) => new CollectionParentTreeNode<FramePortValueTreeNode, FramePortValue>(treelistId, treelistOwner, this.outFramePorts));
                        this.outFramePorts.SourceCollection = value.OutgoingFramePorts;
                        this.outFramePorts.CollectionParentTreeNode.Tag = value.OutgoingFramePorts;
                        this.outPduPorts.CollectionParentTreeNode = TreeList.AppendNode(new object[] { Resources.IPduPortsFolderName }, outports,
                            (treelistId, treelistOwner) => new CollectionParentTreeNode<IPduPortValueTreeNode, IPduPortValue>(treelistId, treelistOwner, this.outPduPorts));
                        this.outPduPorts.SourceCollection = value.OutgoingIPduPorts;
                        this.outPduPorts.CollectionParentTreeNode.Tag = value.OutgoingIPduPorts;
                        this.outSignalPorts.CollectionParentTreeNode = TreeList.AppendNode(new object[] { Resources.SignalPortsFolderName }, outports,
                            (treelistId, treelistOwner) => new CollectionParentTreeNode<SignalPortValueTreeNode, SignalPortValue>(treelistId, treelistOwner, this.outSignalPorts));
                        this.outSignalPorts.SourceCollection = value.OutgoingSignalPorts;
                        this.outSignalPorts.CollectionParentTreeNode.Tag = value.OutgoingSignalPorts;

                        // NotifyDeleted on the connector triggers a cluster resync. The controller
                        // and channel events keep the label current and detach themselves when
                        // those objects go away.
                        value.NotifyDeleted += this.NotifyDeleted;
                        if (value.CommunicationController != null) {
                            value.CommunicationController.PropertyChanged += Controller_PropertyChanged;
                            value.CommunicationController.NotifyDeleted += Controller_NotifyDeleted;
                        }

                        if (value.Channel != null) {
                            value.Channel.PropertyChanged += Channel_PropertyChanged;
                            value.Channel.NotifyDeleted += Channel_NotifyDeleted;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the parent chain to the first TopologyValueTreeNode. Under it, the method finds
        /// the first child whose text equals the clusters folder title and calls
        /// SynchronizeContainedLists on every cluster node in that folder. It does nothing if this
        /// node is not in a tree list, has no topology ancestor, or the folder is missing.
        /// </summary>
        private void UpdateReferencedCluster() {
            if (TreeList == null) {
                return;
            }
            TopologyValueTreeNode topologyValueTreeNode = null;

            // The loop stops at the first topology ancestor or at the root, whichever comes first.
            for (EntityTreeNodeBase node = this; topologyValueTreeNode == null && node.Parent != null; node = node.Parent) {
                if (node.Parent is TopologyValueTreeNode) {
                    topologyValueTreeNode = node.Parent as TopologyValueTreeNode;
                }
            }

            if (topologyValueTreeNode != null) {
                foreach (EntityTreeNodeBase entityTreeNodeBase in topologyValueTreeNode.Nodes.Cast<EntityTreeNodeBase>().Where(
                    node => node.Text == Properties.Resources.ClustersFolderName)) {
                    foreach (CommunicationClusterValueTreeNode communicationClusterValueTreeNode in entityTreeNodeBase.Nodes.OfType<CommunicationClusterValueTreeNode>()) {
                        communicationClusterValueTreeNode.SynchronizeContainedLists();
                    }
                    // Only the first matching clusters folder is processed.
                    return;
                }
            }
        }

        /// <summary>
        /// Reacts only to Channel and CommunicationController changes. The handlers on the previous
        /// controller or channel are not removed here. Instead, the PropertyChanged handlers below
        /// detach themselves when their sender no longer matches the entity's current reference.
        /// </summary>
        protected override void PropertyChanged(object sender, PropertyChangedEventArgs e) {
            base.PropertyChanged(sender, e);
            if (e.PropertyName == "Channel" || e.PropertyName == "CommunicationController") {
                if (e.PropertyName == "CommunicationController" && this.Entity.CommunicationController != null) {
                    // Removing before adding keeps exactly one PropertyChanged subscription even
                    // if this handler was already attached to the same controller.
                    this.Entity.CommunicationController.PropertyChanged -= Controller_PropertyChanged;
                    this.Entity.CommunicationController.PropertyChanged += Controller_PropertyChanged;
                    this.Entity.CommunicationController.NotifyDeleted += Controller_NotifyDeleted;
                }
                if (e.PropertyName == "Channel" && this.Entity.Channel != null) {
                    // The same remove-then-add step guards the channel's PropertyChanged
                    // subscription.
                    this.Entity.Channel.PropertyChanged -= Channel_PropertyChanged;
                    this.Entity.Channel.PropertyChanged += Channel_PropertyChanged;
                    this.Entity.Channel.NotifyDeleted += Channel_NotifyDeleted;
                }

                // The label is refreshed first, then the clusters that list this connector are
                // resynchronized.
                this.SetTreeNodeText();
                UpdateReferencedCluster();
            }
        }

        /// <summary>
        /// Only Name changes matter. If the sender is still the entity's channel, the label is
        /// refreshed. Otherwise the sender is a channel that has since been replaced, and the
        /// handler unsubscribes from it on the spot.
        /// </summary>
        private void Channel_PropertyChanged (object sender, PropertyChangedEventArgs e) {
            PhysicalChannelValue phyChannel = sender as PhysicalChannelValue;
            if (e.PropertyName == "Name" && phyChannel != null && this.Entity != null) {
                if (phyChannel == Entity.Channel) {
                    this.SetTreeNodeText();
                }
                else {
                    phyChannel.PropertyChanged -= Channel_PropertyChanged;
                }
            }
        }

        private void Controller_PropertyChanged (object sender, PropertyChangedEventArgs e) {
            CommunicationControllerValue communicationController = sender as CommunicationControllerValue;
            // The null check on Entity covers events that arrive while the node has no connector,
            // as in Channel_PropertyChanged.
            if (e.PropertyName == "Name" && communicationController != null && this.Entity != null) {
                // A sender that is no longer the entity's controller unsubscribes itself, just as
                // stale channels do.
                if (communicationController == this.Entity.CommunicationController) {
                    this.SetTreeNodeText();
                }
                else {
                    communicationController.PropertyChanged -= Controller_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Drops both subscriptions on the deleted channel and rebuilds the label. The rebuilt
        /// label reads Entity.Channel, so the channel's name disappears only if the entity no
        /// longer references it.
        /// </summary>
        private void Channel_NotifyDeleted (object sender, EventArgs e) {
            PhysicalChannelValue phyChannel = sender as PhysicalChannelValue;
            if (phyChannel != null) {
                phyChannel.NotifyDeleted -= Channel_NotifyDeleted;
                phyChannel.PropertyChanged -= Channel_PropertyChanged;
            }
            this.SetTreeNodeText();
        }

        /// <summary>
        /// Mirrors Channel_NotifyDeleted for the controller.
        /// </summary>
        private void Controller_NotifyDeleted (object sender, EventArgs e) {
            CommunicationControllerValue communicationController = sender as CommunicationControllerValue;
            if (communicationController != null) {
                communicationController.NotifyDeleted -= Controller_NotifyDeleted;
                communicationController.PropertyChanged -= Controller_PropertyChanged;
            }
            this.SetTreeNodeText();
        }

        /// <summary>
        /// Runs when the connector itself is deleted, so that clusters listing it can
        /// resynchronize.
        /// </summary>
        protected void NotifyDeleted (object sender, EventArgs e) {
            UpdateReferencedCluster();
        }

        /// <summary>
        /// The label normally carries the controller and channel suffixes. Resetting it to the bare
        /// name means the user edits only the name.
        /// </summary>
        public override void BeforeLabelEdit (object sender, EntityTreeNodeLabelEditEventArgs args) {
            this.Text = Entity.Name;
            base.BeforeLabelEdit(sender, args);
        }

        public override void AfterLabelEdit (object sender, EntityTreeNodeLabelEditEventArgs args) {
            base.AfterLabelEdit(sender, args);
            // Restores the suffixes once the base class has handled the edit.
            this.SetTreeNodeText();
        }

        /// <summary>
        /// Runs the base synchronization first, then forwards the expanding flag to all six
        /// wrappers in a fixed order.
        /// </summary>
        protected override void SynchronizeChildren (bool expanding) {
            base.SynchronizeChildren(expanding);

            this.inFramePorts.Synchronize(expanding);
            this.inPduPorts.Synchronize(expanding);
            this.inSignalPorts.Synchronize(expanding);
            this.outFramePorts.Synchronize(expanding);
            this.outPduPorts.Synchronize(expanding);
            this.outSignalPorts.Synchronize(expanding);
        }

        /// <summary>
        /// Chooses menu items by context object, and every branch adds the "New" drop-down at order
        /// 100000. An IList context is one of the six port lists and yields a single add item at
        /// 101000. A UnionListEnumerable context is a folder's Tag and yields its three items. Any
        /// other context is this node itself and gets the base menu plus all six items at 101000 to
        /// 106000. For example, a context equal to Entity.OutgoingFramePorts adds only
        /// AddOutFramePort, enabled when CheckAddNewOutgoingFramePort passes.
        /// </summary>
        public override void OnModifyContextMenu (object sender, IContextMenuItems contextMenuItems, object contextObject) {
            if (contextObject is IList) {
                contextMenuItems.CreateOrGetContextDropDownMenuItem("AddMenuItem", Properties.Resources.NewMenuItem, 100000);
                // The comparison is by reference against the entity's lists, the same objects the
                // Entity setter stores as the collection nodes' Tags. An IList matching none of
                // them gets only the empty drop-down.
                if (contextObject == this.Entity.IncomingFramePorts) {
                    contextMenuItems.CreateOrGetStandardMenuItem(@"AddInFramePort", 101000, this.addInFramePortGuiCommand);
                    this.addInFramePortGuiCommand.Enabled = this.Entity.CheckAddNewIncomingFramePort();
                }
                else if (contextObject == this.Entity.IncomingIPduPorts) {
                    contextMenuItems.CreateOrGetStandardMenuItem(@"AddInPduPort", 101000, this.addInPduPortGuiCommand);
                    this.addInPduPortGuiCommand.Enabled = this.Entity.CheckAddNewIncomingIPduPort();
                }
                else if (contextObject == this.Entity.IncomingSignalPorts) {
                    contextMenuItems.CreateOrGetStandardMenuItem(@"AddInSignalPort", 101000, this.addInSignalPortGuiCommand);
                    this.addInSignalPortGuiCommand.Enabled = this.Entity.CheckAddNewIncomingSignalPort();
                }
                else if (contextObject == this.Entity.OutgoingFramePorts) {
                    contextMenuItems.CreateOrGetStandardMenuItem(@"AddOutFramePort", 101000, this.addOutFramePortGuiCommand);
                    this.addOutFramePortGuiCommand.Enabled = this.Entity.CheckAddNewOutgoingFramePort();
                }
                else if (contextObject == this.Entity.OutgoingIPduPorts) {
                    contextMenuItems.CreateOrGetStandardMenuItem(@"AddOutPduPort", 101000, this.addOutPduPortGuiCommand);
                    this.addOutPduPortGuiCommand.Enabled = this.Entity.CheckAddNewOutgoingIPduPort();
                }
                else if (contextObject == this.Entity.OutgoingSignalPorts) {
                    contextMenuItems.CreateOrGetStandardMenuItem(@"AddOutSignalPort", 101000, this.addOutSignalPortGuiCommand);
                    this.addOutSignalPortGuiCommand.Enabled = this.Entity.CheckAddNewOutgoingSignalPort();
                }
            }
            else if (contextObject is UnionListEnumerable<CommConnectorPortValue>) {
                contextMenuItems.CreateOrGetContextDropDownMenuItem("AddMenuItem", Properties.Resources.NewMenuItem, 100000);
                // The null checks cover a node that has not yet received an entity, when no
                // folders exist.
                if (this.inports != null && contextObject == this.inports.Tag) {
                    contextMenuItems.CreateOrGetStandardMenuItem(@"AddInFramePort", 101000, this.addInFramePortGuiCommand);
                    contextMenuItems.CreateOrGetStandardMenuItem(@"AddInPduPort", 102000, this.addInPduPortGuiCommand);
                    contextMenuItems.CreateOrGetStandardMenuItem(@"AddInSignalPort", 103000, this.addInSignalPortGuiCommand);

                    this.addInFramePortGuiCommand.Enabled = this.Entity.CheckAddNewIncomingFramePort();
                    this.addInPduPortGuiCommand.Enabled = this.Entity.CheckAddNewIncomingIPduPort();
                    this.addInSignalPortGuiCommand.Enabled = this.Entity.CheckAddNewIncomingSignalPort();
                }
                else if (this.outports != null && contextObject == this.outports.Tag) {
                    contextMenuItems.CreateOrGetStandardMenuItem(@"AddOutFramePort", 104000, this.addOutFramePortGuiCommand);
                    contextMenuItems.CreateOrGetStandardMenuItem(@"AddOutPduPort", 105000, this.addOutPduPortGuiCommand);
                    contextMenuItems.CreateOrGetStandardMenuItem(@"AddOutSignalPort", 106000, this.addOutSignalPortGuiCommand);

                    this.addOutFramePortGuiCommand.Enabled = this.Entity.CheckAddNewOutgoingFramePort();
                    this.addOutPduPortGuiCommand.Enabled = this.Entity.CheckAddNewOutgoingIPduPort();
                    this.addOutSignalPortGuiCommand.Enabled = this.Entity.CheckAddNewOutgoingSignalPort();
                }
            }
            else {
                // The base items are added first, so the port items join whatever drop-down the
                // base menu already built.
                base.OnModifyContextMenu(sender, contextMenuItems, contextObject);
                contextMenuItems.CreateOrGetContextDropDownMenuItem("AddMenuItem", Properties.Resources.NewMenuItem, 100000);
                contextMenuItems.CreateOrGetStandardMenuItem(@"AddInFramePort", 101000, this.addInFramePortGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem(@"AddInPduPort", 102000, this.addInPduPortGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem(@"AddInSignalPort", 103000, this.addInSignalPortGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem(@"AddOutFramePort", 104000, this.addOutFramePortGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem(@"AddOutPduPort", 105000, this.addOutPduPortGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem(@"AddOutSignalPort", 106000, this.addOutSignalPortGuiCommand);

                this.addInFramePortGuiCommand.Enabled = this.Entity.CheckAddNewIncomingFramePort();
                this.addInPduPortGuiCommand.Enabled = this.Entity.CheckAddNewIncomingIPduPort();
                this.addInSignalPortGuiCommand.Enabled = this.Entity.CheckAddNewIncomingSignalPort();

                this.addOutFramePortGuiCommand.Enabled = this.Entity.CheckAddNewOutgoingFramePort();
                this.addOutPduPortGuiCommand.Enabled = this.Entity.CheckAddNewOutgoingIPduPort();
                this.addOutSignalPortGuiCommand.Enabled = this.Entity.CheckAddNewOutgoingSignalPort();
            }
        }

        /// <summary>
        /// The tree node's entity type selects the port kind, and membership in the incoming or
        /// outgoing list selects the wrapper that does the move. A port found in neither list is
        /// left alone.
        /// </summary>
        public override void MoveUp (EntityTreeNodeBase treeNodeToMove) {
            if (treeNodeToMove == null) {
                return;
            }
            // The previous sibling is used only to stop at the first position.
            EntityTreeNodeBase previousNode = treeNodeToMove.PrevNode as EntityTreeNodeBase;
            if (previousNode == null) {
                return;
            }

            if (treeNodeToMove is EntityTreeNode<FramePortValue>) {
                FramePortValue framePort = ((EntityTreeNode<FramePortValue>)treeNodeToMove).Entity;
                if (this.Entity.IncomingFramePorts.Contains(framePort)) {
                    this.inFramePorts.MoveUpEntity(framePort);
                }
                else if (this.Entity.OutgoingFramePorts.Contains(framePort)) {
                    this.outFramePorts.MoveUpEntity(framePort);
                }
            }
            else if (treeNodeToMove is EntityTreeNode<IPduPortValue>) {
                IPduPortValue ipduPort = ((EntityTreeNode<IPduPortValue>)treeNodeToMove).Entity;
                if (this.Entity.IncomingIPduPorts.Contains(ipduPort)) {
                    this.inPduPorts.MoveUpEntity(ipduPort);
                }
                else if (this.Entity.OutgoingIPduPorts.Contains(ipduPort)) {
                    this.outPduPorts.MoveUpEntity(ipduPort);
                }
            }
            else if (treeNodeToMove is EntityTreeNode<SignalPortValue>) {
                SignalPortValue signalPort = ((EntityTreeNode<SignalPortValue>)treeNodeToMove).Entity;
                if (this.Entity.IncomingSignalPorts.Contains(signalPort)) {
                    this.inSignalPorts.MoveUpEntity(signalPort);
                }
                else if (this.Entity.OutgoingSignalPorts.Contains(signalPort)) {
                    this.outSignalPorts.MoveUpEntity(signalPort);
                }
            }
        }

        /// <summary>
        /// Mirrors MoveUp. A node with no next sibling is already last and is not moved.
        /// </summary>
        public override void MoveDown (EntityTreeNodeBase treeNodeToMove) {
            if (treeNodeToMove == null) {
                return;
            }
            EntityTreeNodeBase nextNode = treeNodeToMove.NextNode as EntityTreeNodeBase;
            if (nextNode == null) {
                return;
            }

            if (treeNodeToMove is EntityTreeNode<FramePortValue>) {
                FramePortValue framePort = ((EntityTreeNode<FramePortValue>)treeNodeToMove).Entity;
                if (this.Entity.IncomingFramePorts.Contains(framePort)) {
                    this.inFramePorts.MoveDownEntity(framePort);
                }
                else if (this.Entity.OutgoingFramePorts.Contains(framePort)) {
                    this.outFramePorts.MoveDownEntity(framePort);
                }
            }
            else if (treeNodeToMove is EntityTreeNode<IPduPortValue>) {
                IPduPortValue ipduPort = ((EntityTreeNode<IPduPortValue>)treeNodeToMove).Entity;
                if (this.Entity.IncomingIPduPorts.Contains(ipduPort)) {
                    this.inPduPorts.MoveDownEntity(ipduPort);
                }
                else if (this.Entity.OutgoingIPduPorts.Contains(ipduPort)) {
                    this.outPduPorts.MoveDownEntity(ipduPort);
                }
            }
            else if (treeNodeToMove is EntityTreeNode<SignalPortValue>) {
                SignalPortValue signalPort = ((EntityTreeNode<SignalPortValue>)treeNodeToMove).Entity;
                if (this.Entity.IncomingSignalPorts.Contains(signalPort)) {
                    this.inSignalPorts.MoveDownEntity(signalPort);
                }
                else if (this.Entity.OutgoingSignalPorts.Contains(signalPort)) {
                    this.outSignalPorts.MoveDownEntity(signalPort);
                }
            }
        }

        public override void DragOver (object sender, DragEventArgs e) {
            // Dropping directly onto the inports or outports folder node is refused. Ports must be
            // dropped on a collection folder or on this node.
            if (sender == this.inports || sender == this.outports) {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Only data stored under the "CF_Entity" format is considered. Other data leaves
            // Effect as the caller set it.
            if (e.Data.GetDataPresent("CF_Entity")) {
                object receivedEntity = e.Data.GetData("CF_Entity");
                if (receivedEntity is FramePortValue) {
                    FramePortValue framePort = (FramePortValue)receivedEntity;
                    // A port qualifies only if this connector does not already own it and it
                    // shares this connector's first SystemValue owner. DetermineDragDropEffect
                    // turns that flag and the event into the effect.
                    bool hasSameFirstSystem = framePort.Owner != this.Entity && ElementCheckResultHelper.AreFirstOwnersOfTypeIdentically<SystemValue>(this.Entity, framePort);
                    e.Effect = DetermineDragDropEffect(e, hasSameFirstSystem);
                }
                else if (receivedEntity is IPduPortValue) {
                    IPduPortValue ipduPort = (IPduPortValue)receivedEntity;
                    bool hasSameFirstSystem = ipduPort.Owner != this.Entity && ElementCheckResultHelper.AreFirstOwnersOfTypeIdentically<SystemValue>(this.Entity, ipduPort);
                    e.Effect = DetermineDragDropEffect(e, hasSameFirstSystem);
                }
                else if (receivedEntity is SignalPortValue) {
                    SignalPortValue signalPort = (SignalPortValue)receivedEntity;
                    bool hasSameFirstSystem = signalPort.Owner != this.Entity && ElementCheckResultHelper.AreFirstOwnersOfTypeIdentically<SystemValue>(this.Entity, signalPort);
                    e.Effect = DetermineDragDropEffect(e, hasSameFirstSystem);
                }
                else if (receivedEntity is PhysicalChannelValue) {
                    PhysicalChannelValue phyChannel = (PhysicalChannelValue)receivedEntity;
                    // A channel can be linked only if it belongs to the same TopologyValue as this
                    // connector and CheckSetChannel accepts it. Otherwise Effect is left
                    // unchanged.
                    if (BaseElement.GetFirstOwnerOfType<TopologyValue>(this.Entity) == BaseElement.GetFirstOwnerOfType<TopologyValue>(phyChannel)) {
                        if (this.Entity.CheckSetChannel(phyChannel)) {
                            e.Effect = DragDropEffects.Link;
                        }
                    }
                }
                else if (receivedEntity is CommunicationControllerValue) {
                    CommunicationControllerValue commController = (CommunicationControllerValue)receivedEntity;
                    // A controller can be linked only if it sits under the same EcuInstanceValue
                    // and CheckSetCommunicationController accepts it.
                    if (BaseElement.GetFirstOwnerOfType<EcuInstanceValue>(this.Entity) == BaseElement.GetFirstOwnerOfType<EcuInstanceValue>(commController)) {
                        if (this.Entity.CheckSetCommunicationController(commController)) {
                            e.Effect = DragDropEffects.Link;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts on the effect chosen during DragOver. For ports, Move runs the Move helpers and
        /// Copy runs the Copy helpers, and any other effect does nothing.
        /// </summary>
        public override void DragDrop (object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent("CF_Entity")) {
                object receivedEntity = e.Data.GetData("CF_Entity");
                if (receivedEntity is FramePortValue) {
                    if (e.Effect == DragDropEffects.Move) {
                        MoveFramePortValue((FramePortValue)receivedEntity);
                    }
                    else if (e.Effect == DragDropEffects.Copy) {
                        CopyFramePortValue((FramePortValue)receivedEntity);
                    }
                }
                else if (receivedEntity is IPduPortValue) {
                    if (e.Effect == DragDropEffects.Move) {
                        MoveIPduPortValue((IPduPortValue)receivedEntity);
                    }
                    else if (e.Effect == DragDropEffects.Copy) {
                        CopyIPduPortValue((IPduPortValue)receivedEntity);
                    }
                }
                else if (receivedEntity is SignalPortValue) {
                    if (e.Effect == DragDropEffects.Move) {
                        MoveSignalPortValue((SignalPortValue)receivedEntity);
                    }
                    else if (e.Effect == DragDropEffects.Copy) {
                        CopySignalPortValue((SignalPortValue)receivedEntity);
                    }
                }
                else if (receivedEntity is PhysicalChannelValue) {
                    // Channel and controller are assigned without checking again. If the entity
                    // then raises PropertyChanged for that property, the override above
                    // re-subscribes and refreshes the label.
                    this.Entity.Channel = (PhysicalChannelValue)receivedEntity;
                }
                else if (receivedEntity is CommunicationControllerValue) {
                    this.Entity.CommunicationController = (CommunicationControllerValue)receivedEntity;
                }
            }
        }

        /// <summary>
        /// Appends " : controller" and then " : channel" to the base text, skipping whichever is
        /// null. For example, base text "Con1" with controller "Ctrl" and no channel becomes "Con1
        /// : Ctrl", and with both set it becomes "Con1 : Ctrl : Ch". Without a tree list the text
        /// is left untouched.
        /// </summary>
        protected override void SetTreeNodeText () {
            if (TreeList == null)
                return;

            base.SetTreeNodeText();
            if (Entity != null) {
                if (Entity.CommunicationController != null) {
                    this.Text += " : " + Entity.CommunicationController.Name;
                }
                if (Entity.Channel != null) {
                    this.Text += " : " + Entity.Channel.Name;
                }
            }
        }

        /// <summary>
        /// These six Add methods are the wrappers' CreateEntity delegates. Each creates the port on
        /// the entity and returns it so the wrapper can show it.
        /// </summary>
        FramePortValue AddInFramePort () {
            return this.Entity.AddNewIncomingFramePort();
        }

        IPduPortValue AddInPduPort () {
            return this.Entity.AddNewIncomingIPduPort();
        }

        SignalPortValue AddInSignalPort () {
            return this.Entity.AddNewIncomingSignalPort();
        }

        FramePortValue AddOutFramePort () {
            return this.Entity.AddNewOutgoingFramePort();
        }

        IPduPortValue AddOutPduPort () {
            return this.Entity.AddNewOutgoingIPduPort();
        }

        SignalPortValue AddOutSignalPort () {
            return this.Entity.AddNewOutgoingSignalPort();
        }

        /// <summary>
        /// Pasting is offered only on a writeable entity whose clipboard holds a multi-selection of
        /// the three port types or a single port of one of them. Everything else falls back to the
        /// base answer.
        /// </summary>
        protected override bool CanPasteInternal {
            get {
                if (Entity.IsWriteable) {
                    if (ClipboardContainsMultiSelectionOf(new Type[] { typeof(FramePortValue), typeof(IPduPortValue), typeof(SignalPortValue) })) {
                        return true;
                    }
                    else if (IsTypeInClipboard<FramePortValue>()) {
                        return true;
                    }
                    else if (IsTypeInClipboard<IPduPortValue>()) {
                        return true;
                    }
                    else if (IsTypeInClipboard<SignalPortValue>()) {
                        return true;
                    }
                }
                return base.CanPasteInternal;
            }
        }

        /// <summary>
        /// The multi-selection path is tried first. Its callback copies each port into the
        /// direction-matching list and returns true for every entity, quietly skipping other types.
        /// If PasteMultiSelection returns false, a single clipboard port is pasted, checking frame,
        /// then PDU, then signal. Both branches paste through the Copy helpers.
        /// </summary>
        private void CutCopyPaste(object sender, EventArgs e) {
            if (!PasteMultiSelection((entity) => {
                if (entity is FramePortValue) {
                    CopyFramePortValue((FramePortValue)entity);
                }
                else if (entity is IPduPortValue) {
                    CopyIPduPortValue((IPduPortValue)entity);
                }
                else if (entity is SignalPortValue) {
                    CopySignalPortValue((SignalPortValue)entity);
                }
                return true;
            })) {
                if (IsTypeInClipboard<FramePortValue>()) {
                    CopyFramePortValue(GetDataFromClipboard<FramePortValue>());
                }
                else if (IsTypeInClipboard<IPduPortValue>()) {
                    CopyIPduPortValue(GetDataFromClipboard<IPduPortValue>());
                }
                else if (IsTypeInClipboard<SignalPortValue>()) {
                    CopySignalPortValue(GetDataFromClipboard<SignalPortValue>());
                }
            }
        }

        private void CopyFramePortValue (FramePortValue element) {
            // CopyAndPaste hands the callback the element to add. Any direction other than IN goes
            // to the outgoing list. Failures are reported through SubmitDisplayAddErrorMessage,
            // using ElementCheckResult as a boolean.
            ElementCheckResult result = CutCopyPasteHelper.CopyAndPaste(element, this.Entity, (BaseElement item) => {
                FramePortValue framePort = item as FramePortValue;
                if (framePort.CommunicationDirection != CommunicationDirectionType.IN) {
                    return this.Entity.TryAddOutgoingFramePort(framePort);
                }
                else {
                    return this.Entity.TryAddIncomingFramePort(framePort);
                }
            });

            if (!result) SubmitDisplayAddErrorMessage(result.Message);
        }

        private void MoveFramePortValue (FramePortValue element) {
            // The callback takes the port's current owning connector and asks it to check and then
            // perform the move into this entity's list of the same direction. Passing Count as the
            // index appends the port, so a target holding 3 incoming frame ports receives the
            // moved port at index 3. If the item is not a frame port or its owner is not a
            // connector, ElementCheckResult.Empty is returned.
            ElementCheckResult result = CutCopyPasteHelper.CutAndPaste(element, this.Entity, (BaseElement item) => {
                ElementCheckResult checkResult = ElementCheckResult.Empty;
                FramePortValue fp = item as FramePortValue;
                CommunicationConnectorValue con = item.Owner as CommunicationConnectorValue;
                if (fp != null && con != null) {
                    if (fp.CommunicationDirection == CommunicationDirectionType.IN) {
                        checkResult = con.CheckMoveIncomingFramePortTo(fp, this.Entity.IncomingFramePorts, this.Entity.IncomingFramePorts.Count);
                        if (checkResult) {
                            con.MoveIncomingFramePortTo(fp, this.Entity.IncomingFramePorts, this.Entity.IncomingFramePorts.Count);
                        }
                    }
                    else {
                        checkResult = con.CheckMoveOutgoingFramePortTo(fp, this.Entity.OutgoingFramePorts, this.Entity.OutgoingFramePorts.Count);
                        if (checkResult) {
                            con.MoveOutgoingFramePortTo(fp, this.Entity.OutgoingFramePorts, this.Entity.OutgoingFramePorts.Count);
                        }
                    }
                }
                return checkResult;
            });
            if (!result) SubmitDisplayAddErrorMessage(result.Message);
        }

        private void CopyIPduPortValue (IPduPortValue element) {
            // Same as CopyFramePortValue, for PDU ports.
            ElementCheckResult result = CutCopyPasteHelper.CopyAndPaste(element, this.Entity, (BaseElement item) => {
                IPduPortValue ipduPort = item as IPduPortValue;
                if (ipduPort.CommunicationDirection != CommunicationDirectionType.IN) {
                    return this.Entity.TryAddOutgoingIPduPort(ipduPort);
                }
                else {
                    return this.Entity.TryAddIncomingIPduPort(ipduPort);
                }
            });

            if (!result) SubmitDisplayAddErrorMessage(result.Message);
        }

        private void MoveIPduPortValue (IPduPortValue element) {
            // Same as MoveFramePortValue for PDU ports: check, then move, appending to the end of
            // the target list of the same direction.
            ElementCheckResult result = CutCopyPasteHelper.CutAndPaste(element, this.Entity, (BaseElement item) => {
                ElementCheckResult checkResult = ElementCheckResult.Empty;
                IPduPortValue ipduPort = item as IPduPortValue;
                CommunicationConnectorValue con = item.Owner as CommunicationConnectorValue;
                if (ipduPort != null && con != null) {
                    if (ipduPort.CommunicationDirection == CommunicationDirectionType.IN) {
                        checkResult = con.CheckMoveIncomingIPduPortTo(ipduPort, this.Entity.IncomingIPduPorts, this.Entity.IncomingIPduPorts.Count);
                        if (checkResult) {
                            con.MoveIncomingIPduPortTo(ipduPort, this.Entity.IncomingIPduPorts, this.Entity.IncomingIPduPorts.Count);
                        }
                    }
                    else {
                        checkResult = con.CheckMoveOutgoingIPduPortTo(ipduPort, this.Entity.OutgoingIPduPorts, this.Entity.OutgoingIPduPorts.Count);
                        if (checkResult) {
                            con.MoveOutgoingIPduPortTo(ipduPort, this.Entity.OutgoingIPduPorts, this.Entity.OutgoingIPduPorts.Count);
                        }
                    }
                }
                return checkResult;
            });
            if (!result) SubmitDisplayAddErrorMessage(result.Message);
        }

        private void CopySignalPortValue (SignalPortValue element) {
            // Same as CopyFramePortValue, for signal ports.
            ElementCheckResult result = CutCopyPasteHelper.CopyAndPaste(element, this.Entity, (BaseElement item) => {
                SignalPortValue signalPort = item as SignalPortValue;
                if (signalPort.CommunicationDirection != CommunicationDirectionType.IN) {
                    return this.Entity.TryAddOutgoingSignalPort(signalPort);
                }
                else {
                    return this.Entity.TryAddIncomingSignalPort(signalPort);
                }
            });

            if (!result) SubmitDisplayAddErrorMessage(result.Message);
        }

        private void MoveSignalPortValue (SignalPortValue element) {
            // Same as MoveFramePortValue for signal ports. Direction is kept, and the port is
            // appended at the index given by the target list's count.
            ElementCheckResult result = CutCopyPasteHelper.CutAndPaste(element, this.Entity, (BaseElement item) => {
                ElementCheckResult checkResult = ElementCheckResult.Empty;
                SignalPortValue sp = item as SignalPortValue;
                CommunicationConnectorValue con = item.Owner as CommunicationConnectorValue;
                if (sp != null && con != null) {
                    if (sp.CommunicationDirection == CommunicationDirectionType.IN) {
                        checkResult = con.CheckMoveIncomingSignalPortTo(sp, this.Entity.IncomingSignalPorts, this.Entity.IncomingSignalPorts.Count);
                        if (checkResult) {
                            con.MoveIncomingSignalPortTo(sp, this.Entity.IncomingSignalPorts, this.Entity.IncomingSignalPorts.Count);
                        }
                    }
                    else {
                        checkResult = con.CheckMoveOutgoingSignalPortTo(sp, this.Entity.OutgoingSignalPorts, this.Entity.OutgoingSignalPorts.Count);
                        if (checkResult) {
                            con.MoveOutgoingSignalPortTo(sp, this.Entity.OutgoingSignalPorts, this.Entity.OutgoingSignalPorts.Count);
                        }
                    }
                }
                return checkResult;
            });
            if (!result) SubmitDisplayAddErrorMessage(result.Message);
        }
    }
}
