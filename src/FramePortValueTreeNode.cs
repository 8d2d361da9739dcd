using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A tree node representing a frame port of a communication connector.
    /// </summary>
    public class FramePortValueTreeNode : NamedEntityTreeNode<FramePortValue>
    {
        /// <summary>
        /// Constructs a FramePortValueTreeNode object.
        /// </summary>
        public FramePortValueTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }
    }
}
