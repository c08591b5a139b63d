// Replaces Seagull.Librarian.Refresh's change types (working replacement): what a refresh reports
// to the panes.
using System;
using System.Collections.ObjectModel;
using Seagull.Librarian.Core;

namespace Seagull.Librarian.Refresh
{
    /// <summary>
    /// The panes name the same changes differently, so the names are aliases: the folder tree uses
    /// New, Updated and Removed, the files list Add, Change and Delete, the history Cleared.
    /// </summary>
    public enum ChangeType
    {
        /// <summary>
        /// Unchanged; a folder passed on the way to changed folders inside it, or a list that
        /// itself did not change.
        /// </summary>
        None,
        New,
        Add = New,
        Updated,
        Change = Updated,
        Removed,
        Delete = Removed,

        /// <summary>
        /// The history's file is gone: the history pane empties.
        /// </summary>
        Cleared
    }

    public interface IRefreshChange<T>
    {
        ReadOnlyCollection<RefreshItem<T>> Items { get; }
    }

    /// <summary>
    /// One item's change; Items holds the changes of the folders inside a folder.
    /// </summary>
    public class RefreshItem<T> : IRefreshChange<T>
    {
        internal RefreshItem(T data, ChangeType changeType, ReadOnlyCollection<RefreshItem<T>> items)
        {
            Data = data;
            ChangeType = changeType;
            Items = items;
        }

        public T Data { get; private set; }
        public ChangeType ChangeType { get; private set; }
        public ReadOnlyCollection<RefreshItem<T>> Items { get; private set; }
    }

    /// <summary>
    /// The changes of one list: the folder tree under Path (the root), the files of the folder Path,
    /// or the transactions of the file Path. Delete (files) or Cleared (history) means Path is gone.
    /// </summary>
    public class RefreshChange<T> : IRefreshChange<T>
    {
        internal RefreshChange(string path, ChangeType changeType, ReadOnlyCollection<RefreshItem<T>> items)
        {
            Path = path;
            ChangeType = changeType;
            Items = items;
        }

        public string Path { get; private set; }
        public ChangeType ChangeType { get; private set; }
        public ReadOnlyCollection<RefreshItem<T>> Items { get; private set; }
    }

    /// <summary>
    /// One refresh; a list that was not refreshed is null.
    /// </summary>
    public class RefreshChanges
    {
        public RefreshChange<VaultItem> Directories { get; internal set; }
        public RefreshChange<VaultItem> Files { get; internal set; }
        public RefreshChange<VaultItem> Transactions { get; internal set; }
    }

    /// <summary>
    /// Raised after each poll, on the polling thread: changes is null when nothing changed or the
    /// poll failed, and ex holds the failure.
    /// </summary>
    public delegate void RefreshedEventHandler(object sender, RefreshChanges changes, Exception ex);
}
