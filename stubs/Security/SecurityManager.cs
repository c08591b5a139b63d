// Replaces Seagull.Security.SecurityManager (plain stand-in): a security centre that grants every
// permission asked for, except those a test has put in DeniedForTests, and the texts that the
// program's deny messages show.
using System.Collections.Generic;

namespace Seagull.Security
{
    public class SecurityManager
    {
        /// <summary>
        /// One path and the file permission bits asked for it; allowed is filled by
        /// VaultSecurityContext.HasPermissions.
        /// </summary>
        public class FileSecurityQuery
        {
            public string path;
            public uint requested;
            public uint allowed;

            public FileSecurityQuery()
            {
            }

            public FileSecurityQuery(string path, uint requested)
            {
                this.path = path;
                this.requested = requested;
            }
        }

        private static readonly SecurityManager _instance = new SecurityManager();

        /// <summary>
        /// For tests only: the permissions put here are refused, so that tests reach the program's
        /// denial branches. Tests clear it when done.
        /// </summary>
        public static readonly HashSet<SecurityPermission> DeniedForTests = new HashSet<SecurityPermission>();

        public static SecurityManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// None asks for nothing and is always granted.
        /// </summary>
        public bool HasPermission(SecurityPermission permission)
        {
            return permission == SecurityPermission.None || !DeniedForTests.Contains(permission);
        }

        /// <summary>
        /// What is granted is also potentially granted.
        /// </summary>
        public bool HasPotentialPermission(SecurityPermission permission)
        {
            return HasPermission(permission);
        }

        public static string SecurityPermissionText(SecurityPermission permission)
        {
            switch (permission)
            {
                case SecurityPermission.Read: return "Read";
                case SecurityPermission.List: return "List";
                case SecurityPermission.Put: return "Put";
                case SecurityPermission.Delete: return "Delete";
                case SecurityPermission.Purge: return "Purge";
                case SecurityPermission.ChangeOwner: return "Change Owner";
                case SecurityPermission.ArbitraryMove: return "Arbitrary Move";
                case SecurityPermission.EditComment: return "Edit Comment";
                case SecurityPermission.AddComment: return "Add Comment";
                case SecurityPermission.Admin: return "System Administration";
                default: return "None";
            }
        }

        public static string SecurityApplicationText(SecurityApplication application)
        {
            return application == SecurityApplication.VaultManager ? "Vault Manager" : "Document Vault";
        }

        /// <summary>
        /// Nothing is cached, so there is nothing to refresh.
        /// </summary>
        public static void RefreshDynamicPermissions(bool force)
        {
        }
    }
}
