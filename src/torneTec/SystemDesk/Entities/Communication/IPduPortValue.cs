namespace torneTec.SystemDesk.Entities.Communication
{
    /// <summary>
    /// A PDU port of a communication connector.
    /// </summary>
    public class IPduPortValue : CommConnectorPortValue
    {
    }
}
