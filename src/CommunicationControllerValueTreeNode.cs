using DevExpress.XtraTreeList.Nodes;
using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Entities;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Topology
{
	/// <summary>
	/// Tree node class for communication controller value entities.
	/// </summary>
	public class CommunicationControllerValueTreeNode : NamedEntityTreeNode<CommunicationControllerValue>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommunicationControllerValueTreeNode"/> class.
		/// </summary>
		/// <param name="id">The TreeListNode id.</param>
		/// <param name="owner">The TreeListNodes owner.</param>
		public CommunicationControllerValueTreeNode(int id, TreeListNodes owner)
			: base(id, owner)
		{
		}

		/// <summary>
		/// Dragover handler for this treenode type
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public override void DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only a writeable controller can accept a drop, and only data in the "CF_Entity"
			// format is considered; every other case falls through to DragDropEffects.None at the
			// end.
			if (this.Entity.IsWriteable &&
				e.Data.GetDataPresent("CF_Entity"))
			{
				object dataObject = e.Data.GetData("CF_Entity");

				// The dragged connector must have the same nearest EcuInstanceValue owner as this
				// controller and must pass CheckAddConnector; only then does the cursor show Link.
				if (dataObject is CommunicationConnectorValue connectorValue &&
					BaseElement.GetFirstOwnerOfType<EcuInstanceValue>(this.Entity) == BaseElement.GetFirstOwnerOfType<EcuInstanceValue>(connectorValue) &&  // ECU instances must match.
					this.Entity.CheckAddConnector(connectorValue))
				{
					// Allow the drop.
					e.Effect = System.Windows.Forms.DragDropEffects.Link;

					// Stop further processing.
					return;
				}
			}

			//Denys the drop.
			e.Effect = System.Windows.Forms.DragDropEffects.None;
		}

		/// <summary>
		/// Dragdrop handler for this treenode type
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public override void DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Repeats the writeable and "CF_Entity" checks from DragOver before the model is
			// changed.
			if (this.Entity.IsWriteable &&
				e.Data.GetDataPresent("CF_Entity"))
			{
				object dataObject = e.Data.GetData("CF_Entity");
				// Any payload that is not a CommunicationConnectorValue is ignored and nothing is
				// added.
				if (dataObject is CommunicationConnectorValue connectorValue)
				{
					this.Entity.AddConnector(connectorValue);
				}
			}
		}
	}
}
