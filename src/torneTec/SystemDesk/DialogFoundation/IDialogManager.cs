using System.Windows.Forms;

namespace torneTec.SystemDesk.DialogFoundation
{
    /// <summary>
    /// The host's dialog service, handed to the tree as a service.
    /// </summary>
    public interface IDialogManager
    {
        /// <summary>
        /// Gets the host's main window, which owns the dialogs.
        /// </summary>
        Form MainForm { get; }
    }
}
