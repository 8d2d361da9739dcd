/*
 * Shows only the entities of the source list that pass a predicate. A private list is rebuilt from
 * the source through the filter whenever the source changes. This happens before the base
 * collection handles the change, and Entities and ContextList both return that list, so the nodes
 * and the context actions see only accepted entities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Collections
{
    /// <summary>
    /// Keeps one tree node per entity of an entity list that the filter accepts.
    /// </summary>
    public class FilteredEntityTreeNodeCollection<TN, TE> : EntityTreeNodeCollection<TN, TE>
        where TN : EntityTreeNode<TE>
        where TE : BaseElement
    {
        public FilteredEntityTreeNodeCollection(string folderName, int imageIndex, Predicate<TE> filter)
            : base(folderName, imageIndex)
        {
            this.filter = filter;
        }

        /// <summary>
        /// Same as the other constructor, but passes null as the single base argument instead of a
        /// folder name and image index.
        /// </summary>
        public FilteredEntityTreeNodeCollection(Predicate<TE> filter)
            : base(null)
        {
            this.filter = filter;
        }

        /// <summary>
        /// Reads the source list again through the filter.
        /// </summary>
        public void SynchronizeFilterSourceCollection()
        {
            // Rebuilt from scratch each time and in source order; a null source leaves it empty.
            filtered.Clear();
            if (SourceCollection != null)
            {
                foreach (TE entity in SourceCollection.Where(entity => filter(entity)))
                {
                    filtered.Add(entity);
                }
            }
        }

        protected override void OnSourceChanged()
        {
            // The filtered list is rebuilt first, because the base handling reads Entities, which
            // returns it.
            SynchronizeFilterSourceCollection();
            base.OnSourceChanged();
        }

        protected override IEnumerable<TE> Entities
        {
            get { return filtered; }
        }

        /// <summary>
        /// The accepted entities.
        /// </summary>
        protected override IList ContextList
        {
            get { return filtered; }
        }

        private readonly Predicate<TE> filter;
        private readonly EntityList<TE> filtered = new EntityList<TE>(null);
    }
}
