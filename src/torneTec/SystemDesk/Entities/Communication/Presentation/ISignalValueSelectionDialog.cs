using torneTec.SystemDesk.DialogFoundation;

namespace torneTec.SystemDesk.Entities.Communication.Presentation
{
    /// <summary>
    /// Lists the signals of the network communication.
    /// </summary>
    public class ISignalValueSelectionDialog : ElementSelectionDialog
    {
        public ISignalValueSelectionDialog(CommunicationValue communication, IDialogManager dialogManager)
            : base("Select Signal", communication.ISignals, dialogManager)
        {
        }
    }
}
