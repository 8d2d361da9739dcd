// Stand-in for the licence server of the host installation, which grants licences for optional
// features by name. This build has no licence server: every request is refused, whatever
// licence is asked for, and no key, setting or start-up option changes that.

using System;

namespace Licensing
{
    /// <summary>
    /// The licence server. In this build it grants no licence.
    /// </summary>
    public static class LicenseServer
    {
        /// <summary>
        /// Requests the named licence; returns whether it is granted, which here is never.
        /// </summary>
        /// <param name="licenseName">The name of the licence.</param>
        public static bool RequestLicense(string licenseName)
        {
            if (licenseName == null)
            {
                throw new ArgumentNullException("licenseName");
            }
            return false;
        }
    }
}
