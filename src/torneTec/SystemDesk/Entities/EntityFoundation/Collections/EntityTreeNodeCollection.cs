using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Collections
{
    /// <summary>
    /// Keeps one tree node per entity of an entity list.
    /// </summary>
    public class EntityTreeNodeCollection<TN, TE> : TreeNodeCollectionBase<TN, TE>
        where TN : EntityTreeNode<TE>
        where TE : BaseElement
    {
        /// <summary>
        /// Creates a new entity for the collection's add command.
        /// </summary>
        public delegate TE CreateEntityDelegate();

        public EntityTreeNodeCollection(string folderName)
            : base(folderName)
        {
        }

        public EntityTreeNodeCollection(string folderName, int imageIndex)
            : base(folderName)
        {
        }

        /// <summary>
        /// Sets the method that creates a new entity.
        /// </summary>
        public CreateEntityDelegate CreateEntity
        {
            set { createEntity = value; }
        }

        /// <summary>
        /// Gets or sets the entity list the nodes follow; null unbinds the collection.
        /// </summary>
        public IEntityList<TE> SourceCollection
        {
            get { return sourceCollection; }
            set
            {
                IBindingList oldSource = sourceCollection;
                sourceCollection = value;
                ChangeSource(oldSource, value);
            }
        }

        protected override IEnumerable<TE> Entities
        {
            get { return (IEnumerable<TE>)sourceCollection ?? new TE[0]; }
        }

        protected override IList ContextList
        {
            get { return sourceCollection as IList; }
        }

        /// <summary>
        /// Creates a new entity with CreateEntity, then selects its node for renaming.
        /// </summary>
        public void AddNewEntity()
        {
            TE entity = createEntity == null ? null : createEntity();
            if (entity != null)
            {
                SelectAndEditChild(entity);
            }
        }

        /// <summary>
        /// Moves the entity one place up in the source list.
        /// </summary>
        public void MoveUpEntity(TE entity)
        {
            EntityList<TE> list = sourceCollection as EntityList<TE>;
            int index = list == null ? -1 : list.IndexOf(entity);
            if (index > 0)
            {
                list.Move(index, index - 1);
            }
        }

        /// <summary>
        /// Moves the entity one place down in the source list.
        /// </summary>
        public void MoveDownEntity(TE entity)
        {
            EntityList<TE> list = sourceCollection as EntityList<TE>;
            int index = list == null ? -1 : list.IndexOf(entity);
            if (index >= 0 && index < list.Count - 1)
            {
                list.Move(index, index + 1);
            }
        }

        private IEntityList<TE> sourceCollection;
        private CreateEntityDelegate createEntity;
    }
}
