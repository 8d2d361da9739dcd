using System.Collections;
using System.Windows.Forms;
using torneTec.SystemDesk.DialogFoundation;
using torneTec.SystemDesk.DialogFoundation.DialogBase;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Communication.Presentation
{
    /// <summary>
    /// A dialog that lists elements of the network communication by name; OK takes the chosen
    /// one.
    /// </summary>
    public class ElementSelectionDialog : GenericDialog
    {
        public ElementSelectionDialog(string title, IEnumerable elements, IDialogManager dialogManager)
        {
            Text = title;
            listBoxElements = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Name" };
            foreach (BaseElement element in elements)
            {
                listBoxElements.Items.Add(element);
            }
            listBoxElements.DoubleClick += (sender, e) =>
                {
                    if (SelectedObject != null)
                    {
                        DialogResult = DialogResult.OK;
                    }
                };
            panelContents.Controls.Add(listBoxElements);
            ClientSize = new System.Drawing.Size(300, 300);
            if (dialogManager != null)
            {
                Owner = dialogManager.MainForm;
            }
        }

        /// <summary>
        /// Gets the elements the dialog lists.
        /// </summary>
        public ListBox.ObjectCollection Elements
        {
            get { return listBoxElements.Items; }
        }

        /// <summary>
        /// Gets or sets the chosen element; null with none.
        /// </summary>
        public object SelectedObject
        {
            get { return listBoxElements.SelectedItem; }
            set { listBoxElements.SelectedItem = value; }
        }

        private readonly ListBox listBoxElements;
    }
}
