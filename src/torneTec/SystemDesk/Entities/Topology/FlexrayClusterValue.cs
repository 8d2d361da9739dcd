namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A FlexRay cluster; its channels are FlexRay channels.
    /// </summary>
    public class FlexrayClusterValue : CommunicationClusterValue
    {
        internal override BusKind BusKind
        {
            get { return BusKind.Flexray; }
        }
    }
}
