using System;
using Microsoft.Win32;
using Seagull.Framework.Utility;
using XtremeReportControl;
using Seagull.Librarian.Core;
using BtSystem.Services;

namespace Librarian
{
    /// <summary>
    /// This class abstracts the reading/writing of the Librarian's per View (list of items) settings.
    /// </summary>
    public sealed class ViewSettings
    {
        /// <summary>
        /// Appended to every string setting name, so "Columns" is stored as "Columns.2". Changing
        /// this hides all strings saved under the old suffix and views fall back to their defaults.
        /// </summary>
        const int CurrentVersion = 2;
        public const string DefaultView = "{default}";
        public const string CurrentView = "{current}";

        /// <summary>
        /// Booleans are kept as DWORD 0 or 1 in the view's key. A missing view key or value yields
        /// defaultValue, and any nonzero number reads as true.
        /// </summary>
        public static bool LoadBoolean(string viewName, string keyName, bool defaultValue)
        {
            bool val = defaultValue;

            using (RegistryKey key = RegistryUtility.OpenKeyReadOnly(Storage.Registry.RootName, "UserRoot:Views\\" + viewName))
            {
                if (key != null)
                {
                    val = Convert.ToBoolean(RegistryUtility.GetInt(key, keyName, Convert.ToInt32(defaultValue)));
                }
            }

            return val;
        }

        /// <summary>
        /// Creates the view key if absent and writes true as 1 and false as 0, the form LoadBoolean
        /// reads back.
        /// </summary>
        public static void SaveBoolean(string viewName, string keyName, bool value)
        {
            using (RegistryKey key = RegistryUtility.CreateKey(Storage.Registry.RootName, "UserRoot:Views\\" + viewName))
            {
                if (key != null)
                {
                    key.SetValue(keyName, Convert.ToInt32(value), RegistryValueKind.DWord);
                }
            }
        }

        /// <summary>
        /// Get a view setting
        /// </summary>
        /// <param name="viewName">View name</param>
        /// <param name="keyName">Item Name</param>
        /// <param name="value">The value to receive</param>
        /// <returns>True on success, false otherwise</returns>
        public static bool LoadViewString(String viewName, String keyName, out String value)
        {
            using (RegistryKey key = RegistryUtility.OpenKeyReadOnly(Storage.Registry.RootName, "UserRoot:Views\\" + viewName))
            {
                if (key != null)
                {
                    string name = string.Concat(keyName, '.', CurrentVersion); // Current version 2
                    value = key.GetValue(name) as string;
                    // An empty string counts as not stored, so the call reports false rather than
                    // handing back "".
                    if (value != null && value.Length > 0)
                    {
                        return true;
                    }
                }
                // Reached when the key or value is missing or empty; the out value is always null
                // whenever false is returned.
                value = null;
            }
            return false;
        }

        /// <summary>
        /// Save the view setting
        /// </summary>
        /// <param name="viewName">View name</param>
        /// <param name="keyName">Item name</param>
        /// <param name="value">Item value</param>
        public static void SaveViewString(String viewName, String keyName, String value)
        {
            using (RegistryKey key = RegistryUtility.CreateKey(Storage.Registry.RootName, "UserRoot:Views\\" + viewName))
            {
                string name = string.Concat(keyName, '.', CurrentVersion); // Current version 2

                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// Load a view setting
        /// </summary>
        /// <param name="viewName">View name</param>
        /// <param name="keyName">Key name</param>
        /// <param name="propExchange">Data</param>
        /// <returns>True for success, false otherwise</returns>
        public static bool LoadViewProperties(String viewName, String keyName, PropExchange propExchange)
        {
            string value;
            // When nothing is stored, propExchange is left untouched so the control keeps its own
            // layout.
            if (LoadViewString(viewName, keyName, out value))
            {
                propExchange.Value = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Save view setting
        /// </summary>
        /// <param name="viewName">View name</param>
        /// <param name="keyName">Key name</param>
        /// <param name="propExchange">To be read value</param>
        public static void SaveViewProperties(String viewName, String keyName, PropExchange propExchange)
        {
            // Stored as the text form of the exchanged value; the load overloads feed that same
            // string back in.
            SaveViewString(viewName, keyName, propExchange.Value.ToString());
        }

        /// <summary>
        /// Load a view setting
        /// </summary>
        /// <param name="viewName">View name</param>
        /// <param name="keyName">Key name</param>
        /// <param name="propExchange">Data</param>
        /// <returns>True for success, false otherwise</returns>
        public static bool LoadViewProperties(String viewName, String keyName, XtremeDockingPane.PropExchange propExchange)
        {
            string value;
            if (LoadViewString(viewName, keyName, out value))
            {
                propExchange.Value = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Save view setting
        /// </summary>
        /// <param name="viewName">View name</param>
        /// <param name="keyName">Key name</param>
        /// <param name="propExchange">To be read value</param>
        public static void SaveViewProperties(String viewName, String keyName, XtremeDockingPane.PropExchange propExchange)
        {
            SaveViewString(viewName, keyName, propExchange.Value.ToString());
        }
    }
}
