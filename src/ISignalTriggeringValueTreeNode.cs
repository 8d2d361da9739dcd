using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A tree node representing a signal triggering of a physical channel.
    /// </summary>
    public class ISignalTriggeringValueTreeNode : NamedEntityTreeNode<ISignalTriggeringValue>
    {
        /// <summary>
        /// Constructs a ISignalTriggeringValueTreeNode object.
        /// </summary>
        public ISignalTriggeringValueTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }
    }
}
