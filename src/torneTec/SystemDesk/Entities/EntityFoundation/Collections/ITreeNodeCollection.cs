using System.Collections;

namespace torneTec.SystemDesk.Entities.EntityFoundation.Collections
{
    /// <summary>
    /// What a folder node asks of the collection whose nodes it holds.
    /// </summary>
    internal interface ITreeNodeCollection
    {
        /// <summary>
        /// Synchronizes the tree nodes with the entities.
        /// </summary>
        void Synchronize(bool expanding);

        /// <summary>
        /// Gets the list the folder's context menu is opened for.
        /// </summary>
        IList ContextList { get; }
    }
}
