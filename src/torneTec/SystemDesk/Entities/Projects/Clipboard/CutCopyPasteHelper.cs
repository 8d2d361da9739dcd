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
        /// paste succeeds, the original is deleted: cut and paste moves it. Once every cut element
        /// is pasted, the clipboard is emptied, as there is nothing left to paste.
        /// </summary>
        public static ElementCheckResult CopyAndPaste(BaseElement element, BaseElement target, Func<BaseElement, ElementCheckResult> paste)
        {
            if (element == null || target == null)
            {
                return ElementCheckResult.Empty;
            }
            ElementCheckResult result = paste(element.Copy());
            if (result && ProjectClipboard.IsCut(element))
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
