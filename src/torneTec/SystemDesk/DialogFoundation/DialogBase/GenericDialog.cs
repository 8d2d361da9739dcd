/*
 * Base form for dialogs: a filled main panel holds the contents panel, and a 35-pixel strip at the
 * bottom holds the OK, Cancel and Help buttons. OK and Cancel close the form with their
 * DialogResult and are also the Enter and Escape buttons. Help only forwards to the virtual
 * OnButtonHelpClicked, which does nothing unless a subclass overrides it. Subclasses put their own
 * controls into panelContents.
 */
using System;
using System.Windows.Forms;

namespace torneTec.SystemDesk.DialogFoundation.DialogBase
{
    /// <summary>
    /// The base of the tool's dialogs: the contents panel inside the main panel, and OK, Cancel
    /// and Help buttons below it.
    /// </summary>
    public class GenericDialog : Form
    {
        public GenericDialog()
        {
            panelMain = new Panel { Dock = DockStyle.Fill };
            panelContents = new Panel { Dock = DockStyle.Fill };
            panelMain.Controls.Add(panelContents);

            buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            buttonHelp = new Button { Text = "Help", Anchor = AnchorStyles.Top | AnchorStyles.Right };
            // The click goes through a lambda into the virtual method, so an override in a
            // subclass is the one called.
            buttonHelp.Click += (sender, e) => OnButtonHelpClicked(sender, e);

            Panel panelButtons = new Panel { Dock = DockStyle.Bottom, Height = 35 };
            // The buttons sit 246, 165 and 84 pixels left of the strip's width at construction
            // time, 81 pixels apart. The right anchor keeps that distance when the strip is
            // resized.
            buttonOk.Location = new System.Drawing.Point(panelButtons.Width - 246, 6);
            buttonCancel.Location = new System.Drawing.Point(panelButtons.Width - 165, 6);
            buttonHelp.Location = new System.Drawing.Point(panelButtons.Width - 84, 6);
            panelButtons.Controls.AddRange(new Control[] { buttonOk, buttonCancel, buttonHelp });

            // WinForms docks controls in reverse z-order, and the control added first ends up on
            // top and is docked last. So the bottom strip takes its height first and the Fill
            // panel gets the rest.
            Controls.Add(panelMain);
            Controls.Add(panelButtons);
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// Called when the Help button is clicked.
        /// </summary>
        public virtual void OnButtonHelpClicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Protected so subclasses can fill the panels and change the buttons.
        /// </summary>
        protected Panel panelMain;
        protected Panel panelContents;
        protected Button buttonOk;
        protected Button buttonCancel;
        protected Button buttonHelp;
    }
}
