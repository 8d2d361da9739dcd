using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A tree node representing a schedule table of a LIN physical channel.
    /// </summary>
    public class LinScheduleTableValueTreeNode : NamedEntityTreeNode<LinScheduleTableValue>
    {
        /// <summary>
        /// Constructs a LinScheduleTableValueTreeNode object.
        /// </summary>
        public LinScheduleTableValueTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }
    }
}
