/*
 * Wraps an optional data-feed plugin for display and selection. With no plugin, the name, ID and
 * setup flag fall back to "None" and false, while ShowSetup and the capability properties call
 * straight through to the plugin.
 */
namespace PriraTor.ServiceModel
{
    using System.Collections.Generic;
    using System.Linq;

    using PriraTor.Common;

    using PriraTor.Plugin;
    using PriraTor.Plugin.Model;

    public class HistoricalDataPluginView
    {
        private readonly IDataFeedPlugin _Plugin;
        public HistoricalDataPluginView(IDataFeedPlugin plugin)
        {
            _Plugin = plugin;
        }

        public override string ToString()
        {
            return this.ShortDescription;
        }

        public void ShowSetup()
        {
            this._Plugin.ShowSetup();
        }

        public bool IsNull
        {
            get { return _Plugin == null; }
        }

        public string ShortDescription
        {
            get { return _Plugin == null ? "None" : _Plugin.ShortDescription; }
        }

        public string ID
        {
            get { return _Plugin == null ? "None" : _Plugin.ID; }
        }

        public bool HasSetup
        {
            get { return _Plugin == null ? false : _Plugin.HasSetup; }
        }


        /// <summary>
        /// object owned by
        /// </summary>
        public IDataFeedPlugin Plugin
        {
            get { return _Plugin; }
        }


        public static HistoricalDataPluginView Empty
        {
            get
            {
                // Returns a new plugin-less view on every access, so two Empty views are distinct
                // instances.
                return new HistoricalDataPluginView(null);
            }
        }

        public bool SupportsIntraday
        {
            get
            {
                // Unlike the name and ID properties, this and SupportsRealTime use the plugin
                // directly, so they need a non-null plugin.
                return CheckSupportsIntraday(_Plugin.SupportedMethods.ToArray());
            }
        }

        public bool SupportsRealTime
        {
            get
            {
                return _Plugin.SupportsRealTime;
            }
        }

        /// <summary>
        /// returns true if at least one methos is unsupported
        /// </summary>
        /// <returns></returns>
        public static bool CheckSupportsIntraday(BarSize[] supportedBarSizes)
        {
            // Copies the input so the caller's array is untouched, removes one occurrence each of
            // OneMinute and FiveMinutes, and reports whether anything is left. For example,
            // [OneMinute, FiveMinutes] gives false, while [OneMinute, OneMinute] gives true
            // because Remove drops only the first match.
            List<BarSize> list = new List<BarSize>(supportedBarSizes);
            bool oneMinRemoved = list.Remove(BarSize.OneMinute);
            bool fiveMinRemoved = list.Remove(BarSize.FiveMinutes);

            return list.Any();
        }
    }
}
