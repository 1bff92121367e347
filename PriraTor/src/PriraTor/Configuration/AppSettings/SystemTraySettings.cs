/*
 * Tray options held (not stored) by LookAndFeelSettings: the values live in the user settings the tray code reads.
 */
using System;
using PriraTor.Common.Settings;

namespace PriraTor.Configuration.AppSettings
{
    /// <summary>
    /// Holds no state of its own: both properties read and write the application's user settings,
    /// so every instance sees the same values.
    /// </summary>
    [Serializable]
    public class SystemTraySettings : ISettingsEntry
    {
        public bool HideTrayIcon
        {
            get { return PriraTor.Properties.Settings.Default.HideServices; }
            // HideTrayIcon is backed by the HideServices user setting, and each assignment saves
            // at once, so SetDefault saves twice, once per property.
            set { PriraTor.Properties.Settings.Default.HideServices = value; PriraTor.Properties.Settings.Default.Save(); }
        }

        public bool PlaySound
        {
            get { return PriraTor.Properties.Settings.Default.PlaySound; }
            set { PriraTor.Properties.Settings.Default.PlaySound = value; PriraTor.Properties.Settings.Default.Save(); }
        }

        string ISettingsEntry.Description => "System tray";

        string ISettingsEntry.Name => "System tray";

        int ISettingsEntry.Index => 3;

        public void SetDefault()
        {
            HideTrayIcon = false;
            PlaySound = true;
        }
    }
}
