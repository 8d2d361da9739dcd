using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Communication
{
    /// <summary>
    /// A tree node representing an I-PDU group an ECU instance refers to.
    /// </summary>
    public class IPduGroupValueRefTreeNode : ObjectReferenceTreeNode<IPduGroupValue>
    {
        /// <summary>
        /// Constructs an IPduGroupValueRefTreeNode object.
        /// </summary>
        public IPduGroupValueRefTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }
    }
}
