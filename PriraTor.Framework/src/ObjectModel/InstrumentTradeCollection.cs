/*
 * Lists an instrument's trades, either all of them or only those without a position as chosen at
 * construction, and adds new trades tied to that instrument.
 */
using System;
using PriraTor.Common;

namespace PriraTor.ObjectModel
{
    public class InstrumentTradeCollection : EntityCollection<Instrument, Trade>
    {
        #region Initialization
        /// <summary>
        /// Fixed for the collection's lifetime; true restricts GetCollection to trades without a
        /// position.
        /// </summary>
        private readonly bool _WithoutPosition;

        public InstrumentTradeCollection(Instrument owner, bool withoutPosition)
            : base(owner)
        {
            _WithoutPosition = withoutPosition;
        }
        #endregion
        #region For internal use.
        protected override Trade[] GetCollection()
        {
            return 
                _WithoutPosition ? 
                    Trade.GetByInstrumentWithoutPositionID(_Owner.ID) : 
                    Trade.GetByInstrumentID(_Owner.ID);
        }
        #endregion

        public Trade Add(decimal shares, decimal price, DateTime date, string transactionID,	decimal commission,	string exchange,long accountID, int flags,decimal exchangeRate)
        {
            return Trade.Create(shares,price,date,transactionID,commission,exchange,_Owner,accountID,flags,exchangeRate);
        }

        /// <summary>
        /// Takes the account object instead of its ID and forwards account.ID, so a null account
        /// throws before any trade is created; the argument order differs, with flags before
        /// account.
        /// </summary>
        public Trade Add(decimal shares, decimal price, DateTime date, string transactionID, decimal commission, string exchange, int flags, Account account,decimal exchangeRate)
        {
            return Add(shares, price, date, transactionID, commission, exchange, account.ID, flags,exchangeRate);
        }
    }
}
