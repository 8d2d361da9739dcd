namespace torneTec.SystemDesk.Entities.Communication
{
    /// <summary>
    /// The direction of a connector port.
    /// </summary>
    public enum CommunicationDirectionType
    {
        /// <summary>An incoming (required) port.</summary>
        IN,
        /// <summary>An outgoing (provided) port.</summary>
        OUT
    }
}
