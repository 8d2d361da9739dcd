using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A tree node representing a signal port of a communication connector.
    /// </summary>
    public class SignalPortValueTreeNode : NamedEntityTreeNode<SignalPortValue>
    {
        /// <summary>
        /// Constructs a SignalPortValueTreeNode object.
        /// </summary>
        public SignalPortValueTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }
    }
}
