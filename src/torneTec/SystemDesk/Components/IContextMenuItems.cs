namespace torneTec.SystemDesk.Components
{
    /// <summary>
    /// The items of a context menu that a tree node fills.
    /// </summary>
    public interface IContextMenuItems
    {
        /// <summary>
        /// Creates, or gets when the key exists, a drop-down item holding the standard items of
        /// its order range.
        /// </summary>
        object CreateOrGetContextDropDownMenuItem(string key, string text, int order);

        /// <summary>
        /// Creates, or gets when the key exists, an item that runs the command.
        /// </summary>
        object CreateOrGetStandardMenuItem(string key, int order, IGuiCommand command);

        /// <summary>
        /// Removes all items.
        /// </summary>
        void Clear();
    }
}
