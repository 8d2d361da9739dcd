namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A CAN connector: it connects a CAN controller of its ECU instance to a CAN channel.
    /// </summary>
    public class CanCommunicationConnectorValue : CommunicationConnectorValue
    {
        internal override BusKind BusKind
        {
            get { return BusKind.Can; }
        }
    }
}
