/*
 * Declares trade storage: bulk insert from TradeSkeleton values, three Create overloads, and
 * lookups by id, account, instrument, tag, transaction ID or last assigned ID. It also offers
 * count and first and last trade date queries. A second group manages IPTrade rows, each linking a
 * trade and a share quantity to a position. AssignTradeToPosition writes such a link by IDs, and
 * DeletePTradesForAPosition removes all links for one position.
 */
namespace PriraTor.Framework.DbServices
{
	using System;
    using System.Collections.Generic;
    using PriraTor.Database.Extensibility.Enums;
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Database.Extensibility.Skeletons;
	using PriraTor.Framework.ModelExtension;
	using PriraTor.ObjectModel;

    //-------------------------------------------------------------------

    public interface ITradeDatabaseService
    {
        //---------------------------------------------------------------
        //
        //  TRADE
        //
        //---------------------------------------------------------------

        void BulkInsert(IEnumerable<TradeSkeleton> trades);

        void AssignTradeToPosition(long positionID, long tradeID, decimal shares);

        /// <summary>
        /// Takes the account as AccountExt and places flags before it, unlike the other overloads,
        /// which take a long accountID followed by flags.
        /// </summary>
        TradeExt Create(decimal shares, decimal price, DateTime date, string transactionID,
            decimal commission, string exchange, InstrumentExt instrument, int flags,
            AccountExt account, decimal exchangeRate);

        TradeExt Create(decimal shares, decimal price, DateTime date, string transactionID,
            decimal commission, string exchange, InstrumentExt instrument,
            long accountID, int flags, decimal exchangeRate, long? openTradeID);

        /// <summary>
        /// Puts instrument before commission and exchange, unlike the overload above, so positional
        /// calls must follow this order. It also adds an open/close flag, notes and an optional
        /// settlement date.
        /// </summary>
        TradeExt Create(decimal shares, decimal price, DateTime date, string transactionID,
            InstrumentExt instrument, decimal commission, string exchange, long accountID,
            int flags, decimal exchangeRate, long? openTradeID, OpenCloseFlag openclose,
            string notes, DateTime? settlementDate);

        TradeExt Load(long id);

        IEnumerable<TradeExt> GetAll();

        IEnumerable<TradeExt> GetByAccountID(long accountID);

        IEnumerable<TradeExt> GetByInstrumentID(long instrumentID);

        IEnumerable<TradeExt> GetByLastAssignedID(long tradeID);

        IEnumerable<TradeExt> GetByTagID(long tagID);

        TradeExt GetByTransactionID(string transactionID);

        int GetCount();

        /// <summary>
        /// Both date queries return a nullable DateTime, so callers must handle a null result.
        /// </summary>
        DateTime? GetFirstTradeDate();

        DateTime? GetLastTradeDate();

        TradeExt GetTradeByID(long id);

        //---------------------------------------------------------------
        //
        //  P Trade
        //
        //---------------------------------------------------------------

        void DeletePTradesForAPosition(long positionsID);

        IEnumerable<IPTrade> GetPTradesByPositionID(long positionID);

        IEnumerable<IPTrade> GetAllPTrades();

        void UpdatePTrade(IPTrade entity);

        //---------------------------------------------------------------

        void Update(TradeExt tradeExt);

        void Delete(TradeExt entity);

        void ReplaceInstrumentOfATrade(TradeExt trade, InstrumentExt instrument);
    }

    //-------------------------------------------------------------------
}
