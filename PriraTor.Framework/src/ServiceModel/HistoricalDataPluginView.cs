/*
 * Wraps a data-feed plugin, or no plugin, so it can be listed and shown by its short description.
 * ShortDescription, ID and HasSetup fall back to "None" and false when there is no plugin.
 * ShowSetup, SupportsIntraday and SupportsRealTime call the plugin directly, so they need IsNull
 * to be false first.
 */
using System.Linq;
using PriraTor.Common;
using PriraTor.Plugin.Model;

namespace PriraTor.ServiceModel
{
    public class HistoricalDataPluginView
    {
        private readonly IDataFeedPlugin _plugin;

        public HistoricalDataPluginView(IDataFeedPlugin plugin)
        {
            _plugin = plugin;
        }

        public override string ToString()
        {
            return this.ShortDescription;
        }

        public void ShowSetup()
        {
            this._plugin.ShowSetup();
        }

        public bool IsNull
        {
            get { return this._plugin == null; }
        }

        public string ShortDescription
        {
            get { return this._plugin != null ? this._plugin.ShortDescription : "None"; }
        }

        public string ID
        {
            get { return this._plugin != null ? this._plugin.ID : "None"; }
        }

        public bool HasSetup
        {
            get { return this._plugin != null ? this._plugin.HasSetup : false; }
        }

        public IDataFeedPlugin Plugin
        {
            get { return this._plugin; }
        }

        /// <summary>
        /// Creates a new no-plugin instance on every read, so two Empty values are distinct
        /// objects.
        /// </summary>
        public static HistoricalDataPluginView Empty
        {
            get { return new HistoricalDataPluginView(null); }
        }

        public bool SupportsIntraday
        {
            get { return CheckSupportsIntraday(_plugin.SupportedMethods.ToArray()); }
        }

        public bool SupportsRealTime
        {
            get { return this._plugin.SupportsRealTime; }
        }

        /// <summary>
        /// Returns true when any bar size other than M30 and M5 is supported. List.Remove drops
        /// only the first match, so [M30, M5] gives false, while [M30, M30] leaves one M30 and
        /// gives true. A null array makes the List constructor throw.
        /// </summary>
        public static bool CheckSupportsIntraday(BarSize[] supportedBarSizes)
        {
            System.Collections.Generic.List<BarSize> lst = new System.Collections.Generic.List<BarSize>(supportedBarSizes);
            lst.Remove(BarSize.M30);
            lst.Remove(BarSize.M5);
            return lst.Any();
        }
    }
}
