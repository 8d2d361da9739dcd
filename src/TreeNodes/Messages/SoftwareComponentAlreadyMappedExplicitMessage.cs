using torneTec.SystemDesk.Core;

namespace torneTec.SystemDesk.Entities.Topology.TreeNodes.Messages
{
    /// <summary>
    /// This class represents the SoftwareComponentAlreadyMappedExplicitMessage which is raised if a component is already mapped to another ECU
    /// and then this component is placed independently on another ECU.
    /// </summary>
    public class SoftwareComponentAlreadyMappedExplicitMessage : RawMessage
    {
        /// <summary>
        /// The only constructor of this class.
        /// </summary>
        /// <param name="swcName">The name of the software component</param>
        public SoftwareComponentAlreadyMappedExplicitMessage(string swcName, string srcEcuName, string trgtEcuName)
            : base(Severity.Warning)
        {
            ModuleName = "TopologyTreeNodes";
            MainModuleNumber = 101;
            SubModuleNumber = 950;
            // Code 1002 in the shared 101/950 range.
            MessageCode = 1002;
            // This one is a Warning with a Cancel/Ok dialog, so the user can decide whether to go
            // on, unlike the headline-only error messages.
            DialogFormat = DialogFormat.DialogBoxCancelOk;

            // Parameters are positional: the component, then the source ECU, then the target ECU.
            AddParameter(swcName);
            AddParameter(srcEcuName);
            AddParameter(trgtEcuName);
        }
    }
}
