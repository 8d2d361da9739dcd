using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Collections
{
    /// <summary>
    /// Keeps one child tree node per entity, in the entities' order, under the
    /// CollectionParentTreeNode, or under the Owner when there is none.
    /// </summary>
    /// <typeparam name="TN">The tree node type.</typeparam>
    /// <typeparam name="TE">The entity type.</typeparam>
    public abstract class TreeNodeCollectionBase<TN, TE> : ITreeNodeCollection
        where TN : EntityTreeNode<TE>
        where TE : BaseElement
    {
        protected TreeNodeCollectionBase(string folderName)
        {
            FolderName = folderName;
        }

        /// <summary>
        /// Gets the name of the collection's folder.
        /// </summary>
        public string FolderName { get; private set; }

        /// <summary>
        /// Gets or sets the entity node the collection belongs to.
        /// </summary>
        public EntityTreeNodeBase Owner { get; set; }

        /// <summary>
        /// Gets or sets whether the nodes are built only once their parent is expanded.
        /// </summary>
        public bool LazyLoading { get; set; }

        /// <summary>
        /// Gets or sets the folder node that holds the collection's nodes.
        /// </summary>
        public EntityTreeNodeBase CollectionParentTreeNode
        {
            get { return collectionParentTreeNode; }
            set
            {
                collectionParentTreeNode = value;
                IntermediateTreeNode folder = value as IntermediateTreeNode;
                if (folder != null)
                {
                    folder.Collection = this;
                }
            }
        }

        /// <summary>
        /// Gets the entities to show, in order.
        /// </summary>
        protected abstract IEnumerable<TE> Entities { get; }

        IList ITreeNodeCollection.ContextList
        {
            get { return ContextList; }
        }

        /// <summary>
        /// Gets the list a context menu of the folder is opened for.
        /// </summary>
        protected abstract IList ContextList { get; }

        private EntityTreeNodeBase ParentTreeNode
        {
            get { return CollectionParentTreeNode ?? Owner; }
        }

        /// <summary>
        /// Synchronizes the tree nodes with the entities; with LazyLoading only once the parent
        /// node has been expanded.
        /// </summary>
        public void Synchronize(bool expanding)
        {
            EntityTreeNodeBase parent = ParentTreeNode;
            if (parent == null || parent.TreeList == null)
            {
                return;
            }
            if (LazyLoading && !loaded && !parent.IsExpanded)
            {
                return;
            }
            loaded = true;
            SynchronizeInternal(null, expanding);
        }

        /// <summary>
        /// Creates the missing tree nodes, removes those whose entity is gone and orders them as
        /// the entities are.
        /// </summary>
        protected virtual void SynchronizeInternal(TE addedEntity, bool expanding)
        {
            EntityTreeNodeBase parent = ParentTreeNode;
            List<TE> entities = Entities.ToList();
            foreach (TN node in treeNodes.ToList())
            {
                if (!entities.Contains(node.Entity) || node.ParentNode != parent)
                {
                    RemoveTreeNode(node);
                }
            }

            List<TN> ordered = new List<TN>();
            foreach (TE entity in entities)
            {
                TN node = treeNodes.FirstOrDefault(treeNode => treeNode.Entity == entity);
                if (node == null)
                {
                    node = parent.TreeList.AppendNode(new object[] { null }, parent,
                                                      (id, owner) => (TN)Activator.CreateInstance(typeof(TN), id, owner));
                    treeNodes.Add(node);
                    node.Entity = entity;
                }
                ordered.Add(node);
            }

            List<TN> current = parent.Nodes.OfType<TN>().Where(node => treeNodes.Contains(node)).ToList();
            if (!current.SequenceEqual(ordered))
            {
                foreach (TN node in ordered)
                {
                    parent.TreeList.SetNodeIndex(node, parent.Nodes.Count - 1);
                }
            }
        }

        /// <summary>
        /// Removes a tree node of the collection.
        /// </summary>
        protected void RemoveTreeNode(EntityTreeNodeBase treeNode)
        {
            TN node = treeNode as TN;
            if (node != null && treeNodes.Remove(node))
            {
                node.Detach();
                if (node.TreeList != null)
                {
                    node.TreeList.DeleteNode(node);
                }
            }
        }

        /// <summary>
        /// Focuses the entity's node and starts its rename.
        /// </summary>
        public void SelectAndEditChild(TE entity)
        {
            if (Owner != null)
            {
                Owner.Expanded = true;
            }
            EntityTreeNodeBase parent = ParentTreeNode;
            if (parent == null || parent.TreeList == null)
            {
                return;
            }
            parent.Expanded = true;
            Synchronize(true);
            TN node = treeNodes.FirstOrDefault(treeNode => treeNode.Entity == entity);
            if (node != null)
            {
                parent.TreeList.FocusedNode = node;
                node.Rename();
            }
        }

        /// <summary>
        /// Follows the new source list instead of the old one, and synchronizes with it.
        /// </summary>
        protected void ChangeSource(IBindingList oldSource, IBindingList newSource)
        {
            if (oldSource != null)
            {
                oldSource.ListChanged -= SourceCollection_ListChanged;
            }
            if (newSource != null)
            {
                newSource.ListChanged += SourceCollection_ListChanged;
            }
            OnSourceChanged();
        }

        /// <summary>
        /// Follows the changes of a source list: all but a property change of an item.
        /// </summary>
        private void SourceCollection_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType != ListChangedType.ItemChanged)
            {
                OnSourceChanged();
            }
        }

        protected virtual void OnSourceChanged()
        {
            Synchronize(false);
        }

        /// <summary>
        /// Removes all tree nodes, when the collection is unbound.
        /// </summary>
        protected void Clear()
        {
            foreach (TN node in treeNodes.ToList())
            {
                RemoveTreeNode(node);
            }
        }

        private EntityTreeNodeBase collectionParentTreeNode;
        private readonly List<TN> treeNodes = new List<TN>();
        private bool loaded;
    }
}
