// Replaces Seagull.Librarian.Core.VaultItem (working replacement): a folder, file, revision or
// transaction as a bag of properties. Used as a template, the keys it holds are the properties asked for.
using System;
using System.Collections.Generic;

namespace Seagull.Librarian.Core
{
    public class VaultItem
    {
        public enum Property
        {
            Action, ActionNumber, Attributes, Comment, Computer, CurrentState, Deleted, DomainUserName, FileData, Folder,
            IsFolder, IsLocked, IsPublished, LockedTime, Login, ModifiedTime, ModifiedUserDomain, ModifiedUserFullName,
            ModifiedUsername, Name, OtherFlags, Path, Revision, SerialNo, Size, State, TransName, Transaction,
            TransactionID, Type, UserExternal, UserFullName, UserGroupId, UserName, Utc, WorkflowState
        }

        private readonly Dictionary<Property, object> _values = new Dictionary<Property, object>();

        /// <summary>
        /// Setting a key, even to null, makes it present.
        /// </summary>
        public object this[Property key]
        {
            get { object value; _values.TryGetValue(key, out value); return value; }
            set { _values[key] = value; }
        }

        public bool ContainsKey(Property key) { return _values.ContainsKey(key); }
        public IEnumerable<Property> Keys { get { return _values.Keys; } }

        private T Read<T>(Property key) { object value = this[key]; return value is T ? (T)value : default(T); }

        public string Path { get { return Read<string>(Property.Path); } set { this[Property.Path] = value; } }
        public string Name { get { return Read<string>(Property.Name); } set { this[Property.Name] = value; } }
        public int Revision { get { return Read<int>(Property.Revision); } set { this[Property.Revision] = value; } }
        public bool Locked { get { return Read<bool>(Property.IsLocked); } set { this[Property.IsLocked] = value; } }

        /// <summary>
        /// The account holding the lock, "" when there is none.
        /// </summary>
        public string LockUser { get { return Read<string>(Property.Login); } set { this[Property.Login] = value; } }
        public bool IsDeleted { get { return Read<bool>(Property.Deleted); } set { this[Property.Deleted] = value; } }

        /// <summary>
        /// True when the revision's workflow state is not a published one.
        /// </summary>
        public bool IsInDraft { get { return !IsPublished; } }
        public bool IsDirectory { get { return Read<bool>(Property.IsFolder); } set { this[Property.IsFolder] = value; } }
        public bool IsPublished { get { return Read<bool>(Property.IsPublished); } set { this[Property.IsPublished] = value; } }
        public string Comment { get { return Read<string>(Property.Comment); } set { this[Property.Comment] = value; } }
        public byte[] FileData { get { return Read<byte[]>(Property.FileData); } set { this[Property.FileData] = value; } }

        /// <summary>
        /// The preview image that Put keeps with a new revision; Get does not fill it.
        /// </summary>
        public byte[] PreviewData { get; set; }

        /// <summary>
        /// The name of the revision's workflow state, null when it has none.
        /// </summary>
        public string State { get { return Read<string>(Property.State); } set { this[Property.State] = value; } }
        public DateTime ModifiedTime { get { return Read<DateTime>(Property.ModifiedTime); } set { this[Property.ModifiedTime] = value; } }
        public int Size { get { return Read<int>(Property.Size); } set { this[Property.Size] = value; } }
        public string Computer { get { return Read<string>(Property.Computer); } set { this[Property.Computer] = value; } }
        public string Action { get { return Read<string>(Property.Action); } set { this[Property.Action] = value; } }
        public int TransactionID { get { return Read<int>(Property.TransactionID); } set { this[Property.TransactionID] = value; } }
        public int Transaction { get { return Read<int>(Property.Transaction); } set { this[Property.Transaction] = value; } }

        /// <summary>
        /// The account that made the revision or transaction; for a checked-out file, the account
        /// holding the lock.
        /// </summary>
        public string DomainUserName { get { return Read<string>(Property.DomainUserName); } set { this[Property.DomainUserName] = value; } }
        public string UserName { get { return Read<string>(Property.UserName); } set { this[Property.UserName] = value; } }
        public string UserDisplayName { get { return Read<string>(Property.UserFullName); } set { this[Property.UserFullName] = value; } }
        public string UserPrincipalName { get { return Read<string>(Property.UserExternal); } set { this[Property.UserExternal] = value; } }
    }
}
