using System;
using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Collections
{
    /// <summary>
    /// The folder node of a collection. Given a CanPasteEntity, it decides itself whether it can
    /// paste and raises its own paste handlers; else it hands paste to its entity node, as a plain
    /// folder does.
    /// </summary>
    public class CollectionParentTreeNode<TN, TE> : IntermediateTreeNode
        where TN : EntityTreeNode<TE>
        where TE : BaseElement
    {
        public CollectionParentTreeNode(int id, TreeListNodes owner, TreeNodeCollectionBase<TN, TE> collection)
            : base(id, owner)
        {
            Collection = collection;
        }

        /// <summary>
        /// Sets the method that answers whether the folder can paste.
        /// </summary>
        public Func<bool> CanPasteEntity
        {
            set { canPasteEntity = value; }
        }

        protected override bool CanPasteInternal
        {
            get { return canPasteEntity == null ? base.CanPasteInternal : canPasteEntity(); }
        }

        public override void Paste()
        {
            if (canPasteEntity == null)
            {
                base.Paste();
            }
            else if (CanPaste)
            {
                RaisePaste();
            }
        }

        private Func<bool> canPasteEntity;
    }
}
