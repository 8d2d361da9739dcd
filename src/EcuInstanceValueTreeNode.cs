/*
 * Shows one ECU instance as a tree node with five folders under it: controllers, connectors,
 * mapped software components, ECU configurations and IPDU groups. Each folder is filled lazily by
 * a collection object bound to the matching list on the entity. The constructor builds those
 * collections and the context-menu commands once. The Entity setter rebinds them to fresh folders,
 * and SynchronizeChildren passes the expanding flag on to them. Drag-over picks an effect from the
 * folder under the pointer and from ownership checks, and drag-drop or paste then adds, maps,
 * moves, copies or links the dragged element through the entity's check and add methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.SoftwareSystems.SoftwareComponent;
using torneTec.SystemDesk.Entities.Projects.Clipboard;
using torneTec.SystemDesk.Components;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// Because the node is typed on EcuInstanceValue, Entity returns that type, and its
    /// CheckAdd/AddNew methods decide every command, enable flag and drop result below.
    /// </summary>
    public class EcuInstanceValueTreeNode : NamedEntityTreeNode<EcuInstanceValue>
    {
        /// <summary>
        /// The command objects are created once in the constructor and reused each time a menu is
        /// built; OnModifyContextMenu only resets their Enabled flags.
        /// </summary>
        IGuiCommand addControllerGuiCommand;
        IGuiCommand addCanControllerGuiCommand;
        IGuiCommand addLinMasterControllerGuiCommand;
        IGuiCommand addLinSlaveControllerGuiCommand;
        IGuiCommand addFlexRayControllerGuiCommand;
        IGuiCommand addConnectorGuiCommand;
        IGuiCommand addCanConnectorGuiCommand;
        IGuiCommand addLinConnectorGuiCommand;
        IGuiCommand addFlexRayConnectorGuiCommand;
        IGuiCommand addEcuConfigurationGuiCommand;
        /// <summary>
        /// Folder nodes are created by the Entity setter for the current entity and stay null until
        /// an entity is set; MoveUp, MoveDown and DragOver compare against them, so those methods
        /// need an entity to have been set first.
        /// </summary>
        IntermediateTreeNode controllersNode;
        IntermediateTreeNode connectorsNode;
        /// <summary>
        /// These collections live as long as the node: the Entity setter never replaces them, it
        /// only changes their SourceCollection and CollectionParentTreeNode.
        /// </summary>
        EntityTreeNodeCollection<CommunicationControllerValueTreeNode, CommunicationControllerValue> controllers;
        EntityTreeNodeCollection<CommunicationConnectorValueTreeNode, CommunicationConnectorValue> connectors;
        IntermediateTreeNode mappedSwcs;
        /// <summary>
        /// Holds references to components that the entity maps rather than owns, so unlike the
        /// three EntityTreeNodeCollections it gets no Owner and no CreateEntity delegate.
        /// </summary>
        ObjectReferenceTreeNodeCollection<MappedSoftwareComponentValueTreeNode, SoftwareComponentValue> mappedSwcsCollection;
        IntermediateTreeNode ecuConfigNode;
        EntityTreeNodeCollection<EcuConfigurations.EcuConfigurationTreeNode, EcuConfigurations.EcuConfiguration> ecuConfigurations;
        IntermediateTreeNode ipduGroups;
        /// <summary>
        /// Like the mapped-component collection, this one shows referenced IPDU groups and has no
        /// creation delegate; they are added only by dropping in DragDrop.
        /// </summary>
        ObjectReferenceTreeNodeCollection<Communication.IPduGroupValueRefTreeNode, Communication.IPduGroupValue> ipduGroupsCollection;

        /// <summary>
        /// The untyped "add" commands call AddNewEntity on their collection, which runs the
        /// CreateEntity delegate set here. The typed commands call the entity directly and then
        /// select the new child themselves.
        /// </summary>
        public EcuInstanceValueTreeNode(int id, DevExpress.XtraTreeList.Nodes.TreeListNodes owner)
            : base(id, owner)
        {
            controllers = new EntityTreeNodeCollection<CommunicationControllerValueTreeNode, CommunicationControllerValue>(Properties.Resources.ControllersFolderName, 0);
            controllers.Owner = this;
            controllers.LazyLoading = true;
            // AddController creates a plain CommunicationControllerValue; without this delegate
            // the generic "Add controller" command would have nothing to create.
            controllers.CreateEntity = new EntityTreeNodeCollection<CommunicationControllerValueTreeNode, CommunicationControllerValue>.CreateEntityDelegate(AddController);
            addControllerGuiCommand = new GuiCommand(Properties.Resources.AddControllerMenuItem, Properties.Resources.AddControllerMenuDescription, Properties.Resources.AddControllerMenuToolTip, (sender, e) => controllers.AddNewEntity());
            addCanControllerGuiCommand = new GuiCommand(Properties.Resources.AddCanControllerMenuItem, Properties.Resources.AddCanControllerMenuDescription, Properties.Resources.AddCanControllerMenuToolTip, addCanControllerGuiCommand_PrimaryEventHandler);
            addLinMasterControllerGuiCommand = new GuiCommand(Properties.Resources.AddLinMasterControllerMenuItem, Properties.Resources.AddLinMasterControllerMenuDescription, Properties.Resources.AddLinMasterControllerMenuToolTip, addLinMasterControllerGuiCommand_PrimaryEventHandler);
            addLinSlaveControllerGuiCommand = new GuiCommand(Properties.Resources.AddLinSlaveControllerMenuItem, Properties.Resources.AddLinSlaveControllerMenuDescription, Properties.Resources.AddLinSlaveControllerMenuToolTip, addLinSlaveControllerGuiCommand_PrimaryEventHandler);
            addFlexRayControllerGuiCommand = new GuiCommand(Properties.Resources.AddFlexRayControllerMenuItem, Properties.Resources.AddFlexRayControllerMenuDescription, Properties.Resources.AddFlexRayControllerMenuToolTip, addFlexRayControllerGuiCommand_PrimaryEventHandler);

            connectors = new EntityTreeNodeCollection<CommunicationConnectorValueTreeNode, CommunicationConnectorValue>(Properties.Resources.ConnectorsFolderName, 0);
            connectors.Owner = this;
            connectors.LazyLoading = true;
            connectors.CreateEntity = new EntityTreeNodeCollection<CommunicationConnectorValueTreeNode, CommunicationConnectorValue>.CreateEntityDelegate(AddConnector);
            addConnectorGuiCommand = new GuiCommand(Properties.Resources.AddConnectorMenuItem, Properties.Resources.AddConnectorMenuDescription, Properties.Resources.AddConnectorMenuToolTip, (sender, e) => connectors.AddNewEntity());
            addCanConnectorGuiCommand = new GuiCommand(Properties.Resources.AddCanConnectorMenuItem, Properties.Resources.AddCanConnectorMenuDescription, Properties.Resources.AddCanConnectorMenuToolTip, addCanConnectorGuiCommand_PrimaryEventHandler);
            addLinConnectorGuiCommand = new GuiCommand(Properties.Resources.AddLinConnectorMenuItem, Properties.Resources.AddLinConnectorMenuDescription, Properties.Resources.AddLinConnectorMenuToolTip, addLinConnectorGuiCommand_PrimaryEventHandler);
            addFlexRayConnectorGuiCommand = new GuiCommand(Properties.Resources.AddFlexRayConnectorMenuItem, Properties.Resources.AddFlexRayConnectorMenuDescription, Properties.Resources.AddFlexRayConnectorMenuToolTip, addFlexRayConnectorGuiCommand_PrimaryEventHandler);

            // The field is typed as ObjectReferenceTreeNodeCollection, but the instance is the
            // mapped-component subclass, so any behaviour that subclass overrides applies through
            // the field.
            mappedSwcsCollection = new MappedSoftwareComponentValueTreeNodeCollection<MappedSoftwareComponentValueTreeNode, Entities.SoftwareSystems.SoftwareComponent.SoftwareComponentValue>();
            mappedSwcsCollection.LazyLoading = true;

            ecuConfigurations = new EntityTreeNodeCollection<EcuConfigurations.EcuConfigurationTreeNode, EcuConfigurations.EcuConfiguration>(Properties.Resources.EcuConfigurationsFolderName, 0);
            ecuConfigurations.Owner = this;
            ecuConfigurations.LazyLoading = true;
            ecuConfigurations.CreateEntity = new EntityTreeNodeCollection<EcuConfigurations.EcuConfigurationTreeNode, EcuConfigurations.EcuConfiguration>.CreateEntityDelegate(AddEcuConfiguration);
            addEcuConfigurationGuiCommand = new GuiCommand(Properties.Resources.AddEcuConfigurationMenuItem, Properties.Resources.AddEcuConfigurationMenuDescription, Properties.Resources.AddEcuConfigurationMenuToolTip, addEcuConfigurationGuiCommand_PrimaryEventHandler);

            ipduGroupsCollection = new ObjectReferenceTreeNodeCollection<Communication.IPduGroupValueRefTreeNode, Communication.IPduGroupValue>();
            ipduGroupsCollection.LazyLoading = true;

            // Paste events reach CutCopyPaste; whether paste is offered at all is decided by
            // CanPasteInternal.
            AttachToPasteEventHandler(CutCopyPaste);
        }

        #region Move

        /// <summary>
        /// Acts only on controller, connector and configuration nodes found in their own folder. An
        /// index of 0, the first row, or -1, not found, is rejected, so the top row stays put.
        /// Example: a controller at index 2 is passed to MoveUpEntity, while one at index 0 is
        /// ignored. Any other node type does nothing.
        /// </summary>
        public override void MoveUp(EntityTreeNodeBase treeNodeToMove)
        {
            if (treeNodeToMove == null)
            {
                return;
            }
            if ((treeNodeToMove is CommunicationControllerValueTreeNode) && (controllersNode.Nodes.IndexOf(treeNodeToMove) > 0))
            {
                controllers.MoveUpEntity((treeNodeToMove as CommunicationControllerValueTreeNode).Entity);
            }
            else if ((treeNodeToMove is CommunicationConnectorValueTreeNode) && (connectorsNode.Nodes.IndexOf(treeNodeToMove) > 0))
            {
                connectors.MoveUpEntity((treeNodeToMove as CommunicationConnectorValueTreeNode).Entity);
            }
            else if ((treeNodeToMove is EcuConfigurations.EcuConfigurationTreeNode) && (ecuConfigNode.Nodes.IndexOf(treeNodeToMove) > 0))
            {
                ecuConfigurations.MoveUpEntity((treeNodeToMove as EcuConfigurations.EcuConfigurationTreeNode).Entity);
            }
        }

        /// <summary>
        /// The only condition is that the node is found in its folder (index above -1); the
        /// bottom-row case is left to MoveDownEntity. The entity, not the tree node, is handed
        /// over, so the collection reorders the source list and the tree follows from that.
        /// </summary>
        public override void MoveDown(EntityTreeNodeBase treeNodeToMove)
        {
            if (treeNodeToMove == null)
            {
                return;
            }
            if ((treeNodeToMove is CommunicationControllerValueTreeNode) && (controllersNode.Nodes.IndexOf(treeNodeToMove) > -1))
            {
                controllers.MoveDownEntity((treeNodeToMove as CommunicationControllerValueTreeNode).Entity);
            }
            else if ((treeNodeToMove is CommunicationConnectorValueTreeNode) && (connectorsNode.Nodes.IndexOf(treeNodeToMove) > -1))
            {
                connectors.MoveDownEntity((treeNodeToMove as CommunicationConnectorValueTreeNode).Entity);
            }
            else if ((treeNodeToMove is EcuConfigurations.EcuConfigurationTreeNode) && (ecuConfigNode.Nodes.IndexOf(treeNodeToMove) > -1))
            {
                ecuConfigurations.MoveDownEntity((treeNodeToMove as EcuConfigurations.EcuConfigurationTreeNode).Entity);
            }
        }

        #endregion Move

        public override EcuInstanceValue Entity
        {
            get
            {
                return base.Entity;
            }
            set
            {
                // As in the sibling nodes: the same entity again changes nothing, the collections
                // are unbound from the old entity, and the folders are appended before the
                // collections are bound to them.
                if (base.Entity != value)
                {
                    if (base.Entity != null)
                    {
                        controllers.SourceCollection = null;
                        connectors.SourceCollection = null;
                        mappedSwcsCollection.SourceCollection = null;
                        ecuConfigurations.SourceCollection = null;
                        ipduGroupsCollection.SourceCollection = null;
                        // The old folders go; the new entity gets its own below.
                        Nodes.Clear();
                    }

                    base.Entity = value;
                    // With a null value no folders are appended, so after the clear above the node
                    // has no children.
                    if (value != null)
                    {
                        // Folders appear in the order they are appended: controllers, connectors,
                        // mapped components, configurations, IPDU groups.
                        controllersNode = AppendFolder(Properties.Resources.ControllersFolderName);
                        controllers.CollectionParentTreeNode = controllersNode;
                        controllers.SourceCollection = value.CommunicationControllers;

                        connectorsNode = AppendFolder(Properties.Resources.ConnectorsFolderName);
                        connectors.CollectionParentTreeNode = connectorsNode;
                        connectors.SourceCollection = value.Connectors;

                        mappedSwcs = AppendFolder(Properties.Resources.MappedSoftwareComponentsFolderName);
                        mappedSwcsCollection.CollectionParentTreeNode = mappedSwcs;
                        mappedSwcsCollection.SourceCollection = value.MappedSoftwareComponents;

                        ecuConfigNode = AppendFolder(Properties.Resources.EcuConfigurationsFolderName);
                        ecuConfigurations.CollectionParentTreeNode = ecuConfigNode;
                        ecuConfigurations.SourceCollection = value.EcuConfigurations;

                        ipduGroups = AppendFolder(Properties.Resources.IPduGroupsFolderName);
                        ipduGroupsCollection.CollectionParentTreeNode = ipduGroups;
                        ipduGroupsCollection.SourceCollection = value.IPduGroups;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a child row whose single column value is the folder name. The factory lambda makes
        /// the tree create an IntermediateTreeNode, which is returned so the caller can keep it as
        /// the folder field.
        /// </summary>
        private IntermediateTreeNode AppendFolder(string folderName)
        {
            return TreeList.AppendNode(new object[] { folderName }, this, (id, owner) => new IntermediateTreeNode(id, owner));
        }

        /// <summary>
        /// The base class runs first, then each of the five collections gets the same expanding
        /// flag. They were all created with LazyLoading on, and this call is where they take part
        /// in expansion.
        /// </summary>
        protected override void SynchronizeChildren(bool expanding)
        {
            base.SynchronizeChildren(expanding);
            connectors.Synchronize(expanding);
            controllers.Synchronize(expanding);
            ecuConfigurations.Synchronize(expanding);
            ipduGroupsCollection.Synchronize(expanding);
            mappedSwcsCollection.Synchronize(expanding);
        }

        /// <summary>
        /// contextObject is the right-clicked folder's list, or some other object when the node
        /// itself was clicked. Lists of ObjectReference return at once with no entries, not even
        /// the base ones.
        /// </summary>
        public override void OnModifyContextMenu(object sender, Components.IContextMenuItems contextMenuItems, object contextObject)
        {
            if (contextObject is EntityList<ObjectReference>)
            {
                return;
            }
            if (contextObject is System.Collections.IList)
            {
                // The "New" drop-down is created for every IList before its element type is
                // checked, so a list matching none of the three branches gets the drop-down
                // without entries from this method.
                contextMenuItems.CreateOrGetContextDropDownMenuItem("AddMenuItem", Properties.Resources.NewMenuItem, 100000);
                if (contextObject is EntityList<CommunicationControllerValue>)
                {
                    contextMenuItems.CreateOrGetStandardMenuItem("AddControllerMenuItem", 101000, addControllerGuiCommand);
                    contextMenuItems.CreateOrGetStandardMenuItem("AddCanControllerMenuItem", 102000, addCanControllerGuiCommand);
                    contextMenuItems.CreateOrGetStandardMenuItem("AddLinMasterControllerMenuItem", 103000, addLinMasterControllerGuiCommand);
                    contextMenuItems.CreateOrGetStandardMenuItem("AddLinSlaveControllerMenuItem", 104000, addLinSlaveControllerGuiCommand);
                    contextMenuItems.CreateOrGetStandardMenuItem("AddFlexRayControllerMenuItem", 105000, addFlexRayControllerGuiCommand);
                    // Enabled is recomputed each time the menu is built, so each item reflects
                    // whether the entity currently accepts a new controller of that exact type.
                    addControllerGuiCommand.Enabled = Entity.CheckAddNewCommunicationController<CommunicationControllerValue>();
                    addCanControllerGuiCommand.Enabled = Entity.CheckAddNewCommunicationController<CanCommunicationControllerValue>();
                    addLinMasterControllerGuiCommand.Enabled = Entity.CheckAddNewCommunicationController<LinMasterValue>();
                    addLinSlaveControllerGuiCommand.Enabled = Entity.CheckAddNewCommunicationController<LinSlaveValue>();
                    addFlexRayControllerGuiCommand.Enabled = Entity.CheckAddNewCommunicationController<FlexrayCommunicationControllerValue>();
                }
                else if (contextObject is EntityList<CommunicationConnectorValue>)
                {
                    contextMenuItems.CreateOrGetStandardMenuItem("AddConnectorMenuItem", 101000, addConnectorGuiCommand);
                    contextMenuItems.CreateOrGetStandardMenuItem("AddCanConnectorMenuItem", 102000, addCanConnectorGuiCommand);
                    contextMenuItems.CreateOrGetStandardMenuItem("AddLinConnectorMenuItem", 103000, addLinConnectorGuiCommand);
                    contextMenuItems.CreateOrGetStandardMenuItem("AddFlexRayConnectorMenuItem", 104000, addFlexRayConnectorGuiCommand);
                    // Connector commands follow the same rule, each asking CheckAddNewConnector
                    // for its own connector type.
                    addConnectorGuiCommand.Enabled = Entity.CheckAddNewConnector<CommunicationConnectorValue>();
                    addCanConnectorGuiCommand.Enabled = Entity.CheckAddNewConnector<CanCommunicationConnectorValue>();
                    addLinConnectorGuiCommand.Enabled = Entity.CheckAddNewConnector<LinCommunicationConnectorValue>();
                    addFlexRayConnectorGuiCommand.Enabled = Entity.CheckAddNewConnector<FlexrayCommunicationConnectorValue>();
                }
                else if (contextObject is EntityList<EcuConfigurations.EcuConfiguration>)
                {
                    contextMenuItems.CreateOrGetStandardMenuItem("AddEcuConfigurationMenuItem", 101000, addEcuConfigurationGuiCommand);
                    // No entity check applies to configurations; this command is enabled every
                    // time the configurations menu is built.
                    addEcuConfigurationGuiCommand.Enabled = true;
                }
            }
            else
            {
                // On the node itself the base entries come first. Then all ten add commands go
                // into one drop-down, with the same enable rules as in the folder branches.
                base.OnModifyContextMenu(sender, contextMenuItems, contextObject);
                contextMenuItems.CreateOrGetContextDropDownMenuItem("AddMenuItem", Properties.Resources.NewMenuItem, 100000);
                contextMenuItems.CreateOrGetStandardMenuItem("AddControllerMenuItem", 101000, addControllerGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem("AddCanControllerMenuItem", 102000, addCanControllerGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem("AddLinMasterControllerMenuItem", 103000, addLinMasterControllerGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem("AddLinSlaveControllerMenuItem", 104000, addLinSlaveControllerGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem("AddFlexRayControllerMenuItem", 105000, addFlexRayControllerGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem("AddConnectorMenuItem", 106000, addConnectorGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem("AddCanConnectorMenuItem", 107000, addCanConnectorGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem("AddLinConnectorMenuItem", 108000, addLinConnectorGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem("AddFlexRayConnectorMenuItem", 109000, addFlexRayConnectorGuiCommand);
                contextMenuItems.CreateOrGetStandardMenuItem("AddEcuConfigurationMenuItem", 109100, addEcuConfigurationGuiCommand);
                addControllerGuiCommand.Enabled = Entity.CheckAddNewCommunicationController<CommunicationControllerValue>();
                addCanControllerGuiCommand.Enabled = Entity.CheckAddNewCommunicationController<CanCommunicationControllerValue>();
                addLinMasterControllerGuiCommand.Enabled = Entity.CheckAddNewCommunicationController<LinMasterValue>();
                addLinSlaveControllerGuiCommand.Enabled = Entity.CheckAddNewCommunicationController<LinSlaveValue>();
                addFlexRayControllerGuiCommand.Enabled = Entity.CheckAddNewCommunicationController<FlexrayCommunicationControllerValue>();
                addConnectorGuiCommand.Enabled = Entity.CheckAddNewConnector<CommunicationConnectorValue>();
                addCanConnectorGuiCommand.Enabled = Entity.CheckAddNewConnector<CanCommunicationConnectorValue>();
                addLinConnectorGuiCommand.Enabled = Entity.CheckAddNewConnector<LinCommunicationConnectorValue>();
                addFlexRayConnectorGuiCommand.Enabled = Entity.CheckAddNewConnector<FlexrayCommunicationConnectorValue>();
                addEcuConfigurationGuiCommand.Enabled = true;
            }
        }

        /// <summary>
        /// Any sender other than one of the five folders, such as a child row or the node itself,
        /// is treated as this node. Each accepted case sets an effect and returns; every other path
        /// falls through to None at the end.
        /// </summary>
        public override void DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if ((sender != mappedSwcs) && (sender != ipduGroups) &&
                (sender != controllersNode) && (sender != connectorsNode) &&
                (sender != ecuConfigNode))
            {
                sender = this;
            }

            // Nothing is accepted on a read-only entity or when the drag carries no "CF_Entity"
            // data.
            if (Entity.IsWriteable && e.Data.GetDataPresent("CF_Entity"))
            {
                object data = e.Data.GetData("CF_Entity");
                // Channels are accepted only on the node itself, not on any folder.
                if (data is PhysicalChannelValue && (sender == this))
                {
                    PhysicalChannelValue physicalChannel = (PhysicalChannelValue)data;
                    TopologyValue dragDropTopology = BaseElement.GetFirstOwnerOfType<TopologyValue>(physicalChannel);
                    // Channel and ECU must have the same nearest TopologyValue owner. If neither
                    // has one, both sides are null and the comparison still succeeds.
                    if (BaseElement.GetFirstOwnerOfType<TopologyValue>(Entity) == dragDropTopology)
                    {
                        // The subclass tests come first, and the last branch matches only the
                        // exact base type. Example: a CAN channel whose CAN connector check fails
                        // matches none of the later branches and ends with None.
                        if ((physicalChannel is CanPhysicalChannelValue) && Entity.CheckAddNewConnector<CanCommunicationConnectorValue>())
                        {
                            e.Effect = System.Windows.Forms.DragDropEffects.Link;
                            return;
                        }
                        else if ((physicalChannel is LinPhysicalChannelValue) && Entity.CheckAddNewConnector<LinCommunicationConnectorValue>())
                        {
                            e.Effect = System.Windows.Forms.DragDropEffects.Link;
                            return;
                        }
                        else if ((physicalChannel is FlexrayPhysicalChannelValue) && Entity.CheckAddNewConnector<FlexrayCommunicationConnectorValue>())
                        {
                            e.Effect = System.Windows.Forms.DragDropEffects.Link;
                            return;
                        }
                        else if ((physicalChannel.GetType() == typeof(PhysicalChannelValue)) && Entity.CheckAddNewConnector<CommunicationConnectorValue>())
                        {
                            e.Effect = System.Windows.Forms.DragDropEffects.Link;
                            return;
                        }
                    }
                }
                else if (data is SoftwareComponentValue)
                {
                    if ((sender == this) || (sender == mappedSwcs))
                    {
                        SoftwareComponentValue swc = (SoftwareComponentValue)data;
                        // A component can be dropped on the node or on the mapped folder, but only
                        // when it belongs to the same nearest SystemValue as this ECU and the
                        // entity allows mapping it.
                        if ((BaseElement.GetFirstOwnerOfType<Systems.SystemValue>(Entity) == BaseElement.GetFirstOwnerOfType<Systems.SystemValue>(swc)) && Entity.CheckMapSoftwareComponentValue(swc))
                        {
                            e.Effect = System.Windows.Forms.DragDropEffects.Link;
                            return;
                        }
                    }
                }
                else if (data is CommunicationConnectorValue)
                {
                    if ((sender == this) || (sender == connectorsNode))
                    {
                        CommunicationConnectorValue connector = (CommunicationConnectorValue)data;
                        // The connector must come from the same system but from another owner.
                        // Dropping it back on the ECU that already holds it is refused.
                        if ((BaseElement.GetFirstOwnerOfType<Systems.SystemValue>(Entity) == BaseElement.GetFirstOwnerOfType<Systems.SystemValue>(connector)) &&
                            (Entity != connector.Owner) && Entity.CheckAddConnector(connector))
                        {
                            // DetermineDragDropEffect chooses the effect here. DragDrop later acts
                            // on connectors and controllers only when that effect is Move or Copy.
                            e.Effect = DetermineDragDropEffect(e, true);
                            return;
                        }
                    }
                }
                else if (data is CommunicationControllerValue)
                {
                    if ((sender == this) || (sender == controllersNode))
                    {
                        CommunicationControllerValue controller = (CommunicationControllerValue)data;
                        if ((BaseElement.GetFirstOwnerOfType<Systems.SystemValue>(Entity) == BaseElement.GetFirstOwnerOfType<Systems.SystemValue>(controller)) &&
                            (Entity != controller.Owner) && Entity.CheckAddCommunicationController(controller))
                        {
                            e.Effect = DetermineDragDropEffect(e, true);
                            return;
                        }
                    }
                }
                else if (data is Communication.IPduGroupValue)
                {
                    // IPDU groups need only the right target; no ownership or entity check is made
                    // here, and the Link effect is what DragDrop looks for.
                    if ((sender == this) || (sender == ipduGroups))
                    {
                        e.Effect = System.Windows.Forms.DragDropEffects.Link;
                        return;
                    }
                }
            }

            e.Effect = System.Windows.Forms.DragDropEffects.None;
        }

        /// <summary>
        /// DragDrop repeats the writeable and format checks but not the sender or owner tests from
        /// DragOver. For connectors, controllers and IPDU groups it relies on the effect set there.
        /// </summary>
        public override void DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (Entity.IsWriteable && e.Data.GetDataPresent("CF_Entity"))
            {
                object data = e.Data.GetData("CF_Entity");
                if (data is PhysicalChannelValue)
                {
                    PhysicalChannelValue physicalChannel = (PhysicalChannelValue)data;
                    CommunicationConnectorValue ecuConnector;
                    // The branches pick the connector type from the channel's type. Example: a LIN
                    // channel whose LIN check fails reaches the else and gets a plain
                    // CommunicationConnectorValue bound to it.
                    if (physicalChannel is CanPhysicalChannelValue)
                    {
                        ecuConnector = Entity.AddNewConnector<CanCommunicationConnectorValue>();
                    }
                    else if ((physicalChannel is LinPhysicalChannelValue) && Entity.CheckAddNewConnector<LinCommunicationConnectorValue>())
                    {
                        ecuConnector = Entity.AddNewConnector<LinCommunicationConnectorValue>();
                    }
                    else if ((physicalChannel is FlexrayPhysicalChannelValue) && Entity.CheckAddNewConnector<FlexrayCommunicationConnectorValue>())
                    {
                        ecuConnector = Entity.AddNewConnector<FlexrayCommunicationConnectorValue>();
                    }
                    else
                    {
                        ecuConnector = Entity.AddNewConnector<CommunicationConnectorValue>();
                    }
                    // Binds the newly created connector to the dropped channel.
                    ecuConnector.Channel = physicalChannel;
                }
                else if (data is SoftwareComponentValue)
                {
                    SoftwareComponentValue swc = (SoftwareComponentValue)data;
                    // A component already mapped explicitly to another ECU is offered for
                    // remapping. The dialog defaults to No, and any answer but Yes leaves the
                    // mapping unchanged.
                    if (swc.IsMappedExplicit())
                    {
                        var msg = new Entities.Topology.TreeNodes.Messages.SoftwareComponentAlreadyMappedExplicitMessage(swc.Name, swc.Ecu.Name, Entity.Name);
                        var msgResult = Core.MessageForwarder.SubmitAndReturnMessage(msg);
                        msgResult.DefaultButton = Common.MessageHandler.DialogResultCode.No;

                        if (Core.MessageForwarder.DisplayMessage(msgResult) == Core.DialogResultCode.Yes)
                        {
                            // The add is attempted only once the old unit allowed the removal,
                            // so the component is never mapped to both units.
                            if (swc.Ecu.CheckRemoveMappedSoftwareComponentValue(swc))
                            {
                                swc.Ecu.RemoveMappedSoftwareComponentValue(swc);
                                if (Entity.CheckAddMappedSoftwareComponentValue(swc))
                                {
                                    Entity.AddMappedSoftwareComponentValue(swc);
                                }
                            }
                        }

                        // Each branch that submits a message calls RemoveContext after displaying
                        // it, pairing with SubmitAndReturnMessage.
                        Core.MessageForwarder.RemoveContext();

                        return;
                    }
                    else if (swc.IsMappedImplicit())
                    {
                        var msg = new Entities.Topology.TreeNodes.Messages.SoftwareComponentAlreadyMappedImplicitMessage(swc.Name);
                        var msgResult = Core.MessageForwarder.SubmitAndReturnMessage(msg);
                        Core.MessageForwarder.DisplayMessage(msgResult);

                        Core.MessageForwarder.RemoveContext();

                        return;
                    }
                    else if (!IsExplicitlyMappedSwcContained(swc as CompositionValue))
                    {
                        if (Entity.CheckAddMappedSoftwareComponentValue(swc))
                        {
                            Entity.AddMappedSoftwareComponentValue(swc);
                        }
                    }
                    else
                    {
                        var msg = new Entities.Topology.TreeNodes.Messages.ExplicitInnerMappingExistsMessage();
                        var msgResult = Core.MessageForwarder.SubmitAndReturnMessage(msg);
                        Core.MessageForwarder.DisplayMessage(msgResult);

                        Core.MessageForwarder.RemoveContext();

                        return;
                    }
                }
                else if (data is CommunicationConnectorValue)
                {
                    // Only Move and Copy lead to an action; any other effect drops the connector
                    // without changes.
                    if (e.Effect == System.Windows.Forms.DragDropEffects.Move)
                    {
                        MoveCommunicationConnectorValue((CommunicationConnectorValue)data);
                    }
                    else if (e.Effect == System.Windows.Forms.DragDropEffects.Copy)
                    {
                        CopyCommunicationConnectorValue((CommunicationConnectorValue)data);
                    }
                }
                else if (data is CommunicationControllerValue)
                {
                    if (e.Effect == System.Windows.Forms.DragDropEffects.Move)
                    {
                        MoveCommunicationControllerValue((CommunicationControllerValue)data);
                    }
                    else if (e.Effect == System.Windows.Forms.DragDropEffects.Copy)
                    {
                        CopyCommunicationControllerValue((CommunicationControllerValue)data);
                    }
                }
                else if ((data is Communication.IPduGroupValue) && (e.Effect == System.Windows.Forms.DragDropEffects.Link))
                {
                    // The group is added through the entity with no check call in this method.
                    Entity.AddIPduGroup((Communication.IPduGroupValue)data);
                }
            }
        }

        /// <summary>
        /// Searches a composition's inner components for explicit mappings: first atomic, then
        /// adapter, then calibration components, then nested compositions. A nested composition
        /// counts if it is mapped itself or contains such a component. Example: composition A holds
        /// composition B, which holds one explicitly mapped atomic component; A's flat lists give
        /// false, then B's recursion finds the atomic one, so the result is true. The outer
        /// composition's own flag is not checked here; DragDrop tests it earlier.
        /// </summary>
        bool IsExplicitlyMappedSwcContained(CompositionValue composition)
        {
            if (composition == null)
            {
                return false;
            }

            bool isExplicitSwcContained = false;

            foreach (AtomicSoftwareComponentValue swcValue in composition.AtomicSoftwareComponentValues)
            {
                // The || short-circuits, so after the first hit IsMappedExplicit is not called
                // again, although the loop still visits the remaining items.
                isExplicitSwcContained = isExplicitSwcContained || swcValue.IsMappedExplicit();
            }

            // Returning after each kind skips the later lists, and the recursion below, once a hit
            // is found.
            if (isExplicitSwcContained)
            {
                return isExplicitSwcContained;
            }

            foreach (AdapterSoftwareComponentValue swcValue in composition.AdapterSoftwareComponentValues)
            {
                isExplicitSwcContained = isExplicitSwcContained || swcValue.IsMappedExplicit();
            }

            if (isExplicitSwcContained)
            {
                return isExplicitSwcContained;
            }

            foreach (CalibrationComponentValue swcValue in composition.CalibrationComponentValues)
            {
                isExplicitSwcContained = isExplicitSwcContained || swcValue.IsMappedExplicit();
            }

            if (isExplicitSwcContained)
            {
                return isExplicitSwcContained;
            }

            foreach (CompositionValue swcValue in composition.CompositionValues)
            {
                // Short-circuiting here also stops further recursion into sibling compositions
                // after a hit.
                isExplicitSwcContained = isExplicitSwcContained || swcValue.IsMappedExplicit() || IsExplicitlyMappedSwcContained(swcValue);
            }

            return isExplicitSwcContained;
        }

        /// <summary>
        /// The typed controller handlers skip the CreateEntity delegate. They create the exact
        /// subclass through the entity and select the new child for editing in the controllers
        /// folder.
        /// </summary>
        void addCanControllerGuiCommand_PrimaryEventHandler(object sender, EventArgs e)
        {
            var controller = Entity.AddNewCommunicationController<CanCommunicationControllerValue>();
            controllers.SelectAndEditChild(controller);
        }

        void addLinMasterControllerGuiCommand_PrimaryEventHandler(object sender, EventArgs e)
        {
            var controller = Entity.AddNewCommunicationController<LinMasterValue>();
            controllers.SelectAndEditChild(controller);
        }

        void addLinSlaveControllerGuiCommand_PrimaryEventHandler(object sender, EventArgs e)
        {
            var controller = Entity.AddNewCommunicationController<LinSlaveValue>();
            controllers.SelectAndEditChild(controller);
        }

        void addFlexRayControllerGuiCommand_PrimaryEventHandler(object sender, EventArgs e)
        {
            var controller = Entity.AddNewCommunicationController<FlexrayCommunicationControllerValue>();
            controllers.SelectAndEditChild(controller);
        }

        /// <summary>
        /// The typed connector handlers follow the same pattern, using AddNewConnector with their
        /// own type and selecting the result in the connectors folder.
        /// </summary>
        void addCanConnectorGuiCommand_PrimaryEventHandler(object sender, EventArgs e)
        {
            var connector = Entity.AddNewConnector<CanCommunicationConnectorValue>();
            connectors.SelectAndEditChild(connector);
        }

        void addLinConnectorGuiCommand_PrimaryEventHandler(object sender, EventArgs e)
        {
            var connector = Entity.AddNewConnector<LinCommunicationConnectorValue>();
            connectors.SelectAndEditChild(connector);
        }

        void addFlexRayConnectorGuiCommand_PrimaryEventHandler(object sender, EventArgs e)
        {
            var connector = Entity.AddNewConnector<FlexrayCommunicationConnectorValue>();
            connectors.SelectAndEditChild(connector);
        }

        /// <summary>
        /// If the plugin manager offers default configurations, the user picks one in a dialog.
        /// Cancelling leaves ecuConfig null, so nothing is added and the IDE step below is skipped.
        /// With no defaults on offer, a configuration is added at once.
        /// </summary>
        void addEcuConfigurationGuiCommand_PrimaryEventHandler(object sender, EventArgs e)
        {
            // The call on the next line needs this service to be registered; "as" yields null if
            // it is not.
            Components.IBswPluginManager bswManager = GetComponentService(typeof(Components.IBswPluginManager)) as Components.IBswPluginManager;
            Components.IEcuDefaultConfiguration[] configurations = bswManager.GetEcuDefaultPreferenceConfigurations();
            EcuConfigurations.EcuConfiguration ecuConfig = null;

            if ((configurations != null) && (configurations.Length > 0))
            {
                using (var dlg = new EcuConfigurations.NewEcuConfigurationDialog(configurations))
                {
                    System.Windows.Forms.DialogResult result = dlg.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        ecuConfig = Entity.AddNewEcuConfiguration();
                        // Defaults are generated only when the dialog returned a selection; OK
                        // without one gives a configuration with no defaults applied.
                        if (ecuConfig != null && dlg.SelectedConfiguration != null)
                        {
                            bswManager.CreateDefaultConfigurations(ecuConfig, dlg.SelectedConfiguration);
                        }
                        ecuConfigurations.SelectAndEditChild(ecuConfig);
                    }
                }
            }
            else
            {
                ecuConfig = Entity.AddNewEcuConfiguration();
                ecuConfigurations.SelectAndEditChild(ecuConfig);
            }

            // After any successful add, the configuration's IDE project settings are created if
            // missing, and their working directory is set to the IDE adapter's default for this
            // configuration. This replaces any existing value.
            if (ecuConfig != null)
            {
                Components.IIdeAdapter ideAdapter = (Components.IIdeAdapter)GetComponentService(typeof(Components.IIdeAdapter));
                String defaultIdeWorkingDir = ideAdapter.GetDefaultWorkingDirectory(ecuConfig);
                SoftwareSystems.IdeConfiguration.IdeProjectConfig idePrjCfg = ecuConfig.IdeProjectConfigData;
                if (idePrjCfg == null)
                {
                    idePrjCfg = new SoftwareSystems.IdeConfiguration.IdeProjectConfig(ecuConfig);
                    ecuConfig.IdeProjectConfigData = idePrjCfg; 
                }
                idePrjCfg.WorkingDirectory = defaultIdeWorkingDir;

            }
        }

        /// <summary>
        /// The three CreateEntity delegates create the plain base types; the typed subclasses come
        /// only from the menu handlers.
        /// </summary>
        private CommunicationControllerValue AddController()
        {
            return Entity.AddNewCommunicationController<CommunicationControllerValue>();
        }

        private CommunicationConnectorValue AddConnector()
        {
            return Entity.AddNewConnector<CommunicationConnectorValue>();
        }

        private EcuConfigurations.EcuConfiguration AddEcuConfiguration()
        {
            return Entity.AddNewEcuConfiguration();

        }

        /// <summary>
        /// Clipboard format ids, one per element type, are created once when the class is
        /// initialised and shared by every node of this class.
        /// </summary>
        static string controllerCF = CreateClipboardId<CommunicationControllerValue>();
        static string connectorCF = CreateClipboardId<CommunicationConnectorValue>();

        /// <summary>
        /// Paste of a controller needs a writeable entity and clipboard data in the controller
        /// format; the entity's add checks are not consulted here.
        /// </summary>
        private bool CanPasteController()
        {
            return Entity.IsWriteable && System.Windows.Forms.Clipboard.ContainsData(controllerCF);
        }

        private bool CanPasteConnector()
        {
            return Entity.IsWriteable && System.Windows.Forms.Clipboard.ContainsData(connectorCF);
        }

        /// <summary>
        /// These drag helpers return false for null and otherwise hand back the result of the
        /// matching copy or move helper.
        /// </summary>
        private bool AddDraggedController(CommunicationControllerValue controller)
        {
            if (controller == null)
            {
                return false;
            }
            return CopyCommunicationControllerValueInternal(controller);
        }

        private bool AddDraggedConnector(CommunicationConnectorValue connector)
        {
            if (connector == null)
            {
                return false;
            }
            return CopyCommunicationConnectorValueInternal(connector);
        }

        private bool MoveDraggedController(CommunicationControllerValue controller)
        {
            if (controller == null)
            {
                return false;
            }
            return MoveCommunicationControllerValueInternal(controller);
        }

        private bool MoveDraggedConnector(CommunicationConnectorValue connector)
        {
            if (connector == null)
            {
                return false;
            }
            return MoveCommunicationConnectorValueInternal(connector);
        }

        /// <summary>
        /// For a writeable entity, a multi-selection of connectors and controllers, or a single
        /// connector or controller, enables paste. Anything else, including every read-only case,
        /// is left to the base class.
        /// </summary>
        protected override bool CanPasteInternal
        {
            get
            {
                if (Entity.IsWriteable)
                {
                    if (ClipboardContainsMultiSelectionOf(typeof(CommunicationConnectorValue), typeof(CommunicationControllerValue)))
                    {
                        return true;
                    }

                    if (IsTypeInClipboard<CommunicationConnectorValue>())
                    {
                        return true;
                    }

                    if (IsTypeInClipboard<CommunicationControllerValue>())
                    {
                        return true;
                    }
                }

                return base.CanPasteInternal;
            }
        }

        /// <summary>
        /// A multi-selection is handled first. The callback copies each connector or controller and
        /// reports true even when a copy fails, since failures show their own message. If that path
        /// does not apply, a single connector is tried before a single controller. Both paths use
        /// the copy helpers.
        /// </summary>
        private void CutCopyPaste(object sender, System.EventArgs e)
        {
            if (PasteMultiSelection((entity) =>
                {
                    if (entity is CommunicationConnectorValue)
                        CopyCommunicationConnectorValue(entity as CommunicationConnectorValue);
                    else if (entity is CommunicationControllerValue)
                        CopyCommunicationControllerValue(entity as CommunicationControllerValue);

                    return true;
                }))
            {
                return;
            }

            if (IsTypeInClipboard<CommunicationConnectorValue>())
            {
                CopyCommunicationConnectorValue(GetDataFromClipboard<CommunicationConnectorValue>());
            }
            else if (IsTypeInClipboard<CommunicationControllerValue>())
            {
                CopyCommunicationControllerValue(GetDataFromClipboard<CommunicationControllerValue>());
            }
        }

        #region Drag Drop and Cut Copy Paste of controller and connector

        /// <summary>
        /// The helper is given the element, the target entity and a callback that adds each
        /// prepared item through TryAddConnector, so the entity's own rules decide the result.
        /// </summary>
        ElementCheckResult CopyCommunicationConnectorValueInternal(CommunicationConnectorValue element)
        {
            return CutCopyPasteHelper.CopyAndPaste(element, Entity, (item) =>
            {
                return Entity.TryAddConnector(item as CommunicationConnectorValue);
            }
            );
        }

        /// <summary>
        /// Failures are reported to the user from the result message; on success nothing is shown.
        /// </summary>
        void CopyCommunicationConnectorValue(CommunicationConnectorValue element)
        {
            ElementCheckResult result = CopyCommunicationConnectorValueInternal(element);
            if (!result.IsSuccessful)
            {
                SubmitDisplayAddErrorMessage(result.Message);
            }
        }

        /// <summary>
        /// The callback asks the current owning ECU whether the connector may move to this entity's
        /// Connectors at index Count, that is after the last entry, and moves it only if allowed.
        /// Example: with three connectors here, index 3 places it fourth. If the item is not a
        /// connector or its owner is not an ECU, Empty is returned and nothing moves.
        /// </summary>
        ElementCheckResult MoveCommunicationConnectorValueInternal(CommunicationConnectorValue element)
        {
            return CutCopyPasteHelper.CutAndPaste(element, Entity, (item) =>
            {
                ElementCheckResult checkResult = ElementCheckResult.Empty;
                CommunicationConnectorValue connector = item as CommunicationConnectorValue;
                EcuInstanceValue oldOwner = item.Owner as EcuInstanceValue;
                if ((connector != null) && (oldOwner != null))
                {
                    checkResult = oldOwner.CheckMoveConnectorTo(connector, Entity.Connectors, Entity.Connectors.Count);
                    if (checkResult.IsSuccessful)
                    {
                        oldOwner.MoveConnectorTo(connector, Entity.Connectors, Entity.Connectors.Count);
                    }
                }
                return checkResult;
            }
            );
        }

        void MoveCommunicationConnectorValue(CommunicationConnectorValue element)
        {
            ElementCheckResult result = MoveCommunicationConnectorValueInternal(element);
            if (!result.IsSuccessful)
            {
                SubmitDisplayAddErrorMessage(result.Message);
            }
        }

        /// <summary>
        /// Controller copy mirrors connector copy, using TryAddCommunicationController for each
        /// prepared item.
        /// </summary>
        ElementCheckResult CopyCommunicationControllerValueInternal(CommunicationControllerValue element)
        {
            return CutCopyPasteHelper.CopyAndPaste(element, Entity, (item) =>
            {
                return Entity.TryAddCommunicationController(item as CommunicationControllerValue);
            }
            );
        }

        void CopyCommunicationControllerValue(CommunicationControllerValue element)
        {
            ElementCheckResult result = CopyCommunicationControllerValueInternal(element);
            if (!result.IsSuccessful)
            {
                SubmitDisplayAddErrorMessage(result.Message);
            }
        }

        /// <summary>
        /// Controller move mirrors connector move: the old owning ECU checks, then moves the
        /// controller to the end of this entity's CommunicationControllers.
        /// </summary>
        ElementCheckResult MoveCommunicationControllerValueInternal(CommunicationControllerValue element)
        {
            return CutCopyPasteHelper.CutAndPaste(element, Entity, (item) =>
            {
                ElementCheckResult checkResult = ElementCheckResult.Empty;
                CommunicationControllerValue controller = item as CommunicationControllerValue;
                EcuInstanceValue oldOwner = item.Owner as EcuInstanceValue;
                if ((controller != null) && (oldOwner != null))
                {
                    checkResult = oldOwner.CheckMoveCommunicationControllerTo(controller, Entity.CommunicationControllers, Entity.CommunicationControllers.Count);
                    if (checkResult.IsSuccessful)
                    {
                        oldOwner.MoveCommunicationControllerTo(controller, Entity.CommunicationControllers, Entity.CommunicationControllers.Count);
                    }
                }
                return checkResult;
            }
            );
        }

        void MoveCommunicationControllerValue(CommunicationControllerValue element)
        {
            ElementCheckResult result = MoveCommunicationControllerValueInternal(element);
            if (!result.IsSuccessful)
            {
                SubmitDisplayAddErrorMessage(result.Message);
            }
        }

        /// <summary>
        /// Returning true lets the base class offer the locate-in-package-manager item for this
        /// node.
        /// </summary>
        protected override bool ShowLocateInPackageManagerContextMenuItem
        {
            get
            {
                return true;
            }
        }

        #endregion
    }
}
