using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Communication
{
    /// <summary>
    /// An I-PDU group of the system's network communication; ECU instances reference the groups they use.
    /// </summary>
    public class IPduGroupValue : BaseElement
    {
    }
}
