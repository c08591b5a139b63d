// Replaces Seagull.Librarian.Core.Vault (working replacement): folders and files with their
// revisions, locks and history, kept in one SQLite database (see VaultDatabase).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Principal;

namespace Seagull.Librarian.Core
{
    /// <summary>
    /// Paths start with the root "vault://"; folders have no trailing "/" except the root. Where a
    /// revision or transaction is meant, "path?3" and "path?r3" address revision 3 and "path?t57"
    /// transaction 57. Every action on a file is recorded as a transaction.
    /// </summary>
    public static class Vault
    {
        private const string ActionAdded = "Added";
        private const string ActionCheckedIn = "Checked In";
        private const string ActionCheckedOut = "Checked Out";
        private const string ActionUndoCheckOut = "Undo Check Out";
        private const string ActionCommented = "Comment Added";
        private const string ActionDeleted = "Deleted";
        private const string ActionUndeleted = "Undeleted";
        private const string ActionRenamed = "Renamed";
        private const string ActionMoved = "Moved";
        private const string ActionCopied = "Copied";
        private const string ActionRolledBack = "Rolled Back";
        internal const string ActionStateChanged = "State Changed";

        private static readonly char[] ReservedNameChars = { '\\', ':', '*', '?', '"', '<', '>', '|' };

        private const string LatestRevision = "(SELECT MAX(revision) FROM revisions WHERE item_id = i.id)";
        private const string LatestPublishedRevision =
            "(SELECT MAX(p.revision) FROM revisions p LEFT JOIN states ps ON ps.id = p.state_id " +
            "WHERE p.item_id = i.id AND (CASE WHEN ps.published = 0 THEN 0 ELSE 1 END) = @published)";
        private const string ItemColumns = "i.path, i.name, i.is_folder, i.deleted, i.lock_user, i.lock_time, ";

        /// <summary>
        /// A row of the items table with its latest revision (0 for a folder).
        /// </summary>
        internal sealed class Row
        {
            public long Id;
            public string Path;
            public bool IsFolder;
            public bool Deleted;
            public string LockUser;
            public int Latest;
        }

        /// <summary>
        /// The vault's own messages are in English only, so the culture changes nothing.
        /// </summary>
        public static void SetCulture(CultureInfo culture)
        {
        }

        /// <summary>
        /// Connects to the database named by the setting, read afresh each time. Throws when it
        /// cannot be opened.
        /// </summary>
        public static void Connect()
        {
            VaultDatabase.Connect();
        }

        /// <summary>
        /// The connected database's connection string, with a "provider" key naming its ADO.NET
        /// provider.
        /// </summary>
        public static string GetConnectionString()
        {
            return VaultDatabase.ConnectionString;
        }

        /// <summary>
        /// True when a folder or file, deleted or not, is at the path.
        /// </summary>
        public static bool Exists(string path)
        {
            using (VaultDatabase db = new VaultDatabase(false))
                return Find(db, Normalize(path)) != null;
        }

        public static VaultItem Get(string path, VaultItem.Property property)
        {
            return Get(path, new VaultItem.Property[] { property }, null);
        }

        public static VaultItem Get(string path, IEnumerable<VaultItem.Property> properties)
        {
            return Get(path, properties, null);
        }

        /// <summary>
        /// The folder, or the file at its latest revision, at the revision the path names, or at
        /// the latest revision whose published flag matches the template's IsPublished; null when
        /// there is no such item or revision. Every property but the content is filled, whatever
        /// is asked for; FileData only when it is asked for.
        /// </summary>
        public static VaultItem Get(string path, IEnumerable<VaultItem.Property> properties, VaultItem template)
        {
            int? revision;
            int? transaction;
            string itemPath = ParsePath(path, out revision, out transaction);
            bool content = properties.Contains(VaultItem.Property.FileData);
            using (VaultDatabase db = new VaultDatabase(false))
            {
                if (transaction != null)
                {
                    revision = (int?)(long?)db.Scalar("SELECT revision FROM transactions WHERE id = @id", "@id", transaction);
                    if (revision == null)
                        return null;
                }

                List<object> args = new List<object> { "@path", itemPath };
                string which = LatestRevision;
                if (template != null && template.ContainsKey(VaultItem.Property.IsPublished))
                {
                    which = LatestPublishedRevision;
                    args.AddRange(new object[] { "@published", template.IsPublished ? 1 : 0 });
                }
                else if (revision != null)
                {
                    which = "@revision";
                    args.AddRange(new object[] { "@revision", revision });
                }

                List<VaultItem> items = db.Query(r => ReadItem(r, content),
                    SelectItems(content, which) + " WHERE i.path = @path AND (i.is_folder = 1 OR r.revision IS NOT NULL)",
                    args.ToArray());
                return items.FirstOrDefault();
            }
        }

        /// <summary>
        /// Writes the content of the file's latest revision, or of the revision the path names, to
        /// a local file.
        /// </summary>
        public static void Get(string path, string localFile)
        {
            VaultItem item = Get(path, VaultItem.Property.FileData);
            if (item == null || item.IsDirectory)
                throw NotFound(path);
            File.WriteAllBytes(localFile, item.FileData ?? new byte[0]);
        }

        /// <summary>
        /// With FileData: adds the file (making missing folders) or checks in a new revision, with
        /// the item's Comment, PreviewData and State (a state name); the file stays checked out to
        /// the current user when Locked is set and is checked in otherwise. Without FileData: sets
        /// the Comment of the latest revision, of "path?rN", or of the transaction "path?tN".
        /// </summary>
        public static void Put(string path, VaultItem item)
        {
            int? revision;
            int? transaction;
            string itemPath = ParsePath(path, out revision, out transaction);
            using (VaultDatabase db = new VaultDatabase(true))
            {
                Row row = Find(db, itemPath);
                if (item.FileData != null)
                {
                    if (revision != null || transaction != null)
                        throw new VaultException("A new revision can only be put on the file itself: " + path, VaultException.Code.InvalidPath, path);
                    if (row != null && row.IsFolder)
                        throw Taken(row);
                    object stateId = item.State == null ? null : (object)Workflow.GetStateId(db, item.State);
                    bool added = row == null;
                    if (added)
                        row = Create(db, itemPath, false);
                    else
                        CheckNotLockedByOther(row);

                    int newRevision = row.Latest + 1;
                    db.Execute("INSERT INTO revisions (item_id, revision, content, preview, size, comment, time, user, computer, state_id) " +
                        "VALUES (@item, @revision, @content, @preview, @size, @comment, @time, @user, @computer, @state)",
                        "@item", row.Id, "@revision", newRevision, "@content", item.FileData, "@preview", item.PreviewData,
                        "@size", item.FileData.Length, "@comment", item.Comment, "@time", DateTime.UtcNow.Ticks,
                        "@user", CurrentUser, "@computer", Environment.MachineName, "@state", stateId);
                    db.Execute("UPDATE items SET deleted = 0, lock_user = @user, lock_time = @time WHERE id = @id",
                        "@user", item.Locked ? CurrentUser : null, "@time", item.Locked ? (object)DateTime.UtcNow.Ticks : null, "@id", row.Id);
                    Record(db, row.Id, newRevision, added ? ActionAdded : ActionCheckedIn, item.Comment);
                }
                else if (transaction != null)
                {
                    if (row == null || db.Execute("UPDATE transactions SET comment = @comment WHERE id = @id AND item_id = @item",
                        "@comment", item.Comment, "@id", transaction, "@item", row.Id) == 0)
                        throw NotFound(path);
                }
                else
                {
                    if (row == null || row.IsFolder)
                        throw NotFound(path);
                    int target = revision ?? row.Latest;
                    if (db.Execute("UPDATE revisions SET comment = @comment WHERE item_id = @item AND revision = @revision",
                        "@comment", item.Comment, "@item", row.Id, "@revision", target) == 0)
                        throw NotFound(path);
                    Record(db, row.Id, target, ActionCommented, item.Comment);
                }
                db.Commit();
            }
        }

        /// <summary>
        /// Makes the folder and any missing folder above it.
        /// </summary>
        public static void MakeDirectory(string path)
        {
            string folder = Normalize(path);
            using (VaultDatabase db = new VaultDatabase(true))
            {
                Row row = Find(db, folder);
                if (row != null)
                    throw Taken(row);
                Create(db, folder, true);
                db.Commit();
            }
        }

        /// <summary>
        /// Checks the item out to the current user.
        /// </summary>
        public static void Lock(string path)
        {
            Change(path, (db, row) =>
            {
                CheckNotLockedByOther(row);
                db.Execute("UPDATE items SET lock_user = @user, lock_time = @time WHERE id = @id",
                    "@user", CurrentUser, "@time", DateTime.UtcNow.Ticks, "@id", row.Id);
                if (!row.IsFolder)
                    Record(db, row.Id, row.Latest, ActionCheckedOut, null);
            });
        }

        /// <summary>
        /// Undoes a check-out, whoever holds it.
        /// </summary>
        public static void Unlock(string path)
        {
            Change(path, (db, row) =>
            {
                db.Execute("UPDATE items SET lock_user = NULL, lock_time = NULL WHERE id = @id", "@id", row.Id);
                if (!row.IsFolder)
                    Record(db, row.Id, row.Latest, ActionUndoCheckOut, null);
            });
        }

        public static void Delete(string path)
        {
            Delete(path, null);
        }

        /// <summary>
        /// Marks the item, and everything in it, deleted; Undelete brings it back.
        /// </summary>
        public static void Delete(string path, string comment)
        {
            SetDeleted(path, true, ActionDeleted, comment);
        }

        public static void Undelete(string path)
        {
            Undelete(path, null);
        }

        public static void Undelete(string path, string comment)
        {
            SetDeleted(path, false, ActionUndeleted, comment);
        }

        /// <summary>
        /// Removes a deleted item, with everything in it and its history, for good.
        /// </summary>
        public static void Purge(string path)
        {
            Change(path, (db, row) =>
            {
                if (!row.Deleted)
                    throw new VaultException("'" + row.Path + "' is not deleted.", VaultException.Code.InvalidPath, row.Path);
                Remove(db, row);
            });
        }

        /// <summary>
        /// Purges every deleted item.
        /// </summary>
        public static void PurgeDeleted()
        {
            using (VaultDatabase db = new VaultDatabase(true))
            {
                foreach (Row row in SelectRows(db, "WHERE deleted = 1 ORDER BY path"))
                    Remove(db, row);
                db.Commit();
            }
        }

        /// <summary>
        /// Copies a file (its latest revision, as revision 1 of the copy) or a folder with the
        /// items in it that are not deleted into the destination folder, keeping its name.
        /// </summary>
        public static void Copy(string source, string destinationFolder, string comment)
        {
            string sourcePath = Normalize(source);
            string folder = Normalize(destinationFolder);
            using (VaultDatabase db = new VaultDatabase(true))
            {
                Row sourceRow = FindExisting(db, sourcePath);
                Row destination = FindExisting(db, folder);
                if (!destination.IsFolder)
                    throw new VaultException("'" + destination.Path + "' is not a folder.", VaultException.Code.InvalidPath, destination.Path);
                string target = VaultDirectory.Combine(destination.Path, GetName(sourceRow.Path));
                Row taken = Find(db, target);
                if (taken != null)
                    throw Taken(taken);

                foreach (Row row in Subtree(db, sourceRow))
                {
                    if (row.Deleted && row.Id != sourceRow.Id)
                        continue;
                    string newPath = target + row.Path.Substring(sourceRow.Path.Length);
                    db.Execute("INSERT INTO items (path, parent, name, is_folder) VALUES (@path, @parent, @name, @folder)",
                        "@path", newPath, "@parent", GetParentPath(newPath), "@name", GetName(newPath), "@folder", row.IsFolder);
                    if (!row.IsFolder)
                    {
                        long id = (long)db.Scalar("SELECT last_insert_rowid()");
                        db.Execute("INSERT INTO revisions (item_id, revision, content, preview, size, comment, time, user, computer, state_id) " +
                            "SELECT @id, 1, content, preview, size, @comment, @time, @user, @computer, state_id FROM revisions " +
                            "WHERE item_id = @source AND revision = @latest",
                            "@id", id, "@comment", comment, "@time", DateTime.UtcNow.Ticks, "@user", CurrentUser,
                            "@computer", Environment.MachineName, "@source", row.Id, "@latest", row.Latest);
                        Record(db, id, 1, ActionCopied, comment);
                    }
                }
                db.Commit();
            }
        }

        /// <summary>
        /// Renames or moves a file or a folder with everything in it. The destination's folder must
        /// exist and its name must be free.
        /// </summary>
        public static void Rename(string fromPath, string toPath, string comment)
        {
            string from = Normalize(fromPath);
            string to = Normalize(toPath);
            using (VaultDatabase db = new VaultDatabase(true))
            {
                Row row = FindExisting(db, from);
                string name = GetName(to);
                CheckName(name, to);
                Row parent = FindExisting(db, GetParentPath(to));
                if (!parent.IsFolder)
                    throw new VaultException("'" + parent.Path + "' is not a folder.", VaultException.Code.InvalidPath, parent.Path);
                Row taken = Find(db, to);
                if (taken != null && taken.Id != row.Id)
                    throw Taken(taken);

                string newPath = VaultDirectory.Combine(parent.Path, name);
                foreach (Row moved in Subtree(db, row))
                {
                    string movedPath = newPath + moved.Path.Substring(row.Path.Length);
                    db.Execute("UPDATE items SET path = @path, parent = @parent, name = @name WHERE id = @id",
                        "@path", movedPath, "@parent", GetParentPath(movedPath), "@name", GetName(movedPath), "@id", moved.Id);
                }
                if (!row.IsFolder)
                {
                    bool sameFolder = string.Equals(GetParentPath(row.Path), parent.Path, StringComparison.OrdinalIgnoreCase);
                    Record(db, row.Id, row.Latest, sameFolder ? ActionRenamed : ActionMoved, comment);
                }
                db.Commit();
            }
        }

        /// <summary>
        /// Makes a new revision with the content of the revision "path?N" names, the comment, and
        /// the state given, or the state of the latest revision when fileStateId is null.
        /// </summary>
        public static void Rollback(string pathAndRevision, string comment, int? fileStateId)
        {
            int? revision;
            int? transaction;
            string itemPath = ParsePath(pathAndRevision, out revision, out transaction);
            using (VaultDatabase db = new VaultDatabase(true))
            {
                Row row = FindExisting(db, itemPath);
                CheckNotLockedByOther(row);
                if (fileStateId != null)
                    Workflow.CheckStateExists(db, fileStateId.Value, pathAndRevision);
                int newRevision = row.Latest + 1;
                if (db.Execute("INSERT INTO revisions (item_id, revision, content, preview, size, comment, time, user, computer, state_id) " +
                    "SELECT item_id, @new, content, preview, size, @comment, @time, @user, @computer, " +
                    "COALESCE(@state, (SELECT state_id FROM revisions WHERE item_id = @item AND revision = @latest)) " +
                    "FROM revisions WHERE item_id = @item AND revision = @revision",
                    "@new", newRevision, "@comment", comment, "@time", DateTime.UtcNow.Ticks, "@user", CurrentUser,
                    "@computer", Environment.MachineName, "@state", fileStateId, "@item", row.Id, "@latest", row.Latest,
                    "@revision", revision ?? row.Latest) == 0)
                    throw NotFound(pathAndRevision);
                Record(db, row.Id, newRevision, ActionRolledBack, comment);
                db.Commit();
            }
        }

        /// <summary>
        /// The folder holding the path; null for the root.
        /// </summary>
        public static string GetParentPath(string path)
        {
            if (path.Length <= Constants.VaultRootLength)
                return null;
            int slash = path.LastIndexOf('/');
            return slash < Constants.VaultRootLength ? Constants.VaultRootString : path.Substring(0, slash);
        }

        /// <summary>
        /// The files, and with IncludeDirectories the folders, directly in the folder, by name.
        /// Each carries every property but the content, which it carries when the template asks
        /// for FileData.
        /// </summary>
        public static IEnumerable<VaultItem> GetDirectoryListing(string directory, ListingFlags flags, VaultItem template)
        {
            bool content = template != null && template.ContainsKey(VaultItem.Property.FileData);
            string sql = SelectItems(content, LatestRevision) + " WHERE i.parent = @folder";
            if ((flags & ListingFlags.NonDeleted) != 0)
                sql += " AND i.deleted = 0";
            if ((flags & ListingFlags.IncludeDirectories) == 0)
                sql += " AND i.is_folder = 0";
            using (VaultDatabase db = new VaultDatabase(false))
                return db.Query(r => ReadItem(r, content), sql + " ORDER BY i.name", "@folder", Normalize(directory));
        }

        /// <summary>
        /// Every folder but the root, parents before the folders in them.
        /// </summary>
        internal static List<VaultItem> GetFolders(bool includeDeleted)
        {
            using (VaultDatabase db = new VaultDatabase(false))
                return db.Query(r => ReadItem(r, false), SelectItems(false, LatestRevision) +
                    " WHERE i.is_folder = 1 AND i.parent IS NOT NULL" + (includeDeleted ? "" : " AND i.deleted = 0") + " ORDER BY i.path");
        }

        /// <summary>
        /// The file's transactions, oldest first, each with the time, user, computer and comment of
        /// the transaction, its revision, and the state its revision was in then.
        /// </summary>
        internal static List<VaultItem> GetHistory(string path, VaultItem template)
        {
            bool content = template != null && template.ContainsKey(VaultItem.Property.FileData);
            using (VaultDatabase db = new VaultDatabase(false))
                return db.Query(r => ReadItem(r, content),
                    "SELECT " + ItemColumns + "t.revision, r.size, t.comment, t.time, t.user, t.computer, t.state, s.published, t.id, t.action" +
                    (content ? ", r.content" : "") +
                    " FROM transactions t JOIN items i ON i.id = t.item_id" +
                    " LEFT JOIN revisions r ON r.item_id = t.item_id AND r.revision = t.revision" +
                    " LEFT JOIN states s ON s.id = r.state_id WHERE i.path = @path ORDER BY t.id", "@path", Normalize(path));
        }

        private static string SelectItems(bool content, string revision)
        {
            return "SELECT " + ItemColumns + "r.revision, r.size, r.comment, r.time, r.user, r.computer, s.name, s.published, NULL, NULL" +
                (content ? ", r.content" : "") +
                " FROM items i LEFT JOIN revisions r ON r.item_id = i.id AND r.revision = " + revision +
                " LEFT JOIN states s ON s.id = r.state_id";
        }

        /// <summary>
        /// Reads the columns SelectItems and GetHistory list.
        /// </summary>
        private static VaultItem ReadItem(DbDataReader reader, bool content)
        {
            VaultItem item = new VaultItem();
            item.Path = reader.GetString(0);
            item.Name = reader.GetString(1);
            item.IsDirectory = Convert.ToInt64(reader.GetValue(2)) != 0;
            item.IsDeleted = Convert.ToInt64(reader.GetValue(3)) != 0;
            string lockUser = reader.IsDBNull(4) ? null : reader.GetString(4);
            item.Locked = lockUser != null;
            item.LockUser = lockUser ?? string.Empty;
            if (lockUser != null)
                item[VaultItem.Property.LockedTime] = ToLocalTime(reader.GetValue(5));
            item.Revision = reader.IsDBNull(6) ? 0 : Convert.ToInt32(reader.GetValue(6));
            bool transaction = !reader.IsDBNull(14);
            if (!reader.IsDBNull(9))
            {
                item.Size = reader.IsDBNull(7) ? 0 : Convert.ToInt32(reader.GetValue(7));
                item.Comment = reader.IsDBNull(8) ? null : reader.GetString(8);
                item.ModifiedTime = ToLocalTime(reader.GetValue(9));
                // A checked-out file names the user holding it, as the files pane shows the lock
                // owner from DomainUserName; a transaction names its own.
                string user = lockUser != null && !transaction ? lockUser : (reader.IsDBNull(10) ? string.Empty : reader.GetString(10));
                item.DomainUserName = user;
                item.UserName = user.Substring(user.LastIndexOf('\\') + 1);
                item.Computer = reader.IsDBNull(11) ? null : reader.GetString(11);
                item.State = reader.IsDBNull(12) ? null : reader.GetString(12);
                item.IsPublished = reader.IsDBNull(13) || Convert.ToInt64(reader.GetValue(13)) != 0;
            }
            if (transaction)
            {
                item.Transaction = Convert.ToInt32(reader.GetValue(14));
                item.TransactionID = item.Transaction;
                item.Action = reader.GetString(15);
            }
            if (content)
                item.FileData = reader.IsDBNull(16) ? null : (byte[])reader.GetValue(16);
            return item;
        }

        private static DateTime ToLocalTime(object ticks)
        {
            return new DateTime(Convert.ToInt64(ticks), DateTimeKind.Utc).ToLocalTime();
        }

        private static string CurrentUser
        {
            get { return WindowsIdentity.GetCurrent().Name; }
        }

        /// <summary>
        /// Splits "path", "path?3", "path?r3" or "path?t57" into the normalized path and the
        /// revision or transaction it names (null when none).
        /// </summary>
        internal static string ParsePath(string path, out int? revision, out int? transaction)
        {
            revision = null;
            transaction = null;
            int mark = path == null ? -1 : path.IndexOf('?');
            if (mark < 0)
                return Normalize(path);

            string suffix = path.Substring(mark + 1);
            bool isTransaction = suffix.StartsWith("t");
            if (isTransaction || suffix.StartsWith("r"))
                suffix = suffix.Substring(1);
            int number;
            if (!int.TryParse(suffix, NumberStyles.None, CultureInfo.InvariantCulture, out number))
                throw new VaultException("'" + path + "' does not name a revision or transaction.", VaultException.Code.InvalidPath, path);
            if (isTransaction)
                transaction = number;
            else
                revision = number;
            return Normalize(path.Substring(0, mark));
        }

        /// <summary>
        /// The path with the root's spelling and without a trailing "/" (except the root).
        /// </summary>
        private static string Normalize(string path)
        {
            if (path == null || !path.StartsWith(Constants.VaultRootString, StringComparison.OrdinalIgnoreCase))
                throw new VaultException("'" + path + "' is not a vault path.", VaultException.Code.InvalidPath, path);
            return Constants.VaultRootString + path.Substring(Constants.VaultRootLength).TrimEnd('/');
        }

        private static string GetName(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        private static void CheckName(string name, string path)
        {
            if (name.Length == 0)
                throw new VaultException("'" + path + "' has an empty name.", VaultException.Code.InvalidPath, path);
            if (name.IndexOfAny(ReservedNameChars) >= 0 || name.Any(c => c < ' '))
                throw new VaultException("The name '" + name + "' holds a character that names cannot hold.", VaultException.Code.PathContainsReservedFileNameChar, path);
        }

        internal static Row Find(VaultDatabase db, string path)
        {
            return SelectRows(db, "WHERE path = @path", "@path", path).FirstOrDefault();
        }

        internal static Row FindExisting(VaultDatabase db, string path)
        {
            Row row = Find(db, path);
            if (row == null)
                throw NotFound(path);
            return row;
        }

        private static List<Row> SelectRows(VaultDatabase db, string where, params object[] args)
        {
            return db.Query(r => new Row
            {
                Id = Convert.ToInt64(r.GetValue(0)),
                Path = r.GetString(1),
                IsFolder = Convert.ToInt64(r.GetValue(2)) != 0,
                Deleted = Convert.ToInt64(r.GetValue(3)) != 0,
                LockUser = r.IsDBNull(4) ? null : r.GetString(4),
                Latest = r.IsDBNull(5) ? 0 : Convert.ToInt32(r.GetValue(5))
            }, "SELECT id, path, is_folder, deleted, lock_user, (SELECT MAX(revision) FROM revisions WHERE item_id = items.id) FROM items " + where, args);
        }

        /// <summary>
        /// The item and everything in it, parents first. "/" sorts just before "0", so the paths in
        /// a folder are exactly those between "folder/" and "folder0".
        /// </summary>
        private static List<Row> Subtree(VaultDatabase db, Row row)
        {
            return SelectRows(db, "WHERE path = @path OR (path > @first AND path < @last) ORDER BY path",
                "@path", row.Path, "@first", row.Path + "/", "@last", row.Path + "0");
        }

        /// <summary>
        /// Adds a folder or an empty file, making the missing folders above it.
        /// </summary>
        private static Row Create(VaultDatabase db, string path, bool isFolder)
        {
            string name = GetName(path);
            CheckName(name, path);
            string parentPath = GetParentPath(path);
            Row parent = Find(db, parentPath) ?? Create(db, parentPath, true);
            if (!parent.IsFolder)
                throw Taken(parent);
            string itemPath = VaultDirectory.Combine(parent.Path, name);
            db.Execute("INSERT INTO items (path, parent, name, is_folder) VALUES (@path, @parent, @name, @folder)",
                "@path", itemPath, "@parent", parent.Path, "@name", name, "@folder", isFolder);
            return Find(db, itemPath);
        }

        private static void Remove(VaultDatabase db, Row row)
        {
            foreach (Row removed in Subtree(db, row))
            {
                db.Execute("DELETE FROM revisions WHERE item_id = @id", "@id", removed.Id);
                db.Execute("DELETE FROM transactions WHERE item_id = @id", "@id", removed.Id);
                db.Execute("DELETE FROM items WHERE id = @id", "@id", removed.Id);
            }
        }

        private static void SetDeleted(string path, bool deleted, string action, string comment)
        {
            Change(path, (db, row) =>
            {
                foreach (Row changed in Subtree(db, row).Where(r => r.Deleted != deleted))
                {
                    db.Execute("UPDATE items SET deleted = @deleted WHERE id = @id", "@deleted", deleted, "@id", changed.Id);
                    if (!changed.IsFolder)
                        Record(db, changed.Id, changed.Latest, action, comment);
                }
            });
        }

        /// <summary>
        /// Runs change on the existing item at the path in one database transaction.
        /// </summary>
        private static void Change(string path, Action<VaultDatabase, Row> change)
        {
            using (VaultDatabase db = new VaultDatabase(true))
            {
                change(db, FindExisting(db, Normalize(path)));
                db.Commit();
            }
        }

        /// <summary>
        /// Adds a transaction on the item, noting the state its revision is in.
        /// </summary>
        internal static void Record(VaultDatabase db, long itemId, int revision, string action, string comment)
        {
            db.Execute("INSERT INTO transactions (item_id, revision, action, time, user, computer, comment, state) " +
                "VALUES (@item, @revision, @action, @time, @user, @computer, @comment, " +
                "(SELECT s.name FROM revisions r JOIN states s ON s.id = r.state_id WHERE r.item_id = @item AND r.revision = @revision))",
                "@item", itemId, "@revision", revision, "@action", action, "@time", DateTime.UtcNow.Ticks,
                "@user", CurrentUser, "@computer", Environment.MachineName, "@comment", comment);
        }

        private static void CheckNotLockedByOther(Row row)
        {
            if (row.LockUser != null && row.LockUser != CurrentUser)
                throw new VaultException("'" + row.Path + "' is checked out by " + row.LockUser + ".", VaultException.Code.InvalidPath, row.Path);
        }

        internal static VaultException NotFound(string path)
        {
            return new VaultException("'" + path + "' is not in the vault.", VaultException.Code.InvalidPath, path);
        }

        private static VaultException Taken(Row row)
        {
            return new VaultException("'" + row.Path + "' already exists.",
                row.IsFolder ? VaultException.Code.DirectoryAlreadyExists : VaultException.Code.DirectoryPathAlreadyExists, row.Path);
        }
    }
}
