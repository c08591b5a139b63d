// Replaces Seagull.Librarian.CopyPasteTracker (working replacement): the pending cut or copy of
// the Edit menu, a folder's TreeNode or a list of files.
namespace Seagull.Librarian
{
    public static class CopyPasteTracker
    {
        /// <summary>
        /// Move is another name for Cut: the panes set Cut, and the clean-up of an abandoned cut reads Move.
        /// </summary>
        public enum OperationType
        {
            None,
            Cut,
            Move = Cut,
            Copy
        }

        public static object Object { get; set; }
        public static OperationType Operation { get; set; }

        /// <summary>
        /// True while something is cut or copied and not yet pasted.
        /// </summary>
        public static bool CanPaste { get { return Object != null && Operation != OperationType.None; } }
    }
}
