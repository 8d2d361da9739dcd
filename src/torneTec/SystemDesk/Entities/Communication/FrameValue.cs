using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Communication
{
    /// <summary>
    /// A frame of the system's network communication.
    /// </summary>
    public class FrameValue : BaseElement
    {
        /// <summary>
        /// Gets or sets whether the frame is a LIN frame; LIN frames are triggered on LIN
        /// channels only, the others never on LIN channels.
        /// </summary>
        public bool IsLinFrame { get; set; }
    }
}
