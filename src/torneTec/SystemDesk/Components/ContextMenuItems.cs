using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace torneTec.SystemDesk.Components
{
    /// <summary>
    /// Fills a ContextMenuStrip: one item per key, ordered by the order numbers. A standard item
    /// goes under the drop-down item whose range (its order up to the next hundred thousand) holds
    /// its order, else on the top level.
    /// </summary>
    public class ContextMenuItems : IContextMenuItems
    {
        private const int DropDownRange = 100000;

        public ContextMenuItems(ContextMenuStrip menu)
        {
            Menu = menu;
        }

        public ContextMenuStrip Menu { get; private set; }

        /// <summary>
        /// Gets the item of the key; null when there is none.
        /// </summary>
        public ToolStripMenuItem this[string key]
        {
            get
            {
                ToolStripMenuItem item;
                return items.TryGetValue(key, out item) ? item : null;
            }
        }

        public object CreateOrGetContextDropDownMenuItem(string key, string text, int order)
        {
            ToolStripMenuItem item = this[key];
            if (item == null)
            {
                item = new ToolStripMenuItem(text) { Name = key, Tag = order };
                items.Add(key, item);
                dropDowns.Add(item);
                Insert(Menu.Items, item);
            }
            return item;
        }

        public object CreateOrGetStandardMenuItem(string key, int order, IGuiCommand command)
        {
            ToolStripMenuItem item = this[key];
            if (item == null)
            {
                item = new ToolStripMenuItem(command.Text) { Name = key, Tag = order, ToolTipText = command.ToolTip, Enabled = command.Enabled };
                item.Click += (sender, e) => command.Invoke();
                command.EnabledChanged += (sender, e) => item.Enabled = command.Enabled;
                items.Add(key, item);
                ToolStripMenuItem dropDown = dropDowns.FirstOrDefault(d => (int)d.Tag <= order && order < (int)d.Tag + DropDownRange);
                Insert(dropDown == null ? Menu.Items : dropDown.DropDownItems, item);
            }
            return item;
        }

        public void Clear()
        {
            Menu.Items.Clear();
            items.Clear();
            dropDowns.Clear();
        }

        private static void Insert(ToolStripItemCollection collection, ToolStripMenuItem item)
        {
            int index = 0;
            while (index < collection.Count && (int)collection[index].Tag <= (int)item.Tag)
            {
                index++;
            }
            collection.Insert(index, item);
        }

        private readonly Dictionary<string, ToolStripMenuItem> items = new Dictionary<string, ToolStripMenuItem>();
        private readonly List<ToolStripMenuItem> dropDowns = new List<ToolStripMenuItem>();
    }
}
