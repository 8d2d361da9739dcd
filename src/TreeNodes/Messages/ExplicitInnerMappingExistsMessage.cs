using torneTec.SystemDesk.Core;

namespace torneTec.SystemDesk.Entities.Topology.TreeNodes.Messages
{
    /// <summary>
    /// This class represents the ExplicitInnerMappingExistsMessage which is raised if an explicit mapping
    /// of an inner component exists.
    /// </summary>
    public class ExplicitInnerMappingExistsMessage : RawMessage
    {
        /// <summary>
        /// The only constructor of this class.
        /// </summary>
        public ExplicitInnerMappingExistsMessage()
            : base(Severity.Error)
        {
            ModuleName = "TopologyTreeNodes";
            MainModuleNumber = 101;
            SubModuleNumber = 950;
            // Code 1003 in the shared 101/950 range.
            MessageCode = 1003;
            // No parameters are added, so the message can't name the inner component involved.
            DialogFormat = DialogFormat.HeadlineOnly;
        }
    }
}
