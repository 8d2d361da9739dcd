using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Communication
{
    /// <summary>
    /// A port of a communication connector. Its direction is that of the connector's list it was
    /// last added to, and a copy keeps it.
    /// </summary>
    public class CommConnectorPortValue : BaseElement
    {
        /// <summary>
        /// Gets the direction of the port: IN in an incoming list, OUT in an outgoing list.
        /// </summary>
        public CommunicationDirectionType CommunicationDirection { get; internal set; }
    }
}
