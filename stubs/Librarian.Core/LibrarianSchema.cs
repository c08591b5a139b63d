// Replaces Seagull.Librarian.Core.LibrarianSchema (working replacement): checks that a database
// holds the vault's workflow tables.
using System;
using System.Data.Common;

namespace Seagull.Librarian.Core
{
    public static class LibrarianSchema
    {
        /// <summary>
        /// True when the open connection's database is at schemaVersion or later and holds the
        /// workflow tables (states and their allowed previous states).
        /// </summary>
        public static bool ValidateLibrarianWorkflowSchema(DbConnection openConnection, int schemaVersion)
        {
            using (DbCommand command = openConnection.CreateCommand())
            {
                command.CommandText = "PRAGMA user_version";
                if (Convert.ToInt32(command.ExecuteScalar()) < schemaVersion)
                    return false;
                command.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name IN ('states', 'state_previous')";
                return Convert.ToInt32(command.ExecuteScalar()) == 2;
            }
        }
    }
}
