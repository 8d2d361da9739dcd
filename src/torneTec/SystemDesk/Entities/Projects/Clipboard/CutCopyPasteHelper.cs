using System;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;

namespace torneTec.SystemDesk.Entities.Projects.Clipboard
{
    /// <summary>
    /// Pastes elements into a target through the target's add or move method.
    /// </summary>
    public static class CutCopyPasteHelper
    {
        /// <summary>
        /// Hands a deep copy of the element to the paste method. When the element was cut and the
        /// paste succeeds, the original is deleted: cut and paste moves it, name included. Once
        /// every cut element is pasted, the clipboard is emptied, as there is nothing left to paste.
        /// </summary>
        public static ElementCheckResult CopyAndPaste(BaseElement element, BaseElement target, Func<BaseElement, ElementCheckResult> paste)
        {
            if (element == null || target == null)
            {
                return ElementCheckResult.Empty;
            }
            BaseElement copy = element.Copy();
            bool cut = ProjectClipboard.IsCut(element);
            string name = element.Name;
            if (cut)
            {
                // The original's name is set aside while the copy is added, so that a copy pasted
                // back into the original's list keeps it.
                element.Name = null;
            }
            ElementCheckResult result = paste(copy);
            element.Name = name;
            if (result && cut)
            {
                ProjectClipboard.Remove(element);
                element.Delete();
                if (ProjectClipboard.ClipboardData.Count == 0)
                {
                    System.Windows.Forms.Clipboard.Clear();
                }
            }
            return result;
        }

        /// <summary>
        /// Hands the element itself to the paste method, which moves it.
        /// </summary>
        public static ElementCheckResult CutAndPaste(BaseElement element, BaseElement target, Func<BaseElement, ElementCheckResult> paste)
        {
            if (element == null || target == null)
            {
                return ElementCheckResult.Empty;
            }
            return paste(element);
        }
    }
}
