using System.Collections.Generic;
using Seagull.Librarian.Core;
using Seagull.Security;

namespace Librarian
{
    /// <summary>
    /// Checks made before a command starts or a menu offers it. The CanPotentially methods tell
    /// the user which permission is missing and return false.
    /// </summary>
    public static class Actions
    {
        public static bool CanPotentiallyAddFiles()
        {
            return CanPotentially(SecurityPermission.Put);
        }

        /// <summary>
        /// A check-in puts a revision and gives up the lock.
        /// </summary>
        public static bool CanPotentiallyCheckInFiles()
        {
            return CanPotentially(SecurityPermission.Put, SecurityPermission.ChangeOwner);
        }

        public static bool CanPotentiallyRollbackFiles()
        {
            return CanPotentially(SecurityPermission.Put);
        }

        /// <summary>
        /// Needs ChangeOwner and write access to every item.
        /// </summary>
        public static bool CanPotentiallyChangeState(List<VaultItem> items)
        {
            if (!CanPotentially(SecurityPermission.ChangeOwner))
                return false;
            List<SecurityManager.FileSecurityQuery> queries = new List<SecurityManager.FileSecurityQuery>();
            foreach (VaultItem item in items)
                queries.Add(new SecurityManager.FileSecurityQuery(item.Path, (uint)FileSystemPermission.Write));
            if (VaultSecurityContext.Instance.HasPermissions(null, 0, SecurityPermission.None, queries, null, null, false))
                return true;
            return VaultManagerForm.ShowPermissionsError();
        }

        /// <summary>
        /// Change State is offered for a selection of files that are not deleted, while the vault
        /// has a workflow.
        /// </summary>
        public static bool ShowChangeFileStateMenuItem(List<VaultItem> items)
        {
            return items.Count > 0 && items.TrueForAll(ShowChangeFileStateMenuItem);
        }

        public static bool ShowChangeFileStateMenuItem(VaultItem item)
        {
            return item != null && !item.IsDeleted && VaultManagerForm.Instance.WorkflowEnabled;
        }

        private static bool CanPotentially(params SecurityPermission[] permissions)
        {
            foreach (SecurityPermission permission in permissions)
            {
                if (!VaultManagerForm.HasPotentialPermission(permission))
                    return VaultManagerForm.ShowPermissionError(permission);
            }
            return true;
        }
    }
}
