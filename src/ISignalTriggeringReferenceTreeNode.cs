using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Entities.SoftwareSystems.SoftwareComponent;

namespace torneTec.SystemDesk.Entities.Topology
{
    #region Class ISignalTriggeringReferenceTreeNode
    /// <summary>
    /// This class represents the tree node picture of the <see cref="ISignalTriggeringValue"/> class.
    /// </summary>
    public class ISignalTriggeringReferenceTreeNode : ObjectReferenceTreeNode<ISignalTriggeringValue>
    {
        #region Constructors
        /// <summary>
        /// The only constructor of this class.
        /// </summary>
        /// <param name="id">The ID of the new node.</param>
        /// <param name="owner">The tree node collection that
        /// shall contain the node.</param>
        public ISignalTriggeringReferenceTreeNode(int id, TreeListNodes owner)
            : base(id, owner)
        {
        }
        #endregion

        #region Overrides of EntityTreeNode

        /// <summary>
        /// This function implements the customization of the default ECU simulator
        /// configurations GUI command.
        /// </summary>
        /// <param name="sender">The 'sender' of the event.</param>
        /// <param name="defaultGuiCommands">The object containing all the customization
        /// conditions.</param>
        /// <param name="contextObject">Context object provided by the application.
        /// Usually this is a <see cref="TreeListColumn"/>.</param>
        public override void OnGetDefaultGuiCommand(object sender, IDefaultGuiCommands defaultGuiCommands, object contextObject)
        {
            // no commands are customized yet, so nothing is done here
        }

        #endregion

        #region Internal Helper Methods

        /// <summary>
        /// This has no effect. Unlike the frame and PDU reference nodes, this class overrides none
        /// of the copy, cut, delete, paste, rename or editing rules, so the base class defaults
        /// apply to signal triggering references.
        /// </summary>
        internal void SynchronizeContainedLists()
        {
        }
        #endregion
    }
    #endregion
}
