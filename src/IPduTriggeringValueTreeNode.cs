using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A tree node representing an I-PDU triggering of a physical channel.
    /// </summary>
    public class IPduTriggeringValueTreeNode : NamedEntityTreeNode<IPduTriggeringValue>
    {
        /// <summary>
        /// Constructs a IPduTriggeringValueTreeNode object.
        /// </summary>
        public IPduTriggeringValueTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }
    }
}
