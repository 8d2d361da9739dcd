namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A CAN cluster; its channels are CAN channels.
    /// </summary>
    public class CanClusterValue : CommunicationClusterValue
    {
        internal override BusKind BusKind
        {
            get { return BusKind.Can; }
        }
    }
}
