/*
 * Wraps a Position so a grid can show it read-only: every property reads the wrapped position or
 * its instrument at the moment it is read, so nothing is cached and values follow the position's
 * current state. The constructor is protected, so views come from the static Create overloads, and
 * CreateBindingList builds every view up front into a PositionsBindingList. The Trades,
 * CashTransactions and Orders properties build a fresh child binding list on each read.
 * OrdersChanged informs the position and then calls its Update, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.ObjectModel;
using System.ComponentModel;

namespace PriraTor.View
{
    /// <summary>
    /// A position (a series of trades)
    /// </summary>
    public partial class PositionView : Base.EntityView
    {
        /// <summary>
        /// The one position this view reads for its whole life; it is readonly and never checked
        /// for null, so a null position passed to Create fails only when a property is first read.
        /// </summary>
        private readonly Position m_Position;

        /// <summary>
        /// Stores the position as given, with no check or copy; outside code builds views through
        /// the static Create methods.
        /// </summary>
        protected PositionView(Position position)
        {
            m_Position = position;
        }

        public string Ticker
        {
            get
            {
                // Instrument-based properties such as this one dereference the position's
                // instrument on every read, so a position without an instrument throws
                // NullReferenceException here.
                return m_Position.Instrument.Ticker;
            }
        }

        public decimal AveragePrice
        {
            get
            {
                return m_Position.AverageOpenPrice;
            }
        }

        public decimal AverageClosePrice
        {
            get
            {
                return m_Position.AverageClosePrice;
            }
        }

        public decimal Commission
        {
            get
            {
                return m_Position.Commission;
            }
        }

        public decimal CommissionInBase
        {
            get
            {
                return m_Position.CommissionInBase;
            }
        }

        public DateTime? EntryDate
        {
            get
            {
                return m_Position.StartDate;
            }
        }

        public DateTime? ExitDate
        {
            get
            {
                return m_Position.EndDate;
            }
        }

        public DateTime? LastTradeDate
        {
            get
            {
                return m_Position.LastTradeDate;
            }
        }

        public Position.PositionDirection LongOrShort
        {
            get
            {
                return m_Position.LongOrShort;
            }
        }

        public decimal Profit
        {
            get
            {
                return m_Position.Profit;
            }
        }

        public decimal ProfitInBase
        {
            get
            {
                return m_Position.ProfitInBase;
            }
        }

        public decimal ProfitPercentage
        {
            get
            {
                return m_Position.ProfitPercentage;
            }
        }

        public decimal NetProfit
        {
            get
            {
                return m_Position.NetProfit;
            }
        }

        public decimal NetProfitInBase
        {
            get
            {
                return m_Position.NetProfitInBase;
            }
        }

        public decimal Offset
        {
            get
            {
                return m_Position.Offset;
            }
        }

        public decimal OffsetInBase
        {
            get
            {
                return m_Position.OffsetInBase;
            }
        }

        public decimal? Stop
        {
            get
            {
                return m_Position.Stop;
            }
        }

        public decimal? Target
        {
            get
            {
                return m_Position.Target;
            }
        }

        #region Instrument Accessors

        public DateTime? ExpirationDate
        {
            get
            {
                return m_Position.Instrument.ExpirationDate;
            }
        }

        public Instrument.OptionType OptionType
        {
            get
            {
                return m_Position.Instrument.OptType;
            }
        }

        public Instrument.InstrumentType Type
        {
            get
            {
                return m_Position.Instrument.Type;
            }
        }

        public decimal? Points
        {
            get
            {
                return m_Position.Points;
            }
        }

        public string UnderlyingSymbol
        {
            get
            {
                return m_Position.Instrument.UnderlyingSymbol;
            }
        }

        public decimal Strike
        {
            get
            {
                return m_Position.Instrument.Strike;
            }
        }

        #endregion

        public decimal? InitialRisk
        {
            get
            {
                return m_Position.InitialRisk;
            }
        }

        public decimal? InitialRiskPercent
        {
            get
            {
                return m_Position.InitialRiskPercent;
            }
        }

        public decimal? CurrentRisk
        {
            get
            {
                return m_Position.CurrentRisk;
            }
        }

        public decimal? CurrentRiskPercent
        {
            get
            {
                return m_Position.CurrentRiskPercent;
            }
        }

        public decimal? RMultiple
        {
            get
            {
                return m_Position.RMultiple;
            }
        }

        public decimal? RiskReward
        {
            get
            {
                return m_Position.RiskReward;
            }
        }

        public string AccountName
        {
            get
            {
                return m_Position.AccountName;
            }
        }

        public long AccountID
        {
            get
            {
                return m_Position.AccountID;
            }
        }

        /// <summary>
        /// Open means the position has no end date, judged from EndDate alone: null gives true and
        /// any date gives false, whatever OpenShares holds.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return !m_Position.EndDate.HasValue;
            }
        }

        public string Currency
        {
            get
            {
                return m_Position.Instrument.ISOCurrencySymbol;
            }
        }

        public decimal Shares
        {
            get
            {
                return m_Position.Shares;
            }
        }

        /// <summary>
        /// Reads the position's ActualShares, while Shares above reads the position's Shares.
        /// </summary>
        public decimal OpenShares
        {
            get
            {
                return m_Position.ActualShares;
            }
        }

        public string TagsAsString
        {
            get
            {
                // The position's tag array is joined with comma-space, e.g. ["a", "b"] becomes "a,
                // b"; an empty array gives an empty string.
                const string sep = ", ";
                return string.Join(sep, m_Position.TagsAsArray);
            }
        }

        public BindingList<TradeView> Trades
        {
            get
            {
                // A new TradesBindingList is built on every read, so two bindings get two separate
                // lists over the same trades, and rows added there take the defaults of
                // TradesBindingList.OnAddingNew.
                return TradeView.CreateBindingList(m_Position.Trades);
            }
        }

        public BindingList<CashTransactionsView> CashTransactions
        {
            get
            {
                return CashTransactionsView.CreateBindingList(m_Position.CashTransactions);
            }
        }
        
        public BindingList<OrderView> Orders
        {
            get
            {
                // Unlike trades and cash transactions, orders are wrapped together with the
                // position's instrument.
                return OrderView.CreateBindingList(m_Position.Orders, m_Position.Instrument);
            }
        }

        public Instrument GetInstrument()
        {
            return m_Position.Instrument;
        }

        public long OpenTradeID
        {
            get
            {
                return m_Position.OpenTradeID;
            }
        }

        public decimal? NetPLToEquity
        {
            get
            {
                return m_Position.NetPLToEquity;
            }
        }

        #region Static accessors

        public static PositionView Create(Position position)
        {
            return new PositionView(position);
        }

        public static IEnumerable<PositionView> Create(IEnumerable<Position> positions)
        {
            // Deferred: no view exists until the result is enumerated, and each enumeration
            // creates a new set of views.
            return positions.Select(e => Create(e));
        }

        public static BindingList<PositionView> CreateBindingList(IEnumerable<Position> positions)
        {
            // ToList forces one view per position before the list is wrapped, so the binding list
            // holds a fixed set of views.
            return new PositionsBindingList(Create(positions).ToList());
        }

        #endregion

        #region DO access

        public Position GetPosition()
        {
            // Returns the wrapped position itself, so changes made through it show in this view's
            // properties on their next read.
            return m_Position;
        }

        /// <summary>
        /// Meant to be called after the position's orders are edited; the position is informed
        /// first and Update runs after it.
        /// </summary>
        public void OrdersChanged()
        {
            m_Position.OrdersChanged();
            m_Position.Update();
        }

        #endregion
    }
}
