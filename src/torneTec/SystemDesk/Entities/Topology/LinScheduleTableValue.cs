using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A schedule table of a LIN channel.
    /// </summary>
    public class LinScheduleTableValue : BaseElement
    {
    }
}
