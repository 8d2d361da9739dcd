namespace torneTec.SystemDesk.Components
{
    /// <summary>
    /// A default ECU configuration offered by the BSW plug-in manager. What a list shows of it is
    /// its ToString.
    /// </summary>
    public interface IEcuDefaultConfiguration
    {
        /// <summary>
        /// Gets the description of the configuration.
        /// </summary>
        string Description { get; }
    }
}
