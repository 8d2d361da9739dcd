namespace torneTec.SystemDesk.Entities.Communication
{
    /// <summary>
    /// A signal port of a communication connector.
    /// </summary>
    public class SignalPortValue : CommConnectorPortValue
    {
    }
}
