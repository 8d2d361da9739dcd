namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A LIN connector: it connects a LIN master or slave controller of its ECU instance to a LIN channel.
    /// </summary>
    public class LinCommunicationConnectorValue : CommunicationConnectorValue
    {
        internal override BusKind BusKind
        {
            get { return BusKind.Lin; }
        }
    }
}
