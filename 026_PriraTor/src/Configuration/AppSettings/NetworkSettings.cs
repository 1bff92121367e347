/*
 * Maps the network and update options behind INetworkSettings onto the shared application settings
 * store, so every instance reads and writes the same persisted values and holds no state of its
 * own. Each setter stores its value and saves the whole store at once, so every single write
 * causes one save. The ISettingsEntry members let the class appear as an entry in a settings list,
 * with a resource-based name, a fixed position and a reset action. The remote-call handlers
 * elsewhere in this document read these values each time they build their proxy.
 */
using System;

using PriraTor.Common.Settings;
using PriraTor.Framework;
using PriraTor.Winforms.Util.Properties;

namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    [System.Reflection.Obfuscation(Feature = "properties renaming")]
    public class NetworkSettings : INetworkSettings, ISettingsEntry
    {
        #region ISettingsEntry Members

        /// <summary>
        /// The description reuses the entry name, so both show the same resource text.
        /// </summary>
        string ISettingsEntry.Description
        {
            get
            {
                return (this as ISettingsEntry).Name;
            }
        }

        string ISettingsEntry.Name
        {
            get { return SR.SS_NetworkSettings; }
        }

        /// <summary>
        /// Resetting to defaults only turns the startup update check back on; the proxy, credential
        /// and beta options keep their stored values.
        /// </summary>
        void ISettingsEntry.SetDefault()
        {
            this.CheckUpdatesOnStartup = true;

        }

        /// <summary>
        /// Fixed ordering value for this entry among the settings entries.
        /// </summary>
        int ISettingsEntry.Index
        {
            get { return 1; }
        }

        #endregion

        #region INetworkEntry Members

        public string ProxyName
        {
            get { return Settings.Default.NetworkSettingsProxyName; }
            set
            {
                Settings.Default.NetworkSettingsProxyName = value;
                Settings.Default.Save();
            }
        }

        public int ProxyPort
        {
            get { return Settings.Default.NetworkSettingsProxyPort; }
            set
            {
                Settings.Default.NetworkSettingsProxyPort = value;
                Settings.Default.Save();
            }
        }

        public string UserName
        {
            get { return Settings.Default.NetworkSettingsUserName; }
            set
            {
                Settings.Default.NetworkSettingsUserName = value;
                Settings.Default.Save();
            }
        }

        public string Password
        {
            get { return Settings.Default.NetworkSettingsPassword; }
            set
            {
                Settings.Default.NetworkSettingsPassword = value;
                Settings.Default.Save();
            }
        }

        public bool UseProxy
        {
            get { return Settings.Default.NetworkSettingsUseProxy; }
            set
            {
                Settings.Default.NetworkSettingsUseProxy = value;
                Settings.Default.Save();
            }
        }

        public bool UseAuth
        {
            get { return Settings.Default.NetworkSettingsUseAuth; }
            set
            {
                Settings.Default.NetworkSettingsUseAuth = value;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// The store key name differs from the property name; both must stay as they are for
        /// already saved values to keep loading.
        /// </summary>
        public bool CheckUpdatesOnStartup
        {
            get { return Settings.Default.NetworkSettingsChekUpdatesOnStartup; }
            set
            {
                Settings.Default.NetworkSettingsChekUpdatesOnStartup = value;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Read by the license handler when fetching updates, to choose between the regular and the
        /// beta service address.
        /// </summary>
        public bool UpdateToBeta
        {
            get { return Settings.Default.UpdateToBeta; }
            set
            {
                Settings.Default.UpdateToBeta = value;
                Settings.Default.Save();
            }
        }
        #endregion

    }
}
