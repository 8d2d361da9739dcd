using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Communication
{
    /// <summary>
    /// An I-PDU of the system's network communication.
    /// </summary>
    public class IPduValue : BaseElement
    {
    }
}
