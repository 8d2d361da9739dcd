namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A LIN cluster; its channels are LIN channels.
    /// </summary>
    public class LinClusterValue : CommunicationClusterValue
    {
        internal override BusKind BusKind
        {
            get { return BusKind.Lin; }
        }
    }
}
