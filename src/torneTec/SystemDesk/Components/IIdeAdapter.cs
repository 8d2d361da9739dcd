using torneTec.SystemDesk.Entities.EcuConfigurations;

namespace torneTec.SystemDesk.Components
{
    /// <summary>
    /// The host's IDE adapter, handed to the tree as a service.
    /// </summary>
    public interface IIdeAdapter
    {
        /// <summary>
        /// Gets the default IDE working directory of the ECU configuration.
        /// </summary>
        string GetDefaultWorkingDirectory(EcuConfiguration ecuConfiguration);
    }
}
