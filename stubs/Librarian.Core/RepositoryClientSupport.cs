// Replaces Seagull.Librarian.Core.RepositoryClientSupport (working replacement): the workflow state
// of a file or revision.
using System;
using System.Linq;

namespace Seagull.Librarian.Core
{
    public class RepositoryClientSupport
    {
        /// <summary>
        /// The state of the file's latest revision, or of the revision "path?N" names; null when it
        /// has none or there is no such revision.
        /// </summary>
        public FileState GetCurrentState(string path)
        {
            int? revision;
            int? transaction;
            string itemPath = Vault.ParsePath(path, out revision, out transaction);
            using (VaultDatabase db = new VaultDatabase(false))
            {
                object id = db.Scalar("SELECT r.state_id FROM items i JOIN revisions r ON r.item_id = i.id " +
                    "WHERE i.path = @path AND r.revision = COALESCE(@revision, (SELECT MAX(revision) FROM revisions WHERE item_id = i.id))",
                    "@path", itemPath, "@revision", revision);
                return id == null ? null : Workflow.GetStates(db).FirstOrDefault(s => s.Id == Convert.ToInt32(id));
            }
        }
    }
}
