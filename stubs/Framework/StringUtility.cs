// Replaces Seagull.Framework.Utility.StringUtility (working replacement).
using System;

namespace Seagull.Framework.Utility
{
    public static class StringUtility
    {
        /// <summary>
        /// Two nulls are equal; a null never equals a string.
        /// </summary>
        public static bool EqualInvariantCultureIgnoreCase(string a, string b)
        {
            return String.Equals(a, b, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
