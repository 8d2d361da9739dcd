using System.ComponentModel;
using DevExpress.XtraTreeList.Nodes;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Core
{
    /// <summary>
    /// A tree node showing an entity. Its text is the entity's name, refreshed when the name
    /// changes.
    /// </summary>
    /// <typeparam name="TE">The type of the entity.</typeparam>
    public class EntityTreeNode<TE> : EntityTreeNodeBase
    {
        public EntityTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }

        /// <summary>
        /// Gets or sets the entity the node shows.
        /// </summary>
        [Browsable(false)]
        public virtual TE Entity
        {
            get { return entity; }
            set
            {
                Detach();
                entity = value;
                BaseElement element = Element;
                if (element != null)
                {
                    element.PropertyChanged += Entity_PropertyChanged;
                }
                SetTreeNodeText();
            }
        }

        protected internal override BaseElement Element
        {
            get { return entity as BaseElement; }
        }

        /// <summary>
        /// Stops following the entity's changes.
        /// </summary>
        internal void Detach()
        {
            BaseElement element = Element;
            if (element != null)
            {
                element.PropertyChanged -= Entity_PropertyChanged;
            }
        }

        protected override void SetTreeNodeText()
        {
            BaseElement element = Element;
            Text = element == null ? null : element.Name;
        }

        protected override void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                SetTreeNodeText();
            }
        }

        private void Entity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged(sender, e);
        }

        private TE entity;
    }

    /// <summary>
    /// A tree node showing a named entity that the node's owner holds.
    /// </summary>
    public class NamedEntityTreeNode<TE> : EntityTreeNode<TE>
    {
        public NamedEntityTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }
    }

    /// <summary>
    /// A tree node showing the target of a reference.
    /// </summary>
    public class ObjectReferenceTreeNode<TE> : EntityTreeNode<TE>
    {
        public ObjectReferenceTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }
    }
}
