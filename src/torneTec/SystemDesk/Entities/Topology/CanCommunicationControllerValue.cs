namespace torneTec.SystemDesk.Entities.Topology
{
    /// <summary>
    /// A CAN communication controller; CAN connectors use it.
    /// </summary>
    public class CanCommunicationControllerValue : CommunicationControllerValue
    {
        internal override BusKind BusKind
        {
            get { return BusKind.Can; }
        }
    }
}
