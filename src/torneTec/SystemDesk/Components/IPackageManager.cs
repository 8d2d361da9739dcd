namespace torneTec.SystemDesk.Components
{
    /// <summary>
    /// The host's package manager view, handed to the tree as a service.
    /// </summary>
    public interface IPackageManager
    {
        /// <summary>
        /// Shows the element in the package manager.
        /// </summary>
        void Locate(object element);
    }
}
