using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Core;
using torneTec.SystemDesk.DialogFoundation;
using torneTec.SystemDesk.Entities.Projects.Clipboard;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Core
{
    /// <summary>
    /// The base of every node of the navigator's tree. It offers the standard operations (cut,
    /// copy, paste, delete, rename), their context menu items, drag-and-drop and the clipboard
    /// helpers of the derived nodes.
    /// </summary>
    public class EntityTreeNodeBase : TreeListNode
    {
        /// <summary>
        /// The clipboard format of a multi-selection: the Guids of all its elements.
        /// </summary>
        public const string MultiSelectionClipboardFormat = "CF_EntityMultiSelection";

        public EntityTreeNodeBase(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }

        #region Tree
        /// <summary>
        /// Gets the tree list the node belongs to.
        /// </summary>
        public new EntityTreeList TreeList
        {
            get { return base.TreeList as EntityTreeList; }
        }

        /// <summary>
        /// Gets or sets the text of the node, its first column value.
        /// </summary>
        public string Text
        {
            get { return GetValue(0) as string; }
            set { SetValue(0, value); }
        }

        /// <summary>
        /// Gets the nearest EntityTreeNodeBase above this node.
        /// </summary>
        public EntityTreeNodeBase Parent
        {
            get
            {
                TreeListNode node = ParentNode;
                while (node != null && !(node is EntityTreeNodeBase))
                {
                    node = node.ParentNode;
                }
                return (EntityTreeNodeBase)node;
            }
        }

        /// <summary>
        /// Gets whether the node is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get { return Expanded; }
        }

        /// <summary>
        /// Gets the element the node shows; null for a folder.
        /// </summary>
        protected internal virtual BaseElement Element
        {
            get { return null; }
        }

        internal void OnExpanded()
        {
            SynchronizeChildren(true);
        }

        /// <summary>
        /// Synchronizes the child nodes with the entities.
        /// </summary>
        /// <param name="expanding">True when the node is being expanded.</param>
        protected virtual void SynchronizeChildren(bool expanding)
        {
        }

        /// <summary>
        /// Sets the text of the node from its entity.
        /// </summary>
        protected virtual void SetTreeNodeText()
        {
        }

        /// <summary>
        /// Called when a property of the node's entity has changed.
        /// </summary>
        protected virtual void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Gets a service of the host.
        /// </summary>
        protected object GetComponentService(Type serviceType)
        {
            EntityTreeList treeList = TreeList;
            return (treeList == null || treeList.Services == null) ? null : treeList.Services.GetService(serviceType);
        }

        /// <summary>
        /// Gets the host's dialog manager, which the dialogs take.
        /// </summary>
        protected IDialogManager DialogManager
        {
            get { return GetComponentService(typeof(IDialogManager)) as IDialogManager; }
        }
        #endregion

        #region Operation flags
        protected virtual bool CanCopyInternal { get { return true; } }
        protected virtual bool CanCutInternal { get { return true; } }
        protected virtual bool CanDeleteInternal { get { return true; } }
        protected virtual bool CanPasteInternal { get { return false; } }
        protected virtual bool CanRenameInternal { get { return true; } }
        protected virtual bool ShowCopyContextMenuItem { get { return true; } }
        protected virtual bool ShowCutContextMenuItem { get { return true; } }
        protected virtual bool ShowDeleteContextMenuItem { get { return true; } }
        protected virtual bool ShowHelpContextMenuItem { get { return true; } }
        protected virtual bool ShowPasteContextMenuItem { get { return true; } }
        protected virtual bool ShowRenameContextMenuItem { get { return true; } }
        protected virtual bool ShowLocateInPackageManagerContextMenuItem { get { return false; } }

        /// <summary>
        /// Gets whether editing the node's label is blocked.
        /// </summary>
        public virtual bool BlockEditing
        {
            get { return false; }
        }

        public bool CanCopy
        {
            get { return Element != null && CanCopyInternal; }
        }

        public bool CanCut
        {
            get { return IsElementWriteable && CanCutInternal; }
        }

        public bool CanDelete
        {
            get { return IsElementWriteable && CanDeleteInternal; }
        }

        public virtual bool CanPaste
        {
            get { return CanPasteInternal; }
        }

        public bool CanRename
        {
            get { return IsElementWriteable && !BlockEditing && CanRenameInternal; }
        }

        private bool IsElementWriteable
        {
            get { return Element != null && Element.IsWriteable; }
        }
        #endregion

        #region Navigator questions
        /// <summary>
        /// Determines whether fixed automatic sorting is enabled for the children of this node.
        /// </summary>
        public virtual bool AreChildTreeNodesSortable(Type childEntityType)
        {
            return false;
        }

        /// <summary>
        /// Gets the drag actions the node's entity offers.
        /// </summary>
        public virtual DragDropEffects GetDragAction()
        {
            return Element == null ? DragDropEffects.None : DragDropEffects.Copy | DragDropEffects.Move;
        }

        /// <summary>
        /// Lets the node customize the default commands of the host.
        /// </summary>
        public virtual void OnGetDefaultGuiCommand(object sender, IDefaultGuiCommands defaultGuiCommands, object contextObject)
        {
        }

        public virtual void MoveUp(EntityTreeNodeBase treeNodeToMove)
        {
        }

        public virtual void MoveDown(EntityTreeNodeBase treeNodeToMove)
        {
        }
        #endregion

        #region Drag and drop
        public virtual void DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
        }

        public virtual void DragDrop(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Determines the effect of a drag: Copy when Ctrl is held and copying is allowed, else
        /// Move for a move operation when moving is allowed, else None.
        /// </summary>
        public static DragDropEffects DetermineDragDropEffect(DragEventArgs e, bool moveOperation)
        {
            if ((e.KeyState & 8) == 8 && (e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
            {
                return DragDropEffects.Copy;
            }
            if (moveOperation && (e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
            {
                return DragDropEffects.Move;
            }
            return DragDropEffects.None;
        }
        #endregion

        #region Context menu
        /// <summary>
        /// Adds the node's items to the context menu: the standard operations.
        /// </summary>
        public virtual void OnModifyContextMenu(object sender, IContextMenuItems contextMenuItems, object contextObject)
        {
            AddStandardMenuItem(contextMenuItems, ShowCutContextMenuItem, "CutMenuItem", "Cut", 200000, CanCut, Cut);
            AddStandardMenuItem(contextMenuItems, ShowCopyContextMenuItem, "CopyMenuItem", "Copy", 200100, CanCopy, Copy);
            AddStandardMenuItem(contextMenuItems, ShowPasteContextMenuItem, "PasteMenuItem", "Paste", 200200, CanPaste, Paste);
            AddStandardMenuItem(contextMenuItems, ShowDeleteContextMenuItem, "DeleteMenuItem", "Delete", 200300, CanDelete, Delete);
            AddStandardMenuItem(contextMenuItems, ShowRenameContextMenuItem, "RenameMenuItem", "Rename", 200400, CanRename, Rename);
            AddStandardMenuItem(contextMenuItems, ShowLocateInPackageManagerContextMenuItem, "LocateMenuItem", "Locate in Package Manager", 300000, Element != null, Locate);
            AddStandardMenuItem(contextMenuItems, ShowHelpContextMenuItem, "HelpMenuItem", "Help", 400000, true, ShowHelp);
        }

        private void AddStandardMenuItem(IContextMenuItems contextMenuItems, bool show, string key, string text, int order, bool enabled, Action action)
        {
            if (!show)
            {
                return;
            }
            GuiCommand command = new GuiCommand(text, text, text);
            command.PrimaryEvent += (sender, e) => action();
            command.Enabled = enabled;
            contextMenuItems.CreateOrGetStandardMenuItem(key, order, command);
        }

        private void Locate()
        {
            IPackageManager packageManager = GetComponentService(typeof(IPackageManager)) as IPackageManager;
            if (packageManager != null)
            {
                packageManager.Locate(Element);
            }
        }

        private void ShowHelp()
        {
            if (HelpManager.HelpViewer != null)
            {
                HelpManager.HelpViewer.ShowHelp(Element == null ? GetType().Name : Element.GetType().Name);
            }
        }
        #endregion

        #region Rename
        /// <summary>
        /// Starts the rename of the node.
        /// </summary>
        public void Rename()
        {
            if (CanRename && TreeList != null)
            {
                TreeList.FocusedNode = this;
                TreeList.ShowEditor();
            }
        }

        public virtual void BeforeLabelEdit(object sender, EntityTreeNodeLabelEditEventArgs e)
        {
            if (!CanRename)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Ends the label edit: the new label becomes the entity's name.
        /// </summary>
        public virtual void AfterLabelEdit(object sender, EntityTreeNodeLabelEditEventArgs e)
        {
            if (!e.Cancel && CanRename && !string.IsNullOrEmpty(e.Label))
            {
                Element.Name = e.Label;
            }
            SetTreeNodeText();
        }
        #endregion

        #region Delete
        /// <summary>
        /// Deletes the node's entity: the attached delete handlers run, or with none the entity is
        /// removed from its owner.
        /// </summary>
        public void Delete()
        {
            if (!CanDelete)
            {
                return;
            }
            if (deleteHandlers != null)
            {
                deleteHandlers(this, EventArgs.Empty);
            }
            else
            {
                Element.Delete();
            }
        }

        protected void AttachToDeleteEventHandler(EventHandler handler)
        {
            deleteHandlers += handler;
        }

        protected void DetachFromDeleteEventHandler(EventHandler handler)
        {
            deleteHandlers -= handler;
        }
        #endregion

        #region Clipboard
        /// <summary>
        /// Copies the node's entity to the clipboard.
        /// </summary>
        public void Copy()
        {
            if (CanCopy)
            {
                PutOnClipboard(new[] { Element }, false);
            }
        }

        /// <summary>
        /// Cuts the node's entity: it is deleted once it has been pasted.
        /// </summary>
        public void Cut()
        {
            if (CanCut)
            {
                PutOnClipboard(new[] { Element }, true);
            }
        }

        /// <summary>
        /// Copies the entities of several nodes to the clipboard as one multi-selection.
        /// </summary>
        public static void CopyMultiSelection(IEnumerable<EntityTreeNodeBase> nodes)
        {
            PutOnClipboard(nodes.Where(node => node.CanCopy).Select(node => node.Element).ToArray(), false);
        }

        /// <summary>
        /// Cuts the entities of several nodes as one multi-selection.
        /// </summary>
        public static void CutMultiSelection(IEnumerable<EntityTreeNodeBase> nodes)
        {
            PutOnClipboard(nodes.Where(node => node.CanCut).Select(node => node.Element).ToArray(), true);
        }

        /// <summary>
        /// Pastes the clipboard's entities through the attached paste handlers.
        /// </summary>
        public virtual void Paste()
        {
            if (CanPaste)
            {
                RaisePaste();
            }
        }

        public void AttachToPasteEventHandler(EventHandler handler)
        {
            pasteHandlers += handler;
        }

        protected void RaisePaste()
        {
            if (pasteHandlers != null)
            {
                pasteHandlers(this, EventArgs.Empty);
            }
        }

        private static void PutOnClipboard(BaseElement[] elements, bool cut)
        {
            if (elements.Length == 0)
            {
                return;
            }
            ProjectClipboard.Clear();
            DataObject data = new DataObject();
            if (elements.Length == 1)
            {
                Guid id = ProjectClipboard.Add(elements[0], cut);
                for (Type type = elements[0].GetType(); type != null && typeof(BaseElement).IsAssignableFrom(type); type = type.BaseType)
                {
                    data.SetData(CreateClipboardId(type), id);
                }
            }
            else
            {
                data.SetData(MultiSelectionClipboardFormat, elements.Select(element => ProjectClipboard.Add(element, cut)).ToArray());
            }
            Clipboard.SetDataObject(data);
        }

        protected static string CreateClipboardId<T>()
        {
            return CreateClipboardId(typeof(T));
        }

        private static string CreateClipboardId(Type type)
        {
            return "CF_" + type.FullName;
        }

        protected bool IsTypeInClipboard<T>()
        {
            return Clipboard.ContainsData(CreateClipboardId<T>());
        }

        /// <summary>
        /// Gets the entity of the type from the clipboard; null when there is none.
        /// </summary>
        protected T GetDataFromClipboard<T>()
        {
            object id = Clipboard.GetData(CreateClipboardId<T>());
            object element = null;
            if (id is Guid)
            {
                ProjectClipboard.GetClipboardDataForPaste().TryGetValue((Guid)id, out element);
            }
            return element is T ? (T)element : default(T);
        }

        /// <summary>
        /// Gets whether the clipboard holds a multi-selection with an entity of one of the types.
        /// </summary>
        protected bool ClipboardContainsMultiSelectionOf(params Type[] types)
        {
            return GetMultiSelection().Any(element => types.Any(type => type.IsInstanceOfType(element)));
        }

        /// <summary>
        /// Hands each entity of a multi-selection to the paste method, until one answers false.
        /// </summary>
        /// <returns>True when the clipboard held a multi-selection.</returns>
        protected bool PasteMultiSelection(Func<BaseElement, bool> paste)
        {
            if (!Clipboard.ContainsData(MultiSelectionClipboardFormat))
            {
                return false;
            }
            foreach (BaseElement element in GetMultiSelection())
            {
                if (!paste(element))
                {
                    break;
                }
            }
            return true;
        }

        private static List<BaseElement> GetMultiSelection()
        {
            List<BaseElement> elements = new List<BaseElement>();
            Guid[] ids = Clipboard.GetData(MultiSelectionClipboardFormat) as Guid[];
            if (ids != null)
            {
                IDictionary<Guid, object> data = ProjectClipboard.GetClipboardDataForPaste();
                foreach (Guid id in ids)
                {
                    object element;
                    if (data.TryGetValue(id, out element) && element is BaseElement)
                    {
                        elements.Add((BaseElement)element);
                    }
                }
            }
            return elements;
        }

        /// <summary>
        /// Shows the user that adding an element failed.
        /// </summary>
        /// <param name="message">The reason; null for a general one.</param>
        protected void SubmitDisplayAddErrorMessage(string message)
        {
            RawMessage msg = MessageForwarder.SubmitAndReturnMessage(new AddElementFailedMessage(message));
            MessageForwarder.DisplayMessage(msg);
            MessageForwarder.RemoveContext();
        }
        #endregion

        private EventHandler deleteHandlers;
        private EventHandler pasteHandlers;
    }
}
