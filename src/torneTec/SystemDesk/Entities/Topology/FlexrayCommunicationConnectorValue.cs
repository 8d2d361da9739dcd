namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A FlexRay connector: it connects a FlexRay controller of its ECU instance to a FlexRay channel.
    /// </summary>
    public class FlexrayCommunicationConnectorValue : CommunicationConnectorValue
    {
        internal override BusKind BusKind
        {
            get { return BusKind.Flexray; }
        }
    }
}
