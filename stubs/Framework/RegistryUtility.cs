// Replaces Seagull.Framework.Utility.RegistryUtility (working replacement): registry access
// through "UserRoot:" paths, kept under the current user's key below the product's root key.
using System;
using Microsoft.Win32;

namespace Seagull.Framework.Utility
{
    public static class RegistryUtility
    {
        private const string UserRootPrefix = "UserRoot:";

        /// <summary>
        /// Maps "UserRoot:Views\\{current}" under the root name to
        /// HKEY_CURRENT_USER\Software\{root}\Views\{current}.
        /// </summary>
        private static string GetSubKeyPath(string root, string path)
        {
            if (path.StartsWith(UserRootPrefix, StringComparison.OrdinalIgnoreCase))
                path = path.Substring(UserRootPrefix.Length);
            return ("Software\\" + root + "\\" + path).TrimEnd('\\');
        }

        /// <summary>
        /// Returns null when the key does not exist.
        /// </summary>
        public static RegistryKey OpenKeyReadOnly(string root, string path)
        {
            return Registry.CurrentUser.OpenSubKey(GetSubKeyPath(root, path), false);
        }

        public static RegistryKey CreateKey(string root, string path)
        {
            return Registry.CurrentUser.CreateSubKey(GetSubKeyPath(root, path));
        }

        /// <summary>
        /// A null key, a missing value or a value that is not a number gives the default.
        /// </summary>
        public static int GetInt(RegistryKey key, string name, int defaultValue)
        {
            if (key == null)
                return defaultValue;
            object value = key.GetValue(name);
            if (value == null)
                return defaultValue;
            try
            {
                return Convert.ToInt32(value);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (OverflowException)
            {
                return defaultValue;
            }
        }

        public static void SaveInt(RegistryKey key, string name, int value)
        {
            key.SetValue(name, value, RegistryValueKind.DWord);
            key.Flush();
        }
    }
}
