// Stand-in for the host's IDE adapter, which the navigator receives as a service (IIdeAdapter).
// The real one asks the configured IDE for the working directory of an ECU configuration's
// project. This one joins a base folder given to its constructor with the configuration's name.

using System;
using System.IO;

using torneTec.SystemDesk.Components;
using torneTec.SystemDesk.Entities.EcuConfigurations;

namespace Host
{
    /// <summary>
    /// An IDE adapter whose working directories lie in one base folder.
    /// </summary>
    public class IdeAdapter : IIdeAdapter
    {
        /// <summary>
        /// Creates an adapter whose working directories lie in the base folder.
        /// </summary>
        /// <param name="baseFolder">The folder holding the working directories.</param>
        public IdeAdapter(string baseFolder)
        {
            if (baseFolder == null)
            {
                throw new ArgumentNullException("baseFolder");
            }
            this.baseFolder = baseFolder;
        }

        /// <summary>
        /// Returns the base folder joined with the configuration's name.
        /// </summary>
        /// <param name="ecuConfiguration">The ECU configuration.</param>
        public string GetDefaultWorkingDirectory(EcuConfiguration ecuConfiguration)
        {
            if (ecuConfiguration == null)
            {
                throw new ArgumentNullException("ecuConfiguration");
            }
            return Path.Combine(baseFolder, ecuConfiguration.Name ?? string.Empty);
        }

        private readonly string baseFolder;
    }
}
