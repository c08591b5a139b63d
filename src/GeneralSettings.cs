/*
 * Keeps per-user general settings: a user name display style, a data polling on/off flag and a
 * data polling interval, starting from defaults set in the constructor. Load reads the three
 * values from the GeneralSettings key under the registry storage root, and Save writes them back
 * to the same key. For the two polling values, the values already in the fields serve as fallbacks
 * when a registry value is absent, so defaults or earlier edits survive a partial store.
 */
using System;
using Microsoft.Win32;
using Seagull.Framework.Utility;
using Seagull.Librarian.Core;
using BtSystem.Services;

namespace Librarian
{
    public class GeneralSettings
    {
        private const string DataPollingEnabledKeyName = "Data Polling Enabled";
        private const string DataPollingIntervalKeyName = "Data Polling Interval";
        private const string UserNameDisplayStyle = "UserNameDisplayStyle";

        public static readonly bool DefaultDataPollingEnabled = true;
        public static readonly int DefaultDataPollingInterval = 30;
        /// <summary>
        /// Load accepts a stored interval only in this inclusive range: 3 is replaced by the
        /// default 30, while 86400 is kept.
        /// </summary>
        public static readonly int MinimumDataPollingInterval = 5;
        public static readonly int MaximumDataPollingInterval = 86400;
        
        /// <summary>
        /// The numbers are what Save stores and what Load's switch matches, so renumbering would
        /// change the meaning of values already saved.
        /// </summary>
        public enum DisplayStyle
        {
            DomainUsername = 0,
            Username = 1,
            RealName = 2,
            UserPrincipalName = 3
        }

        private DisplayStyle _userDisplayStyle;
        private bool _dataPollingEnabled;
        private int _dataPollingInterval;

        public DisplayStyle UserNameStyle
        {
            get
            {
                return _userDisplayStyle;
            }
            set
            {
                _userDisplayStyle = value;
            }
        }

        public bool DataPollingEnabled
        {
            get
            {
                return _dataPollingEnabled;
            }
            set
            {
                _dataPollingEnabled = value;
            }
        }

        public int DataPollingInterval
        {
            get
            {
                return _dataPollingInterval;
            }
            set
            {
                _dataPollingInterval = value;
            }
        }

        public GeneralSettings()
        {
            _dataPollingEnabled = DefaultDataPollingEnabled;
            _dataPollingInterval = DefaultDataPollingInterval;
            _userDisplayStyle = DisplayStyle.DomainUsername;
        }

        public void Load()
        {
            int usernameStyle = 0;
            using (RegistryKey registryKey = RegistryUtility.OpenKeyReadOnly(Storage.Registry.RootName, "UserRoot:GeneralSettings\\"))
            {
                // A missing value falls back to DomainUsername (0); the result is only mapped to
                // the enum after the key is released.
                usernameStyle = RegistryUtility.GetInt(registryKey, UserNameDisplayStyle, (int)DisplayStyle.DomainUsername);
                // The flag is stored as an integer, and Convert.ToBoolean treats any nonzero value
                // as true, so a stored 2 reads back as enabled.
                _dataPollingEnabled = Convert.ToBoolean(RegistryUtility.GetInt(registryKey, DataPollingEnabledKeyName, Convert.ToInt32(_dataPollingEnabled)));
                _dataPollingInterval = RegistryUtility.GetInt(registryKey, DataPollingIntervalKeyName, _dataPollingInterval);

                if (_dataPollingInterval < MinimumDataPollingInterval || _dataPollingInterval > MaximumDataPollingInterval)
                {
                    _dataPollingInterval = DefaultDataPollingInterval;
                }
            }

            // A stored number outside 0 to 3, for example 7, matches no case, so UserNameStyle
            // keeps whatever value it had before Load.
            switch (usernameStyle)
            {
                case (int)DisplayStyle.DomainUsername:
                    this.UserNameStyle = DisplayStyle.DomainUsername;
                    break;
                case (int)DisplayStyle.Username:
                    this.UserNameStyle = DisplayStyle.Username;
                    break;
                case (int)DisplayStyle.RealName:
                    this.UserNameStyle = DisplayStyle.RealName;
                    break;
                case (int)DisplayStyle.UserPrincipalName:
                    this.UserNameStyle = DisplayStyle.UserPrincipalName;
                    break;
            }
        }

        public void Save()
        {
            // If the key cannot be created, nothing is written. The style is stored as its integer
            // value so Load can map it back.
            RegistryKey registryKey = RegistryUtility.CreateKey(Storage.Registry.RootName, "UserRoot:GeneralSettings\\");
            if (registryKey != null)
            {
                registryKey.SetValue(UserNameDisplayStyle, (int)this.UserNameStyle);
                RegistryUtility.SaveInt(registryKey, DataPollingEnabledKeyName, Convert.ToInt32(_dataPollingEnabled));
                RegistryUtility.SaveInt(registryKey, DataPollingIntervalKeyName, _dataPollingInterval);
                registryKey.Close();
            }
        }
    }
}
