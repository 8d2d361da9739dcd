using torneTec.SystemDesk.Entities.EcuConfigurations;

namespace torneTec.SystemDesk.Components
{
    /// <summary>
    /// The host's BSW plug-in manager, handed to the tree as a service.
    /// </summary>
    public interface IBswPluginManager
    {
        /// <summary>
        /// Gets the default ECU configurations the plug-ins offer; null or empty when there are none.
        /// </summary>
        IEcuDefaultConfiguration[] GetEcuDefaultPreferenceConfigurations();

        /// <summary>
        /// Applies the chosen default configuration to the ECU configuration.
        /// </summary>
        void CreateDefaultConfigurations(EcuConfiguration ecuConfiguration, IEcuDefaultConfiguration defaultConfiguration);
    }
}
