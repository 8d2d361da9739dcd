using System;
using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Collections
{
    /// <summary>
    /// The folder node of a collection. Unlike a plain folder it decides itself whether it can
    /// paste, and raises its own paste handlers.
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
            get { return canPasteEntity != null && canPasteEntity(); }
        }

        public override void Paste()
        {
            if (CanPaste)
            {
                RaisePaste();
            }
        }

        private Func<bool> canPasteEntity;
    }
}
