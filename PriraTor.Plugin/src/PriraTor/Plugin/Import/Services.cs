using System;
using System.Collections.Generic;
using System.Globalization;
using PriraTor.Plugin.Import;

namespace PriraTor.Plugin.Import
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Services provided by the host platform
    /// </summary>
    public static class Services
    {
        /// <summary>
        /// Cache for the country culture
        /// </summary>
        private static Dictionary<string, CultureInfo> cache = new Dictionary<string, CultureInfo>();

        /// <summary>
        /// Gets a culture info object based on a currency.
        /// By "luck" the currency and the country is shortened to same
        /// symbol using the ISO 4217 standard.
        /// </summary>
        /// <param name="id">The three-character world currency symbol</param>
        /// <returns>Culture info for the first culuture found.</returns>
        public static CultureInfo GetCultureInfoByISOCurrencySymbol(string id)
        {
            CultureInfo cultureInfo;
            // Lookups are cached per id exactly as passed, so "usd" and "USD" get separate cache
            // entries even though both match the same culture.
            if (cache.TryGetValue(id, out cultureInfo))
            {
                return cultureInfo;
            }

            // Cultures are scanned in framework order and the first one whose region uses the
            // currency wins; for EUR that is whichever euro culture is listed first.
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                try
                {
                    RegionInfo ri = new RegionInfo(culture.LCID);
                    // CNH has no region of its own, so it is mapped to a culture whose region
                    // reports CNY.
                    if (ri.ISOCurrencySymbol == id.ToUpper() || (ri.ISOCurrencySymbol == "CNY" && id.ToUpper() == "CNH"))
                    {
                        cache[id] = culture;
                        return culture;
                    }
                }
                catch { }
                
            }

            // Misses are not cached, so an unknown code rescans all cultures on every call.
            return null;
        }
    }
}
