// A call the importers make in a shorter form than the SDK declares: EnsureInstrument without an exchange (optional
// arguments by name).
using System;
using PriraTor.Common;
using PriraTor.Plugin.Import;

namespace ExcelBasedImporters
{
    static class ImportExtensions
    {
        public static IHistoricalInstrument EnsureInstrument(this IImportDatabaseService db, string symbol, string instrumentName, string currency, InstrumentType type,
            OptionType optionType = OptionType.None, DateTime? expiration = null, decimal multiplier = 1, decimal strikePrice = 0, string underlyingSymbol = null, string exchange = "")
        {
            return db.EnsureInstrument(symbol, instrumentName, currency, type, optionType, expiration, multiplier, strikePrice, underlyingSymbol, exchange);
        }
    }
}
