/*
 * Chart page of the settings tree; it edits the display flags of the ChartCommonSettings that owns it.
 */
using System;
using PriraTor.Common.Settings;

namespace PriraTor.Configuration.AppSettings
{
    [Serializable]
    public class Chart1Settings : ISettingsEntry
    {
        public Chart1Settings(ChartCommonSettings owner)
        {
            Owner = owner;
        }

        public ChartCommonSettings Owner { get; }

        string ISettingsEntry.Description => ((ISettingsEntry)Owner).Description;

        string ISettingsEntry.Name => ((ISettingsEntry)Owner).Name;

        int ISettingsEntry.Index => 1;

        public void SetDefault()
        {
            Owner.SetDefault();
        }
    }
}
