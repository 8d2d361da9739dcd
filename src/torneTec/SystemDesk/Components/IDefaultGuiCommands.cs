namespace torneTec.SystemDesk.Components
{
    /// <summary>
    /// The host's default commands of a node (open, properties, ...), which a node may customize.
    /// </summary>
    public interface IDefaultGuiCommands
    {
    }
}
