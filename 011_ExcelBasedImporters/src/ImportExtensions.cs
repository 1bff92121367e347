// Calls the importers make in a shorter form than the SDK declares: EnsureInstrument without an exchange (optional
// arguments by name) and AddStatusText without a message type (all callers report a line they could not parse).
using System;
using PriraTor.Common;
using PriraTor.Common.Feedback;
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

        public static void AddStatusText(this IFeedbackService feedback, string message)
        {
            feedback.AddStatusText(message, MessageType.Warning);
        }
    }
}
