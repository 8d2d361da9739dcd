using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Collections
{
    /// <summary>
    /// A list of model elements. With an owner it holds the owner's children: inserting an element
    /// makes the owner its Owner, removing it clears its Owner. Without an owner (null) it is a
    /// plain view that never touches the elements' Owner.
    /// </summary>
    /// <typeparam name="T">The type of the elements.</typeparam>
    public class EntityList<T> : BindingList<T>, IEntityList<T>, IEntityListInternal where T : BaseElement
    {
        #region Constructor

        /// <summary>
        /// Creates an empty list.
        /// </summary>
        /// <param name="owner">The element that owns the items, or null for a view.</param>
        public EntityList(BaseElement owner)
        {
            this.owner = owner;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the element that owns the items, or null for a view.
        /// </summary>
        public BaseElement Owner
        {
            get { return owner; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Moves the item at oldIndex to newIndex, raising one ListChanged (ItemMoved). The item
        /// keeps its Owner.
        /// </summary>
        /// <param name="oldIndex">The current index of the item.</param>
        /// <param name="newIndex">The index the item has afterwards.</param>
        public void Move(int oldIndex, int newIndex)
        {
            if (oldIndex < 0 || oldIndex >= Count)
            {
                throw new ArgumentOutOfRangeException("oldIndex");
            }
            if (newIndex < 0 || newIndex >= Count)
            {
                throw new ArgumentOutOfRangeException("newIndex");
            }
            if (oldIndex == newIndex)
            {
                return;
            }
            T item = Items[oldIndex];
            Items.RemoveAt(oldIndex);
            Items.Insert(newIndex, item);
            if (RaiseListChangedEvents)
            {
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, newIndex, oldIndex));
            }
        }

        /// <summary>
        /// Inserts the item; an owned list makes its owner the item's Owner.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            Adopt(item);
            base.InsertItem(index, item);
            Inserted(item);
        }

        /// <summary>
        /// Removes the item at the index; an owned list clears the item's Owner.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            Released(item);
        }

        /// <summary>
        /// Moves the item into the target list at the index. The owners hear of the removal and
        /// of the insertion once the move is complete, so they see the item where it ends up.
        /// </summary>
        internal void MoveItemTo(T item, EntityList<T> target, int index)
        {
            deferNotifications = target.deferNotifications = true;
            try
            {
                Remove(item);
                target.Insert(index, item);
            }
            finally
            {
                deferNotifications = target.deferNotifications = false;
            }
            if (owner != null)
            {
                owner.OnListItemRemoved(this, item);
            }
            if (target.owner != null)
            {
                target.owner.OnListItemInserted(target, item);
            }
        }

        private void Adopt(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (owner == null)
            {
                return;
            }
            if (item.Owner != null)
            {
                throw new InvalidOperationException("The element '" + item.Name + "' is already owned; remove it from its owner first.");
            }
            item.Owner = owner;
        }

        private void Inserted(T item)
        {
            if (owner != null && !addingCopies && !deferNotifications)
            {
                owner.OnListItemInserted(this, item);
            }
        }

        private void Released(T item)
        {
            if (owner != null && item.Owner == owner)
            {
                item.Owner = null;
                if (!deferNotifications)
                {
                    owner.OnListItemRemoved(this, item);
                }
            }
        }

        #endregion

        #region IEntityListInternal

        BaseElement IEntityListInternal.ListOwner
        {
            get { return owner; }
        }

        IEnumerable<BaseElement> IEntityListInternal.Elements
        {
            get { return Items.ToList(); }
        }

        bool IEntityListInternal.ContainsElement(BaseElement element)
        {
            T item = element as T;
            return item != null && Contains(item);
        }

        void IEntityListInternal.RemoveElement(BaseElement element)
        {
            T item = element as T;
            if (item != null)
            {
                Remove(item);
            }
        }

        void IEntityListInternal.AddCopiedElement(BaseElement element)
        {
            addingCopies = true;
            try
            {
                Add((T)element);
            }
            finally
            {
                addingCopies = false;
            }
        }

        #endregion

        #region Fields

        private readonly BaseElement owner;
        private bool addingCopies;
        private bool deferNotifications;

        #endregion
    }

    /// <summary>
    /// What BaseElement needs of an entity list without knowing its item type: to copy, delete and
    /// detach owned elements.
    /// </summary>
    internal interface IEntityListInternal
    {
        /// <summary>
        /// Gets the owner of the items, or null for a view.
        /// </summary>
        BaseElement ListOwner { get; }

        /// <summary>
        /// Gets a snapshot of the items.
        /// </summary>
        IEnumerable<BaseElement> Elements { get; }

        /// <summary>
        /// Returns whether the element is in the list.
        /// </summary>
        bool ContainsElement(BaseElement element);

        /// <summary>
        /// Removes the element from the list.
        /// </summary>
        void RemoveElement(BaseElement element);

        /// <summary>
        /// Adds an element of a copy under construction, without the owner's insertion hook.
        /// </summary>
        void AddCopiedElement(BaseElement element);
    }
}
