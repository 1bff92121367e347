/*
 * Automatic backup on closing a journal: AppState.CloseDatabase copies the file into Directory when Backup is set.
 */
using System;
using PriraTor.Common.Settings;

namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    public class BackupSettings : ISettingsEntry
    {
        public bool Backup { get; set; }

        public string Directory { get; set; }

        string ISettingsEntry.Description => StringResources.GetSeBackupSettings();

        string ISettingsEntry.Name => StringResources.GetSeBackupSettings();

        int ISettingsEntry.Index => 5;

        public void SetDefault()
        {
            Backup = false;
            Directory = string.Empty;
        }
    }
}
