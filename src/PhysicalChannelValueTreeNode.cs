/*
 * Presents a physical channel in the project tree, with child folders for its frame, IPdu and
 * ISignal triggerings and, on LIN channels, its schedule tables. The constructor builds one lazily
 * loading entity collection and one add command per folder. Folders only appear when the Entity
 * setter assigns a channel, which appends folder nodes and binds each collection to the channel's
 * source list. Context-menu commands, drag and drop and clipboard paste all end in calls on the
 * channel entity, such as AddNew..., TryAdd... or Move...To, and SynchronizeChildren keeps the
 * folder contents in step. Frame triggerings are offered only when the channel's runtime type is a
 * subclass rather than PhysicalChannelValue itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using torneTec.SystemDesk;
using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Entities;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
using torneTec.SystemDesk.Entities.Projects.Clipboard;

using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.Communication.Presentation;
using torneTec.SystemDesk.Entities.Systems;

using torneTec.SystemDesk.Entities.Topology.Properties;

namespace torneTec.SystemDesk.Entities.Topology
{
  /// <summary>
  /// A tree node for physical channels.
  /// </summary>
  public class PhysicalChannelValueTreeNode : NamedEntityTreeNode<PhysicalChannelValue>
  {
    /// <summary>
    /// Add commands shared by the folder menus and the channel node menu; each command's action
    /// calls AddNewEntity on the matching collection, which leads to the CreateEntity delegate set
    /// in the constructor.
    /// </summary>
    private IGuiCommand addFrameTriggeringGuiCommand;
    private IGuiCommand addPduTriggeringGuiCommand;
    private IGuiCommand addSignalTriggeringGuiCommand;
    private IGuiCommand addLinScheduleTableGuiCommand;

    /// <summary>
    /// Folder nodes appended by the Entity setter; frameTriggeringsNode and linScheduleTablesNode
    /// stay null until a channel of a fitting type is assigned, which is why MoveUp and MoveDown
    /// check those two for null.
    /// </summary>
    private IntermediateTreeNode frameTriggeringsNode;
    private IntermediateTreeNode pduTriggeringsNode;
    private IntermediateTreeNode signalTriggeringsNode;
    private IntermediateTreeNode linScheduleTablesNode;

    /// <summary>
    /// Tree-node collections that mirror the channel's lists; each is bound to its folder node and
    /// source list in the Entity setter and refreshed in SynchronizeChildren.
    /// </summary>
    private EntityTreeNodeCollection<FrameTriggeringValueTreeNode, FrameTriggeringValue> frameTriggerings;
    private EntityTreeNodeCollection<IPduTriggeringValueTreeNode, IPduTriggeringValue> pduTriggerings;
    private EntityTreeNodeCollection<ISignalTriggeringValueTreeNode, ISignalTriggeringValue> signalTriggerings;
    private EntityTreeNodeCollection<LinScheduleTableValueTreeNode, LinScheduleTableValue> linScheduleTables;

    /// <summary>
    /// Creates a tree node for physical channels.
    /// </summary>
    /// <param name="id">The tree list node ID.</param>
    /// <param name="owner">The tree list node owner.</param>
    public PhysicalChannelValueTreeNode(int id, DevExpress.XtraTreeList.Nodes.TreeListNodes owner)
      : base(id, owner)
    {
      // Each collection loads its children lazily and creates new entities through the private
      // Add... method below, so one add runs as a chain: command, AddNewEntity, delegate,
      // selection dialog, entity method.
      frameTriggerings = new EntityTreeNodeCollection<FrameTriggeringValueTreeNode, FrameTriggeringValue>(Resources.FrameTriggeringsFolderName);
      frameTriggerings.LazyLoading = true;
      frameTriggerings.CreateEntity = new EntityTreeNodeCollection<FrameTriggeringValueTreeNode, FrameTriggeringValue>.CreateEntityDelegate(AddFrameTriggering);
      addFrameTriggeringGuiCommand = new GuiCommand(Resources.AddFrameTriggeringMenuItem, Resources.AddFrameTriggeringMenuDescription, Resources.AddFrameTriggeringMenuToolTip, (sender, e) => frameTriggerings.AddNewEntity());
      pduTriggerings = new EntityTreeNodeCollection<IPduTriggeringValueTreeNode, IPduTriggeringValue>(Resources.IPduTriggeringsFolderName);
      pduTriggerings.LazyLoading = true;
      pduTriggerings.CreateEntity = new EntityTreeNodeCollection<IPduTriggeringValueTreeNode, IPduTriggeringValue>.CreateEntityDelegate(AddPduTriggering);
      addPduTriggeringGuiCommand = new GuiCommand(Resources.AddPduTriggeringMenuItem, Resources.AddPduTriggeringMenuDescription, Resources.AddPduTriggeringMenuToolTip, (sender, e) => pduTriggerings.AddNewEntity());
      signalTriggerings = new EntityTreeNodeCollection<ISignalTriggeringValueTreeNode, ISignalTriggeringValue>(Resources.ISignalTriggeringsFolderName);
      signalTriggerings.LazyLoading = true;
      signalTriggerings.CreateEntity = new EntityTreeNodeCollection<ISignalTriggeringValueTreeNode, ISignalTriggeringValue>.CreateEntityDelegate(AddSignalTriggering);
      addSignalTriggeringGuiCommand = new GuiCommand(Resources.AddSignalTriggeringMenuItem, Resources.AddSignalTriggeringMenuDescription, Resources.AddSignalTriggeringMenuToolTip, (sender, e) => signalTriggerings.AddNewEntity());
      linScheduleTables = new EntityTreeNodeCollection<LinScheduleTableValueTreeNode, LinScheduleTableValue>(Resources.ScheduleTablesFolderName);
      linScheduleTables.LazyLoading = true;
      linScheduleTables.CreateEntity = new EntityTreeNodeCollection<LinScheduleTableValueTreeNode, LinScheduleTableValue>.CreateEntityDelegate(AddLinScheduleTable);
      addLinScheduleTableGuiCommand = new GuiCommand(Resources.AddLinScheduleTableMenuItem, Resources.AddLinScheduleTableMenuDescription, Resources.AddLinScheduleTableMenuToolTip, (sender, e) => linScheduleTables.AddNewEntity());

      // Paste on this node is routed to CutCopyPaste, which handles triggering values; the
      // collections get no owner, folder or source here, only in the Entity setter.
      AttachToPasteEventHandler(new EventHandler(CutCopyPaste));
    }

    /// <summary>
    /// Moves the given tree node one level up.
    /// </summary>
    /// <param name="treeNodeToMove">The tree node to move.</param>
    public override void MoveUp(EntityTreeNodeBase treeNodeToMove)
    {
      // A null node is ignored.
      if (treeNodeToMove == null)
      {
        return;
      }

      // Each branch needs the node to sit in its own folder at an index above 0, since the first
      // child cannot go further up; for example a frame triggering at index 2 is passed on, one at
      // index 0 is not. The entity collection does the move, and the tree follows through
      // synchronization.
      if (treeNodeToMove is FrameTriggeringValueTreeNode && frameTriggeringsNode != null && frameTriggeringsNode.Nodes.IndexOf(treeNodeToMove) > 0)
      {
        frameTriggerings.MoveUpEntity(((FrameTriggeringValueTreeNode)treeNodeToMove).Entity);
      }
      else if (treeNodeToMove is IPduTriggeringValueTreeNode && pduTriggeringsNode.Nodes.IndexOf(treeNodeToMove) > 0)
      {
        pduTriggerings.MoveUpEntity(((IPduTriggeringValueTreeNode)treeNodeToMove).Entity);
      }
      else if (treeNodeToMove is ISignalTriggeringValueTreeNode && signalTriggeringsNode.Nodes.IndexOf(treeNodeToMove) > 0)
      {
        signalTriggerings.MoveUpEntity(((ISignalTriggeringValueTreeNode)treeNodeToMove).Entity);
      }
      else if (treeNodeToMove is LinScheduleTableValueTreeNode && linScheduleTablesNode != null && linScheduleTablesNode.Nodes.IndexOf(treeNodeToMove) > 0)
      {
        linScheduleTables.MoveUpEntity(((LinScheduleTableValueTreeNode)treeNodeToMove).Entity);
      }
    }

    /// <summary>
    /// Moves the given tree node one level down.
    /// </summary>
    /// <param name="treeNodeToMove">The tree node to move.</param>
    public override void MoveDown(EntityTreeNodeBase treeNodeToMove)
    {
      if (treeNodeToMove == null)
      {
        return;
      }

      // Here any index found in the folder, 0 or more, lets the move through, so a node at index 0
      // of a three-node folder is handed to MoveDownEntity; -1 means the node is not in that
      // folder and nothing happens.
      if (treeNodeToMove is FrameTriggeringValueTreeNode && frameTriggeringsNode != null && frameTriggeringsNode.Nodes.IndexOf(treeNodeToMove) > -1)
      {
        frameTriggerings.MoveDownEntity(((FrameTriggeringValueTreeNode)treeNodeToMove).Entity);
      }
      else if (treeNodeToMove is IPduTriggeringValueTreeNode && pduTriggeringsNode.Nodes.IndexOf(treeNodeToMove) > -1)
      {
        pduTriggerings.MoveDownEntity(((IPduTriggeringValueTreeNode)treeNodeToMove).Entity);
      }
      else if (treeNodeToMove is ISignalTriggeringValueTreeNode && signalTriggeringsNode.Nodes.IndexOf(treeNodeToMove) > -1)
      {
        signalTriggerings.MoveDownEntity(((ISignalTriggeringValueTreeNode)treeNodeToMove).Entity);
      }
      else if (treeNodeToMove is LinScheduleTableValueTreeNode && linScheduleTablesNode != null && linScheduleTablesNode.Nodes.IndexOf(treeNodeToMove) > -1)
      {
        linScheduleTables.MoveDownEntity(((LinScheduleTableValueTreeNode)treeNodeToMove).Entity);
      }
    }

    /// <summary>
    /// The physical channel value to be represented by this tree node.
    /// </summary>
    public override PhysicalChannelValue Entity
    {
      get
      {
        return base.Entity;
      }
      set
      {
        // Assigning the same channel again does nothing, so the folders are not rebuilt.
        if (Entity != value)
        {
          if (Entity != null)
          {
            // The source collections are detached before the nodes are cleared, so the collections
            // no longer follow the old channel's lists.
            frameTriggerings.SourceCollection = null;
            pduTriggerings.SourceCollection = null;
            signalTriggerings.SourceCollection = null;

            linScheduleTables.SourceCollection = null;
            // The old folders go; the new entity gets its own below.
            Nodes.Clear();
          }

          // The base setter stores the new channel before any folder is built.
          base.Entity = value;

          if (value != null)
          {
            // The frame triggering folder is created only when the runtime type is a subclass; a
            // plain PhysicalChannelValue gets the IPdu and ISignal folders only.
            if (value.GetType() != typeof(PhysicalChannelValue))
            {
              // AppendNode with a factory creates the folder as an IntermediateTreeNode under this
              // node; folder order follows the order of these calls: frames, IPdus, signals,
              // schedule tables.
              frameTriggeringsNode = TreeList.AppendNode(new object[] { Resources.FrameTriggeringsFolderName },
              this, (treelistId, treelistOwner) => new IntermediateTreeNode(treelistId, treelistOwner));
              // Owner and parent folder are set before the source list, so the source is assigned
              // only once the collection knows where it belongs.
              frameTriggerings.Owner = this;
              frameTriggerings.CollectionParentTreeNode = frameTriggeringsNode;
              frameTriggerings.SourceCollection = value.FrameTriggerings;
            }

            pduTriggeringsNode = TreeList.AppendNode(new object[] { Resources.IPduTriggeringsFolderName },
              this, (treelistId, treelistOwner) => new IntermediateTreeNode(treelistId, treelistOwner));
            pduTriggerings.Owner = this;
            pduTriggerings.CollectionParentTreeNode = pduTriggeringsNode;
            pduTriggerings.SourceCollection = value.IPduTriggerings;

            signalTriggeringsNode = TreeList.AppendNode(new object[] { Resources.ISignalTriggeringsFolderName },
              this, (treelistId, treelistOwner) => new IntermediateTreeNode(treelistId, treelistOwner));
            signalTriggerings.Owner = this;
            signalTriggerings.CollectionParentTreeNode = signalTriggeringsNode;
            signalTriggerings.SourceCollection = value.ISignalTriggerings;

            // Schedule tables apply to any LIN channel, subclasses included, because this is an
            // is-test and not an exact type comparison. Setting linScheduleTables.Owner here is
            // what SynchronizeChildren checks later.
            if (value is LinPhysicalChannelValue)
            {
              linScheduleTablesNode = TreeList.AppendNode(new object[] { Resources.ScheduleTablesFolderName },
                this, (treelistId, treelistOwner) => new IntermediateTreeNode(treelistId, treelistOwner));
              linScheduleTables.Owner = this;
              linScheduleTables.CollectionParentTreeNode = linScheduleTablesNode;
              linScheduleTables.SourceCollection = ((LinPhysicalChannelValue)value).ScheduleTables;
            }
          }
        }
      }
    }

    /// <summary>
    /// Synchronizes the children of this tree node.
    /// </summary>
    /// <param name="expanding">Indicates if node expands.</param>
    protected override void SynchronizeChildren(bool expanding)
    {
      // Base children are synchronized first, then each folder's collection with the same
      // expanding flag.
      base.SynchronizeChildren(expanding);

      frameTriggerings.Synchronize(expanding);
      pduTriggerings.Synchronize(expanding);
      signalTriggerings.Synchronize(expanding);

      // Owner is set only by the Entity setter for a LIN channel, so schedule tables are
      // synchronized only after such a channel has been assigned to this node.
      if (linScheduleTables.Owner != null)
      {
        linScheduleTables.Synchronize(expanding);
      }
    }

    /// <summary>
    /// Modifies the context menu.
    /// </summary>
    /// <param name="sender">The sender of the modify context menu event.</param>
    /// <param name="contextMenuItems">The items of the context menu.</param>
    /// <param name="contextObject">The target object for the context menu.</param>
    public override void OnModifyContextMenu(object sender, IContextMenuItems contextMenuItems, object contextObject)
    {
      // A list as context object means a folder node was right-clicked; only the command for that
      // folder's element type is added, under the New drop-down at position 100000.
      if (contextObject is IList)
      {
        contextMenuItems.CreateOrGetContextDropDownMenuItem("AddMenuItem", Resources.NewMenuItem, 100000);

        if (contextObject is IEntityList<FrameTriggeringValue>)
        {
          contextMenuItems.CreateOrGetStandardMenuItem("AddFrameTriggering", 101000, addFrameTriggeringGuiCommand);
          // In the frame folder the command is enabled only on channel subclasses, the same rule
          // that decides whether the folder exists.
          addFrameTriggeringGuiCommand.Enabled = Entity.GetType() != typeof(PhysicalChannelValue);
        }
        else if (contextObject is IEntityList<IPduTriggeringValue>)
        {
          contextMenuItems.CreateOrGetStandardMenuItem("AddPduTriggering", 101000, addPduTriggeringGuiCommand);
          // IPdu and signal folders have no precondition, so their commands are enabled there.
          addPduTriggeringGuiCommand.Enabled = true;
        }
        else if (contextObject is IEntityList<ISignalTriggeringValue>)
        {
          contextMenuItems.CreateOrGetStandardMenuItem("AddSignalTriggering", 101000, addSignalTriggeringGuiCommand);
          addSignalTriggeringGuiCommand.Enabled = true;
        }
        else if (contextObject is IEntityList<LinScheduleTableValue> && Entity is LinPhysicalChannelValue)
        {
          contextMenuItems.CreateOrGetStandardMenuItem("AddLinScheduleTable", 101000, addLinScheduleTableGuiCommand);
          // A schedule table can be added only when the LIN channel's CheckAddNewScheduleTable
          // allows it.
          addLinScheduleTableGuiCommand.Enabled = ((LinPhysicalChannelValue)Entity).CheckAddNewScheduleTable();
        }
      }
      else
      {
        // Right-clicking the channel node itself keeps the base menu and adds each applicable
        // command, ordered 101000 to 104000 under the New drop-down.
        base.OnModifyContextMenu(sender, contextMenuItems, contextObject);

        contextMenuItems.CreateOrGetContextDropDownMenuItem("AddMenuItem", Resources.NewMenuItem, 100000);

        if (Entity.GetType() != typeof(PhysicalChannelValue))
        {
          contextMenuItems.CreateOrGetStandardMenuItem("AddFrameTriggering", 101000, addFrameTriggeringGuiCommand);
          addFrameTriggeringGuiCommand.Enabled = true;
        }

        contextMenuItems.CreateOrGetStandardMenuItem("AddPduTriggering", 102000, addPduTriggeringGuiCommand);
        contextMenuItems.CreateOrGetStandardMenuItem("AddSignalTriggering", 103000, addSignalTriggeringGuiCommand);

        if (Entity is LinPhysicalChannelValue)
        {
          contextMenuItems.CreateOrGetStandardMenuItem("AddLinScheduleTable", 104000, addLinScheduleTableGuiCommand);
          addLinScheduleTableGuiCommand.Enabled = ((LinPhysicalChannelValue)Entity).CheckAddNewScheduleTable();
        }

        // The commands are shared with the folder menus, so their Enabled state is set on each
        // call instead of being left from the previous menu.
        addPduTriggeringGuiCommand.Enabled = true;
        addSignalTriggeringGuiCommand.Enabled = true;
      }
    }

    /// <summary>
    /// Walks up from the channel to its first SystemValue owner and returns that system's network
    /// communication. With no such owner it returns null, and each Add... method then returns null
    /// without showing a dialog.
    /// </summary>
    private CommunicationValue GetNetworkCommunication()
    {
      SystemValue system = BaseElement.GetFirstOwnerOfType<SystemValue>(Entity);

      if (system != null)
      {
        return system.NetworkCommunication;
      }

      return null;
    }

    /// <summary>
    /// CreateEntity delegate for frame triggerings: the user picks a frame from the system's
    /// network communication and a triggering for it is added to the channel. The new triggering is
    /// returned, or null on cancel, on a non-frame selection or when no system is found.
    /// </summary>
    private FrameTriggeringValue AddFrameTriggering()
    {
      CommunicationValue networkCommunication = GetNetworkCommunication();

      if (networkCommunication == null)
      {
        return null;
      }

      // The dialog filters frames by bus kind; Fd is the default, and only a channel whose exact
      // type is LinPhysicalChannelValue switches to Lin.
      FrameValueSelectionDialog.SelectionTypes selectionType = FrameValueSelectionDialog.SelectionTypes.Fd;

      if (Entity != null && Entity.GetType() == typeof(LinPhysicalChannelValue))
      {
        selectionType = FrameValueSelectionDialog.SelectionTypes.Lin;
      }

      // The using block disposes the dialog on every path, including the early return of a new
      // triggering.
      using (FrameValueSelectionDialog dlg = new FrameValueSelectionDialog(networkCommunication, DialogManager, selectionType))
      {
        if (dlg.ShowDialog() == DialogResult.OK && dlg.SelectedObject is FrameValue)
        {
          return Entity.AddNewFrameTriggering((FrameValue)dlg.SelectedObject);
        }
      }

      return null;
    }

    /// <summary>
    /// Same flow as AddFrameTriggering for IPdus, without a type-dependent filter: pick an IPdu,
    /// then create its triggering on the channel.
    /// </summary>
    private IPduTriggeringValue AddPduTriggering()
    {
      CommunicationValue networkCommunication = GetNetworkCommunication();

      if (networkCommunication == null)
      {
        return null;
      }

      using (IPduValueSelectionDialog dlg = new IPduValueSelectionDialog(networkCommunication, DialogManager))
      {
        if (dlg.ShowDialog() == DialogResult.OK && dlg.SelectedObject is IPduValue)
        {
          return Entity.AddNewIPduTriggering((IPduValue)dlg.SelectedObject);
        }
      }

      return null;
    }

    /// <summary>
    /// Same flow for ISignals: the selected signal becomes a new signal triggering on the channel,
    /// and null means nothing was added.
    /// </summary>
    private ISignalTriggeringValue AddSignalTriggering()
    {
      CommunicationValue networkCommunication = GetNetworkCommunication();

      if (networkCommunication == null)
      {
        return null;
      }

      using (ISignalValueSelectionDialog dlg = new ISignalValueSelectionDialog(networkCommunication, DialogManager))
      {
        if (dlg.ShowDialog() == DialogResult.OK && dlg.SelectedObject is ISignalValue)
        {
          return Entity.AddNewISignalTriggering((ISignalValue)dlg.SelectedObject);
        }
      }

      return null;
    }

    /// <summary>
    /// Schedule tables need no selection; the LIN channel creates a new table itself, and any other
    /// channel type yields null.
    /// </summary>
    private LinScheduleTableValue AddLinScheduleTable()
    {
      if (!(Entity is LinPhysicalChannelValue))
      {
        return null;
      }

      return ((LinPhysicalChannelValue)Entity).AddNewScheduleTable();
    }

    /// <summary>
    /// Implements the DragOver event handler that is used during drag & drop operations.
    /// </summary>
    /// <param name="sender">The sender object.</param>
    /// <param name="e">The arguments.</param>
    public override void DragOver(object sender, DragEventArgs e)
    {
      // Only data in the CF_Entity format is considered; anything else ends with
      // DragDropEffects.None at the bottom.
      if (e.Data.GetDataPresent("CF_Entity"))
      {
        object draggedData = e.Data.GetData("CF_Entity");

        if (draggedData is FrameTriggeringValue)
        {
          FrameTriggeringValue frameTriggering = (FrameTriggeringValue)draggedData;

          // differentParents is true only when the triggering is owned by another channel and the
          // helper confirms both share the same first SystemValue owner. DetermineDragDropEffect
          // then picks the effect from the drag state and this flag, and DragDrop acts on Move or
          // Copy only.
          bool differentParents = (frameTriggering.Owner != Entity &&
            ElementCheckResultHelper.AreFirstOwnersOfTypeIdentically<SystemValue>(Entity, frameTriggering));

          e.Effect = EntityTreeNodeBase.DetermineDragDropEffect(e, differentParents);
          return;
        }
        else if (draggedData is IPduTriggeringValue)
        {
          IPduTriggeringValue pduTriggering = (IPduTriggeringValue)draggedData;

          bool differentParents = (pduTriggering.Owner != Entity &&
            ElementCheckResultHelper.AreFirstOwnersOfTypeIdentically<SystemValue>(Entity, pduTriggering));

          e.Effect = EntityTreeNodeBase.DetermineDragDropEffect(e, differentParents);
          return;
        }
        else if (draggedData is ISignalTriggeringValue)
        {
          ISignalTriggeringValue signalTriggering = (ISignalTriggeringValue)draggedData;

          bool differentParents = (signalTriggering.Owner != Entity &&
            ElementCheckResultHelper.AreFirstOwnersOfTypeIdentically<SystemValue>(Entity, signalTriggering));

          e.Effect = EntityTreeNodeBase.DetermineDragDropEffect(e, differentParents);
          return;
        }
        else if (draggedData is FrameValue)
        {
          // Frames can be linked only onto channel subclasses, only from the same system, and only
          // when the channel accepts a new triggering for the frame; otherwise control falls
          // through to None.
          if (Entity.GetType() != typeof(PhysicalChannelValue))
          {
            FrameValue frameValue = (FrameValue)draggedData;
            if (BaseElement.GetFirstOwnerOfType<SystemValue>(Entity) ==
              BaseElement.GetFirstOwnerOfType<SystemValue>(frameValue) && Entity.CheckAddNewFrameTriggering(frameValue))
            {
              e.Effect = DragDropEffects.Link;
              return;
            }
          }
        }
        else if (draggedData is IPduValue)
        {
          // IPdus and signals follow the same rule without the type restriction: the same
          // SystemValue owner and a passing Check... result give a Link effect.
          IPduValue pduValue = (IPduValue)draggedData;

          if (BaseElement.GetFirstOwnerOfType<SystemValue>(Entity) ==
            BaseElement.GetFirstOwnerOfType<SystemValue>(pduValue) && Entity.CheckAddNewIPduTriggering(pduValue))
          {
            e.Effect = DragDropEffects.Link;
            return;
          }
        }
        else if (draggedData is ISignalValue)
        {
          ISignalValue signalValue = (ISignalValue)draggedData;

          if (BaseElement.GetFirstOwnerOfType<SystemValue>(Entity) ==
            BaseElement.GetFirstOwnerOfType<SystemValue>(signalValue) && Entity.CheckAddNewISignalTriggering(signalValue))
          {
            e.Effect = DragDropEffects.Link;
            return;
          }
        }
        else if (draggedData is CommunicationConnectorValue)
        {
          // A connector can be linked when it lies in the same system and reports that this
          // channel may be set as its channel.
          CommunicationConnectorValue connectorValue = (CommunicationConnectorValue)draggedData;

          if (BaseElement.GetFirstOwnerOfType<SystemValue>(Entity) ==
            BaseElement.GetFirstOwnerOfType<SystemValue>(connectorValue) && connectorValue.CheckSetChannel(Entity))
          {
            e.Effect = DragDropEffects.Link;
            return;
          }
        }
      }

      // Reached for foreign data, unmatched types and failed checks, so the drop is refused.
      e.Effect = DragDropEffects.None;
    }

    /// <summary>
    /// Implements the DragDrop event handler that is used during drag & drop operations.
    /// </summary>
    /// <param name="sender">The sender object.</param>
    /// <param name="e">The arguments.</param>
    public override void DragDrop(object sender, DragEventArgs e)
    {
      if (e.Data.GetDataPresent("CF_Entity"))
      {
        object draggedData = e.Data.GetData("CF_Entity");

        // The effect chosen in DragOver drives the action: Move relocates the triggering from its
        // old channel, Copy duplicates it, and any other effect leaves it alone.
        if (draggedData is FrameTriggeringValue)
        {
          if (e.Effect == DragDropEffects.Move)
          {
            MoveFrameTriggeringValue((FrameTriggeringValue)draggedData);
          }
          else if (e.Effect == DragDropEffects.Copy)
          {
            CopyFrameTriggeringValue((FrameTriggeringValue)draggedData);
          }
        }
        else if (draggedData is IPduTriggeringValue)
        {
          if (e.Effect == DragDropEffects.Move)
          {
            MoveIPduTriggeringValue((IPduTriggeringValue)draggedData);
          }
          else if (e.Effect == DragDropEffects.Copy)
          {
            CopyIPduTriggeringValue((IPduTriggeringValue)draggedData);
          }
        }
        else if (draggedData is ISignalTriggeringValue)
        {
          if (e.Effect == DragDropEffects.Move)
          {
            MoveISignalTriggeringValue((ISignalTriggeringValue)draggedData);
          }
          else if (e.Effect == DragDropEffects.Copy)
          {
            CopyISignalTriggeringValue((ISignalTriggeringValue)draggedData);
          }
        }
        else if (draggedData is FrameValue)
        {
          // A Link drop of a frame, IPdu or signal creates a new triggering for it on this
          // channel, relying on the checks already made in DragOver.
          Entity.AddNewFrameTriggering((FrameValue)draggedData);
        }
        else if (draggedData is IPduValue)
        {
          Entity.AddNewIPduTriggering((IPduValue)draggedData);
        }
        else if (draggedData is ISignalValue)
        {
          Entity.AddNewISignalTriggering((ISignalValue)draggedData);
        }
        else if (draggedData is CommunicationConnectorValue)
        {
          ((CommunicationConnectorValue)draggedData).Channel = Entity;
        }
      }
    }

    /// <summary>
    ///  Indicates if the object in the clipboard can be pasted.
    /// </summary>
    protected override bool CanPasteInternal
    {
      get
      {
        // check whether the current entity is not in a read-only library - if so return false
        if (Entity.IsWriteable)
        {
          // if it's a multi selection of signal triggering, frame triggering or IPdu triggering values, return true
          if (ClipboardContainsMultiSelectionOf(new Type[] { typeof(FrameTriggeringValue), typeof(IPduTriggeringValue), typeof(ISignalTriggeringValue) }))
          {
            return true;
          }

          // if the type in the clipboard is a frame triggering value, return true
          if (IsTypeInClipboard<FrameTriggeringValue>())
          {
            return true;
          }

          // if the type in the clipboard is a IPdu triggering value, return true
          if (IsTypeInClipboard<IPduTriggeringValue>())
          {
            return true;
          }

          // if the type in the clipboard is a ISignal triggering value, return true
          if (IsTypeInClipboard<ISignalTriggeringValue>())
          {
            return true;
          }
        }

        // Non-writeable channels and other clipboard contents defer to the base class.
        return base.CanPasteInternal;
      }
    }

    private void CutCopyPaste(object sender, EventArgs e)
    {
      // Multi Paste of FrameTriggering, IPduTriggering or ISignalTriggering values

      if (PasteMultiSelection((entity) =>
      {
        // Each selected triggering is copied, never moved, into this channel; the callback returns
        // true for every entity whatever its type.
        if (entity is FrameTriggeringValue) CopyFrameTriggeringValue((FrameTriggeringValue)entity);
        else if (entity is IPduTriggeringValue) CopyIPduTriggeringValue((IPduTriggeringValue)entity);
        else if (entity is ISignalTriggeringValue) CopyISignalTriggeringValue((ISignalTriggeringValue)entity);
        return true;
      }))
      {
        // A pasted multi-selection ends here; otherwise the clipboard is checked for a single
        // item, frame triggerings first, then IPdu, then signal triggerings.
        return;
      }

      // Single Paste of a FrameTriggering, IPduTriggering or ISignalTriggering value

      if (IsTypeInClipboard<FrameTriggeringValue>())
      {
        CopyFrameTriggeringValue(GetDataFromClipboard<FrameTriggeringValue>());
      }
      else if (IsTypeInClipboard<IPduTriggeringValue>())
      {
        CopyIPduTriggeringValue(GetDataFromClipboard<IPduTriggeringValue>());
      }
      else if (IsTypeInClipboard<ISignalTriggeringValue>())
      {
        CopyISignalTriggeringValue(GetDataFromClipboard<ISignalTriggeringValue>());
      }
    }

    private void CopyFrameTriggeringValue(FrameTriggeringValue element)
    {
      // CopyAndPaste gets the source element, this channel and a callback that adds the item it
      // receives through TryAddFrameTriggering. When the returned ElementCheckResult tests false,
      // its message is shown to the user.
      ElementCheckResult result = CutCopyPasteHelper.CopyAndPaste(element, Entity, (item) =>
      {
        return Entity.TryAddFrameTriggering(item as FrameTriggeringValue);
      });

      if (!result)
      {
        SubmitDisplayAddErrorMessage(result.Message);
      }
    }

    private void MoveFrameTriggeringValue(FrameTriggeringValue element)
    {
      // CutAndPaste calls back with the item to move, and the callback moves it from its owning
      // channel into this channel's frame triggerings at index Count, after the existing ones;
      // with 3 triggerings present it lands at index 3.
      ElementCheckResult result = CutCopyPasteHelper.CutAndPaste(element, Entity, (item) =>
      {
        // Empty is returned as is when the item is not a frame triggering or is not owned by a
        // physical channel, so no move is tried.
        ElementCheckResult checkResult = ElementCheckResult.Empty;

        FrameTriggeringValue frameTriggering = item as FrameTriggeringValue;
        PhysicalChannelValue physicalChannel = item.Owner as PhysicalChannelValue;
        if (frameTriggering != null && physicalChannel != null)
        {
          // The owning channel checks the move first and carries it out only when the check
          // passes; the check result is what CutAndPaste receives.
          checkResult = physicalChannel.CheckMoveFrameTriggeringTo(frameTriggering, Entity.FrameTriggerings, Entity.FrameTriggerings.Count);
          if (checkResult)
          {
            physicalChannel.MoveFrameTriggeringTo(frameTriggering, Entity.FrameTriggerings, Entity.FrameTriggerings.Count);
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
    /// IPdu triggering counterpart of CopyFrameTriggeringValue, adding through TryAddIPduTriggering
    /// and showing the message on failure.
    /// </summary>
    private void CopyIPduTriggeringValue(IPduTriggeringValue element)
    {
      ElementCheckResult result = CutCopyPasteHelper.CopyAndPaste(element, Entity, (item) =>
      {
        return Entity.TryAddIPduTriggering(item as IPduTriggeringValue);
      });

      if (!result)
      {
        SubmitDisplayAddErrorMessage(result.Message);
      }
    }

    /// <summary>
    /// IPdu triggering counterpart of MoveFrameTriggeringValue: the owning channel checks, then
    /// moves the triggering to the end of this channel's IPdu triggerings.
    /// </summary>
    private void MoveIPduTriggeringValue(IPduTriggeringValue element)
    {
      ElementCheckResult result = CutCopyPasteHelper.CutAndPaste(element, Entity, (item) =>
      {
        ElementCheckResult checkResult = ElementCheckResult.Empty;

        IPduTriggeringValue pduTriggering = item as IPduTriggeringValue;
        PhysicalChannelValue physicalChannel = item.Owner as PhysicalChannelValue;
        if (pduTriggering != null && physicalChannel != null)
        {
          checkResult = physicalChannel.CheckMoveIPduTriggeringTo(pduTriggering, Entity.IPduTriggerings, Entity.IPduTriggerings.Count);
          if (checkResult)
          {
            physicalChannel.MoveIPduTriggeringTo(pduTriggering, Entity.IPduTriggerings, Entity.IPduTriggerings.Count);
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
    /// Signal triggering counterpart of CopyFrameTriggeringValue, adding through
    /// TryAddISignalTriggering.
    /// </summary>
    private void CopyISignalTriggeringValue(ISignalTriggeringValue element)
    {
      ElementCheckResult result = CutCopyPasteHelper.CopyAndPaste(element, Entity, (item) =>
      {
        return Entity.TryAddISignalTriggering(item as ISignalTriggeringValue);
      });

      if (!result)
      {
        SubmitDisplayAddErrorMessage(result.Message);
      }
    }

    /// <summary>
    /// Signal triggering counterpart of MoveFrameTriggeringValue, appending at index Count of this
    /// channel's signal triggerings once the owning channel's check passes.
    /// </summary>
    private void MoveISignalTriggeringValue(ISignalTriggeringValue element)
    {
      ElementCheckResult result = CutCopyPasteHelper.CutAndPaste(element, Entity, (item) =>
      {
        ElementCheckResult checkResult = ElementCheckResult.Empty;

        ISignalTriggeringValue signalTriggering = item as ISignalTriggeringValue;
        PhysicalChannelValue physicalChannel = item.Owner as PhysicalChannelValue;
        if (signalTriggering != null && physicalChannel != null)
        {
          checkResult = physicalChannel.CheckMoveISignalTriggeringTo(signalTriggering, Entity.ISignalTriggerings, Entity.ISignalTriggerings.Count);
          if (checkResult)
          {
            physicalChannel.MoveISignalTriggeringTo(signalTriggering, Entity.ISignalTriggerings, Entity.ISignalTriggerings.Count);
          }
        }

        return checkResult;
      });

      if (!result)
      {
        SubmitDisplayAddErrorMessage(result.Message);
      }
    }
  }
}
