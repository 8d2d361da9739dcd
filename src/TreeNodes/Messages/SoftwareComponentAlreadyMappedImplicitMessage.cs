using torneTec.SystemDesk.Core;

namespace torneTec.SystemDesk.Entities.Topology.TreeNodes.Messages
{
    /// <summary>
    /// This class represents the SoftwareComponentAlreadyMappedImplicitMessage which is raised if a composition is first mapped to an ECU
    /// and then a component of that composition shall be mapped to another ECU.
    /// </summary>
    public class SoftwareComponentAlreadyMappedImplicitMessage : RawMessage
    {
        /// <summary>
        /// The only constructor of this class.
        /// </summary>
        /// <param name="swcName">The name of the software component</param>
        public SoftwareComponentAlreadyMappedImplicitMessage(string swcName)
            : base(Severity.Error)
        {
            ModuleName = "TopologyTreeNodes";
            MainModuleNumber = 101;
            SubModuleNumber = 950;
            // Code 1001 in the shared 101/950 range. As an error shown headline only, it can only
            // be acknowledged.
            MessageCode = 1001;
            DialogFormat = DialogFormat.HeadlineOnly;

            // The single parameter is the component name.
            AddParameter(swcName);
        }
    }
}
