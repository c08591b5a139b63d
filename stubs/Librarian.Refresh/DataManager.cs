// Replaces Seagull.Librarian.Refresh.DataManager (working replacement): keeps what each pane was
// last sent and reports what changed in the vault since then, on request or by polling.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Seagull.Librarian.Core;
using Seagull.Security;

namespace Seagull.Librarian.Refresh
{
    /// <summary>
    /// Three lists are kept, keyed as the panes key them: the folder tree (folder paths), the files
    /// of the files path (file paths) and the transactions of the history path ("path?t{id}").
    /// Refreshes may run on any thread; the lists are guarded by one lock, never held while the
    /// vault is read or Refreshed is raised.
    /// </summary>
    public class DataManager
    {
        private static readonly ItemType[] AllTypes = { ItemType.Directory, ItemType.File, ItemType.Transaction };
        private static readonly ReadOnlyCollection<RefreshItem<VaultItem>> NoItems = new List<RefreshItem<VaultItem>>().AsReadOnly();

        private readonly object _sync = new object();
        private readonly Dictionary<ItemType, VaultItem> _templates = new Dictionary<ItemType, VaultItem>();
        private Dictionary<string, VaultItem> _directories = NewList();
        private Dictionary<string, VaultItem> _files = NewList();
        private Dictionary<string, VaultItem> _transactions = NewList();
        private string _filesPath;
        private string _historyPath;

        /// <summary>
        /// True once the panes were told that the files path, or the history path, is gone.
        /// </summary>
        private bool _filesGone;
        private bool _historyGone;

        /// <summary>
        /// Raised by each Clear and path change, so that a refresh that began before drops the
        /// list it read.
        /// </summary>
        private int _directoriesVersion;
        private int _filesVersion;
        private int _historyVersion;

        /// <summary>
        /// Raised by each Start and Stop, so that a poll begun before a Stop keeps nothing after it.
        /// </summary>
        private int _pollGeneration;
        private Timer _timer;
        private int _refreshInterval = 30000;
        private ReadOnlyCollection<FileState> _fileStates;

        /// <summary>
        /// Raised on the polling thread after each poll.
        /// </summary>
        public event RefreshedEventHandler Refreshed;

        /// <summary>
        /// Milliseconds between polls.
        /// </summary>
        public int RefreshInterval
        {
            get { return _refreshInterval; }
            set
            {
                lock (_sync)
                {
                    _refreshInterval = value;
                    if (_timer != null)
                        _timer.Change(value, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Later refreshes include deleted folders and files.
        /// </summary>
        public bool ShowDeleted { get; set; }

        /// <summary>
        /// Later refreshes include folders and files the user may not read.
        /// </summary>
        public bool ShowUnopenable { get; set; }

        /// <summary>
        /// The workflow states the last refresh found; null before the first.
        /// </summary>
        public ReadOnlyCollection<FileState> FileStates
        {
            get { lock (_sync) return _fileStates; }
        }

        /// <summary>
        /// Starts polling, unless it runs already.
        /// </summary>
        public void Start()
        {
            lock (_sync)
            {
                if (_timer != null)
                    return;
                _timer = new Timer(Poll, ++_pollGeneration, _refreshInterval, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Stops polling without waiting for a poll in flight, which reports nothing unless it
        /// has already kept its changes.
        /// </summary>
        public void Stop()
        {
            lock (_sync)
            {
                if (_timer == null)
                    return;
                _pollGeneration++;
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// The template's keys are the properties fetched for the list (History and Transaction
        /// are one list). Every property but the content is filled in any case, the content when
        /// FileData is among them.
        /// </summary>
        public void SetRequestedProperties(ItemType type, VaultItem template)
        {
            lock (_sync)
                _templates[type] = template;
        }

        /// <summary>
        /// Forgets what was sent, so that the next refresh sends everything as new.
        /// </summary>
        public void Clear()
        {
            Clear(ItemType.Directory);
            Clear(ItemType.File);
            Clear(ItemType.Transaction);
        }

        public void Clear(ItemType type)
        {
            lock (_sync)
            {
                switch (type)
                {
                    case ItemType.Directory:
                        _directories = NewList();
                        _directoriesVersion++;
                        break;
                    case ItemType.File:
                        _files = NewList();
                        _filesVersion++;
                        break;
                    case ItemType.Transaction:
                        _transactions = NewList();
                        _historyVersion++;
                        break;
                }
            }
        }

        /// <summary>
        /// The folder whose files the refreshes report.
        /// </summary>
        public void SetFilesPath(string folder)
        {
            lock (_sync)
            {
                if (string.Equals(folder, _filesPath, StringComparison.OrdinalIgnoreCase))
                    return;
                _filesPath = folder;
                _files = NewList();
                _filesGone = false;
                _filesVersion++;
            }
        }

        /// <summary>
        /// The file whose transactions the refreshes report; null for none.
        /// </summary>
        public void SetHistoryPath(string file)
        {
            lock (_sync)
            {
                if (string.Equals(file, _historyPath, StringComparison.OrdinalIgnoreCase))
                    return;
                _historyPath = file;
                _transactions = NewList();
                _historyGone = false;
                _historyVersion++;
            }
        }

        /// <summary>
        /// The item last sent under the key (a file path, or "path?t{id}" for a transaction); null
        /// when none was.
        /// </summary>
        public VaultItem GetVaultItem(string key)
        {
            lock (_sync)
            {
                VaultItem item;
                if (_files.TryGetValue(key, out item) || _transactions.TryGetValue(key, out item))
                    return item;
                return null;
            }
        }

        /// <summary>
        /// Reads one file of the files path again and keeps it as sent; null, and forgotten, when it
        /// is no longer shown there.
        /// </summary>
        public VaultItem UpdateVaultItem(string path)
        {
            VaultItem template;
            string filesPath;
            int version;
            bool showDeleted = ShowDeleted;
            bool showUnopenable = ShowUnopenable;
            lock (_sync)
            {
                _templates.TryGetValue(ItemType.File, out template);
                filesPath = _filesPath;
                version = _filesVersion;
            }

            VaultItem item = Vault.Get(path, template == null ? new VaultItem.Property[0] : template.Keys.ToArray());
            bool shown = item != null && !item.IsDirectory && (showDeleted || !item.IsDeleted) &&
                string.Equals(Vault.GetParentPath(item.Path), filesPath, StringComparison.OrdinalIgnoreCase) &&
                (showUnopenable || CanOpen(item.Path));

            lock (_sync)
            {
                if (version == _filesVersion)
                {
                    if (shown)
                        _files[item.Path] = item;
                    else
                        _files.Remove(path);
                }
            }
            return shown ? item : null;
        }

        /// <summary>
        /// The changes of all three lists since they were last sent.
        /// </summary>
        public RefreshChanges FullRefresh()
        {
            return Refresh(AllTypes, null);
        }

        /// <summary>
        /// The changes of the lists of the given types; the other lists are null.
        /// </summary>
        public RefreshChanges Refresh(ItemType[] types)
        {
            return Refresh(types, null);
        }

        private void Poll(object state)
        {
            int generation = (int)state;
            RefreshChanges changes = null;
            Exception error = null;
            try
            {
                changes = Refresh(AllTypes, generation);
            }
            catch (Exception ex)
            {
                error = ex;
            }

            // Changes the poll has kept are reported even after a Stop: the next refresh compares
            // against them, so dropping them would lose them.
            if (changes == null)
            {
                lock (_sync)
                {
                    if (generation != _pollGeneration)
                        return;
                }
            }

            RefreshedEventHandler handler = Refreshed;
            try
            {
                if (handler != null)
                    handler(this, changes != null && HasChanges(changes) ? changes : null, error);
            }
            catch (Exception)
            {
                // An exception left on a timer thread would end the process (for instance a handler
                // invoking on a form already closed); the polling goes on.
            }

            lock (_sync)
            {
                if (generation == _pollGeneration)
                    _timer.Change(_refreshInterval, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Reads the vault without the lock, then compares and keeps the lists under it. A poll
        /// (pollGeneration set) stopped meanwhile keeps and returns nothing.
        /// </summary>
        private RefreshChanges Refresh(ItemType[] types, int? pollGeneration)
        {
            bool directories = types.Contains(ItemType.Directory);
            bool files = types.Contains(ItemType.File);
            bool history = types.Contains(ItemType.Transaction);
            bool showDeleted = ShowDeleted;
            bool showUnopenable = ShowUnopenable;
            string filesPath;
            string historyPath;
            int directoriesVersion;
            int filesVersion;
            int historyVersion;
            VaultItem fileTemplate;
            VaultItem historyTemplate;
            lock (_sync)
            {
                filesPath = _filesPath;
                historyPath = _historyPath;
                directoriesVersion = _directoriesVersion;
                filesVersion = _filesVersion;
                historyVersion = _historyVersion;
                _templates.TryGetValue(ItemType.File, out fileTemplate);
                _templates.TryGetValue(ItemType.Transaction, out historyTemplate);
            }

            List<VaultItem> folders = directories ? ReadFolders(showDeleted, showUnopenable) : null;
            List<VaultItem> fileList = files ? ReadFiles(filesPath, showDeleted, showUnopenable, fileTemplate) : null;
            List<VaultItem> transactionList = history ? ReadHistory(historyPath, showDeleted, historyTemplate) : null;
            ReadOnlyCollection<FileState> states = new Workflow().GetStates();

            lock (_sync)
            {
                if (pollGeneration != null && pollGeneration != _pollGeneration)
                    return null;
                _fileStates = states;
                RefreshChanges changes = new RefreshChanges();
                if (directories)
                    changes.Directories = directoriesVersion == _directoriesVersion ? CompareFolders(folders) : Unchanged(Constants.VaultRootString);
                if (files)
                    changes.Files = filesVersion == _filesVersion ? CompareFiles(filesPath, fileList) : Unchanged(filesPath);
                if (history)
                    changes.Transactions = historyVersion == _historyVersion ? CompareHistory(historyPath, transactionList) : Unchanged(historyPath);
                return changes;
            }
        }

        /// <summary>
        /// The folders shown: those whose parents are shown, leaving out deleted and unreadable
        /// ones unless they are asked for.
        /// </summary>
        private static List<VaultItem> ReadFolders(bool showDeleted, bool showUnopenable)
        {
            HashSet<string> shown = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { Constants.VaultRootString };
            List<VaultItem> folders = new List<VaultItem>();
            foreach (VaultItem folder in Vault.GetFolders(showDeleted))
            {
                if (shown.Contains(Vault.GetParentPath(folder.Path)) && (showUnopenable || CanOpen(folder.Path)))
                {
                    shown.Add(folder.Path);
                    folders.Add(folder);
                }
            }
            return folders;
        }

        /// <summary>
        /// The files of the folder; none without a folder, null when the folder is not shown.
        /// </summary>
        private static List<VaultItem> ReadFiles(string folderPath, bool showDeleted, bool showUnopenable, VaultItem template)
        {
            if (folderPath == null)
                return new List<VaultItem>();
            VaultItem folder = Vault.Get(folderPath, VaultItem.Property.Path);
            if (folder == null || !folder.IsDirectory || (folder.IsDeleted && !showDeleted) || !(showUnopenable || CanOpen(folderPath)))
                return null;
            return Vault.GetDirectoryListing(folderPath, showDeleted ? ListingFlags.None : ListingFlags.NonDeleted, template)
                .Where(file => showUnopenable || CanOpen(file.Path)).ToList();
        }

        /// <summary>
        /// The transactions of the file; none without a file, null when the file is not shown.
        /// </summary>
        private static List<VaultItem> ReadHistory(string filePath, bool showDeleted, VaultItem template)
        {
            if (filePath == null)
                return new List<VaultItem>();
            VaultItem file = Vault.Get(filePath, VaultItem.Property.Path);
            if (file == null || file.IsDirectory || (file.IsDeleted && !showDeleted))
                return null;
            return Vault.GetHistory(filePath, template);
        }

        private static bool CanOpen(string path)
        {
            return VaultSecurityContext.Instance.HasPermissions(path, FileSystemPermission.Read, SecurityPermission.None, null, null, null, false);
        }

        /// <summary>
        /// The folder tree's changes, nested as the tree is: each changed folder under its parent,
        /// with unchanged folders (ChangeType.None) on the way; nothing under a removed one.
        /// </summary>
        private RefreshChange<VaultItem> CompareFolders(List<VaultItem> folders)
        {
            Dictionary<string, VaultItem> current = NewList();
            Dictionary<string, ChangeType> changed = new Dictionary<string, ChangeType>(StringComparer.OrdinalIgnoreCase);
            foreach (VaultItem folder in folders)
            {
                current[folder.Path] = folder;
                VaultItem sent;
                if (!_directories.TryGetValue(folder.Path, out sent))
                    changed[folder.Path] = ChangeType.New;
                else if (!Same(sent, folder))
                    changed[folder.Path] = ChangeType.Updated;
            }
            List<VaultItem> all = new List<VaultItem>(folders);
            foreach (VaultItem sent in _directories.Values.Where(f => !current.ContainsKey(f.Path)))
            {
                changed[sent.Path] = ChangeType.Removed;
                all.Add(sent);
            }
            ILookup<string, VaultItem> children = all.ToLookup(f => Vault.GetParentPath(f.Path), StringComparer.OrdinalIgnoreCase);
            _directories = current;
            return new RefreshChange<VaultItem>(Constants.VaultRootString, ChangeType.None, Nest(Constants.VaultRootString, children, changed));
        }

        private static ReadOnlyCollection<RefreshItem<VaultItem>> Nest(string parent, ILookup<string, VaultItem> children, Dictionary<string, ChangeType> changed)
        {
            List<RefreshItem<VaultItem>> items = new List<RefreshItem<VaultItem>>();
            foreach (VaultItem folder in children[parent].OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase))
            {
                ChangeType type;
                changed.TryGetValue(folder.Path, out type);
                ReadOnlyCollection<RefreshItem<VaultItem>> inside = type == ChangeType.Removed ? NoItems : Nest(folder.Path, children, changed);
                if (type != ChangeType.None || inside.Count > 0)
                    items.Add(new RefreshItem<VaultItem>(folder, type, inside));
            }
            return items.AsReadOnly();
        }

        private RefreshChange<VaultItem> CompareFiles(string folderPath, List<VaultItem> files)
        {
            if (files == null)
            {
                _files = NewList();
                if (_filesGone)
                    return Unchanged(folderPath);
                _filesGone = true;
                return new RefreshChange<VaultItem>(folderPath, ChangeType.Delete, NoItems);
            }
            _filesGone = false;
            return new RefreshChange<VaultItem>(folderPath, ChangeType.None, Compare(ref _files, files, f => f.Path));
        }

        private RefreshChange<VaultItem> CompareHistory(string filePath, List<VaultItem> transactions)
        {
            if (transactions == null)
            {
                _transactions = NewList();
                if (_historyGone)
                    return Unchanged(filePath);
                _historyGone = true;
                return new RefreshChange<VaultItem>(filePath, ChangeType.Cleared, NoItems);
            }
            _historyGone = false;
            return new RefreshChange<VaultItem>(filePath, ChangeType.None, Compare(ref _transactions, transactions, t => t.Path + "?t" + t.Transaction));
        }

        /// <summary>
        /// The items new, changed or gone since the list was sent; the list becomes the items.
        /// </summary>
        private static ReadOnlyCollection<RefreshItem<VaultItem>> Compare(ref Dictionary<string, VaultItem> sentList, List<VaultItem> items, Func<VaultItem, string> key)
        {
            Dictionary<string, VaultItem> current = NewList();
            List<RefreshItem<VaultItem>> changes = new List<RefreshItem<VaultItem>>();
            foreach (VaultItem item in items)
            {
                current[key(item)] = item;
                VaultItem sent;
                if (!sentList.TryGetValue(key(item), out sent))
                    changes.Add(new RefreshItem<VaultItem>(item, ChangeType.New, NoItems));
                else if (!Same(sent, item))
                    changes.Add(new RefreshItem<VaultItem>(item, ChangeType.Updated, NoItems));
            }
            foreach (KeyValuePair<string, VaultItem> sent in sentList.Where(s => !current.ContainsKey(s.Key)))
                changes.Add(new RefreshItem<VaultItem>(sent.Value, ChangeType.Removed, NoItems));
            sentList = current;
            return changes.AsReadOnly();
        }

        private static bool Same(VaultItem sent, VaultItem item)
        {
            if (sent.Keys.Count() != item.Keys.Count())
                return false;
            foreach (VaultItem.Property key in item.Keys)
            {
                object a = sent[key];
                object b = item[key];
                if (!sent.ContainsKey(key) || !(a is byte[] && b is byte[] ? ((byte[])a).SequenceEqual((byte[])b) : Equals(a, b)))
                    return false;
            }
            return true;
        }

        private static bool HasChanges(RefreshChanges changes)
        {
            return new[] { changes.Directories, changes.Files, changes.Transactions }
                .Any(c => c != null && (c.ChangeType != ChangeType.None || c.Items.Count > 0));
        }

        private static RefreshChange<VaultItem> Unchanged(string path)
        {
            return new RefreshChange<VaultItem>(path, ChangeType.None, NoItems);
        }

        private static Dictionary<string, VaultItem> NewList()
        {
            return new Dictionary<string, VaultItem>(StringComparer.OrdinalIgnoreCase);
        }
    }
}
