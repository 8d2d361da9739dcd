using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.Entities.SoftwareSystems.IdeConfiguration;

namespace torneTec.SystemDesk.Entities.EcuConfigurations
{
    /// <summary>
    /// A configuration of an ECU instance's basic software.
    /// </summary>
    public class EcuConfiguration : BaseElement
    {
        /// <summary>
        /// Gets or sets the IDE project settings, which the configuration owns; null when it has
        /// none. Setting them raises PropertyChanged ("IdeProjectConfigData").
        /// </summary>
        public IdeProjectConfig IdeProjectConfigData
        {
            get { return ideProjectConfigData; }
            set { SetOwnedValue(ref ideProjectConfigData, value, "IdeProjectConfigData"); }
        }

        /// <summary>
        /// Gets or sets the name of the default configuration the BSW plug-in manager applied to
        /// this configuration; null when none was applied.
        /// </summary>
        public string DefaultConfigurationName { get; set; }

        private IdeProjectConfig ideProjectConfigData;
    }
}
