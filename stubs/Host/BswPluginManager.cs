// Stand-in for the host's BSW plug-in manager, which the navigator receives as a service
// (IBswPluginManager). The real one collects the default ECU configurations of the installed
// basic-software plug-ins and lets the chosen plug-in fill the new ECU configuration. This one
// offers the default configurations given to its constructor, and applying one records its name
// on the ECU configuration (EcuConfiguration.DefaultConfigurationName).

using System;
using System.Linq;

using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Entities.EcuConfigurations;

namespace Host
{
    /// <summary>
    /// A BSW plug-in manager offering a fixed set of default ECU configurations.
    /// </summary>
    public class BswPluginManager : IBswPluginManager
    {
        /// <summary>
        /// Creates a manager offering the configurations, in the order given; none for an empty
        /// list.
        /// </summary>
        /// <param name="configurations">The default configurations offered.</param>
        public BswPluginManager(params DefaultConfiguration[] configurations)
        {
            if (configurations == null)
            {
                throw new ArgumentNullException("configurations");
            }
            this.configurations = configurations.ToArray();
        }

        /// <summary>
        /// Returns the default configurations given to the constructor; an empty array when there
        /// are none.
        /// </summary>
        public IEcuDefaultConfiguration[] GetEcuDefaultPreferenceConfigurations()
        {
            return configurations.Cast<IEcuDefaultConfiguration>().ToArray();
        }

        /// <summary>
        /// Applies the default configuration to the ECU configuration: records its name there.
        /// </summary>
        /// <param name="ecuConfiguration">The ECU configuration to fill.</param>
        /// <param name="defaultConfiguration">The chosen default configuration.</param>
        public void CreateDefaultConfigurations(EcuConfiguration ecuConfiguration, IEcuDefaultConfiguration defaultConfiguration)
        {
            if (ecuConfiguration == null)
            {
                throw new ArgumentNullException("ecuConfiguration");
            }
            if (defaultConfiguration == null)
            {
                throw new ArgumentNullException("defaultConfiguration");
            }
            ecuConfiguration.DefaultConfigurationName = defaultConfiguration.ToString();
        }

        private readonly DefaultConfiguration[] configurations;
    }

    /// <summary>
    /// A default ECU configuration offered by <see cref="BswPluginManager"/>.
    /// </summary>
    public class DefaultConfiguration : IEcuDefaultConfiguration
    {
        /// <summary>
        /// Creates a default configuration.
        /// </summary>
        /// <param name="name">The name, which lists show.</param>
        /// <param name="description">The description.</param>
        public DefaultConfiguration(string name, string description)
        {
            Name = name;
            Description = description;
        }

        /// <summary>
        /// Gets the name of the configuration.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the description of the configuration.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Returns the name, which lists show.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
