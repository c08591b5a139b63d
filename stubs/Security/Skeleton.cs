// SKELETON (to be replaced): declarations only, so that the tree builds.
using System;
using System.Collections.Generic;

namespace Seagull.Security
{
    public enum SecurityPermission
    {
        None = 0,
        Undefined = None,
        Read,
        ReadPermission = Read,
        List,
        Put,
        Delete,
        Purge,
        ChangeOwner,
        ArbitraryMove,
        Admin,
        SystemAdministrationRights = Admin
    }

    [Flags]
    public enum FileSystemPermission : uint
    {
        List = 0x1,
        Write = 0x2,
        CreateDirectory = 0x4,
        Read = 0x8,
        Traverse = 0x20,
        Select = 0x80,
        SynchronizeChangeAccessControlPermissions = 0x140000
    }

    public enum SecurityApplication
    {
        VaultManager,
        SeagullLibrarian
    }

    public static class VaultPermissions
    {
        public const SecurityPermission GetRevision = SecurityPermission.List;
        public const SecurityPermission GetAnyRevision = SecurityPermission.ChangeOwner;
        public const SecurityPermission EditComment = SecurityPermission.ChangeOwner;
        public const SecurityPermission AddComment = SecurityPermission.Put;
    }

    public class SecurityManager
    {
        public class FileSecurityQuery
        {
            public string path;
            public uint requested;
            public uint allowed;

            public FileSecurityQuery() { }

            public FileSecurityQuery(string path, uint requested)
            {
                this.path = path;
                this.requested = requested;
            }
        }

        private static readonly SecurityManager _instance = new SecurityManager();
        public static SecurityManager Instance { get { return _instance; } }

        public bool HasPermission(SecurityPermission permission) { throw new NotImplementedException(); }
        public bool HasPotentialPermission(SecurityPermission permission) { throw new NotImplementedException(); }
        public static string SecurityPermissionText(SecurityPermission permission) { throw new NotImplementedException(); }
        public static string SecurityApplicationText(SecurityApplication application) { throw new NotImplementedException(); }
        public static void RefreshDynamicPermissions(bool force) { throw new NotImplementedException(); }
    }

    public class VaultSecurityExtraDetails
    {
        public List<SecurityPermission> allowed = new List<SecurityPermission>();
        public List<SecurityPermission> potential = new List<SecurityPermission>();
        public List<SecurityManager.FileSecurityQuery> fileQuery = new List<SecurityManager.FileSecurityQuery>();
    }

    public interface IVaultSecurityContext
    {
        bool HasPermissions(string path, FileSystemPermission fileSystemPermissions, SecurityPermission permission,
            List<SecurityManager.FileSecurityQuery> fileQueries, List<SecurityPermission> potentialPermissions,
            VaultSecurityExtraDetails extraDetails, bool showUI);
    }

    public class VaultSecurityContext : IVaultSecurityContext
    {
        private static readonly VaultSecurityContext _instance = new VaultSecurityContext();
        public static VaultSecurityContext Instance { get { return _instance; } }

        public void BeginTransaction() { throw new NotImplementedException(); }
        public void EndTransaction() { throw new NotImplementedException(); }

        public bool HasPermissions(string path, FileSystemPermission fileSystemPermissions, SecurityPermission permission,
            List<SecurityManager.FileSecurityQuery> fileQueries = null, List<SecurityPermission> potentialPermissions = null,
            VaultSecurityExtraDetails extraDetails = null, bool showUI = true)
        {
            throw new NotImplementedException();
        }
    }

    public class ScopedSecurityContext : IDisposable
    {
        public enum UISuppression
        {
            Enable,
            Suppress,
            GUIErrorsDisabled,
            Both
        }

        public ScopedSecurityContext() { }
        public ScopedSecurityContext(UISuppression mode) { }
        public void Dispose() { }
    }
}
