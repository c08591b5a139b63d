// Replaces Seagull.Security.VaultSecurityContext, IVaultSecurityContext and
// VaultSecurityExtraDetails (plain stand-in): answers permission questions as a server that
// grants everything would, refusing only what SecurityManager.DeniedForTests holds. It shows no
// messages itself; the program tells the user of a denial.
using System.Collections.Generic;
using System.Linq;

namespace Seagull.Security
{
    /// <summary>
    /// Filled by HasPermissions. allowed holds the permissions asked for that are granted;
    /// potential those that could be granted but are not, which is none here; fileQuery holds the
    /// call's path as its first query (when a path is given), then the queries passed in.
    /// </summary>
    public class VaultSecurityExtraDetails
    {
        public List<SecurityPermission> allowed = new List<SecurityPermission>();
        public List<SecurityPermission> potential = new List<SecurityPermission>();
        public List<SecurityManager.FileSecurityQuery> fileQuery = new List<SecurityManager.FileSecurityQuery>();
    }

    public interface IVaultSecurityContext
    {
        bool HasPermissions(string path, FileSystemPermission fileSystemPermissions, SecurityPermission permission,
            List<SecurityManager.FileSecurityQuery> fileQueries, List<SecurityPermission> permissions,
            VaultSecurityExtraDetails extraDetails, bool flag);
    }

    public class VaultSecurityContext : IVaultSecurityContext
    {
        private static readonly VaultSecurityContext _instance = new VaultSecurityContext();

        public static VaultSecurityContext Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// There is no server session to hold between BeginTransaction and EndTransaction.
        /// </summary>
        public void BeginTransaction()
        {
        }

        public void EndTransaction()
        {
        }

        /// <summary>
        /// Asks for permission (unless None) and each of permissions, and for the file bits of
        /// path and of each query. Every query's allowed is set to its requested bits. Returns
        /// whether everything asked is granted. The callers pass flag both ways; the answer does
        /// not depend on it.
        /// </summary>
        public bool HasPermissions(string path, FileSystemPermission fileSystemPermissions, SecurityPermission permission,
            List<SecurityManager.FileSecurityQuery> fileQueries = null, List<SecurityPermission> permissions = null,
            VaultSecurityExtraDetails extraDetails = null, bool flag = true)
        {
            List<SecurityManager.FileSecurityQuery> queries = new List<SecurityManager.FileSecurityQuery>();
            if (path != null)
                queries.Add(new SecurityManager.FileSecurityQuery(path, (uint)fileSystemPermissions));
            if (fileQueries != null)
                queries.AddRange(fileQueries);
            foreach (SecurityManager.FileSecurityQuery query in queries)
                query.allowed = query.requested;

            List<SecurityPermission> asked = new List<SecurityPermission>();
            if (permission != SecurityPermission.None)
                asked.Add(permission);
            if (permissions != null)
                asked.AddRange(permissions);
            List<SecurityPermission> granted = asked.Where(SecurityManager.Instance.HasPermission).ToList();

            if (extraDetails != null)
            {
                extraDetails.allowed.Clear();
                extraDetails.allowed.AddRange(granted);
                extraDetails.potential.Clear();
                extraDetails.fileQuery.Clear();
                extraDetails.fileQuery.AddRange(queries);
            }
            return granted.Count == asked.Count;
        }
    }
}
