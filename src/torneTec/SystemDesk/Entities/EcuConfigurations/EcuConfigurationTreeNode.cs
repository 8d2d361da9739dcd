using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.EcuConfigurations
{
    /// <summary>
    /// A tree node representing an ECU configuration of an ECU instance.
    /// </summary>
    public class EcuConfigurationTreeNode : NamedEntityTreeNode<EcuConfiguration>
    {
        /// <summary>
        /// Constructs an EcuConfigurationTreeNode object.
        /// </summary>
        public EcuConfigurationTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }
    }
}
