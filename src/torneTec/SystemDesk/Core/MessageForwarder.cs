using System.Collections.Generic;
using System.Windows.Forms;

namespace torneTec.SystemDesk.Core
{
    /// <summary>
    /// Collects the messages of the current context and shows them to the user.
    /// </summary>
    public static class MessageForwarder
    {
        /// <summary>
        /// Gets the messages submitted in the current context.
        /// </summary>
        public static IList<RawMessage> Messages
        {
            get { return messages.AsReadOnly(); }
        }

        /// <summary>
        /// Adds the message to the current context and returns it, so the caller can set its
        /// default button before displaying it.
        /// </summary>
        public static RawMessage SubmitAndReturnMessage(RawMessage message)
        {
            DoAssert.IfArgumentNull(message, "message");
            messages.Add(message);
            return message;
        }

        /// <summary>
        /// Shows the message in a message box and returns the user's answer: Yes for OK, No for
        /// Cancel.
        /// </summary>
        public static DialogResultCode DisplayMessage(RawMessage message)
        {
            DoAssert.IfArgumentNull(message, "message");
            MessageBoxIcon icon = message.Severity == Severity.Error ? MessageBoxIcon.Error : MessageBoxIcon.Warning;
            DialogResult result;
            if (message.DialogFormat == DialogFormat.DialogBoxCancelOk)
            {
                MessageBoxDefaultButton defaultButton = message.DefaultButton == torneTec.Common.MessageHandler.DialogResultCode.No
                                                            ? MessageBoxDefaultButton.Button2
                                                            : MessageBoxDefaultButton.Button1;
                result = MessageBox.Show(message.Text, message.ModuleName, MessageBoxButtons.OKCancel, icon, defaultButton);
            }
            else
            {
                result = MessageBox.Show(message.Text, message.ModuleName, MessageBoxButtons.OK, icon);
            }
            return (result == DialogResult.OK || result == DialogResult.Yes) ? DialogResultCode.Yes : DialogResultCode.No;
        }

        /// <summary>
        /// Ends the current context: its messages are discarded.
        /// </summary>
        public static void RemoveContext()
        {
            messages.Clear();
        }

        private static readonly List<RawMessage> messages = new List<RawMessage>();
    }
}
