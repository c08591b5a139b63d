using Seagull.Librarian.Core;

namespace Librarian
{
    /// <summary>
    /// The settings the whole program shares: the user's general options, kept in the registry,
    /// and the vault's system setup, kept in the vault database. Each is made and loaded on first
    /// use and then kept, so a change made through one caller is seen by all of them.
    /// </summary>
    public static class VaultManagerSettings
    {
        // The refresh task reads the general settings on a worker thread.
        private static readonly object _syncObject = new object();
        private static GeneralSettings _generalSettings;
        private static VaultSettings _vaultSettings;

        public static GeneralSettings GeneralSettings
        {
            get
            {
                lock (_syncObject)
                {
                    if (_generalSettings == null)
                    {
                        GeneralSettings settings = new GeneralSettings();
                        settings.Load();
                        _generalSettings = settings;
                    }
                    return _generalSettings;
                }
            }
        }

        /// <summary>
        /// Read from the vault on first use; the vault must be connected by then.
        /// </summary>
        public static VaultSettings VaultSettings
        {
            get
            {
                lock (_syncObject)
                {
                    if (_vaultSettings == null)
                    {
                        VaultSettings settings = new VaultSettings();
                        settings.Load();
                        _vaultSettings = settings;
                    }
                    return _vaultSettings;
                }
            }
        }
    }
}
