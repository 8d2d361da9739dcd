namespace torneTec.SystemDesk.Entities.Communication
{
    /// <summary>
    /// A frame port of a communication connector.
    /// </summary>
    public class FramePortValue : CommConnectorPortValue
    {
    }
}
