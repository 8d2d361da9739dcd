namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A physical channel of a CAN cluster.
    /// </summary>
    public class CanPhysicalChannelValue : PhysicalChannelValue
    {
        internal override BusKind BusKind
        {
            get { return BusKind.Can; }
        }
    }
}
