// Part of the working replacement of Seagull.Librarian.Core.Vault: the vault's SQLite database,
// opened through Mono's Mono.Data.Sqlite provider, and one connection (with an optional write
// transaction) to it.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.IO;

namespace Seagull.Librarian.Core
{
    internal sealed class VaultDatabase : IDisposable
    {
        /// <summary>
        /// The appSettings key holding the connection string. "%LocalApplicationData%" in its
        /// value stands for the user's local application data folder.
        /// </summary>
        private const string SettingKey = "VaultConnectionString";
        private const string LocalApplicationDataToken = "%LocalApplicationData%";
        private const string ProviderName = "Mono.Data.Sqlite";
        private const int SchemaVersion = 200;

        private const string Schema = @"
CREATE TABLE IF NOT EXISTS items (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    path TEXT NOT NULL UNIQUE COLLATE NOCASE,
    parent TEXT COLLATE NOCASE,
    name TEXT NOT NULL,
    is_folder INTEGER NOT NULL,
    deleted INTEGER NOT NULL DEFAULT 0,
    lock_user TEXT,
    lock_time INTEGER);
CREATE INDEX IF NOT EXISTS items_parent ON items (parent);
CREATE TABLE IF NOT EXISTS revisions (
    item_id INTEGER NOT NULL,
    revision INTEGER NOT NULL,
    content BLOB,
    preview BLOB,
    size INTEGER NOT NULL,
    comment TEXT,
    time INTEGER NOT NULL,
    user TEXT,
    computer TEXT,
    state_id INTEGER,
    PRIMARY KEY (item_id, revision));
CREATE TABLE IF NOT EXISTS transactions (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    item_id INTEGER NOT NULL,
    revision INTEGER NOT NULL,
    action TEXT NOT NULL,
    time INTEGER NOT NULL,
    user TEXT,
    computer TEXT,
    comment TEXT,
    state TEXT);
CREATE INDEX IF NOT EXISTS transactions_item ON transactions (item_id);
CREATE TABLE IF NOT EXISTS states (
    id INTEGER PRIMARY KEY,
    name TEXT NOT NULL,
    position INTEGER NOT NULL,
    published INTEGER NOT NULL,
    allow_on_add INTEGER NOT NULL,
    default_on_add INTEGER NOT NULL);
CREATE TABLE IF NOT EXISTS state_previous (
    state_id INTEGER NOT NULL,
    previous_id INTEGER NOT NULL,
    PRIMARY KEY (state_id, previous_id));
CREATE TABLE IF NOT EXISTS settings (
    name TEXT PRIMARY KEY,
    value TEXT);
INSERT OR IGNORE INTO items (path, parent, name, is_folder) VALUES (@root, NULL, '', 1);
PRAGMA user_version = 200;";

        private static readonly DbProviderFactory _factory = DbProviderFactories.GetFactory(ProviderName);
        private static volatile string _connectionString;

        private readonly DbConnection _connection;
        private DbTransaction _transaction;

        /// <summary>
        /// Opens the connected database, connecting first if nothing is connected yet. With write
        /// set, everything done through this instance is one transaction, kept only by Commit.
        /// </summary>
        internal VaultDatabase(bool write)
        {
            _connection = Open(ConnectionString);
            if (write)
                _transaction = _connection.BeginTransaction();
        }

        /// <summary>
        /// The connection string of the connected database, with its provider key.
        /// </summary>
        internal static string ConnectionString
        {
            get
            {
                if (_connectionString == null)
                    Connect();
                return _connectionString;
            }
        }

        /// <summary>
        /// Reads the setting afresh from the configuration file, opens the database it names
        /// (making the file and its folder if missing) and makes the schema if it is not there.
        /// On failure nothing stays connected.
        /// </summary>
        internal static void Connect()
        {
            _connectionString = null;
            KeyValueConfigurationElement setting =
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[SettingKey];
            if (setting == null || string.IsNullOrEmpty(setting.Value))
                throw new ConfigurationErrorsException("The vault's connection string (appSettings key \"" + SettingKey + "\") is not set.");

            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = setting.Value.Replace(LocalApplicationDataToken,
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            object dataSource;
            if (builder.TryGetValue("Data Source", out dataSource))
            {
                string folder = Path.GetDirectoryName(dataSource.ToString());
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
            }
            builder["provider"] = ProviderName;

            using (DbConnection connection = Open(builder.ConnectionString))
            using (DbCommand command = CreateCommand(connection, null, "PRAGMA user_version", new object[0]))
            {
                if (Convert.ToInt32(command.ExecuteScalar()) < SchemaVersion)
                {
                    using (DbTransaction transaction = connection.BeginTransaction())
                    using (DbCommand create = CreateCommand(connection, transaction, Schema, new object[] { "@root", Constants.VaultRootString }))
                    {
                        create.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
            }
            _connectionString = builder.ConnectionString;
        }

        private static DbConnection Open(string connectionString)
        {
            DbConnection connection = _factory.CreateConnection();
            connection.ConnectionString = connectionString;
            connection.Open();
            return connection;
        }

        /// <summary>
        /// args holds parameter names and values in turn; a null value is stored as NULL.
        /// </summary>
        private static DbCommand CreateCommand(DbConnection connection, DbTransaction transaction, string sql, object[] args)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction;
            for (int i = 0; i < args.Length; i += 2)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = (string)args[i];
                parameter.Value = args[i + 1] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        internal int Execute(string sql, params object[] args)
        {
            using (DbCommand command = CreateCommand(_connection, _transaction, sql, args))
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// The first column of the first row, or null when there is no row or it holds NULL.
        /// </summary>
        internal object Scalar(string sql, params object[] args)
        {
            using (DbCommand command = CreateCommand(_connection, _transaction, sql, args))
            {
                object value = command.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        /// <summary>
        /// One result of read for each row.
        /// </summary>
        internal List<T> Query<T>(Func<DbDataReader, T> read, string sql, params object[] args)
        {
            List<T> rows = new List<T>();
            using (DbCommand command = CreateCommand(_connection, _transaction, sql, args))
            using (DbDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                    rows.Add(read(reader));
            }
            return rows;
        }

        internal void Commit()
        {
            _transaction.Commit();
            _transaction = null;
        }

        public void Dispose()
        {
            if (_transaction != null)
                _transaction.Rollback();
            _connection.Dispose();
        }
    }
}
