using System;
using System.Collections.Generic;

namespace torneTec.SystemDesk.Entities.Projects.Clipboard
{
    /// <summary>
    /// Holds the elements that were copied or cut, by the Guid that the Windows clipboard carries
    /// for them.
    /// </summary>
    public static class ProjectClipboard
    {
        /// <summary>
        /// Gets the copied and cut elements by their Guid.
        /// </summary>
        public static IDictionary<Guid, object> ClipboardData
        {
            get { return clipboardData; }
        }

        /// <summary>
        /// Gets the elements to paste by their Guid.
        /// </summary>
        public static IDictionary<Guid, object> GetClipboardDataForPaste()
        {
            return clipboardData;
        }

        /// <summary>
        /// Adds an element and returns its Guid.
        /// </summary>
        /// <param name="cut">True when the element is cut: it is deleted once it has been pasted.</param>
        public static Guid Add(object element, bool cut)
        {
            Guid id = Guid.NewGuid();
            clipboardData.Add(id, element);
            if (cut)
            {
                cutElements.Add(element);
            }
            return id;
        }

        /// <summary>
        /// Gets whether the element was cut and not yet pasted.
        /// </summary>
        public static bool IsCut(object element)
        {
            return cutElements.Contains(element);
        }

        /// <summary>
        /// Forgets a cut element once it has been pasted.
        /// </summary>
        public static void Remove(object element)
        {
            cutElements.Remove(element);
            foreach (KeyValuePair<Guid, object> entry in new List<KeyValuePair<Guid, object>>(clipboardData))
            {
                if (entry.Value == element)
                {
                    clipboardData.Remove(entry.Key);
                }
            }
        }

        public static void Clear()
        {
            clipboardData.Clear();
            cutElements.Clear();
        }

        private static readonly Dictionary<Guid, object> clipboardData = new Dictionary<Guid, object>();
        private static readonly HashSet<object> cutElements = new HashSet<object>();
    }
}
