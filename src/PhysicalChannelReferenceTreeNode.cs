namespace torneTec.SystemDesk.Entities.Topology
{
   using System.Linq;
   using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
   using torneTec.SystemDesk.Entities.EntityFoundation.Core;
   using torneTec.SystemDesk.Entities.Communication;
   using torneTec.SystemDesk.Entities.Topology.Properties;

   /// <summary>
   /// Tree node implementation for physical channel references.
   /// </summary>
   public class PhysicalChannelReferenceTreeNode : ObjectReferenceTreeNode<PhysicalChannelValue>
   {
      #region Private Fields
      private IntermediateTreeNode frameTriggeringsNode;
      private IntermediateTreeNode pduTriggeringsNode;
      private IntermediateTreeNode signalTriggeringsNode;

      private FilteredEntityTreeNodeCollection<FrameTriggeringReferenceTreeNode, FrameTriggeringValue> frameTriggerings;
      private FilteredEntityTreeNodeCollection<IPduTriggeringReferenceTreeNode, IPduTriggeringValue> iPduTriggerings;
      private FilteredEntityTreeNodeCollection<ISignalTriggeringReferenceTreeNode, ISignalTriggeringValue> iSignalTriggerings;

      private EcuInstanceValue referencedEcu;
      #endregion

      #region constructor
      /// <summary>
      /// Initializes a new instance of the PhysicalChannelReferenceTreeNode class.
      /// </summary>
      /// <param name="id">int containing the internal id which is used for tree node comparison.</param>
      /// <param name="owner">Owner tree which contains this node.</param>
      public PhysicalChannelReferenceTreeNode(int id, DevExpress.XtraTreeList.Nodes.TreeListNodes owner)
         : base(id, owner)
      {
         // Create collection and add modifier delegates.
         this.frameTriggerings = new FilteredEntityTreeNodeCollection<FrameTriggeringReferenceTreeNode, FrameTriggeringValue>(
            Resources.FrameTriggeringsFolderName,
            0,
            this.FindMatchingFrameTriggerings);
         // Lazy loading defers building the triggering child nodes until the folder is expanded.
         this.frameTriggerings.LazyLoading = true;

         this.iPduTriggerings = new FilteredEntityTreeNodeCollection<IPduTriggeringReferenceTreeNode, IPduTriggeringValue>(
            Resources.IPduTriggeringsFolderName,
            0,
            this.FindMatchingPduTriggerings)
         {
            Owner = this
         };
         this.iPduTriggerings.LazyLoading = true;

         this.iSignalTriggerings = new FilteredEntityTreeNodeCollection<ISignalTriggeringReferenceTreeNode, ISignalTriggeringValue>(
            Resources.ISignalTriggeringsFolderName,
            0,
            this.FindMatchingISignalTriggerings)
         {
            Owner = this
         };
         this.iSignalTriggerings.LazyLoading = true;
      }
      #endregion

      #region Public Properties
      /// <summary>
      /// Gets a value indicating whether the node features a copy command.
      /// </summary>
      protected override bool CanCopyInternal
      {
         get
         {
            // Copy, cut, delete, paste and rename are all disabled, and their menu items are
            // hidden, because this node only references a channel owned elsewhere.
            return false;
         }
      }

      /// <summary>
      /// Gets a value indicating whether the node features a cut command.
      /// </summary>
      protected override bool CanCutInternal
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// Gets a value indicating whether the node features a delete command.
      /// </summary>
      protected override bool CanDeleteInternal
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// Gets a value indicating whether the node allows pasting data on it.
      /// </summary>
      protected override bool CanPasteInternal
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// Gets a value indicating whether the node features a renaming command.
      /// </summary>
      protected override bool CanRenameInternal
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// Gets a value indicating whether the node shows copy context menu item.
      /// </summary>
      protected override bool ShowCopyContextMenuItem
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// Gets a value indicating whether the node shows cut context menu item.
      /// </summary>
      protected override bool ShowCutContextMenuItem
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// Gets a value indicating whether the node shows delete context menu item.
      /// </summary>
      protected override bool ShowDeleteContextMenuItem
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// Gets a value indicating whether the node shows help context menu item.
      /// </summary>
      protected override bool ShowHelpContextMenuItem
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// Gets a value indicating whether the node shows paste context menu item.
      /// </summary>
      protected override bool ShowPasteContextMenuItem
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// Gets a value indicating whether the node shows rename context menu item.
      /// </summary>
      protected override bool ShowRenameContextMenuItem
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// Gets a value indicating whether editing of the entity is forbidden.
      /// </summary>
      public override bool BlockEditing
      {
         get
         {
            // Editing is blocked to match the read-only commands above, so the referenced channel
            // cannot be changed through this node.
            return true;
         }
      }

      /// <summary>
      /// Returns whether child tree nodes of passed type can be sorted in that node.
      /// </summary>
      /// <param name="childEntityType">Type of child entities</param>
      /// <returns>Always false, since child tree nodes cannot be sorted in that node.</returns>
      public override bool AreChildTreeNodesSortable(System.Type childEntityType)
      {
         // Child elements of PhysicalChannelReferenceTreeNode cannot be sorted.
         return false;
      }

      /// <summary>
      /// Gets or sets the entity which is represented by this tree node.
      /// </summary>
      public override PhysicalChannelValue Entity
      {
         get { return base.Entity; }
         set
         {
            // Reassigning the same channel returns early, so the folders are not appended a second
            // time.
            if (this.Entity != value)
            {
               if (this.Entity != null)
               {
                  // Disconnect lists.
                  this.frameTriggerings.SourceCollection = null;
                  this.iPduTriggerings.SourceCollection = null;
                  this.iSignalTriggerings.SourceCollection = null;
                  // The old folders go; the new entity gets its own below.
                  this.Nodes.Clear();
               }

               // The base entity is set before the new folders are built, because the filters
               // below may run against this node as soon as a source collection is attached.
               base.Entity = value;

               if (value != null)
               {
                  // Create the nodes to hold our filtered lists.
                  // Insertion of frameTriggerings.
                  if (value.GetType() != typeof(PhysicalChannelValue))
                  {
                     this.frameTriggeringsNode = this.TreeList.AppendNode(
                                                         new object[] { Resources.FrameTriggeringsFolderName },
                                                         this,
                                                         (treelistId, treelistOwner) => new IntermediateTreeNode(treelistId, treelistOwner));

                     // The frame list gets its Owner here, not in the constructor as the PDU and
                     // signal lists do, so it only has an owner when its folder exists.
                     this.frameTriggerings.Owner = this;
                     this.frameTriggerings.CollectionParentTreeNode = this.frameTriggeringsNode;
                     this.frameTriggerings.SourceCollection = value.FrameTriggerings;
                     // The frame folder is moved to index 0, so it comes before the PDU and signal
                     // folders, which were added after it.
                     base.TreeList.SetNodeIndex(this.frameTriggerings.CollectionParentTreeNode, 0);
                  }

                  // Insertion of pduTriggerings.
                  this.pduTriggeringsNode = this.TreeList.AppendNode(
                                                  new object[] { Resources.IPduTriggeringsFolderName },
                                                  this,
                                                  (treelistId, treelistOwner) => new IntermediateTreeNode(treelistId, treelistOwner));

                  this.iPduTriggerings.CollectionParentTreeNode = this.pduTriggeringsNode;
                  this.iPduTriggerings.SourceCollection = value.IPduTriggerings;

                  // Insertion of signalTriggerings.
                  this.signalTriggeringsNode = this.TreeList.AppendNode(
                                                     new object[] { Resources.ISignalTriggeringsFolderName },
                                                     this,
                                                     (treelistId, treelistOwner) => new IntermediateTreeNode(treelistId, treelistOwner));
                
                  this.iSignalTriggerings.CollectionParentTreeNode = this.signalTriggeringsNode;
                  this.iSignalTriggerings.SourceCollection = value.ISignalTriggerings;
               }
            }
         }
      }
      #endregion

      #region Private Methods
      private void FindReferencedEcu()
      {
         // Walks up from this node through its parents and stops at the first
         // EcuInstanceReferenceTreeNode. The loop also ends early once referencedEcu is set, so
         // the nearest ECU above wins. If no ancestor is an ECU node, referencedEcu stays null and
         // the walk runs again on the next filter call.
         for (EntityTreeNodeBase treeNode = this; this.referencedEcu == null && treeNode != null; treeNode = treeNode.Parent)
         {
            if(treeNode is EcuInstanceReferenceTreeNode)
            {
               this.referencedEcu = (treeNode as EcuInstanceReferenceTreeNode).Entity;
            }
         }
      }

      private bool FindMatchingFrameTriggerings(FrameTriggeringValue triggering)
      {
         // The ECU is looked up lazily on first use rather than in the constructor, because the
         // parent chain does not exist until the node is placed in the tree. After that the cached
         // value is reused and never searched again.
         if (this.referencedEcu == null)
         {
            this.FindReferencedEcu();
         }

         // One port on the given ECU is enough to show the triggering. A triggering with no frame
         // ports is always filtered out.
         foreach(ObjectReference framePort in triggering.FramePorts)
         {
            // CheckGetTarget must come first, because the && chain only reads Target when the
            // reference resolves. A port matches when its owner's owner is the referenced ECU.
            if(framePort.CheckGetTarget() && framePort.Target is CommConnectorPortValue && ((framePort.Target as CommConnectorPortValue).Owner as CommunicationConnectorValue).Owner as EcuInstanceValue == this.referencedEcu)
            {
               return true;
            }
         }

         return false;
      }

      private bool FindMatchingPduTriggerings(IPduTriggeringValue triggering)
      {
         if (this.referencedEcu == null)
         {
            this.FindReferencedEcu();
         }

         // Same rule as for frame triggerings, applied to the IPdu ports: any one port on the ECU
         // matches, and an empty port list gives false.
         foreach (ObjectReference pduPort in triggering.IPduPorts)
         {
            if (pduPort.CheckGetTarget() && pduPort.Target is CommConnectorPortValue && ((pduPort.Target as CommConnectorPortValue).Owner as CommunicationConnectorValue).Owner as EcuInstanceValue == this.referencedEcu)
            {
               return true;
            }
         }

         return false;
      }

      private bool FindMatchingISignalTriggerings(ISignalTriggeringValue triggering)
      {
         if (this.referencedEcu == null)
         {
            this.FindReferencedEcu();
         }

         // Same rule as for frame triggerings, applied to the signal ports: any one port on the
         // ECU matches, and an empty port list gives false.
         foreach (ObjectReference signalPort in triggering.SignalPorts)
         {
            if (signalPort.CheckGetTarget() && signalPort.Target is CommConnectorPortValue && ((signalPort.Target as CommConnectorPortValue).Owner as CommunicationConnectorValue).Owner as EcuInstanceValue == this.referencedEcu)
            {
               return true;
            }
         }

         return false;
      }
      #endregion

      #region EntityTreeNodeBase implementation.
      /// <summary>
      /// Synchronizes the nodes.
      /// </summary>
      /// <param name="expanding">true if the node is currently expanding; otherwise false</param>
      protected override void SynchronizeChildren(bool expanding)
      {
         // The base synchronizes first, then each filtered list re-reads its source collection
         // before its tree nodes are synchronized. This keeps the filter from working on stale
         // items.
         base.SynchronizeChildren(expanding);

         // The frame list is skipped when no frame folder was created for this channel type.
         if (this.frameTriggerings.SourceCollection != null)
         {
            this.frameTriggerings.SynchronizeFilterSourceCollection();
            this.frameTriggerings.Synchronize(expanding);
         }

         this.iPduTriggerings.SynchronizeFilterSourceCollection();
         this.iPduTriggerings.Synchronize(expanding);
         this.iSignalTriggerings.SynchronizeFilterSourceCollection();
         this.iSignalTriggerings.Synchronize(expanding);
      }
      #endregion

      #region IUseGuiCommands implementation.
      /// <summary>
      /// Called for this node is selected and the user wants to execute the default-command assigned to the current selected node.
      /// <para>
      /// Inherited from <see cref="torneTec.SystemDesk.Components.IUseGuiCommands"/> interface.
      /// </para>
      /// </summary>
      /// <param name="sender">object which sends this command.</param>
      /// <param name="defaultGuiCommands">IInvokeDefaultGuiCommands instance which can be used to execute standard commands e. g. IInvokeDefaultGuiCommands.Copy.</param>
      /// <param name="contextObject">object selected in the context.You can cast it to e. g. ParameterGuiContext which contains selected objects and your application specific objects.</param>
      public override void OnGetDefaultGuiCommand(object sender, torneTec.SystemDesk.Components.IDefaultGuiCommands defaultGuiCommands, object contextObject)
      {
         //No default command handling.
      }
      #endregion

      #region Contained Lists

      /// <summary>
      /// Synchronize Lists of the referenced object in order to ensure the filter process lead to proper results.
      /// </summary>
      internal void SynchronizeContainedLists()
      {
         // This node is synchronized first, so that the triggering nodes below reflect the current
         // filter before they synchronize their own lists.
         this.SynchronizeChildren(this.IsExpanded);

         // Collapsed nodes stop here. Their children are brought up to date when the node is next
         // expanded.
         if (this.IsExpanded)
         {
            foreach (EntityTreeNodeBase folder in this.Nodes)
            {
               // Folders are recognised by their display text. Changing a folder name resource
               // without keeping it unique would break this matching.
               if (folder.Text == Resources.FrameTriggeringsFolderName && this.frameTriggerings.SourceCollection != null)
               {
                  foreach (FrameTriggeringReferenceTreeNode triggering in folder.Nodes.OfType<FrameTriggeringReferenceTreeNode>())
                  {
                     triggering.SynchronizeContainedLists();
                  }
               }
               if (folder.Text == Resources.IPduTriggeringsFolderName && this.iPduTriggerings.SourceCollection != null)
               {
                  foreach (IPduTriggeringReferenceTreeNode triggering in folder.Nodes.OfType<IPduTriggeringReferenceTreeNode>())
                  {
                     triggering.SynchronizeContainedLists();
                  }
               }
               if (folder.Text == Resources.ISignalTriggeringsFolderName && this.iSignalTriggerings.SourceCollection != null)
               {
                  foreach (ISignalTriggeringReferenceTreeNode triggering in folder.Nodes.OfType<ISignalTriggeringReferenceTreeNode>())
                  {
                     triggering.SynchronizeContainedLists();
                  }
               }
            }
         }
      }
      #endregion
   }
}
