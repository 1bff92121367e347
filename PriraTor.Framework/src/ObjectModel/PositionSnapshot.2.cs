/*
 * Captures one account's position in one instrument as of a date. It holds open and total share
 * counts, plus commission and realized profit under both FIFO and LIFO matching, in original and
 * base currency. It also holds unrealized profit, average prices and the per-lot profit lists.
 * Everything is supplied through the constructor. Date, shares, instrument, account, trades, last
 * price, rate and unrealized profit are readonly, while commission, realized profit and average
 * prices have internal setters. Base-currency unrealized profit and open amount are not stored but
 * computed on each read by multiplying by the one stored exchange rate.
 */
namespace PriraTor.ObjectModel
{
    #region NameSpaces

    using System.Collections.Generic;
    using System;

    using PriraTor.Common;
    using PriraTor.Framework.ModelExtension;
    using PriraTor.Framework.Services;
    using PriraTor.Framework.ServiceModel;

    using System.Linq;

    using InstrumentServices = PriraTor.Framework.ModelExtension.InstrumentServices;
    using PriraTor.Database.Extensibility.Enums;
    using PriraTor.Plugin;
    #endregion
    
    /// <summary>
    /// Holds current state of the position (single instrument ) at a specific date
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("PositionSnapshot Date={_Date}, Shares={_Shares}, Comm={_CommissionOriginal}, PnLInBase={_FifoProfitInBase}, UnrlPnL={FifoUnrealizedProfitInBase}, IsVirtual={_IsVirtual}")]
    public class PositionSnapshot
    {
        #region Fields
        private readonly DateTime _Date;
        /// <summary>
        /// Exposed as OpenShares and kept apart from _TotalShares, which gets its own constructor
        /// argument.
        /// </summary>
        private readonly decimal _Shares;
        private decimal _CommissionInBase;
        private decimal _CommissionOriginal;
        private decimal _FifoProfitOriginal;
        private decimal _FifoProfitInBase;

        private decimal _LifoProfitOriginal;
        private decimal _LifoProfitInBase;


        private readonly bool _IsVirtual;
        private readonly  InstrumentExt _Instrument;
        /// <summary>
        /// Trades behind the snapshot; LastTradeInfo takes the final element, so OpenAmount relies
        /// on this array being non-empty whenever _LastPrice is null.
        /// </summary>
        private readonly TradeInfo[]    _LastTradeInfos;
        private readonly long           _AccountID;
        /// <summary>
        /// When it has a value it replaces the last trade's price in OpenAmount.
        /// </summary>
        private readonly decimal?       _LastPrice;
        
        /// <summary>
        /// Refers to the same list object the constructor received, so changes made through
        /// FifoProfitInfoList or through the caller's own reference are seen by both.
        /// </summary>
        private List<ProfitInfo> _FifoProfitInfoList;

        private List<ProfitInfo> _LifoProfitInfoList;


        private decimal _FifoAveragePrice;

        private decimal _LifoAveragePrice;

        private decimal _FifoAverateClosePrice;

        private decimal _LifoAverageClosePrice;

        /// <summary>
        /// Kept in original terms; FifoUnrealizedProfitInBase scales it by _ExchangeRate on every
        /// read.
        /// </summary>
        private readonly decimal _FifoUnrealizedProfit;

        private readonly decimal _LifoUnrealizedProfit;

        private decimal _TotalShares;

        /// <summary>
        /// Conversion factor used by every base-currency value computed here, the two unrealized
        /// profits and OpenAmountInBase. Realized profit and commission in base are passed in
        /// already converted rather than derived from it.
        /// </summary>
        public readonly decimal _ExchangeRate;

        #endregion
        
        /// <summary>
        /// object ctor
        /// </summary>
        public PositionSnapshot(InstrumentExt instrument,
                                       DateTime date, decimal shares, decimal commissionOriginal, decimal commissionInBase,
                                       decimal fifoProfitOriginal, decimal fifoProfitInBase,
                                       decimal lifoProfitOriginal, decimal lifoProfitInBase,
                                       decimal fifoUnrealizedProfit, decimal lifoUnrealizedProfit,
                                       long accountID, bool isVirtual, TradeInfo[] lastTradeInfos,
                                       decimal? lastPrice, decimal exchangeRate, List<ProfitInfo> fifoProfitInfoList, List<ProfitInfo> lifoProfitInfoList,
                                       decimal fifoAveragePrice, decimal lifoAveragePrice, decimal fifoAverageClosePrice, decimal lifoAverageClosePrice, decimal totalShares)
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
            _FifoAverateClosePrice = fifoAverageClosePrice;
            _LifoAverageClosePrice = lifoAverageClosePrice;
            _TotalShares = totalShares;
        }


        #region Public Properties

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
        /// The internal setter lets code in this assembly overwrite the commission after the
        /// snapshot is built; realized profits and average prices below follow the same pattern.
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


        public decimal FifoUnrealizedProfit
        {
            get { return _FifoUnrealizedProfit; }
        }

        public decimal LifoUnrealizedProfit
        {
            get { return _LifoUnrealizedProfit; }
        }


        /// <summary>
        /// Computed on each read, for example an unrealized profit of 200 at a rate of 1.1 gives
        /// 220.
        /// </summary>
        public decimal FifoUnrealizedProfitInBase
        {
            get { return _FifoUnrealizedProfit*_ExchangeRate; }
        }

        public decimal LifoUnrealizedProfitInBase
        {
            get { return _LifoUnrealizedProfit*_ExchangeRate; }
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
            get { return _FifoAverateClosePrice; }
            internal set { _FifoAverateClosePrice = value; }
        }

        public decimal LifoAverageClosePrice
        {
            get { return _LifoAverageClosePrice; }
            internal set { _LifoAverageClosePrice = value; }
        }

        /// <summary>
        /// instrument id
        /// </summary>
        public long InstrumentID
        {
            // Reads through the stored instrument, so a snapshot built with a null instrument
            // throws here and in InstrumentType.
            get { return _Instrument.ID; }
        }


        public InstrumentType InstrumentType
        {
            get { return _Instrument.Type; }
        }

        public InstrumentExt Instrument
        {
            get { return _Instrument; }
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
            get { return _LastTradeInfos; }
        }

        /// <summary>
        /// position's last trade info
        /// </summary>
        /// <remarks>
        /// Positions's close price
        /// </remarks>
        public TradeInfo LastTradeInfo
        {
            // Enumerable.Last throws on an empty array, so this requires at least one trade.
            get { return _LastTradeInfos.Last(); }
        }


        /// <summary>
        /// total amount of position
        /// use close price for multiplying if close price is null use trdae price
        /// </summary>
        /// <remarks>
        /// Shares * _LastTrafeInfo.Price * Instrument.Multiplier
        /// </remarks>
        public decimal OpenAmount
        {
            get
            {
                // Prefers the last known price, so 10 shares at last price 50 with multiplier 100
                // gives 50,000. Without a last price it falls back to LastTradeInfo.Price, with
                // the same non-empty array requirement. A negative OpenShares yields a negative
                // amount.
                if (_LastPrice.HasValue)
                    return (OpenShares*_LastPrice.Value*_Instrument.Multiplier);
                else
                    return OpenShares*LastTradeInfo.Price*_Instrument.Multiplier;
            }
        }

        public decimal OpenAmountInBase
        {
            get
            {
                // Converts with the snapshot's single rate, so 50,000 at 0.9 gives 45,000.
                return OpenAmount*_ExchangeRate;
            }
            
        }


        /// <summary>
        /// Returns the stored list itself, so callers can change the snapshot's per-lot profit
        /// entries.
        /// </summary>
        public List<ProfitInfo> FifoProfitInfoList
        {
            get { return _FifoProfitInfoList; }
        }

        public List<ProfitInfo> LifoProfitInfoList
        {
            get { return _LifoProfitInfoList; }
        }

        #endregion
    }
}
