/*
 * Copies one account and its related records from a second journal database into the currently
 * open one in two phases. LoadDatabase briefly switches to the source file, reads every table into
 * the private arrays, then reopens the original file. ImportAccount then writes copies of those
 * snapshot rows into the open database. It keeps maps from old IDs to new objects, so that trades,
 * orders, cash transactions and price history point at the newly created rows. LoadDatabase must
 * run first, because ImportAccount and the getters read only these arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using PriraTor.Common;
using PriraTor.ObjectModel;
using PriraTor.Plugin.Import;
using PriraTor.ServiceModel;

namespace PriraTor.Framework
{
    public class DatabaseImport : ServiceBase
    {
        /// <summary>
        /// Snapshot of the source database's tables. Each array is filled once per LoadDatabase
        /// call and stays null until then.
        /// </summary>
        private Account[] accounts;
        private Instrument[] instruments;
        private Trade[] trades;
        private IOrder[] orders;
        private Tag[] tags;
        private JournalEntry[] journalEntries;
        private Filter[] filters;
        private ICashTransaction[] cashTransactions;
        private IEquity[] equities;
        private CurrencyRate[] currencyRates;
        private PriceHistory[] history;
        private IDocument[] documents;
        private ISecureData[] secureData;

        public void LoadDatabase(string fileName)
        {
            // The open database's file name is saved so the finally block can reopen it.
            string me = FW.DatabaseService.FileName;

            try
            {
                // The open database is closed before the source loads, so the GetAll calls below
                // read from the source file.
                FW.DatabaseService.CloseDatabase();
                FW.DatabaseService.LoadDatabase(fileName);

                // All tables are read while the source is open, because after the finally block
                // the same GetAll calls would hit the original file again.
                accounts = Account.GetAll();
                instruments = Instrument.GetAll();
                trades = Trade.GetAll();
                orders = Order.GetAll();
                tags = Tag.GetAll();
                journalEntries = JournalEntry.GetAll();
                filters = Filter.GetAll();
                cashTransactions = CashTransaction.GetAll();
                equities = Equity.GetAll();
                currencyRates = CurrencyRate.GetAll();
                history = PriceHistory.GetAll();
                documents = Document.GetAll();
                secureData = SecureData.GetAll();
            }
            catch (Exception ex)
            {
                // On failure the error is shown and rethrown, so the caller does not import from
                // a partly loaded snapshot.
                FW.UIFeedbackService.ShowExceptionMessage(ex);
                throw;
            }
            finally
            {
                // This runs on success and on failure, so the original file is always reopened.
                FW.DatabaseService.LoadDatabase(me, true);
            }
        }

        public Account ImportAccount(Account accountI, bool importDocuments, bool importPriceHistory)
        {
            Dictionary<long, Tag> tagIDs = new Dictionary<long, Tag>();
            Dictionary<long, Trade> tradeIDs = new Dictionary<long, Trade>();
            Dictionary<long, Instrument> instrumentModIDs = new Dictionary<long, Instrument>();
            // Source price rows are grouped by instrument and sorted by date, so each instrument's
            // history can be copied in order. This throws if LoadDatabase has never filled
            // history.
            Dictionary<long, PriceHistory[]> mapInstrumentHistory =
                history.GroupBy(p => p.InstrumentID)
                .ToDictionary(g => g.Key, g => g.OrderBy(p => p.Date).ToArray());

            Account accountO = Account.Create(accountI.Name, accountI.HolderName, accountI.AccountID, accountI.BrokerCompany,
                accountI.ImporterModule, accountI.HistoricalDataModule, accountI.LastImportDate, accountI.BaseCurrency,
                accountI.AssigningMethod, accountI.RealTimeTradingModule);

            // Every source tag is copied, even if the account does not use it. Ensure lets the map
            // point at the target's tag with the same name.
            foreach (Tag tagI in tags)
            {
                Tag tagO = Tag.Ensure(tagI.Name);
                tagIDs[tagI.ID] = tagO;
            }

            // Every source instrument is mapped, so the instrumentModIDs lookups for trades,
            // orders and history find an entry.
            foreach (Instrument inst in instruments)
            {
                Instrument instO = Instrument.Ensure(inst.Ticker, inst.Description, inst.UnderlyingSymbol, inst.ISOCurrencySymbol, inst.Type,
                    inst.Multiplier, inst.ExpirationDate, inst.OptType, inst.Strike, null, inst.PrimaryExchange);
                instrumentModIDs[inst.ID] = instO;
            }

            // Only this account's trades are copied, and they get new IDs in the target.
            foreach (Trade tradeI in trades.Where(trade => trade.AccountID == accountI.ID))
            {
                Trade tradeO = Trade.Create(tradeI.Shares, tradeI.Price, tradeI.Date, tradeI.TransactionID,
                    tradeI.Commission, tradeI.Exchange, instrumentModIDs[tradeI.Instrument.ID], (int)tradeI.Flags, accountO,
                    tradeI.ExchangeRateToBase);
                foreach (var journalEntry in journalEntries.Where(jj => jj.TradeID == tradeI.ID).ToArray())
                {
                    // A journal entry links a source trade to a tag, and the link is re-created
                    // through the tag map on the new trade.
                    tagIDs[journalEntry.TagID].Trades.Add(tradeO);
                }
                if (importDocuments)
                {
                    // All documents are scanned for every trade, so the cost grows with trades
                    // times documents.
                    foreach (Document document in documents)
                    {
                        if (document.TradeID == tradeI.ID)
                        {
                            Document.CreateByTradeID(document.Content, tradeO.ID);
                        }
                    }
                }
                // The old trade ID maps to the new trade so later records can rebind. This map
                // holds only this account's trades.
                tradeIDs[tradeI.ID] = tradeO;
            }
            foreach (var cashTransaction in cashTransactions.Where(cashTransaction => cashTransaction.AccountID == accountI.ID))
            {
                long? bindID = null;
                // A bound trade ID must belong to a trade of this account, otherwise the
                // dictionary lookup throws KeyNotFoundException.
                if (cashTransaction.BindOpenTradeID != null)
                    bindID = tradeIDs[(long)cashTransaction.BindOpenTradeID].ID;

                CashTransaction.Create(cashTransaction.Date, cashTransaction.Value, cashTransaction.Type, accountO.ID,
                    cashTransaction.Description, cashTransaction.ISOCurrencySymbol, bindID, cashTransaction.Temporary, cashTransaction.ExchangeRate,
                    cashTransaction.TransactionID);
            }

            foreach (var order in orders.Where(order => order.AccountID == accountI.ID))
            {
                long? bindID = null;
                if (order.BindOpenTradeID != null)
                    bindID =  tradeIDs[(long)order.BindOpenTradeID].ID;

                // The order's instrument and bound trade are both replaced by their target-side
                // IDs.
                Order.Create(order.Price, order.Date, order.ExpirationDate, bindID, order.OrderType,
                    instrumentModIDs[order.InstrumentID].ID, accountO.ID);
            }

            foreach (var equity in equities.Where(equity => equity.AccountID == accountI.ID))
            {
                Equity.Create(equity.Date, equity.Value, accountO.ID);
            }
            
            // Currency rates are copied for every source row, not just this account's, and each
            // one is attached to the new account.
            foreach (var currency in currencyRates)
            {
                try
                {
                    CurrencyRate.Create(currency.Date, currency.ISOCurrencySymbol, accountO.ID, currency.Value);
                }
                catch (Exception)
                {
                    // A failing create is reported as a duplicate note and the loop goes on, so
                    // one clash does not stop the import.
                    FW.UIFeedbackService.AddStatusText(
                        string.Format("Duplicated exchange rate: {0}:{1}", currency.ISOCurrencySymbol, currency.Date), MessageType.Note);
                }
            }

            foreach (var data in secureData.Where(data => data.AccountID == accountI.ID))
            {
                SecureData.Create(data.Name, data.Value, accountO.ID);
            }

            if (importPriceHistory)
            {
                foreach (var inst in instruments)
                {
                    Instrument instModified = instrumentModIDs[inst.ID];
                    PriceHistory lastPrice = PriceHistory.GetLastPrice(instModified.ID);
                    // If the target already has prices, only newer rows are added. For example,
                    // with a last price on day 10, source rows on days 9 and 10 are skipped and
                    // day 11 onward is copied.
                    if (lastPrice != null)
                    {
                        if (mapInstrumentHistory.ContainsKey(inst.ID))
                        {
                            PriceHistory.CreateBulk(instModified.ID,
                                mapInstrumentHistory[inst.ID].Where(priceHist => priceHist.Date > lastPrice.Date));
                        }
                    }
                    else if (mapInstrumentHistory.ContainsKey(inst.ID))
                    {
                        // An instrument with no target history gets its full sorted source
                        // history.
                        PriceHistory.CreateBulk(instModified.ID, mapInstrumentHistory[inst.ID]);
                    }
                }
            }

            return accountO;
        }

        public Filter[] GetFilters()
        {
            // Returns the snapshot from the last LoadDatabase call, or null before the first one.
            return filters;
        }

        public Account[] GetAccounts()
        {
            return accounts;
        }
    }
}
