using System;
using System.Configuration;
using System.Data.Common;
using System.IO;
using Seagull.Librarian.Core;

namespace Librarian.Tests
{
    /// <summary>
    /// A vault of the test's own: points the vault's connection-string setting at a new database
    /// file in the temporary folder and connects to it. Dispose removes the setting, leaves the vault
    /// disconnected and deletes the file.
    /// </summary>
    internal sealed class TestVault : IDisposable
    {
        private const string SettingKey = "VaultConnectionString";

        public TestVault()
        {
            DatabaseFile = Path.Combine(Path.GetTempPath(), "VaultTest-" + Guid.NewGuid().ToString("N") + ".db");
            DbConnectionStringBuilder connectionString = new DbConnectionStringBuilder();
            connectionString["Data Source"] = DatabaseFile;
            SetSetting(connectionString.ConnectionString);
            Vault.Connect();
        }

        public string DatabaseFile { get; private set; }

        public void Dispose()
        {
            SetSetting(null);
            try
            {
                Vault.Connect();
            }
            catch (ConfigurationErrorsException)
            {
                // Expected: with no setting, the failed connect leaves nothing connected.
            }
            File.Delete(DatabaseFile);
        }

        /// <summary>
        /// ConfigurationManager.AppSettings is read-only at run time, and the vault reads its
        /// setting from the process's configuration file each time it connects, so the setting is
        /// written to that file. It is saved beside it and then put in its place: a task of the test
        /// before may still be reading the file, and Mono, writing over a file open for reading,
        /// empties it and then fails.
        /// </summary>
        private static void SetSetting(string value)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            configuration.AppSettings.Settings.Remove(SettingKey);
            if (value != null)
                configuration.AppSettings.Settings.Add(SettingKey, value);
            string saved = configuration.FilePath + ".new";
            configuration.SaveAs(saved, ConfigurationSaveMode.Minimal, true);
            File.Replace(saved, configuration.FilePath, null);
        }
    }
}
