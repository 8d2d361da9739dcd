using System;
using torneTec.SystemDesk.Core;

namespace torneTec.SystemDesk.Entities.Topology.TreeNodes.Messages
{
    /// <summary>
    /// This class represents the LicenseNotAvailableErrorMessage which is raised if code-based RTA features are used while the needed license is not availlable.
    /// </summary>
    public class LicenseNotAvailableErrorMessage : RawMessage
    {
        /// <summary>
        /// The only constructor of this class.
        /// </summary>
        /// <param name="ActionFailed">User action, causing the message (String used to generate 'Doing ActionFailed caused an error' message)</param>
        /// <param name="LicenseType">The license type required for doing 'ActionFailed'</param>
        public LicenseNotAvailableErrorMessage(string ActionFailed, string LicenseType)
            : base(Severity.Error)
        {
            ModuleName = "TopologyTreeNodes";
            // Module 101 / sub-module 950 is shared by all topology tree node messages, so
            // MessageCode (1000 here) must stay unique within this set.
            MainModuleNumber = 101;
            SubModuleNumber = 950;
            MessageCode = 1000;
            DialogFormat = DialogFormat.HeadlineOnly;

            // Parameters are positional: the action first, then the licence type.
            AddParameter(ActionFailed);
            AddParameter(LicenseType);
        }
    }
}
