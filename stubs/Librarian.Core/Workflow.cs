// Replaces Seagull.Librarian.Core.IWorkflow, Workflow and WorkflowChange (working replacement): the
// vault's workflow states, kept in its database, and the states of file revisions.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Seagull.Librarian.Core
{
    public interface IWorkflow
    {
        ReadOnlyCollection<FileState> GetStates();
        void SetFileState(string pathAndRevision, int fileStateId, string comment);
        void UpdateWorkflow(WorkflowChange change);
    }

    /// <summary>
    /// The changes the workflow setup sends in one go. States keep the ids the caller gives them.
    /// </summary>
    public class WorkflowChange
    {
        public bool WorkflowDeleted { get; set; }
        public List<int> FileStatesToDelete { get; set; }

        /// <summary>
        /// From a deleted state in use to the state its revisions move to, or to -1 for none.
        /// </summary>
        public Dictionary<int, int> FileStatesToMap { get; set; }
        public List<FileState> FileStatesToAdd { get; set; }
        public List<FileState> FileStatesToUpdate { get; set; }
        public List<int> FileStatesOrder { get; set; }

        public bool HasChanges
        {
            get
            {
                return WorkflowDeleted || FileStatesToDelete != null || FileStatesToMap != null || FileStatesToAdd != null ||
                    FileStatesToUpdate != null || FileStatesOrder != null;
            }
        }
    }

    public class Workflow : IWorkflow
    {
        /// <summary>
        /// The states in their order; none when the vault has no workflow.
        /// </summary>
        public ReadOnlyCollection<FileState> GetStates()
        {
            using (VaultDatabase db = new VaultDatabase(false))
                return GetStates(db);
        }

        internal static ReadOnlyCollection<FileState> GetStates(VaultDatabase db)
        {
            ILookup<long, int> previous = db.Query(r => new KeyValuePair<long, int>(Convert.ToInt64(r.GetValue(0)), Convert.ToInt32(r.GetValue(1))),
                "SELECT state_id, previous_id FROM state_previous ORDER BY previous_id").ToLookup(p => p.Key, p => p.Value);
            return db.Query(r => new FileState(r.GetString(1), Convert.ToInt32(r.GetValue(0)),
                Convert.ToInt64(r.GetValue(2)) != 0, Convert.ToInt64(r.GetValue(3)) != 0, Convert.ToInt64(r.GetValue(4)) != 0,
                Convert.ToInt64(r.GetValue(5)) != 0, previous[Convert.ToInt64(r.GetValue(0))].ToArray()),
                "SELECT id, name, published, allow_on_add, default_on_add, EXISTS (SELECT 1 FROM revisions WHERE state_id = states.id) " +
                "FROM states ORDER BY position, id").AsReadOnly();
        }

        /// <summary>
        /// Moves the revision "path?rN" (the latest one for a plain path) to the state and records
        /// it in the file's history with the comment.
        /// </summary>
        public void SetFileState(string pathAndRevision, int fileStateId, string comment)
        {
            int? revision;
            int? transaction;
            string path = Vault.ParsePath(pathAndRevision, out revision, out transaction);
            using (VaultDatabase db = new VaultDatabase(true))
            {
                Vault.Row row = Vault.FindExisting(db, path);
                CheckStateExists(db, fileStateId, pathAndRevision);
                int target = revision ?? row.Latest;
                if (db.Execute("UPDATE revisions SET state_id = @state WHERE item_id = @item AND revision = @revision",
                    "@state", fileStateId, "@item", row.Id, "@revision", target) == 0)
                    throw Vault.NotFound(pathAndRevision);
                Vault.Record(db, row.Id, target, Vault.ActionStateChanged, comment);
                db.Commit();
            }
        }

        /// <summary>
        /// Applies the change in one database transaction: moves revisions out of mapped states,
        /// deletes states (all of them when the workflow is deleted), adds or updates states with
        /// their allowed previous states, and sets the order.
        /// </summary>
        public void UpdateWorkflow(WorkflowChange change)
        {
            using (VaultDatabase db = new VaultDatabase(true))
            {
                if (change.FileStatesToMap != null)
                {
                    foreach (KeyValuePair<int, int> map in change.FileStatesToMap)
                        db.Execute("UPDATE revisions SET state_id = @new WHERE state_id = @old",
                            "@new", map.Value == -1 ? null : (object)map.Value, "@old", map.Key);
                }
                if (change.WorkflowDeleted)
                {
                    db.Execute("UPDATE revisions SET state_id = NULL");
                    db.Execute("DELETE FROM states");
                    db.Execute("DELETE FROM state_previous");
                }
                if (change.FileStatesToDelete != null)
                {
                    foreach (int id in change.FileStatesToDelete)
                    {
                        db.Execute("DELETE FROM states WHERE id = @id", "@id", id);
                        db.Execute("DELETE FROM state_previous WHERE state_id = @id OR previous_id = @id", "@id", id);
                    }
                }
                foreach (FileState state in (change.FileStatesToAdd ?? new List<FileState>()).Concat(change.FileStatesToUpdate ?? new List<FileState>()))
                {
                    if (db.Execute("UPDATE states SET name = @name, published = @published, allow_on_add = @allow, default_on_add = @default WHERE id = @id",
                        "@name", state.Name, "@published", state.Published, "@allow", state.AllowOnAddOrCheckIn, "@default", state.DefaultOnAddAndCheckIn, "@id", state.Id) == 0)
                    {
                        db.Execute("INSERT INTO states (id, name, position, published, allow_on_add, default_on_add) " +
                            "VALUES (@id, @name, (SELECT COALESCE(MAX(position), 0) + 1 FROM states), @published, @allow, @default)",
                            "@id", state.Id, "@name", state.Name, "@published", state.Published, "@allow", state.AllowOnAddOrCheckIn, "@default", state.DefaultOnAddAndCheckIn);
                    }
                    db.Execute("DELETE FROM state_previous WHERE state_id = @id", "@id", state.Id);
                    foreach (int previous in state.AllowedPreviousStates ?? new int[0])
                        db.Execute("INSERT OR IGNORE INTO state_previous (state_id, previous_id) VALUES (@id, @previous)", "@id", state.Id, "@previous", previous);
                }
                if (change.FileStatesOrder != null)
                {
                    for (int position = 0; position < change.FileStatesOrder.Count; position++)
                        db.Execute("UPDATE states SET position = @position WHERE id = @id", "@position", position, "@id", change.FileStatesOrder[position]);
                }
                db.Commit();
            }
        }

        /// <summary>
        /// Throws when there is no state with the id.
        /// </summary>
        internal static void CheckStateExists(VaultDatabase db, int id, string path)
        {
            if (db.Scalar("SELECT 1 FROM states WHERE id = @id", "@id", id) == null)
                throw new VaultException("There is no workflow state " + id + ".", VaultException.Code.InvalidPath, path);
        }

        /// <summary>
        /// The id of the state with the name; throws when there is none.
        /// </summary>
        internal static int GetStateId(VaultDatabase db, string name)
        {
            object id = db.Scalar("SELECT id FROM states WHERE name = @name", "@name", name);
            if (id == null)
                throw new VaultException("There is no workflow state named '" + name + "'.", VaultException.Code.InvalidPath, name);
            return Convert.ToInt32(id);
        }
    }
}
