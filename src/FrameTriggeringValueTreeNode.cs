using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A tree node representing a frame triggering of a physical channel.
    /// </summary>
    public class FrameTriggeringValueTreeNode : NamedEntityTreeNode<FrameTriggeringValue>
    {
        /// <summary>
        /// Constructs a FrameTriggeringValueTreeNode object.
        /// </summary>
        public FrameTriggeringValueTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }
    }
}
