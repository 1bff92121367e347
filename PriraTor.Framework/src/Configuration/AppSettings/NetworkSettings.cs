/*
 * Exposes proxy host and port, proxy login, proxy and auth switches, and update preferences as one
 * settings entry. Each property reads straight from the application's saved user settings and
 * writes back with an immediate Save, so every assignment is persisted on its own rather than in a
 * batch. The entry has a localized name, which it also uses as its description, and a fixed index
 * of 1. Resetting to defaults changes only the startup update check and leaves every other stored
 * value as it was.
 */
using System;
using PriraTor.Configuration;
using PriraTor.Configuration.AppSettings.Views;

namespace PriraTor.Configuration.AppSettings
{
	[Serializable]
	public class NetworkSettings : ISettingsEntry
	{
		public static Type Editor;

		/// <summary>
		/// Explicit interface members can only be reached through the interface, so the cast is
		/// needed to reuse Name as the description.
		/// </summary>
		string ISettingsEntry.Description
		{
			get
			{
				return ((ISettingsEntry) this).Name;
			}
		}

		string ISettingsEntry.Name
		{
			get
			{
				return "NetworkSettings(Name)".GetLocalized();
			}
		}

		int ISettingsEntry.Index
		{
			get
			{
				return 1;
			}
		}

		public string ProxyName
		{
			get
			{
				return global::PriraTor.Framework.Properties.Settings.Default.NetworkSettingsProxyName;
			}
			set
			{
				global::PriraTor.Framework.Properties.Settings.Default.NetworkSettingsProxyName = value;
				// Save writes out the whole settings store, so setting several properties in a row
				// means one save per assignment.
				global::PriraTor.Framework.Properties.Settings.Default.Save();
			}
		}

		public int ProxyPort
		{
			get
			{
				return global::PriraTor.Framework.Properties.Settings.Default.NetworkSettingsProxyPort;
			}
			set
			{
				global::PriraTor.Framework.Properties.Settings.Default.NetworkSettingsProxyPort = value;
				global::PriraTor.Framework.Properties.Settings.Default.Save();
			}
		}

		public string UserName
		{
			get
			{
				return global::PriraTor.Framework.Properties.Settings.Default.NetworkSettingsUserName;
			}
			set
			{
				global::PriraTor.Framework.Properties.Settings.Default.NetworkSettingsUserName = value;
				global::PriraTor.Framework.Properties.Settings.Default.Save();
			}
		}

		public string Password
		{
			get
			{
				return global::PriraTor.Framework.Properties.Settings.Default.NetworkSettingsPassword;
			}
			set
			{
				global::PriraTor.Framework.Properties.Settings.Default.NetworkSettingsPassword = value;
				global::PriraTor.Framework.Properties.Settings.Default.Save();
			}
		}

		public bool UseProxy
		{
			get
			{
				return global::PriraTor.Framework.Properties.Settings.Default.NetworkSettingsUseProxy;
			}
			set
			{
				global::PriraTor.Framework.Properties.Settings.Default.NetworkSettingsUseProxy = value;
				global::PriraTor.Framework.Properties.Settings.Default.Save();
			}
		}

		public bool UseAuth
		{
			get
			{
				return global::PriraTor.Framework.Properties.Settings.Default.NetworkSettingsUseAuth;
			}
			set
			{
				global::PriraTor.Framework.Properties.Settings.Default.NetworkSettingsUseAuth = value;
				global::PriraTor.Framework.Properties.Settings.Default.Save();
			}
		}

		public bool CheckUpdatesOnStartup
		{
			get
			{
				// The backing setting is spelled NetworkSettingsChekUpdatesOnStartup, and this
				// name must match the settings definition exactly.
				return global::PriraTor.Framework.Properties.Settings.Default.NetworkSettingsChekUpdatesOnStartup;
			}
			set
			{
				global::PriraTor.Framework.Properties.Settings.Default.NetworkSettingsChekUpdatesOnStartup = value;
				global::PriraTor.Framework.Properties.Settings.Default.Save();
			}
		}

		public bool UpdateToBeta
		{
            get => global::PriraTor.Framework.Properties.Settings.Default.UpdateToBeta;
			set
			{
				global::PriraTor.Framework.Properties.Settings.Default.UpdateToBeta = value;
				global::PriraTor.Framework.Properties.Settings.Default.Save();
			}
		}

		/// <summary>
		/// Goes through the property setter, so the default is saved at once; proxy, login and beta
		/// choices are not reset.
		/// </summary>
		void ISettingsEntry.SetDefault()
		{
			CheckUpdatesOnStartup = true;
		}
	}
}
