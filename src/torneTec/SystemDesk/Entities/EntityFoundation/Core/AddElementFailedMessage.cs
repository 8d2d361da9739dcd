using torneTec.SystemDesk.Core;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Core
{
    /// <summary>
    /// The message shown when an element could not be added to the tree's model.
    /// </summary>
    public class AddElementFailedMessage : RawMessage
    {
        /// <param name="reason">The reason; null for a general one.</param>
        public AddElementFailedMessage(string reason)
            : base(Severity.Error)
        {
            ModuleName = "EntityFoundation";
            MainModuleNumber = 100;
            SubModuleNumber = 100;
            MessageCode = 1;
            DialogFormat = DialogFormat.HeadlineOnly;
            AddParameter(reason ?? "The element does not fit here.");
        }
    }
}
