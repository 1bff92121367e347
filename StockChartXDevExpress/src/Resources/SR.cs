// Own missing code, written from its callers: the string resources of the chart control (SR.resx beside it).
using System.Resources;

namespace StockChartXDevExpress.Resources
{
    internal static class SR
    {
        /// <summary>
        /// Looks up the SR resources under that base name in this assembly, and in satellite
        /// assemblies for other cultures.
        /// </summary>
        internal static readonly ResourceManager ResourceManager = new ResourceManager("StockChartXDevExpress.Resources.SR", typeof(SR).Assembly);
        /// <summary>
        /// Each property calls GetString on every read with the current UI culture, so a culture
        /// change shows at the next read; an unknown key returns null.
        /// </summary>
        internal static string CH_NoSpace => ResourceManager.GetString("CH_NoSpace");
        internal static string CH_NotEnoughSpace => ResourceManager.GetString("CH_NotEnoughSpace");
        internal static string SE_Close => ResourceManager.GetString("SE_Close");
        internal static string SE_Daily => ResourceManager.GetString("SE_Daily");
        internal static string SE_FifteenMinutes => ResourceManager.GetString("SE_FifteenMinutes");
        internal static string SE_FiveMinutes => ResourceManager.GetString("SE_FiveMinutes");
        internal static string SE_High => ResourceManager.GetString("SE_High");
        internal static string SE_Hourly => ResourceManager.GetString("SE_Hourly");
        internal static string SE_Low => ResourceManager.GetString("SE_Low");
        internal static string SE_OneMinute => ResourceManager.GetString("SE_OneMinute");
        /// <summary>
        /// The key must match its name in SR.resx exactly, spelling included; renaming only one
        /// side makes this property return null.
        /// </summary>
        internal static string SE_ThirdtyMinutes => ResourceManager.GetString("SE_ThirdtyMinutes");
        internal static string TP_None => ResourceManager.GetString("TP_None");
        internal static string UC_Buy => ResourceManager.GetString("UC_Buy");
        internal static string UC_Sell => ResourceManager.GetString("UC_Sell");
    }
}
