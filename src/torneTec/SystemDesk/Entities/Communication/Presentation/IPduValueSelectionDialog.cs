using torneTec.SystemDesk.DialogFoundation;

namespace torneTec.SystemDesk.Entities.Communication.Presentation
{
    /// <summary>
    /// Lists the I-PDUs of the network communication.
    /// </summary>
    public class IPduValueSelectionDialog : ElementSelectionDialog
    {
        public IPduValueSelectionDialog(CommunicationValue communication, IDialogManager dialogManager)
            : base("Select I-PDU", communication.IPdus, dialogManager)
        {
        }
    }
}
