/*
 * The framework's texts read through Properties.Resources and Res (stand-in for the missing Resources.Designer.cs):
 * each written plainly from its key and the place that shows it.
 */
namespace PriraTor.Properties
{
    /// <summary>
    /// Each text is a fixed English string returned by a property, with no culture lookup, unlike
    /// the SR texts that ResourceHelper reads.
    /// </summary>
    internal static class Resources
    {
        internal static string TotalEquityGenerator_NoInitialDeposit => "No initial deposit found: total equity cannot be generated.";
        internal static string TotalEquityGenerator_InitialDepositMustBeEarlier => "The initial deposit must be earlier than the first trade.";
        internal static string TotalEquityGenerator_EquityGenerationFailed => "Total equity generation failed.";
        internal static string TotalEquityGenerator_Finished => "Total equity generation finished.";
        internal static string TotalEquityGenerator_EstablishingHistoricalData => "Establishing historical data";
        internal static string TotalEquityGenerator_StartDownloads => "Starting downloads";
        internal static string TotalEquityGenerator_EstablishingCurrencyRates => "Establishing currency rates";
        /// <summary>
        /// {0} is a placeholder that the caller fills in with string formatting before the text is
        /// shown.
        /// </summary>
        internal static string HistoricalDataAssetClassNotSupportedByQuoteModule => "{0}: the quote module does not support this asset class.";
        /// <summary>
        /// Singular and plural unit words come in pairs, so a caller picks the form by the count it
        /// shows.
        /// </summary>
        internal static string Day => "day";
        internal static string Days => "days";
        internal static string Hour => "hour";
        internal static string Hours => "hours";
        internal static string Minute => "minute";
        internal static string Minutes => "minutes";
    }
}

namespace PriraTor.Common.Settings
{
    /// <summary>
    /// These are titles of the settings groups, fixed English strings like those in Resources.
    /// </summary>
    internal static class Res
    {
        internal static string SettingsNameGeneral => "General";
        internal static string SettingsNameHistoricalData => "Historical data";
        internal static string SettingsNameIntradayData => "Intraday data";
        internal static string SettingsNameProfitCalcOfNonBaseCurrency => "Profit calculation of non-base currency";
    }
}
