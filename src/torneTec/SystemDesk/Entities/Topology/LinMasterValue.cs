namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A LIN master controller; LIN connectors use it.
    /// </summary>
    public class LinMasterValue : CommunicationControllerValue
    {
        internal override BusKind BusKind
        {
            get { return BusKind.Lin; }
        }
    }
}
