using System;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Core
{
    /// <summary>
    /// The arguments of a label edit (rename) of a tree node.
    /// </summary>
    public class EntityTreeNodeLabelEditEventArgs : EventArgs
    {
        public EntityTreeNodeLabelEditEventArgs(string label)
        {
            Label = label;
        }

        /// <summary>
        /// Gets the new label; null when the edit was ended without a change.
        /// </summary>
        public string Label { get; private set; }

        /// <summary>
        /// Gets or sets whether the edit is cancelled.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
