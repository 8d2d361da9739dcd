namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A LIN slave controller; LIN connectors use it.
    /// </summary>
    public class LinSlaveValue : CommunicationControllerValue
    {
        internal override BusKind BusKind
        {
            get { return BusKind.Lin; }
        }
    }
}
