/*
 * Keeps application settings as one serializable SettingsContainer, stored as a binary blob in a
 * single database setting named "__Options". Initialize loads that blob; if there is none, it
 * builds a container, applies defaults and saves it at once (an unreadable blob gets the defaults
 * in memory only, so it is not overwritten). After either path it
 * attaches the injected network and general settings to the General section. Callers must call
 * Initialize before reading settings if they want the stored values, because until then the
 * service works on a fresh container that has not had defaults applied. Save writes the whole
 * container back, and EnsureSettings adds typed setting sections on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using System.ComponentModel.Design;

using PriraTor.Plugin.Import;

using PriraTor;
using PriraTor.Common;
using PriraTor.Common.Settings;
using PriraTor.Database.Extensibility.Extensions;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.Utils;
using PriraTor.Configuration;
using PriraTor.Configuration.AppSettings;

using System.IO;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;


namespace PriraTor.ServiceModel
{
    public class SettingsService : PriraTor.ServiceModel.ISettingsService
    {
        [NonSerialized]
        private readonly ISettingDatabaseService settingDatabaseService;
        [NonSerialized]
        private readonly IUIFeedbackService uiFeedbackService;
        [NonSerialized]
        private readonly INetworkSettings networkSettings;
        [NonSerialized]
        private readonly IGeneralSettings generalSettings;

        private Task initializationTask;
        private SettingsContainer container = new SettingsContainer();
        private bool loadFailed;

        /// <summary>
        /// The injected services are kept only by this object; the [NonSerialized] fields are
        /// excluded if the service itself is ever serialized.
        /// </summary>
        public SettingsService(ISettingDatabaseService settingDatabaseService, IUIFeedbackService uiFeedbackService, 
            INetworkSettings networkSettings, IGeneralSettings generalSettings)
        {
            this.settingDatabaseService = settingDatabaseService;
            this.uiFeedbackService = uiFeedbackService;
            this.networkSettings = networkSettings;
            this.generalSettings = generalSettings;
            UpgradeApplicationSettings();
        }

        /// <summary>
        /// Reattaches the injected settings on every read, so a General created here or loaded from
        /// the blob always carries the current instances.
        /// </summary>
        public General GeneralSettings
        {
            get
            {
                if (this.container._General == null)
                {
                    this.container._General = new General();
                }

                this.container._General.NetworkSettings = networkSettings;
                this.container._General.GeneralSettings = generalSettings;
                
                return this.container._General;
            }
        }

        public HistoricalDataSettings HistoricalData
        {
            get
            {
                if (this.container._HistoricalData == null)
                {
                    this.container._HistoricalData = new HistoricalDataSettings();
                }

                return this.container._HistoricalData;
            }
        }

        public ISettingsEntry Root
        {
            get
            {
                return this.container;
            }
        }

        public ISettingsEntry EnsureSettings(Type type)
        {
            return this.container.EnsureEntry(type);
        }

        public ISettingsEntry[] Entries
        {
            get
            {
                return this.container.Entries;
            }
        }

        /// <summary>
        /// The whole container is serialized on each save; there is no per-entry update.
        /// </summary>
        private void SaveContainer(SettingsContainer container)
        {
            SettingExt setting;
            BinaryFormatter bf = new BinaryFormatter();

            using (var mem = new MemoryStream())
            {
                bf.Serialize(mem, container);
                // Ensure returns the "__Options" setting, which is then overwritten with the new
                // bytes.
                setting = this.settingDatabaseService.Ensure("__Options");
                // Serialize leaves the stream positioned at its end, so it is rewound before it is
                // handed over; otherwise the setting would be read from the end.
                mem.Seek(0, SeekOrigin.Begin);
                setting.ValueAsStream = mem;
                // Update runs inside the using block because the memory stream is disposed when
                // the block ends.
                this.settingDatabaseService.Update(setting);
            }
        }

        private SettingsContainer LoadContainer()
        {
            SettingExt setting;
            BinaryFormatter bf = new BinaryFormatter();

            this.loadFailed = false;
            try
            {
                setting = this.settingDatabaseService.GetByName("__Options");

                // A missing row, a null value and a zero-length value all count as "no saved
                // settings" and lead to null.
                if (!IsEmpty(setting))
                {
                    using (var binder = new DBSerializationBinder())
                    {
                        // The binder controls how type names in the stored blob are resolved
                        // during deserialization.
                        bf.Binder = binder;
                        return (SettingsContainer)bf.Deserialize(setting.ValueAsStream);
                    }
                }
            }
            catch (Exception ex)
            {
                this.loadFailed = true;
            }

            // Any exception while loading also ends here, so a damaged blob causes Initialize to
            // rebuild default settings in memory without saving them over the stored blob.
            return null;
        }

        private static bool IsEmpty(SettingExt cfg)
        {
            if (cfg == null) return true;
            if (cfg.Value == null) return true;
            if (cfg.Value.Length == 0) return true;
            return false;
        }

        public void Save()
        {
            SaveContainer(this.container);
        }

        public void Initialize()
        {
            this.container = LoadContainer();
            if (this.container == null)
            {
                this.container = new SettingsContainer();
                this.container.SetDefaults();
                // Saving the defaults right away means the next Initialize finds a stored blob
                // instead of creating defaults again.
                if (!this.loadFailed)
                {
                    this.Save();
                }
            }
            
            // _General cannot be null here: a new container creates it, and OnDeserialization
            // recreates it after loading.
            this.container._General.NetworkSettings = networkSettings;
            this.container._General.GeneralSettings = generalSettings;
        }

        public void UpgradeApplicationSettings()
        {

        }

        [Serializable]
        internal sealed class SettingsContainer : IDeserializationCallback, ISettingsEntry
        {
            public General _General = new General();
            public HistoricalDataSettings _HistoricalData = new HistoricalDataSettings();

            public DateTime LastAuthenticatedDate = DateTime.MinValue;
            public DateTime ExpirationDate = DateTime.MinValue;

            private List<ISettingsEntry> _Settings = new List<ISettingsEntry>();

            public void SetDefaults()
            {
                ((ISettingsEntry)this._General).SetDefault();
                ((ISettingsEntry)this._HistoricalData).SetDefault();
                // Also resets every section already registered through EnsureEntry.
                this._Settings.ForEach(e => e.SetDefault());
            }

            #region IDeserializationCallback Members

            /// <summary>
            /// Runs after binary deserialization and guarantees a General section even when the
            /// stored data had none.
            /// </summary>
            public void OnDeserialization(object sender)
            {
                if (this._General == null)
                {
                    this._General = new General();
                }
            }

            #endregion

            #region ISettingsEntry Members

            string ISettingsEntry.Description
            {
                get { return "Root"; }
            }

            string ISettingsEntry.Name
            {
                get { return "Root"; }
            }

            void PriraTor.Common.Settings.ISettingsEntry.SetDefault()
            {

            }

            int ISettingsEntry.Index
            {
                // -1 marks this object as the root rather than a numbered entry.
                get { return -1; }
            }

            public ISettingsEntry EnsureEntry(Type type)
            {
                // Matching uses the exact runtime type, so a subclass of the requested type does
                // not count as a match and gets its own entry.
                ISettingsEntry entry = _Settings.Where(e => e != null && e.GetType() == type).FirstOrDefault();
                if (entry == null)
                {
                    // The type needs a public parameterless constructor; if it does not implement
                    // ISettingsEntry, "as" gives null, nothing is stored and null is returned.
                    entry = Activator.CreateInstance(type) as ISettingsEntry;
                    if (entry != null)
                    {
                        _Settings.Add(entry);
                        // Defaults are applied only to newly created entries, never to ones that
                        // already exist.
                        entry.SetDefault();
                    }
                }

                return entry;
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

            public ISettingsEntry[] Entries
            {
                get
                {
                    // Returns a copy, so callers cannot add or remove entries through the returned
                    // array.
                    return _Settings.ToArray();
                }
            }

            #endregion
        }

    }
}
