using System;

namespace torneTec.SystemDesk.Components
{
    /// <summary>
    /// A command a menu item runs.
    /// </summary>
    public interface IGuiCommand
    {
        string Text { get; }

        string ToolTip { get; }

        /// <summary>
        /// Gets or sets whether the command can run.
        /// </summary>
        bool Enabled { get; set; }

        event EventHandler EnabledChanged;

        /// <summary>
        /// Runs the command when it is enabled.
        /// </summary>
        void Invoke();
    }
}
