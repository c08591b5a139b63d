// Replaces Seagull.BtSystem.Support.Utils (working replacement).
using System;

namespace Seagull.BtSystem.Support
{
    public static class Utils
    {
        /// <summary>
        /// Compares under the invariant culture; with ignoreCase false only an exact match is equal.
        /// </summary>
        public static bool EqualInvariantCulture(string a, string b, bool ignoreCase)
        {
            return String.Equals(a, b, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture);
        }
    }
}
