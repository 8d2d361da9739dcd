using System;

namespace torneTec.SystemDesk.Components
{
    /// <summary>
    /// A command whose PrimaryEvent runs when it is invoked while enabled.
    /// </summary>
    public class GuiCommand : IGuiCommand
    {
        public GuiCommand(string text, string description, string toolTip)
        {
            Text = text;
            Description = description;
            ToolTip = toolTip;
            enabled = true;
        }

        /// <summary>
        /// Constructs a command whose PrimaryEvent runs the handler.
        /// </summary>
        public GuiCommand(string text, string description, string toolTip, EventHandler primaryEventHandler)
            : this(text, description, toolTip)
        {
            PrimaryEvent += primaryEventHandler;
        }

        public string Text { get; private set; }

        public string Description { get; private set; }

        public string ToolTip { get; private set; }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    if (EnabledChanged != null)
                    {
                        EnabledChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        public event EventHandler EnabledChanged;

        /// <summary>
        /// Raised when the command is invoked while enabled.
        /// </summary>
        public event EventHandler PrimaryEvent;

        public void Invoke()
        {
            if (Enabled && PrimaryEvent != null)
            {
                PrimaryEvent(this, EventArgs.Empty);
            }
        }

        private bool enabled;
    }
}
