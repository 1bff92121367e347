/*
 * Wraps a historical data plugin view for grid binding. It exposes the plugin's short description
 * as Name, and its capability flags both as booleans and, in SupporsIntra, as localized Yes or No
 * text.
 */
using PriraTor.ServiceModel;

public class PluginHelper
{
    public readonly HistoricalDataPluginView Plugin;

    public PluginHelper(HistoricalDataPluginView importPlugin)
    {
        this.Plugin = importPlugin;
    }

    public string Name => this.Plugin.ShortDescription;

    public bool SupportsIntraday => this.Plugin.SupportsIntraday;

    public string SupporsIntra => this.Plugin.SupportsIntraday
                                      ? UiStrings.Yes()
                                      : UiStrings.No();

    public bool SupportRealTime => this.Plugin.SupportsRealTime;

    public override string ToString()
    {
        return this.Plugin.ShortDescription;
    }
}
