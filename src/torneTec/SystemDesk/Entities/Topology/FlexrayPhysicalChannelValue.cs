namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A physical channel of a FlexRay cluster.
    /// </summary>
    public class FlexrayPhysicalChannelValue : PhysicalChannelValue
    {
        internal override BusKind BusKind
        {
            get { return BusKind.Flexray; }
        }
    }
}
