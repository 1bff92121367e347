/*
 * Pulls the account's executions from the REST service for the period from the last import up to
 * now. Each execution's symbol is resolved through the symbol cache, and the execution is turned
 * into a signed Statement.Trade that is appended to the statement passed in. A trade in a currency
 * other than the base currency gets a conversion rate from the currency rate service. If that
 * lookup fails, the rate stored in the database is used instead, and only rates from the service
 * are recorded on the statement. A failure on one execution is reported to the feedback service
 * and skipped, so the remaining executions are still parsed.
 */
using Questrade.Service;
using Questrade.View;
using Questrade.Model;
using System;
using System.Linq;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using OptionType = PriraTor.Common.OptionType;

namespace Questrade
{
    /// <summary>
    /// Parser class parses transactions and converts them
    /// into Common objects.
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// Filled in place by ParseTransactions; the caller reads its Trades and ConversionRates
        /// afterwards.
        /// </summary>
        private readonly Statement _Statement;
        private readonly ImportContext _ImportContext;
        private readonly IRestService _RestService;

        private readonly AccountView _account;
        private readonly ISymbolCache _SymbolCache;

        public Parser(AccountView account, Statement statement, ImportContext context, IRestService service_, ISymbolCache symbolCache)
        {
            _Statement = statement;
            _ImportContext = context;
            _RestService = service_;
            _account = account;
            _SymbolCache = symbolCache;
        }

        /// <summary>
        /// Must run after the constructor has received the statement, the context, the services and
        /// the account; it adds to the statement rather than returning a result.
        /// </summary>
        public void ParseTransactions()
        {
            // With no previous import the database returns DateTime.MinValue, and the window then
            // starts at 1 January 2000, so the whole history up to now is requested.
            DateTime lastImport = _ImportContext.DatabaseService.GetLastImportDate();
            if (lastImport == DateTime.MinValue)
                lastImport = new DateTime(2000, 1, 1);

            var executions = _RestService.GetExecutions(_account.Number, lastImport, DateTime.Now);

            // Read once per call and compared with each trade's currency to decide whether a
            // conversion rate is needed.
            string baseCurrency = _ImportContext.DatabaseService.GetBaseCurrency();

            foreach (var execution in executions)
            {
                try
                {
                    Symbol symbol = _SymbolCache.GetSymbol(execution.symbolId);
                    var instrumentType = SecurityTypeToAssetCategoy(symbol.securityType);
                    var expiry = DateTime.MinValue;
                    if (symbol.optionExpiryDate != null) expiry = symbol.optionExpiryDate.Value;
                    // The four selling sides (Sell, Short, STC, STO) make the quantity negative;
                    // selling 100 shares gives -100, while any other side keeps it positive.
                    int sign = 1;
                    if (execution.side == OrderSide.Sell || execution.side == OrderSide.Short || execution.side == OrderSide.STC || execution.side == OrderSide.STO)
                        sign = -1;
                    // The fee is the sum of four execution charges, e.g. commission 4.95 +
                    // Canadian fee 0 + execution fee 0.35 + SEC fee 0.02 = 5.32. A missing strike
                    // becomes 0, a missing expiry stays DateTime.MinValue, and the order id is
                    // passed as text.
                    var trade = new Statement.Trade(execution.timestamp, symbol.symbol, symbol.description, execution.quantity * sign, symbol.tradeUnit,
                        execution.price, symbol.currency, instrumentType, symbol.listingExchange,
                        execution.commission + execution.canadianExecutionFee + execution.executionFee + execution.secFee, "", expiry, OptionTypeToOptType(symbol.optionType), symbol.optionStrikePrice.HasValue ? symbol.optionStrikePrice.Value : 0, execution.orderId.ToString());
                    // Stays 1.0 and is never set on the trade when the trade's currency already
                    // equals the base currency.
                    decimal conversionRate = 1.0M;
                    // Only the first underlying is used; an option with no underlyings keeps no
                    // underlying symbol.
                    if (instrumentType == InstrumentType.Option && symbol.optionContractDeliverables.underlyings.FirstOrDefault() != null)
                        trade.UnderlyingSymbol = symbol.optionContractDeliverables.underlyings.First().underlyingSymbol;

                    if (trade.Currency != baseCurrency)
                    {
                        // try to get a conversion rate
                        var rate = _ImportContext.CurrencyRateService.GetCurrencyRate(execution.timestamp, trade.Currency, baseCurrency);
                        // DbError and Unknown are handled the same way apart from the message:
                        // both log an error and fall back to the rate stored in the database for
                        // that currency.
                        if (rate.Message == CurrencyQueryResult.DbError)
                        {
                            _ImportContext.FeedbackService.AddStatusText("Unable to download rate for: " + trade.Currency + ". Db Error", MessageType.Error);
                            // get a conversion rate from the database
                            conversionRate = _ImportContext.DatabaseService.GetConversionRate(trade.Currency);
                        }
                        else if (rate.Message == CurrencyQueryResult.Unknown)
                        {
                            _ImportContext.FeedbackService.AddStatusText("Unknown currency: " + trade.Currency, MessageType.Error);
                            conversionRate = _ImportContext.DatabaseService.GetConversionRate(trade.Currency);
                        }
                        else
                        {
                            // store the conversion rate
                            conversionRate = rate.Value;
                            // Rates from the service are recorded on the statement, keyed by
                            // currency and execution timestamp; rates from the database fallback
                            // are not.
                            _Statement.ConversionRates.Add(new Statement.ConversionRate(trade.Currency, execution.timestamp, conversionRate));
                        }
                        trade.ConversionRate = conversionRate;
                    }

                    _Statement.Trades.Add(trade);

                }
                catch (Exception e)
                {
                    // A failure anywhere in one execution, such as a symbol lookup that throws,
                    // only logs its message, and the loop moves on to the next execution.
                    _ImportContext.FeedbackService.AddStatusText(e.Message, MessageType.Error);
                }
            }

        }

        /// <summary>
        /// A null security type and any type not named here map to Stock; Currency maps to FX.
        /// </summary>
        private static InstrumentType SecurityTypeToAssetCategoy(SecurityType? securityType)
        {
            if(!securityType.HasValue)
                return InstrumentType.Stock;
            else if (securityType == SecurityType.Stock)
                return InstrumentType.Stock;
            else if (securityType == SecurityType.Option)
                return InstrumentType.Option;
            else if (securityType == SecurityType.Currency)
                return InstrumentType.FX;
            else if (securityType == SecurityType.Bond)
                return InstrumentType.Bond;
            else if (securityType == SecurityType.Commodity)
                return InstrumentType.Commodity;
            else
            {
                switch (securityType)
                {
                    default:
                        return InstrumentType.Stock;
                }
            }
        }

        private static OptionType OptionTypeToOptType (Questrade.Model.OptionType? optionType)
        {
            // A missing or Undefined option type maps to None, as does any value other than
            // Call or Put.
            if (!optionType.HasValue || optionType.Value == Questrade.Model.OptionType.Undefined) return OptionType.None;
            else if (optionType.Value == Questrade.Model.OptionType.Call) return OptionType.Call;
            else if (optionType.Value == Questrade.Model.OptionType.Put) return OptionType.Put;
            else return OptionType.None;
        }
        
    }
}
