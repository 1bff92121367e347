/*
 * Keeps the application's settings tree in one container, which BinaryFormatter serializes into
 * the settings database record named "__Options". Initialize loads and deserializes that record
 * and falls back to defaults. It then attaches the injected network and general settings to the
 * General section. Until Initialize runs, the container holds fresh objects with no defaults
 * applied. Callers add plugin-specific entries through EnsureSettings, and Save re-serializes the
 * whole tree into the same record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using PriraTor.Common.Settings;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.Utils;


namespace PriraTor.ServiceModel
{
	public class SettingsService : ISettingsService
	{
		/// <summary>
		/// Root entry of the settings tree and the object graph that gets serialized. General and
		/// HistoricalData are fixed fields, and every other entry lives in _Settings, one per
		/// concrete type.
		/// </summary>
		[Serializable]
		internal sealed class SettingsContainer : IDeserializationCallback, ISettingsEntry
		{
			private List<ISettingsEntry> _Settings = new List<ISettingsEntry>();

			public General _General = new General();

			public HistoricalDataSettings _HistoricalData = new HistoricalDataSettings();

			public DateTime LastAuthenticatedDate = DateTime.MinValue;

			public DateTime ExpirationDate = DateTime.MinValue;

			public SettingsContainer()
			{
			}

			public void SetDefaults()
			{
				((ISettingsEntry)_General).SetDefault();
				((ISettingsEntry)_HistoricalData).SetDefault();
				// Entries added through EnsureEntry are reset too, after the two fixed sections.
				_Settings.ForEach(delegate(ISettingsEntry se)
				{
					se.SetDefault();
				});
			}

			/// <summary>
			/// A blob deserialized without a General section gets a fresh General, but no defaults
			/// are applied to it here.
			/// </summary>
			public void OnDeserialization(object sender)
			{
				if (_General == null)
				{
					_General = new General();
				}
			}

			string ISettingsEntry.Description => "Root";

			string ISettingsEntry.Name => "Root";

			void ISettingsEntry.SetDefault()
			{
			}

			int ISettingsEntry.Index => -1;

			/// <summary>
			/// Matches on exact runtime type, so a subclass does not match its base. On a miss,
			/// Activator.CreateInstance builds the entry, which then gets its defaults and is kept.
			/// A type that does not implement ISettingsEntry yields null, and nothing is added.
			/// </summary>
			public ISettingsEntry EnsureEntry(Type type)
			{
				ISettingsEntry settingsEntry = _Settings.Where(delegate(ISettingsEntry p)
				{
					if (p != null)
					{
						return ((object)p).GetType() == type;
					}
					return false;
				}).FirstOrDefault();
				if (settingsEntry == null)
				{
					settingsEntry = (Activator.CreateInstance(type) as ISettingsEntry);
					if (settingsEntry != null)
					{
						_Settings.Add(settingsEntry);
						settingsEntry.SetDefault();
					}
				}
				return settingsEntry;
			}

			public General GeneralSettings
			{
				get
				{
					if (_General == null)
					{
						_General = new General();
					}
					return _General;
				}
			}

			public HistoricalDataSettings HistoricalData
			{
				get
				{
					if (_HistoricalData == null)
					{
						_HistoricalData = new HistoricalDataSettings();
					}
					return _HistoricalData;
				}
			}

			/// <summary>
			/// Returns a copy, so callers cannot add entries to the list or remove them through it.
			/// </summary>
			public ISettingsEntry[] Entries => _Settings.ToArray();
		}

		[NonSerialized]
		private readonly ISettingDatabaseService _settingDatabaseService;

		[NonSerialized]
		private readonly IUIFeedbackService _uiFeedbackService;

		[NonSerialized]
		private readonly INetworkSettings _networkSettings;

		[NonSerialized]
		private readonly IGeneralSettings _generalSettings;

		private Task _initializationTask;

		private SettingsContainer _container = new SettingsContainer();

		/// <summary>
		/// Set when reading or deserializing the stored blob throws.
		/// </summary>
		private bool _loadFailed;

		public General GeneralSettings
		{
			get
			{
				if (_container._General == null)
				{
					_container._General = new General();
				}
				// The injected services are reattached on every read, so a General that
				// deserialization replaced, or one created just above, still points at them.
				_container._General.NetworkSettings = _networkSettings;
				_container._General.GeneralSettings = _generalSettings;
				return _container._General;
			}
		}

		public HistoricalDataSettings HistoricalData
		{
			get
			{
				if (_container._HistoricalData == null)
				{
					_container._HistoricalData = new HistoricalDataSettings();
				}
				return _container._HistoricalData;
			}
		}

		public ISettingsEntry Root => _container;

		public SettingsService(ISettingDatabaseService settingDatabaseService, IUIFeedbackService uiFeedbackService, INetworkSettings networkSettings, IGeneralSettings generalSettings)
		{
			_settingDatabaseService = settingDatabaseService;
			_uiFeedbackService = uiFeedbackService;
			_networkSettings = networkSettings;
			_generalSettings = generalSettings;
			UpgradeApplicationSettings();
		}

		public ISettingsEntry EnsureSettings(Type type)
		{
			return _container.EnsureEntry(type);
		}

		public ISettingsEntry[] Entries => _container.Entries;

		private void SaveContainer(SettingsContainer container)
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			using (MemoryStream memoryStream = new MemoryStream())
			{
				binaryFormatter.Serialize(memoryStream, container);
				SettingExt settingExt = _settingDatabaseService.Ensure("__Options");
				// Rewinds after writing so the setting reads the serialized bytes from the start.
				memoryStream.Seek(0L, SeekOrigin.Begin);
				settingExt.ValueAsStream = memoryStream;
				_settingDatabaseService.Update(settingExt);
			}
		}

		private SettingsContainer LoadContainer()
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			_loadFailed = false;
			try
			{
				SettingExt byName = _settingDatabaseService.GetByName("__Options");
				// A missing record or empty value falls through to return null without setting
				// _loadFailed, and Initialize then treats it as a first run.
				if (!IsEmpty(byName))
				{
					// Type names in the blob are resolved through DBSerializationBinder rather
					// than the formatter's default lookup.
					using (DBSerializationBinder serializationBinder = new DBSerializationBinder())
					{
						binaryFormatter.Binder = serializationBinder;
						return (SettingsContainer)binaryFormatter.Deserialize(byName.ValueAsStream);
					}
				}
			}
			catch (Exception)
			{
				_loadFailed = true;
			}
			return null;
		}

		/// <summary>
		/// A null record, a null value and a zero-length value all count as empty.
		/// </summary>
		private static bool IsEmpty(SettingExt setting)
		{
			if (setting != null)
			{
				if (setting.Value != null)
				{
					if (setting.Value.Length != 0)
					{
						return false;
					}
					return true;
				}
				return true;
			}
			return true;
		}

		public void Save()
		{
			SaveContainer(_container);
		}

		/// <summary>
		/// A missing blob is replaced by defaults and saved at once; an unreadable one gets defaults
		/// in memory only, so what was stored is not overwritten.
		/// </summary>
		public void Initialize()
		{
			_container = LoadContainer();
			if (_container == null)
			{
				_container = new SettingsContainer();
				_container.SetDefaults();
				if (!_loadFailed)
				{
					Save();
				}
			}
			// Both paths end here, so the services are attached whether the container was loaded
			// or built from defaults.
			_container._General.NetworkSettings = _networkSettings;
			_container._General.GeneralSettings = _generalSettings;
		}

		public void UpgradeApplicationSettings()
		{
		}

		public Task InitializationTask => _initializationTask;
	}
}
