/*
 * Looks up a text of the framework's string resources (SR) by its key; a key without a text gives the key itself.
 */
namespace PriraTor
{
    internal static class ResourceHelper
    {
        public static string GetString(string key)
        {
            return PriraTor.Framework.SR.ResourceManager.GetString(key, PriraTor.Framework.SR.Culture) ?? key;
        }
    }
}
