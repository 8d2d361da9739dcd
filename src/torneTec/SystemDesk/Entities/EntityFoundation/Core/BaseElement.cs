using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

using torneTec.SystemDesk.Entities.EntityFoundation.Collections;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Core
{
    /// <summary>
    /// The base of every model element. An element is owned by at most one other element: it sits
    /// in one of its owner's entity lists or in one of its owner's owning properties. Everything
    /// else an element points to is a reference.
    /// </summary>
    /// <remarks>
    /// Copy, Delete and the enumeration of owned children work on the fields of the derived
    /// classes: a field holding an <see cref="EntityList{T}"/> whose owner is this element is an
    /// owned list, a field holding an element whose Owner is this element is an owned child, and
    /// a field holding any other element is a reference.
    /// </remarks>
    public abstract class BaseElement : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Gets or sets the name of the element. Setting a new name raises PropertyChanged
        /// ("Name").
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets the element that owns this element, or null when it is not owned. It is set when the
        /// element is added to an owner's entity list or owning property and cleared when it is
        /// removed from there.
        /// </summary>
        public BaseElement Owner { get; internal set; }

        /// <summary>
        /// Gets or sets whether the element is read-only. The model's loader sets it for elements
        /// that must not be changed, such as those of a library.
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Gets whether the element may be changed: it is not deleted, and neither it nor any of
        /// its owners is read-only.
        /// </summary>
        public bool IsWriteable
        {
            get
            {
                if (IsDeleted)
                {
                    return false;
                }
                for (BaseElement element = this; element != null; element = element.Owner)
                {
                    if (element.ReadOnly)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Gets whether the element has been deleted.
        /// </summary>
        public bool IsDeleted { get; private set; }

        #endregion

        #region Events

        /// <summary>
        /// Raised when a property of the element changes; the argument names the property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the element is deleted, also when it is deleted together with an owner.
        /// </summary>
        public event EventHandler NotifyDeleted;

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Owners

        /// <summary>
        /// Returns the nearest owner of the element that is of type T, starting at the element's
        /// owner; null when the element is null or no owner is of type T.
        /// </summary>
        /// <typeparam name="T">The type of the owner looked for.</typeparam>
        /// <param name="element">The element whose owners are searched.</param>
        public static T GetFirstOwnerOfType<T>(BaseElement element) where T : class
        {
            if (element == null)
            {
                return null;
            }
            for (BaseElement owner = element.Owner; owner != null; owner = owner.Owner)
            {
                T match = owner as T;
                if (match != null)
                {
                    return match;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the nearest owner of this element that is of type T, or null.
        /// </summary>
        /// <typeparam name="T">The type of the owner looked for.</typeparam>
        public T GetFirstOwnerOfType<T>() where T : class
        {
            return GetFirstOwnerOfType<T>(this);
        }

        /// <summary>
        /// Sets an owning property: the previous value loses this element as its owner and the new
        /// value gets it. Raises PropertyChanged for the property.
        /// </summary>
        /// <param name="field">The field behind the property.</param>
        /// <param name="value">The new value; null clears the property.</param>
        /// <param name="propertyName">The name of the property.</param>
        /// <exception cref="InvalidOperationException">The new value is owned by another element.</exception>
        protected void SetOwnedValue<T>(ref T field, T value, string propertyName) where T : BaseElement
        {
            if (ReferenceEquals(field, value))
            {
                return;
            }
            if (value != null && value.Owner != null)
            {
                throw new InvalidOperationException("The element '" + value.Name + "' is already owned by another element.");
            }
            if (field != null && field.Owner == this)
            {
                field.Owner = null;
            }
            field = value;
            if (value != null)
            {
                value.Owner = this;
            }
            OnPropertyChanged(propertyName);
        }

        #endregion

        #region Hooks

        /// <summary>
        /// Called after an element was inserted into one of this element's entity lists. Derived
        /// classes keep the links that depend on the place of an element in step.
        /// </summary>
        /// <param name="list">The list the element was inserted into.</param>
        /// <param name="item">The inserted element.</param>
        internal virtual void OnListItemInserted(IList list, BaseElement item)
        {
        }

        /// <summary>
        /// Called after an element was removed from one of this element's entity lists.
        /// </summary>
        /// <param name="list">The list the element was removed from.</param>
        /// <param name="item">The removed element.</param>
        internal virtual void OnListItemRemoved(IList list, BaseElement item)
        {
        }

        /// <summary>
        /// Called on every element of a copy once the whole copy is built and its references
        /// point into it where they pointed into the original.
        /// </summary>
        internal virtual void OnCopied()
        {
        }

        #endregion

        #region Copy

        /// <summary>
        /// Returns a deep copy of the element. Owned children (the items of its entity lists and
        /// the values of its owning properties) are copied; references are kept, except those that
        /// point into the copied element, which point to the matching copy. The copy has no owner
        /// and is neither read-only nor deleted.
        /// </summary>
        public BaseElement Copy()
        {
            Dictionary<BaseElement, BaseElement> copies = new Dictionary<BaseElement, BaseElement>();
            BaseElement copy = CopySubtree(copies);
            foreach (BaseElement element in copies.Values)
            {
                element.RemapReferences(copies);
            }
            foreach (BaseElement element in copies.Values)
            {
                element.OnCopied();
            }
            return copy;
        }

        private BaseElement CopySubtree(Dictionary<BaseElement, BaseElement> copies)
        {
            BaseElement copy = (BaseElement)Activator.CreateInstance(GetType(), true);
            copies.Add(this, copy);
            copy.name = name;
            foreach (FieldInfo field in GetModelFields(GetType()))
            {
                object value = field.GetValue(this);
                IEntityListInternal list = value as IEntityListInternal;
                BaseElement element = value as BaseElement;
                if (list != null)
                {
                    IEntityListInternal copyList = (IEntityListInternal)field.GetValue(copy);
                    foreach (BaseElement item in list.Elements)
                    {
                        copyList.AddCopiedElement(list.ListOwner == this ? item.CopySubtree(copies) : item);
                    }
                }
                else if (element != null && element.Owner == this)
                {
                    BaseElement child = element.CopySubtree(copies);
                    BaseElement replaced = field.GetValue(copy) as BaseElement;
                    if (replaced != null && replaced.Owner == copy)
                    {
                        replaced.Owner = null;
                    }
                    child.Owner = copy;
                    field.SetValue(copy, child);
                }
                else if (value == null || element != null || field.FieldType.IsValueType || field.FieldType == typeof(string))
                {
                    field.SetValue(copy, value);
                }
            }
            return copy;
        }

        private void RemapReferences(Dictionary<BaseElement, BaseElement> copies)
        {
            foreach (FieldInfo field in GetModelFields(GetType()))
            {
                BaseElement target = field.GetValue(this) as BaseElement;
                BaseElement copy;
                if (target != null && target.Owner != this && copies.TryGetValue(target, out copy))
                {
                    field.SetValue(this, copy);
                }
            }
        }

        #endregion

        #region Delete

        /// <summary>
        /// Deletes the element: removes it from its owner's list (or clears the owning property),
        /// marks it and all its owned children as deleted and raises NotifyDeleted on each of
        /// them. Elements left behind drop their links to deleted ones (see the owners' rules).
        /// </summary>
        public void Delete()
        {
            if (IsDeleted)
            {
                return;
            }
            if (Owner != null)
            {
                Owner.DetachChild(this);
            }
            List<BaseElement> deleted = new List<BaseElement>();
            MarkDeleted(deleted);
            foreach (BaseElement element in deleted)
            {
                EventHandler handler = element.NotifyDeleted;
                if (handler != null)
                {
                    handler(element, EventArgs.Empty);
                }
            }
        }

        private void MarkDeleted(List<BaseElement> deleted)
        {
            IsDeleted = true;
            deleted.Add(this);
            foreach (BaseElement child in GetOwnedChildren())
            {
                child.MarkDeleted(deleted);
            }
        }

        private IEnumerable<BaseElement> GetOwnedChildren()
        {
            List<BaseElement> children = new List<BaseElement>();
            foreach (FieldInfo field in GetModelFields(GetType()))
            {
                object value = field.GetValue(this);
                IEntityListInternal list = value as IEntityListInternal;
                BaseElement element = value as BaseElement;
                if (list != null && list.ListOwner == this)
                {
                    children.AddRange(list.Elements);
                }
                else if (element != null && element.Owner == this)
                {
                    children.Add(element);
                }
            }
            return children;
        }

        private void DetachChild(BaseElement child)
        {
            foreach (FieldInfo field in GetModelFields(GetType()))
            {
                object value = field.GetValue(this);
                IEntityListInternal list = value as IEntityListInternal;
                if (list != null && list.ListOwner == this && list.ContainsElement(child))
                {
                    list.RemoveElement(child);
                    return;
                }
                if (value == child)
                {
                    PropertyInfo property = GetType().GetProperties().FirstOrDefault(
                        p => p.PropertyType.IsInstanceOfType(child) && p.GetIndexParameters().Length == 0 && p.CanRead && p.GetValue(this, null) == child);
                    field.SetValue(this, null);
                    child.Owner = null;
                    OnPropertyChanged(property != null ? property.Name : field.Name);
                    return;
                }
            }
            child.Owner = null;
        }

        /// <summary>
        /// Returns the instance fields declared by the classes between BaseElement (exclusive)
        /// and the given type (inclusive).
        /// </summary>
        private static FieldInfo[] GetModelFields(Type type)
        {
            lock (modelFields)
            {
                FieldInfo[] fields;
                if (!modelFields.TryGetValue(type, out fields))
                {
                    List<FieldInfo> list = new List<FieldInfo>();
                    for (Type current = type; current != typeof(BaseElement); current = current.BaseType)
                    {
                        list.AddRange(current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                    }
                    fields = list.ToArray();
                    modelFields.Add(type, fields);
                }
                return fields;
            }
        }

        #endregion

        #region Fields

        private static readonly Dictionary<Type, FieldInfo[]> modelFields = new Dictionary<Type, FieldInfo[]>();
        private string name;

        #endregion
    }
}
