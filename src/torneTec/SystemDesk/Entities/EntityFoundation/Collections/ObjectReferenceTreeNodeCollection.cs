/*
 * Shows one tree node per reference in a bound reference list for which CheckGetTarget returns
 * true and whose Target is a TE. Setting SourceCollection moves the ListChanged subscription from
 * the old list to the new one and resynchronizes. Each synchronization reads Entities afresh, so a
 * reference that stops qualifying loses its node.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Collections
{
    /// <summary>
    /// Keeps one tree node per resolvable target of a list of references.
    /// </summary>
    public class ObjectReferenceTreeNodeCollection<TN, TE> : TreeNodeCollectionBase<TN, TE>
        where TN : ObjectReferenceTreeNode<TE>
        where TE : BaseElement
    {
        /// <summary>
        /// Passes null as the folder name, so FolderName stays null.
        /// </summary>
        public ObjectReferenceTreeNodeCollection()
            : base(null)
        {
        }

        /// <summary>
        /// Gets or sets the reference list the nodes follow; null unbinds the collection.
        /// </summary>
        public IEntityList<ObjectReference> SourceCollection
        {
            get { return sourceCollection; }
            set
            {
                // Keeps the old list so ChangeSource can unhook its ListChanged handler; a null
                // old or new list is skipped there.
                IBindingList oldSource = sourceCollection;
                sourceCollection = value;
                ChangeSource(oldSource, value);
            }
        }

        protected override IEnumerable<TE> Entities
        {
            get
            {
                if (sourceCollection == null)
                {
                    return new TE[0];
                }
                // Example: for references A (check true, target a TE), B (check false) and C
                // (check true, target of another type), only A's target is yielded, in list order.
                return sourceCollection.Where(reference => reference.CheckGetTarget()).Select(reference => reference.Target).OfType<TE>();
            }
        }

        protected override IList ContextList
        {
            get { return sourceCollection as IList; }
        }

        private IEntityList<ObjectReference> sourceCollection;
    }
}
