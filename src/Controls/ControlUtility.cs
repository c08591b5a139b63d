using System;
using System.Windows.Forms;

namespace Librarian.Controls
{
    /// <summary>
    /// Helpers for controls known only by their window handle.
    /// </summary>
    public static class ControlUtility
    {
        /// <summary>
        /// Selects the characters from start up to (not including) end in the edit box whose handle
        /// is given, as the edit box's own set-selection message does. The box is found from its
        /// handle, since not every platform passes window messages to managed controls.
        /// </summary>
        public static void SetSel(IntPtr editHandle, int start, int end)
        {
            var box = Control.FromHandle(editHandle) as TextBoxBase;
            if (box != null)
            {
                box.Select(start, end - start);
            }
        }
    }
}
