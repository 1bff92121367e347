/*
 * Holds application settings as a root entry and a list of entries, with typed general and
 * historical data sections. It can ensure an entry exists for a type, and it initializes, saves
 * and upgrades settings.
 */
using PriraTor.Common.Settings;
using PriraTor.Configuration;
using PriraTor.Configuration.AppSettings;
using PriraTor.Plugin;
using System;

namespace PriraTor.ServiceModel
{
    public interface ISettingsService
    {
        ISettingsEntry[] Entries { get; }
        General GeneralSettings { get; }
        HistoricalDataSettings HistoricalData { get; }
        ISettingsEntry Root { get; }

        ISettingsEntry EnsureSettings(Type type);
        void Initialize();
        void Save();
        void UpgradeApplicationSettings();
    }
}
