/*
 * Status texts of the statement import (stand-in for the missing generated text class), written plainly from
 * each key and the place ImporterWorker shows it; {0}/{1} are filled in there.
 */
namespace PriraTor.ServiceModel
{
    internal static class Texts
    {
        public static string AccountCurrencyMismatch() => "The base currency of the statement differs from the account's base currency.";
        public static string ReadOnlyMode() => "The journal is in read-only mode: nothing is imported.";
        public static string ImportingStatement() => "Importing statement";
        public static string RequestingConversionRates() => "Requesting conversion rates";
        public static string TradeWithoutQuantity() => "Trade without quantity skipped: {0} {1}";
        public static string ImportingTrades() => "Importing trades";
        public static string TradesImported() => "{0} trades imported.";
        public static string ImportingCashTransactions() => "Importing cash transactions";
        public static string CashTransactionsImported() => "{0} cash transactions imported.";
        public static string EquitiesImported() => "{0} equity values imported.";
        public static string OrdersImported() => "{0} orders imported.";
        public static string InvalidPriceDate() => "Price with an invalid date skipped: {0}";
    }
}
