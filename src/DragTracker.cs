namespace Librarian
{
    /// <summary>
    /// What is being dragged inside the program and from which pane: a folder's TreeNode or a
    /// list of files.
    /// </summary>
    public static class DragTracker
    {
        public enum SourceType
        {
            /// <summary>
            /// No drag of the program's own is under way.
            /// </summary>
            None,
            DirectoryPane,
            FilesPane
        }

        public static object Object { get; set; }
        public static SourceType Source { get; set; }
    }
}
