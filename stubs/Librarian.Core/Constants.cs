// Replaces Seagull.Librarian.Core.Constants, ListingFlags and ItemType (working replacement): the
// vault's root path and the flags and item kinds its callers pass.
using System;

namespace Seagull.Librarian.Core
{
    public static class Constants
    {
        public const string VaultPrefix = "vault:/";

        /// <summary>
        /// The root folder, the only folder path that ends in "/".
        /// </summary>
        public const string VaultRootString = VaultPrefix + "/";

        /// <summary>
        /// The length of VaultRootString.
        /// </summary>
        public const int VaultRootLength = 8;
    }

    [Flags]
    public enum ListingFlags
    {
        None = 0,
        NonDeleted = 0x1,
        IncludeDirectories = 0x2,
        SkipCheckoutStateRetrieval = 0x4
    }

    /// <summary>
    /// The lists the refresh keeps. History is the transactions of one file.
    /// </summary>
    public enum ItemType
    {
        Directory,
        File,
        Transaction,
        History = Transaction
    }
}
