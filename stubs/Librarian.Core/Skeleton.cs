// SKELETON (to be replaced): declarations only, so that the tree builds.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Drawing;
using System.Globalization;

namespace Seagull.Librarian.Core
{
    public static class Constants
    {
        public const string VaultPrefix = "vault:/";
        public const string VaultRootString = VaultPrefix + "/";
        public const int VaultRootLength = 8;
    }

    [Flags]
    public enum ListingFlags
    {
        None = 0,
        NonDeleted = 0x1,
        IncludeDirectories = 0x2,
        SkipCheckoutStateRetrieval = 0x4
    }

    public enum ItemType
    {
        Directory,
        File,
        Transaction,
        History = Transaction
    }

    public class VaultException : Exception
    {
        public enum Code
        {
            InvalidPath,
            DirectoryAlreadyExists,
            DirectoryPathAlreadyExists,
            PathContainsReservedFileNameChar
        }

        public VaultException(string message, Code code, string path) : base(message)
        {
            ExceptionCode = code;
            Path = path;
        }

        public Code ExceptionCode { get; private set; }
        public string Path { get; private set; }
    }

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

        public object this[Property key]
        {
            get { object v; _values.TryGetValue(key, out v); return v; }
            set { _values[key] = value; }
        }

        public bool ContainsKey(Property key) { return _values.ContainsKey(key); }
        public IEnumerable<Property> Keys { get { return _values.Keys; } }

        private T Read<T>(Property key) { object v = this[key]; return v is T ? (T)v : default(T); }

        public string Path { get { return Read<string>(Property.Path); } set { this[Property.Path] = value; } }
        public string Name { get { return Read<string>(Property.Name); } set { this[Property.Name] = value; } }
        public int Revision { get { return Read<int>(Property.Revision); } set { this[Property.Revision] = value; } }
        public bool Locked { get { return Read<bool>(Property.IsLocked); } set { this[Property.IsLocked] = value; } }
        public string LockUser { get { return Read<string>(Property.Login); } set { this[Property.Login] = value; } }
        public bool IsDeleted { get { return Read<bool>(Property.Deleted); } set { this[Property.Deleted] = value; } }
        public bool IsInDraft { get { return !IsPublished; } }
        public bool IsDirectory { get { return Read<bool>(Property.IsFolder); } set { this[Property.IsFolder] = value; } }
        public bool IsPublished { get { return Read<bool>(Property.IsPublished); } set { this[Property.IsPublished] = value; } }
        public string Comment { get { return Read<string>(Property.Comment); } set { this[Property.Comment] = value; } }
        public byte[] FileData { get { return Read<byte[]>(Property.FileData); } set { this[Property.FileData] = value; } }
        public byte[] PreviewData { get; set; }
        public string State { get { return Read<string>(Property.State); } set { this[Property.State] = value; } }
        public DateTime ModifiedTime { get { return Read<DateTime>(Property.ModifiedTime); } set { this[Property.ModifiedTime] = value; } }
        public int Size { get { return Read<int>(Property.Size); } set { this[Property.Size] = value; } }
        public string Computer { get { return Read<string>(Property.Computer); } set { this[Property.Computer] = value; } }
        public string Action { get { return Read<string>(Property.Action); } set { this[Property.Action] = value; } }
        public int TransactionID { get { return Read<int>(Property.TransactionID); } set { this[Property.TransactionID] = value; } }
        public int Transaction { get { return Read<int>(Property.Transaction); } set { this[Property.Transaction] = value; } }
        public string DomainUserName { get { return Read<string>(Property.DomainUserName); } set { this[Property.DomainUserName] = value; } }
        public string UserName { get { return Read<string>(Property.UserName); } set { this[Property.UserName] = value; } }
        public string UserDisplayName { get { return Read<string>(Property.UserFullName); } set { this[Property.UserFullName] = value; } }
        public string UserPrincipalName { get { return Read<string>(Property.UserExternal); } set { this[Property.UserExternal] = value; } }
    }

    public static class Vault
    {
        public static void SetCulture(CultureInfo culture) { }
        public static void Connect() { throw new NotImplementedException(); }
        public static string GetConnectionString() { throw new NotImplementedException(); }
        public static bool Exists(string path) { throw new NotImplementedException(); }
        public static VaultItem Get(string path, VaultItem.Property property) { throw new NotImplementedException(); }
        public static VaultItem Get(string path, IEnumerable<VaultItem.Property> properties) { throw new NotImplementedException(); }
        public static VaultItem Get(string path, IEnumerable<VaultItem.Property> properties, VaultItem template) { throw new NotImplementedException(); }
        public static void Get(string path, string localFile) { throw new NotImplementedException(); }
        public static void Put(string path, VaultItem item) { throw new NotImplementedException(); }
        public static void MakeDirectory(string path) { throw new NotImplementedException(); }
        public static void Lock(string path) { throw new NotImplementedException(); }
        public static void Unlock(string path) { throw new NotImplementedException(); }
        public static void Delete(string path) { throw new NotImplementedException(); }
        public static void Delete(string path, string comment) { throw new NotImplementedException(); }
        public static void Undelete(string path) { throw new NotImplementedException(); }
        public static void Undelete(string path, string comment) { throw new NotImplementedException(); }
        public static void Purge(string path) { throw new NotImplementedException(); }
        public static void PurgeDeleted() { throw new NotImplementedException(); }
        public static void Copy(string source, string destinationFolder, string comment) { throw new NotImplementedException(); }
        public static void Rename(string fromPath, string toPath, string comment) { throw new NotImplementedException(); }
        public static void Rollback(string pathAndRevision, string comment, int? fileStateId) { throw new NotImplementedException(); }
        public static string GetParentPath(string path) { throw new NotImplementedException(); }
        public static IEnumerable<VaultItem> GetDirectoryListing(string directory, ListingFlags flags, VaultItem template) { throw new NotImplementedException(); }
    }

    public static class VaultDirectory
    {
        public static string Combine(string parentPath, string name) { throw new NotImplementedException(); }
    }

    public class FileState
    {
        public FileState(string name, int id, bool published, bool allowOnAddOrCheckIn, bool defaultOnAddAndCheckIn, bool isInUse, int[] allowedPreviousStates)
        {
            Name = name;
            Id = id;
            Published = published;
            AllowOnAddOrCheckIn = allowOnAddOrCheckIn;
            DefaultOnAddAndCheckIn = defaultOnAddAndCheckIn;
            IsInUse = isInUse;
            AllowedPreviousStates = allowedPreviousStates;
        }

        public string Name { get; private set; }
        public int Id { get; private set; }
        public bool Published { get; private set; }
        public bool AllowOnAddOrCheckIn { get; private set; }
        public bool DefaultOnAddAndCheckIn { get; private set; }
        public bool IsInUse { get; private set; }
        public int[] AllowedPreviousStates { get; private set; }
    }

    public class WorkflowChange
    {
        public bool WorkflowDeleted { get; set; }
        public List<int> FileStatesToDelete { get; set; }
        public Dictionary<int, int> FileStatesToMap { get; set; }
        public List<FileState> FileStatesToAdd { get; set; }
        public List<FileState> FileStatesToUpdate { get; set; }
        public List<int> FileStatesOrder { get; set; }
        public bool HasChanges { get { throw new NotImplementedException(); } }
    }

    public interface IWorkflow
    {
        ReadOnlyCollection<FileState> GetStates();
        void SetFileState(string pathAndRevision, int fileStateId, string comment);
        void UpdateWorkflow(WorkflowChange change);
    }

    public class Workflow : IWorkflow
    {
        public ReadOnlyCollection<FileState> GetStates() { throw new NotImplementedException(); }
        public void SetFileState(string pathAndRevision, int fileStateId, string comment) { throw new NotImplementedException(); }
        public void UpdateWorkflow(WorkflowChange change) { throw new NotImplementedException(); }
    }

    public static class LibrarianSchema
    {
        public static bool ValidateLibrarianWorkflowSchema(DbConnection openConnection, int schemaVersion) { throw new NotImplementedException(); }
    }

    public class RepositoryClientSupport
    {
        public FileState GetCurrentState(string path) { throw new NotImplementedException(); }
    }

    public class VaultSettings
    {
        public bool ConfirmOnCheckOut { get; set; }
        public bool RequireCommentOnCheckIn { get; set; }
        public bool PromptForCheckIn { get; set; }
        public void Load() { throw new NotImplementedException(); }
        public void Save() { throw new NotImplementedException(); }
    }

}

namespace Seagull.Librarian.Core.Identity
{
    public static class Product
    {
        public const string Name = "Vault Manager";
        public const int WorkflowSettingsVersion = 1;
    }
}

namespace Seagull.Librarian.Core.Drawing
{
    public static class ImageManager
    {
        public enum Icons
        {
            Folder,
            Folder_Opened,
            Lock,
            Folder_Deleted,
            Folder_DeletedAndOpened
        }

        public static Image GetIcon(Icons icon) { throw new NotImplementedException(); }
        public static uint GetIconIndex(string extension, int size, out bool existed) { throw new NotImplementedException(); }
        public static Image GetImage(int index) { throw new NotImplementedException(); }
    }
}

namespace Seagull.IO
{
    public static class VaultPath
    {
        public static string Combine(string folder, string name) { throw new NotImplementedException(); }
    }

    public static class FilePreviewUtility
    {
        public static byte[] GetPreviewFromFile(string localFile) { throw new NotImplementedException(); }
    }
}
