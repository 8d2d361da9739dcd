using torneTec.SystemDesk.Core;
using torneTec.SystemDesk.Entities.EcuConfigurations;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.SoftwareSystems.IdeConfiguration
{
    /// <summary>
    /// The IDE project settings of an ECU configuration, which owns them as its
    /// IdeProjectConfigData.
    /// </summary>
    public class IdeProjectConfig : BaseElement
    {
        /// <summary>
        /// Creates the IDE project settings for the ECU configuration, named after it. Assign them
        /// to the configuration's IdeProjectConfigData.
        /// </summary>
        /// <param name="ecuConfiguration">The ECU configuration the settings are for.</param>
        public IdeProjectConfig(EcuConfiguration ecuConfiguration)
        {
            DoAssert.IfArgumentNull(ecuConfiguration, "ecuConfiguration");
            Name = ecuConfiguration.Name;
        }

        /// <summary>
        /// Used when the settings are copied.
        /// </summary>
        private IdeProjectConfig()
        {
        }

        /// <summary>
        /// Gets or sets the working directory of the IDE project.
        /// </summary>
        public string WorkingDirectory { get; set; }
    }
}
