/*
 * Builds a read-only view of one open position as it stood on a snapshot date, combining live
 * position and instrument data with the snapshot's amounts and FIFO profit figures. The
 * constructor runs CalculateOffsets, then CalculateRiskStopAndTarget, and caches their results in
 * fields, so later reads of Offset, Stop, Target and risk are cheap. List properties such as
 * trades, cash movements, orders and tags are rebuilt on every read, each keeping only items dated
 * on or before the snapshot date. OrdersChanged recomputes the cached stop, target and risk, then
 * notifies and saves the underlying position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using PriraTor.ObjectModel;

namespace PriraTor.View
{
    public partial class OpenPositionView : ViewBase
    {
        /// <summary>
        /// Source of instrument, account, dates and related records, while the snapshot supplies
        /// the point-in-time amounts and profits.
        /// </summary>
        private readonly Position position;
        private readonly PositionSnapshot snapshot;
        /// <summary>
        /// Both risk fields stay null unless a priced stop order exists at the snapshot date; the
        /// percent also needs a nonzero equity value.
        /// </summary>
        private decimal? currentRisk;
        private decimal? currentRiskPercent;
        /// <summary>
        /// Running sums of cash transaction values up to the snapshot date, in instrument currency
        /// and in base currency.
        /// </summary>
        private decimal offset;
        private decimal offsetInBase;
        private decimal? stop;
        private decimal? target;

        /// <summary>
        /// Protected, so instances come from Create; both calculations run here, so the cached
        /// fields are filled before any property is read.
        /// </summary>
        protected OpenPositionView(Position position, PositionSnapshot snapshot)
        {
            this.position = position;
            this.snapshot = snapshot;
            this.CalculateOffsets();
            this.CalculateRiskStopAndTarget();
        }

        public string Ticker
        {
            get
            {
                return this.position.Instrument.Ticker;
            }
        }

        public decimal OpenAmountInBase
        {
            get
            {
                return this.snapshot.OpenAmountInBase;
            }
        }

        public decimal OpenAmount
        {
            get
            {
                return this.snapshot.OpenAmount;
            }
        }

        public decimal AveragePrice
        {
            get
            {
                return this.position.AverageOpenPrice;
            }
        }

        public decimal Commission
        {
            get
            {
                return this.snapshot.CommissionOriginal;
            }
        }

        public decimal CommissionInBase
        {
            get
            {
                return this.snapshot.CommissionInBase;
            }
        }

        public DateTime? EntryDate
        {
            get
            {
                return this.position.StartDate;
            }
        }

        /// <summary>
        /// Elapsed time from entry to the current clock, not to the snapshot date; seconds are
        /// dropped, and anything under a minute gives an empty string.
        /// </summary>
        public string TimeOpen
        {
            get
            {
                if (this.EntryDate.HasValue)
                {
                    TimeSpan value = DateTime.Now - this.EntryDate.Value;
                    StringBuilder stringBuilder = new StringBuilder();
                    if (value.Days > 0)
                    {
                        // Picks singular or plural wording; for example 2 days, 1 hour and 5
                        // minutes gives "2 Days, 1 Hour, 5 Minutes" in the localized words.
                        if (value.Days == 1)
                            stringBuilder.Append(string.Format("{0} {1}, ", value.Days.ToString(), Localization.Day()));
                        else
                            stringBuilder.Append(string.Format("{0} {1}, ", value.Days.ToString(), Localization.Days()));
                    }
                    if (value.Hours > 0)
                    {
                        if (value.Hours == 1)
                            stringBuilder.Append(string.Format("{0} {1}, ", value.Hours.ToString(), Localization.Hour()));
                        else
                            stringBuilder.Append(string.Format("{0} {1}, ", value.Hours.ToString(), Localization.Hours()));
                    }
                    // The minutes part has no trailing separator, unlike days and hours.
                    if (value.Minutes > 0)
                    {
                        if (value.Minutes == 1)
                            stringBuilder.Append(string.Format("{0} {1}", value.Minutes.ToString(), Localization.Minute()));
                        else
                            stringBuilder.Append(string.Format("{0} {1}", value.Minutes.ToString(), Localization.Minutes()));
                    }
                    return stringBuilder.ToString();
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// An open position has no exit, so this is always null.
        /// </summary>
        public DateTime? ExitDate
        {
            get
            {
                return new DateTime?();
            }
        }

        public DateTime? LastTradeDate
        {
            get
            {
                return new DateTime?(this.position.LastTradeDate);
            }
        }

        public Position.PositionDirection LongOrShort
        {
            get
            {
                return this.position.LongOrShort;
            }
        }

        public decimal UnrealizedProfit
        {
            get
            {
                return this.snapshot.FifoUnrealizedProfit;
            }
        }

        public decimal UnrealizedProfitInBase
        {
            get
            {
                return this.snapshot.FifoUnrealizedProfitInBase;
            }
        }

        /// <summary>
        /// Unrealized profit as a share of the FIFO cost basis; for example 50 profit on 100 shares
        /// at 10 with multiplier 1 gives 50 / 1000 = 0.05. Any zero factor returns 0 instead of
        /// dividing.
        /// </summary>
        public decimal UnrealizedProfitPercentage
        {
            get
            {
                if (this.snapshot.FifoAveragePrice == 0M || this.snapshot.OpenShares == 0M || this.position.Instrument.Multiplier == 0M)
                    return 0M;
                else
                    return this.snapshot.FifoUnrealizedProfit / (this.snapshot.FifoAveragePrice * this.snapshot.OpenShares * this.position.Instrument.Multiplier);
            }
        }

        public decimal RealizedProfit
        {
            get
            {
                return this.snapshot.FifoProfitOriginal;
            }
        }

        public decimal RealizedProfitInBase
        {
            get
            {
                return this.snapshot.FifoProfitInBase;
            }
        }

        /// <summary>
        /// Realized base-currency profit divided by the open base amount, with no guard for a zero
        /// open amount.
        /// </summary>
        public decimal ProfitPercentage
        {
            get
            {
                return this.snapshot.FifoProfitInBase / this.snapshot.OpenAmountInBase;
            }
        }

        /// <summary>
        /// Commission and Offset are added as stored, so their own signs decide whether they raise
        /// or lower the result.
        /// </summary>
        public decimal UnrealizedNetProfit
        {
            get
            {
                return this.UnrealizedProfit + this.Commission + this.Offset;
            }
        }

        public decimal UnrealizedNetProfitInBase
        {
            get
            {
                return this.UnrealizedProfitInBase + this.CommissionInBase + this.OffsetInBase;
            }
        }

        /// <summary>
        /// Set only through CalculateOffsets; the private setters keep outside code from changing
        /// the cached values.
        /// </summary>
        public decimal Offset
        {
            get
            {
                return this.offset;
            }
            private set
            {
                this.offset = value;
            }
        }

        public decimal OffsetInBase
        {
            get
            {
                return this.offsetInBase;
            }
            private set
            {
                this.offsetInBase = value;
            }
        }

        public decimal? Stop
        {
            get
            {
                return this.stop;
            }
            private set
            {
                this.stop = value;
            }
        }

        public decimal? Target
        {
            get
            {
                return this.target;
            }
            private set
            {
                this.target = value;
            }
        }

        public DateTime? ExpirationDate
        {
            get
            {
                return this.position.Instrument.ExpirationDate;
            }
        }

        public Instrument.OptionType OptionType
        {
            get
            {
                return this.position.Instrument.OptType;
            }
        }

        public Instrument.InstrumentType Type
        {
            get
            {
                return this.position.Instrument.Type;
            }
        }

        public string UnderlyingSymbol
        {
            get
            {
                return this.position.Instrument.UnderlyingSymbol;
            }
        }

        public decimal Strike
        {
            get
            {
                return this.position.Instrument.Strike;
            }
        }

        public decimal? InitialRisk
        {
            get
            {
                return this.position.InitialRisk;
            }
        }

        public decimal? InitialRiskPercent
        {
            get
            {
                return this.position.InitialRiskPercent;
            }
        }

        public decimal? CurrentRisk
        {
            get
            {
                return this.currentRisk;
            }
        }

        public decimal? CurrentRiskPercent
        {
            get
            {
                return this.currentRiskPercent;
            }
        }

        public string AccountName
        {
            get
            {
                return this.position.AccountName;
            }
        }

        public long AccountID
        {
            get
            {
                return this.position.AccountID;
            }
        }

        public string Currency
        {
            get
            {
                return this.position.Instrument.ISOCurrencySymbol;
            }
        }

        public decimal OpenShares
        {
            get
            {
                return this.snapshot.OpenShares;
            }
        }

        /// <summary>
        /// Collects the tags of every trade up to the snapshot date and joins the distinct ones
        /// with commas.
        /// </summary>
        public string TagsAsString
        {
            get
            {
                List<string> list = new List<string>();
                foreach (TradeView trade in TradeView.CreateList(this.position.Trades).Where<TradeView>(e => e.Date <= this.snapshot.Date))
                    list.AddRange((IEnumerable<string>)trade.TagsAsArray);
                return string.Join(", ", list.ToArray<string>().Distinct<string>().ToArray<string>());
            }
        }

        /// <summary>
        /// Builds a new binding list on each read, so edits to the returned list do not persist
        /// between reads.
        /// </summary>
        public BindingList<TradeView> Trades
        {
            get
            {
                return TradeView.CreateBindingList(this.position.Trades, this.snapshot.Date);
            }
        }

        public BindingList<CashTransactionsView> CashTransactions
        {
            get
            {
                return CashTransactionsView.CreateBindingList(((IEnumerable<CashTransaction>)this.position.CashTransactions).Where<CashTransaction>(e => e.Date <= this.snapshot.Date));
            }
        }

        public BindingList<OrderView> Orders
        {
            get
            {
                // The instrument is passed along with the date-filtered orders so each order view
                // can use it.
                return OrderView.CreateBindingList(this.position.Orders.Where<Order>(e => e.Date <= this.snapshot.Date), this.position.Instrument);
            }
        }

        public Instrument GetInstrument()
        {
            return this.position.Instrument;
        }

        public long OpenTradeID
        {
            get
            {
                return this.position.OpenTradeID;
            }
        }

        /// <summary>
        /// The latest known price with no date limit, unlike the risk calculation, which uses the
        /// last price on or before the snapshot date.
        /// </summary>
        public decimal? LastPrice
        {
            get
            {
                PriceHistory priceHistory = PriceHistory.GetLastPrice(this.position.Instrument.ID);
                if (priceHistory == null)
                    return new decimal?();
                else
                    return priceHistory.Close;
            }
        }

        public static OpenPositionView Create(Position position, PositionSnapshot snapshot)
        {
            return new OpenPositionView(position, snapshot);
        }

        /// <summary>
        /// Materializes the sequence once and wraps it in the class's PositionBindingList.
        /// </summary>
        public static BindingList<OpenPositionView> CreateBindingList(IEnumerable<OpenPositionView> positions)
        {
            return new OpenPositionView.PositionBindingList(positions.ToList<OpenPositionView>());
        }

        public Position GetPosition()
        {
            return this.position;
        }

        /// <summary>
        /// Adds onto the current totals rather than resetting them, so the constructor's single
        /// call yields the sum of all cash transactions up to the snapshot date.
        /// </summary>
        public void CalculateOffsets()
        {
            foreach (CashTransaction cashTransaction in ((IEnumerable<CashTransaction>)this.position.CashTransactions).Where<CashTransaction>(e => e.Date <= this.snapshot.Date))
            {
                this.Offset += cashTransaction.Value;
                this.OffsetInBase += cashTransaction.ValueInBase;
            }
        }

        /// <summary>
        /// Risk needs a price on or before the snapshot date and a stop order; stop and target come
        /// from the latest stop and limit orders independent of the price.
        /// </summary>
        public void CalculateRiskStopAndTarget()
        {
            long accountId = this.position.AccountID;
            // Orders are loaded by position ID and limited to the snapshot date; the same array
            // feeds both the risk and the stop and target steps.
            Order[] array = Order.GetByPositionID(this.position.ID).Where<Order>(e => e.Date <= this.snapshot.Date).ToArray<Order>();
            PriceHistory lastPrice = PriceHistory.GetLastPrice(this.position.Instrument.ID, this.snapshot.Date);
            if (lastPrice != null)
            {
                // Takes the last stop order in the order returned by the load, not after sorting
                // by date.
                Order order = array.LastOrDefault<Order>(e => e.OrderType == Order.OrdrType.Stop);
                if (order != null)
                {
                    // Stays 1 when the account's base currency matches the instrument currency or
                    // when no rate is found, so risk is then in instrument currency.
                    decimal rate = 1M;
                    if (PriraTor.ObjectModel.Account.Load(accountId).BaseCurrency != this.position.Instrument.ISOCurrencySymbol)
                    {
                        CurrencyRate lastRate = CurrencyRate.GetLastRate(this.position.Instrument.ISOCurrencySymbol, accountId);
                        if (lastRate != null)
                            rate = lastRate.Value;
                    }
                    decimal? close = lastPrice.Close;
                    // Skips a close of exactly zero and any price dated before the position
                    // started.
                    if (close.GetValueOrDefault() != 0M && lastPrice.Date >= this.position.StartDate)
                    {
                        // Distance from price to stop in money; for example close 50, stop 45, 100
                        // shares, multiplier 1 and rate 1 gives 500. Dividing by equity of 10000
                        // gives a percent of 0.05.
                        this.currentRisk = (lastPrice.Close - order.Price) * this.snapshot.OpenShares * this.position.Instrument.Multiplier * rate;
                        Equity byDate = Equity.GetByDate(this.snapshot.Date, accountId);
                        if (byDate != null && byDate.Value != 0M)
                            this.currentRiskPercent = new decimal?(this.currentRisk.Value / byDate.Value);
                    }
                }
            }
            // Sorting by date first makes Last in each type group the most recent order of that
            // type, since GroupBy keeps the source order inside each group.
            IOrderedEnumerable<Order> orderedEnumerable = array.OrderBy<Order, DateTime>(e => e.Date);
            foreach (Order latestOrder in orderedEnumerable.GroupBy<Order, Order.OrdrType>(e => e.OrderType).Select<IGrouping<Order.OrdrType, Order>, Order>(e => e.Last<Order>()))
            {
                // Only stop and limit groups set values; other order types are ignored, and a
                // missing type leaves its previous value unchanged.
                if (latestOrder.OrderType == Order.OrdrType.Stop)
                    this.Stop = new decimal?(latestOrder.Price);
                if (latestOrder.OrderType == Order.OrdrType.Limit)
                    this.Target = new decimal?(latestOrder.Price);
            }
        }

        /// <summary>
        /// Order matters: the cached values refresh first, then the position reacts to the change,
        /// then Update persists the position.
        /// </summary>
        public void OrdersChanged()
        {
            this.currentRisk = new decimal?();
            this.currentRiskPercent = new decimal?();
            this.Stop = new decimal?();
            this.Target = new decimal?();
            this.CalculateRiskStopAndTarget();
            this.position.OrdersChanged();
            ((EntityBase)this.position).Update();
        }
    }
}
