namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A FlexRay communication controller; FlexRay connectors use it.
    /// </summary>
    public class FlexrayCommunicationControllerValue : CommunicationControllerValue
    {
        internal override BusKind BusKind
        {
            get { return BusKind.Flexray; }
        }
    }
}
