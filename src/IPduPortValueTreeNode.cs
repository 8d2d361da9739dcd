using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A tree node representing an I-PDU port of a communication connector.
    /// </summary>
    public class IPduPortValueTreeNode : NamedEntityTreeNode<IPduPortValue>
    {
        /// <summary>
        /// Constructs a IPduPortValueTreeNode object.
        /// </summary>
        public IPduPortValueTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }
    }
}
