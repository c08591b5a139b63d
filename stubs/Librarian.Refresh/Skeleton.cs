// SKELETON (to be replaced): declarations only, so that the tree builds.
using System;
using System.Collections.ObjectModel;
using Seagull.Librarian.Core;

namespace Seagull.Librarian.Refresh
{
    public enum ChangeType
    {
        None,
        New,
        Add = New,
        Updated,
        Change = Updated,
        Removed,
        Delete = Removed,
        Cleared
    }

    public interface IRefreshChange<T>
    {
        ReadOnlyCollection<RefreshItem<T>> Items { get; }
    }

    public class RefreshItem<T> : IRefreshChange<T>
    {
        public T Data { get; internal set; }
        public ChangeType ChangeType { get; internal set; }
        public ReadOnlyCollection<RefreshItem<T>> Items { get; internal set; }
    }

    public class RefreshChange<T> : IRefreshChange<T>
    {
        public string Path { get; internal set; }
        public ChangeType ChangeType { get; internal set; }
        public ReadOnlyCollection<RefreshItem<T>> Items { get; internal set; }
    }

    public class RefreshChanges
    {
        public RefreshChange<VaultItem> Directories { get; internal set; }
        public RefreshChange<VaultItem> Files { get; internal set; }
        public RefreshChange<VaultItem> Transactions { get; internal set; }
    }

    public delegate void RefreshedEventHandler(object sender, RefreshChanges changes, Exception ex);

    public class DataManager
    {
        public int RefreshInterval { get; set; }
        public event RefreshedEventHandler Refreshed;
        public bool ShowDeleted { get; set; }
        public bool ShowUnopenable { get; set; }
        public ReadOnlyCollection<FileState> FileStates { get { throw new NotImplementedException(); } }
        public void Start() { throw new NotImplementedException(); }
        public void Stop() { throw new NotImplementedException(); }
        public void SetRequestedProperties(ItemType type, VaultItem template) { throw new NotImplementedException(); }
        public void Clear() { throw new NotImplementedException(); }
        public void Clear(ItemType type) { throw new NotImplementedException(); }
        public RefreshChanges FullRefresh() { throw new NotImplementedException(); }
        public RefreshChanges Refresh(ItemType[] types) { throw new NotImplementedException(); }
        public void SetFilesPath(string folder) { throw new NotImplementedException(); }
        public void SetHistoryPath(string file) { throw new NotImplementedException(); }
        public VaultItem GetVaultItem(string key) { throw new NotImplementedException(); }
        public VaultItem UpdateVaultItem(string path) { throw new NotImplementedException(); }
    }
}
