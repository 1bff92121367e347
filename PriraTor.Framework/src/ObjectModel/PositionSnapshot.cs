/*
 * Holds the state of one instrument position in one account at a single date: open and total
 * shares, commission, realized profit under FIFO and LIFO lot matching in both the original and
 * the base currency, unrealized profit, average open and close prices, and the per-lot profit
 * lists. Every value comes in through the constructor. Commission, realized profit and average
 * prices can still be changed afterwards through internal setters, while shares, unrealized profit
 * and the rate stay fixed. Base-currency unrealized profit and open amount are not stored; each
 * read multiplies them by the single exchange rate given at construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.ObjectModel
{
    [DebuggerDisplay("PositionSnapshot Date={_Date}, Shares={_Shares}, Comm={_CommissionOriginal}, PnLInBase={_FifoProfitInBase}, UnrlPnL={FifoUnrealizedProfitInBase}, IsVirtual={_IsVirtual}")]
    public class PositionSnapshot
    {
        private readonly DateTime _Date;
        private readonly decimal _Shares;
        private decimal _CommissionInBase;
        private decimal _CommissionOriginal;
        private decimal _FifoProfitOriginal;
        private decimal _FifoProfitInBase;
        private decimal _LifoProfitOriginal;
        private decimal _LifoProfitInBase;
        private readonly bool _IsVirtual;
        private readonly InstrumentExt _Instrument;
        private readonly TradeInfo[] _LastTradeInfos;
        private readonly long _AccountID;
        private readonly decimal? _LastPrice;
        /// <summary>
        /// Converts original-currency amounts to base currency, but only for unrealized profit and
        /// open amount. Realized profit and commission arrive with their InBase values already
        /// supplied.
        /// </summary>
        public readonly decimal _ExchangeRate;
        private readonly decimal _FifoUnrealizedProfit;
        private readonly decimal _LifoUnrealizedProfit;
        private decimal _FifoAveragePrice;
        private decimal _LifoAveragePrice;

        /// <summary>
        /// The lists are kept as the caller's references, not copies, and the properties below
        /// return them directly. A change made through either side is therefore seen by the other.
        /// </summary>
        private List<ProfitInfo> _FifoProfitInfoList;
        private List<ProfitInfo> _LifoProfitInfoList;
        private decimal _FifoAverageClosePrice;
        private decimal _LifoAverageClosePrice;

        private readonly decimal _TotalShares;


        /// <summary>
        /// Copies each argument into its field with no validation or recomputation. The InBase
        /// values are taken as given rather than derived from the original values and exchangeRate.
        /// </summary>
        public PositionSnapshot(InstrumentExt instrument, DateTime date, decimal shares, decimal commissionOriginal, decimal commissionInBase, decimal fifoProfitOriginal, decimal fifoProfitInBase, decimal lifoProfitOriginal, decimal lifoProfitInBase, decimal fifoUnrealizedProfit, decimal lifoUnrealizedProfit, long accountID, bool isVirtual, TradeInfo[] lastTradeInfos, decimal? lastPrice, decimal exchangeRate, List<ProfitInfo> fifoProfitInfoList, List<ProfitInfo> lifoProfitInfoList, decimal fifoAveragePrice, decimal lifoAveragePrice, decimal fifoAverageClosePrice, decimal lifoAverageClosePrice, decimal totalShares)
        {
            _Instrument = instrument;
            _Date = date;
            _Shares = shares;
            _CommissionOriginal = commissionOriginal;
            _CommissionInBase = commissionInBase;
            _FifoProfitOriginal = fifoProfitOriginal;
            _FifoProfitInBase = fifoProfitInBase;
            _LifoProfitOriginal = lifoProfitOriginal;
            _LifoProfitInBase = lifoProfitInBase;
            _AccountID = accountID;
            _IsVirtual = isVirtual;
            _LastTradeInfos = lastTradeInfos;
            _LastPrice = lastPrice;
            _ExchangeRate = exchangeRate;
            _FifoUnrealizedProfit = fifoUnrealizedProfit;
            _LifoUnrealizedProfit = lifoUnrealizedProfit;

            _FifoProfitInfoList = fifoProfitInfoList;
            _LifoProfitInfoList = lifoProfitInfoList;
            _FifoAveragePrice = fifoAveragePrice;
            _LifoAveragePrice = lifoAveragePrice;

            _FifoAverageClosePrice = fifoAverageClosePrice;
            _LifoAverageClosePrice = lifoAverageClosePrice;

            _TotalShares = totalShares;
        }

        #region Data Components

        public DateTime Date
        {
            get { return _Date; }
        }

        public decimal OpenShares
        {
            get { return _Shares; }
        }

        public decimal TotalShares
        {
            get { return _TotalShares; }
        }

        /// <summary>
        /// Code in the same assembly can adjust commission, realized profit and average prices
        /// through the internal setters after construction. Shares and unrealized values have no
        /// setter.
        /// </summary>
        public decimal CommissionOriginal
        {
            get { return _CommissionOriginal; }
            internal set { _CommissionOriginal = value; }
        }

        public decimal CommissionInBase
        {
            get { return _CommissionInBase; }
            internal set { _CommissionInBase = value; }
        }

        // realized
        public decimal FifoProfitOriginal
        {
            get { return _FifoProfitOriginal; }
            internal set { _FifoProfitOriginal = value; }
        }

        public decimal FifoProfitInBase
        {
            get { return _FifoProfitInBase; }
            internal set { _FifoProfitInBase = value; }
        }

        public decimal LifoProfitOriginal
        {
            get { return _LifoProfitOriginal; }
            internal set { _LifoProfitOriginal = value; }
        }

        public decimal LifoProfitInBase
        {
            get { return _LifoProfitInBase; }
            internal set { _LifoProfitInBase = value; }
        }

        // unrealized
        public decimal FifoUnrealizedProfit
        {
            get { return _FifoUnrealizedProfit; }
        }

        public decimal LifoUnrealizedProfit
        {
            get { return _LifoUnrealizedProfit; }
        }

        /// <summary>
        /// Converted on every read. For example, an unrealized profit of 200 at an exchange rate of
        /// 1.2 gives 240; the LIFO variant below works the same way.
        /// </summary>
        public decimal FifoUnrealizedProfitInBase
        {
            get
            {
                return _FifoUnrealizedProfit * _ExchangeRate;
            }
        }

        public decimal LifoUnrealizedProfitInBase
        {
            get
            {
                return _LifoUnrealizedProfit * _ExchangeRate;
            }
        }

        public decimal FifoAveragePrice
        {
            get { return _FifoAveragePrice; }
            internal set { _FifoAveragePrice = value; }
        }

        public decimal LifoAveragePrice
        {
            get { return _LifoAveragePrice; }
            internal set { _LifoAveragePrice = value; }
        }

        public decimal FifoAverageClosePrice
        {
            get { return _FifoAverageClosePrice; }
            internal set { _FifoAverageClosePrice = value; }
        }

        public decimal LifoAverageClosePrice
        {
            get { return _LifoAverageClosePrice; }
            internal set { _LifoAverageClosePrice = value; }
        }

        public long InstrumentID
        {
            get { return this._Instrument.ID; }
        }

        public InstrumentType InstrumentType
        {
            get { return this._Instrument.Type; }
        }

        public InstrumentExt Instrument
        {
            get { return this._Instrument; }
        }

        public long AccountID
        {
            get { return _AccountID; }
        }

        public bool IsVirtual
        {
            get { return _IsVirtual; }
        }

        public TradeInfo[] LastTradeInfos
        {
            get { return this._LastTradeInfos; }
        }

        /// <summary>
        /// Returns the final element of LastTradeInfos. Enumerable.Last throws when the array is
        /// empty, and a null array throws as well.
        /// </summary>
        public TradeInfo LastTradeInfo
        {
            get { return this._LastTradeInfos.Last(); }
        }

        /// <summary>
        /// Values the open position at the last price when one was supplied, otherwise at the last
        /// trade's price, scaled by the instrument multiplier. For example, 10 open shares at a
        /// last price of 50 with multiplier 100 give 50,000; negative shares give a negative
        /// amount.
        /// </summary>
        public decimal OpenAmount
        {
            get
            {
                // LastTradeInfo is read only when there is no last price, so an empty trade array
                // matters only on that path.
                if (_LastPrice.HasValue)
                    return OpenShares * _LastPrice.Value * _Instrument.Multiplier;

                return OpenShares * LastTradeInfo.Price * _Instrument.Multiplier;
            }
        }

        /// <summary>
        /// Continuing the example above, 50,000 at a rate of 1.2 gives 60,000 in base currency.
        /// </summary>
        public decimal OpenAmountInBase
        {
            get
            {
                return OpenAmount * _ExchangeRate;
            }
        }

        #endregion

        #region Profit Info

        public List<ProfitInfo> FifoProfitInfoList
        {
            get { return this._FifoProfitInfoList; }
        }

        public List<ProfitInfo> LifoProfitInfoList
        {
            get { return this._LifoProfitInfoList; }
        }

        #endregion
    }
}
