using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using torneTec.SystemDesk.Entities.EntityFoundation.Collections;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Core
{
    /// <summary>
    /// Rules shared by the checks of the model: owners of elements, writeability, adding and
    /// moving elements in entity lists, and unique names.
    /// </summary>
    public static class ElementCheckResultHelper
    {
        #region Public

        /// <summary>
        /// Returns whether the nearest owners of type T of both elements are the same object; two
        /// elements without such an owner count as identical too.
        /// </summary>
        /// <typeparam name="T">The type of the owners compared.</typeparam>
        /// <param name="first">The first element.</param>
        /// <param name="second">The second element.</param>
        public static bool AreFirstOwnersOfTypeIdentically<T>(BaseElement first, BaseElement second) where T : class
        {
            return ReferenceEquals(BaseElement.GetFirstOwnerOfType<T>(first), BaseElement.GetFirstOwnerOfType<T>(second));
        }

        #endregion

        #region Checks

        /// <summary>
        /// Describes an element for a message: its kind and its name, e.g. "EcuInstance 'Ecu1'".
        /// </summary>
        internal static string Describe(BaseElement element)
        {
            if (element == null)
            {
                return "no element";
            }
            return GetKindName(element.GetType()) + " '" + element.Name + "'";
        }

        /// <summary>
        /// Returns the kind of an element type: its name without the "Value" suffix.
        /// </summary>
        internal static string GetKindName(Type type)
        {
            string kind = type.Name;
            if (kind.EndsWith("Value", StringComparison.Ordinal) && kind.Length > "Value".Length)
            {
                kind = kind.Substring(0, kind.Length - "Value".Length);
            }
            return kind;
        }

        /// <summary>
        /// Returns the reason why the owner may not be changed, or null when it may.
        /// </summary>
        internal static string GetNotWriteableReason(BaseElement owner)
        {
            if (owner == null)
            {
                return "there is no owner";
            }
            if (owner.IsDeleted)
            {
                return Describe(owner) + " is deleted";
            }
            if (!owner.IsWriteable)
            {
                return Describe(owner) + " is read-only";
            }
            return null;
        }

        /// <summary>
        /// Answers whether the owner may be changed (e.g. get a new element): it is writeable and
        /// not deleted.
        /// </summary>
        internal static bool CanChange(BaseElement owner)
        {
            return GetNotWriteableReason(owner) == null;
        }

        /// <summary>
        /// Answers whether the item, which has no owner yet, may be added to the owner's list:
        /// the owner is writeable and not deleted, the item is not deleted, not owned, not in the
        /// list, and fits the owner (misfit returns null, or the reason why it does not).
        /// </summary>
        internal static ElementCheckResult CheckAdd<TOwner, T>(TOwner owner, EntityList<T> list, T item, Func<TOwner, T, string> misfit)
            where TOwner : BaseElement
            where T : BaseElement
        {
            if (item == null)
            {
                return ElementCheckResult.Failure("No element was given to add to " + Describe(owner) + ".");
            }
            string reason = GetNotWriteableReason(owner);
            if (reason == null && item.IsDeleted)
            {
                reason = Describe(item) + " is deleted";
            }
            if (reason == null && item.Owner != null)
            {
                reason = list.Contains(item) ? "it is already there" : "it belongs to " + Describe(item.Owner);
            }
            if (reason == null && misfit != null)
            {
                reason = misfit(owner, item);
            }
            return reason == null ? ElementCheckResult.Success : Refuse(item, "added to", owner, reason);
        }

        /// <summary>
        /// Adds the item to the list when <see cref="CheckAdd"/> allows it; the item keeps its name
        /// unless the name is taken in the list, then it gets a unique one. Returns the check's
        /// result.
        /// </summary>
        internal static ElementCheckResult TryAdd<TOwner, T>(TOwner owner, EntityList<T> list, T item, Func<TOwner, T, string> misfit)
            where TOwner : BaseElement
            where T : BaseElement
        {
            ElementCheckResult result = CheckAdd(owner, list, item, misfit);
            if (result)
            {
                item.Name = CreateUniqueName(list, item, item.Name);
                list.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Creates a TNew with a default name that is unique in the list (its kind and a number)
        /// and adds it; returns null when the owner may not be changed.
        /// </summary>
        internal static TNew AddNew<T, TNew>(BaseElement owner, EntityList<T> list)
            where T : BaseElement
            where TNew : T, new()
        {
            if (!CanChange(owner))
            {
                return null;
            }
            TNew item = new TNew();
            item.Name = CreateUniqueName(list, item, null);
            list.Add(item);
            return item;
        }

        /// <summary>
        /// Answers whether the item may be moved from the source list of its owner to the index
        /// of the target list: the item is in the source list, both owners are writeable and not
        /// deleted, the target list's owner is a TOwner, the index lies within the target list,
        /// and the item fits the target's owner.
        /// </summary>
        internal static ElementCheckResult CheckMove<TOwner, T>(TOwner owner, EntityList<T> source, T item, EntityList<T> target, int index, Func<TOwner, T, string> misfit)
            where TOwner : BaseElement
            where T : BaseElement
        {
            if (item == null)
            {
                return ElementCheckResult.Failure("No element was given to move from " + Describe(owner) + ".");
            }
            TOwner targetOwner = target != null ? target.Owner as TOwner : null;
            string reason = null;
            if (!source.Contains(item))
            {
                reason = "it is not in " + Describe(owner);
            }
            if (reason == null)
            {
                reason = GetNotWriteableReason(owner);
            }
            if (reason == null && targetOwner == null)
            {
                reason = "the target is no list of a " + GetKindName(typeof(TOwner));
            }
            if (reason == null)
            {
                reason = GetNotWriteableReason(targetOwner);
            }
            if (reason == null && (index < 0 || index > target.Count))
            {
                reason = "the position " + index.ToString(CultureInfo.InvariantCulture) + " lies outside the target list";
            }
            if (reason == null && target != source && misfit != null)
            {
                reason = misfit(targetOwner, item);
            }
            return reason == null ? ElementCheckResult.Success : Refuse(item, "moved to", targetOwner ?? (BaseElement)owner, reason);
        }

        /// <summary>
        /// Moves the item when <see cref="CheckMove"/> allows it and returns the check's result.
        /// Within one list the item is moved to the index (the end for an index equal to the
        /// count); into another list it is inserted at the index, renamed when its name is taken
        /// there.
        /// </summary>
        internal static ElementCheckResult MoveTo<TOwner, T>(TOwner owner, EntityList<T> source, T item, EntityList<T> target, int index, Func<TOwner, T, string> misfit)
            where TOwner : BaseElement
            where T : BaseElement
        {
            ElementCheckResult result = CheckMove(owner, source, item, target, index, misfit);
            if (result)
            {
                if (target == source)
                {
                    source.Move(source.IndexOf(item), Math.Min(index, source.Count - 1));
                }
                else
                {
                    item.Name = CreateUniqueName(target, item, item.Name);
                    source.MoveItemTo(item, target, index);
                }
            }
            return result;
        }

        #endregion

        #region Names

        /// <summary>
        /// Returns a name for the item that no other element of the list has (compared without
        /// regard to case): the wanted name if it is free; else the wanted name followed by "_"
        /// and the first free number; with no wanted name, the item's kind followed by the first
        /// free number, e.g. "EcuInstance1".
        /// </summary>
        internal static string CreateUniqueName(IEnumerable<BaseElement> list, BaseElement item, string wanted)
        {
            HashSet<string> taken = new HashSet<string>(
                list.Where(element => element != item && element.Name != null).Select(element => element.Name),
                StringComparer.OrdinalIgnoreCase);
            string prefix;
            if (string.IsNullOrEmpty(wanted))
            {
                prefix = GetKindName(item.GetType());
            }
            else if (!taken.Contains(wanted))
            {
                return wanted;
            }
            else
            {
                prefix = wanted + "_";
            }
            for (int number = 1; ; number++)
            {
                string candidate = prefix + number.ToString(CultureInfo.InvariantCulture);
                if (!taken.Contains(candidate))
                {
                    return candidate;
                }
            }
        }

        #endregion

        #region Private

        private static ElementCheckResult Refuse(BaseElement item, string action, BaseElement owner, string reason)
        {
            return ElementCheckResult.Failure(Describe(item) + " cannot be " + action + " " + Describe(owner) + ": " + reason + ".");
        }

        #endregion
    }
}
