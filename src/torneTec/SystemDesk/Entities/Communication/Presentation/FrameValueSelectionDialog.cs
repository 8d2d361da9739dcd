using System.Linq;
using torneTec.SystemDesk.DialogFoundation;

namespace torneTec.SystemDesk.Entities.Communication.Presentation
{
    /// <summary>
    /// Lists the frames of the network communication: its LIN frames, or the others.
    /// </summary>
    public class FrameValueSelectionDialog : ElementSelectionDialog
    {
        /// <summary>
        /// Which frames the dialog lists.
        /// </summary>
        public enum SelectionTypes
        {
            /// <summary>The frames that are not LIN frames.</summary>
            Fd,
            /// <summary>The LIN frames.</summary>
            Lin
        }

        public FrameValueSelectionDialog(CommunicationValue communication, IDialogManager dialogManager, SelectionTypes selectionType)
            : base("Select Frame", communication.Frames.Where(frame => frame.IsLinFrame == (selectionType == SelectionTypes.Lin)), dialogManager)
        {
        }
    }
}
