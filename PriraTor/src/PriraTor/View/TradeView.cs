/*
 * Wraps a Trade so a grid can edit it: setters write straight into the trade and most mark the
 * view dirty only when the value really changes. Update saves the trade after swapping its
 * instrument for the record returned by Instrument.Ensure when that record's ID differs, then
 * clears the dirty flag. TradesBindingList starts each new grid row as a placeholder cash trade on
 * the master account, and EndNew saves a committed row only when it was edited. Notes saves at
 * once through the trade's own Update, while Hidden and the tag setters change the trade without
 * marking it dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using PriraTor.ObjectModel;

namespace PriraTor.View
{
    public partial class TradeView
    {
        /// <summary>
        /// Every property reads and writes this trade directly, so edits are visible on the trade
        /// before any save.
        /// </summary>
        private readonly Trade m_MrTrade;
        /// <summary>
        /// Set by setters when a value changes and cleared by Update; EndNew reads it to decide
        /// whether a new row gets saved.
        /// </summary>
        private bool m_Dirty;

        protected TradeView(Trade trade)
        {
            m_MrTrade = trade;
        }

        public void Update()
        {
            var inst = m_MrTrade.Instrument;
            // Ensure is given every field of the current instrument plus an empty last argument;
            // when it returns a record with another ID, e.g. the trade holds ID 7 and Ensure
            // returns 12, the trade is pointed at 12, and with an equal ID it is left alone.
            var ensuredInst = Instrument.Ensure(inst.Ticker, inst.Description, inst.UnderlyingSymbol, inst.ISOCurrencySymbol, inst.Type, inst.Multiplier, inst.ExpirationDate, inst.OptType, inst.Strike, inst.UnderlyingInstrumentID, "");
            if (inst.ID != ensuredInst.ID)
                m_MrTrade.Instrument = ensuredInst;

            // The trade is saved after the instrument swap, so the save carries the swapped
            // instrument, and only then is the dirty flag cleared.
            m_MrTrade.Update();
            m_Dirty = false;
        }

        #region Basic properties

        public decimal Shares
        {
            get
            {
                return m_MrTrade.Shares;
            }
            set
            {
                // The equality check keeps a write of the same value, as when a grid writes a cell
                // back unchanged, from marking the trade dirty.
                if (m_MrTrade.Shares != value)
                {
                    m_MrTrade.Shares = value;
                    m_Dirty = true;
                }
            }
        }

        public decimal Price
        {
            get
            {
                return m_MrTrade.Price;
            }
            set
            {
                if (m_MrTrade.Price != value)
                {
                    m_MrTrade.Price = value;
                    m_Dirty = true;
                }
            }
        }

        public decimal PriceInBase
        {
            get
            {
                // Derived on each read and never stored, e.g. price 50 at rate 1.2 gives 60.
                return m_MrTrade.Price * m_MrTrade.ExchangeRateToBase;
            }
        }

        public DateTime Date
        {
            get
            {
                return m_MrTrade.Date;
            }

            set
            {
                if (m_MrTrade.Date != value)
                {
                    m_MrTrade.Date = value;
                    m_Dirty = true;
                }
            }
        }

        public string TransactionID
        {
            get
            {
                return m_MrTrade.TransactionID;
            }

            set
            {
                if (m_MrTrade.TransactionID != value)
                {
                    m_MrTrade.TransactionID = value;
                    m_Dirty = true;
                }
            }
        }

        public decimal Amount
        {
            get 
            {
                return m_MrTrade.Amount;
            }
        }

        public decimal AmountInBase
        {
            get
            {
                return m_MrTrade.AmountInBase;
            }
        }

        public string Exchange
        {
            get
            {
                return m_MrTrade.Exchange;
            }
            set
            {
                if (m_MrTrade.Exchange != value)
                {
                    m_MrTrade.Exchange = value;
                    m_Dirty = true;
                }
            }
        }

        public decimal Commission
        {
            get
            {
                return m_MrTrade.Commission;
            }
            set
            {
                if (m_MrTrade.Commission != value)
                {
                    m_MrTrade.Commission = value;
                    m_Dirty = true;
                }
            }
        }

        public decimal CommissionInBase
        {
            get
            {
                return m_MrTrade.CommissionInBase;
            }
        }

        public Trade.Direction TradeDirection
        {
            get
            {
                return m_MrTrade.TradeDirection;
            }
            set
            {
                // The setter only negates Shares, e.g. 100 becomes -100; setting the direction
                // already held changes nothing.
                if (TradeDirection != value)
                {
                    m_MrTrade.Shares = -m_MrTrade.Shares;
                    m_Dirty = true;
                }
            }
        }

        public int TradeDirectionInt
        {
            get
            {
                return (int)TradeDirection;
            }
            set
            {
                if (value != TradeDirectionInt)
                {
                    // Casts the int to the enum and goes through the TradeDirection setter, so the
                    // share negation happens there.
                    TradeDirection = (Trade.Direction)value;
                    m_Dirty = true;
                }
            }
        }

        #endregion

        #region Instrument Properties


        public long? InstrumentID
        {
            get
            {
                // A trade without an instrument reports a null ID instead of throwing.
                if (m_MrTrade.Instrument == null)
                    return null;
                else
                    return m_MrTrade.Instrument.ID;
            }
            set
            {
                // A null value throws InvalidOperationException at Value; otherwise the instrument
                // is loaded by ID and the view is marked dirty even when the ID did not change.
                m_MrTrade.Instrument = Instrument.Load(value.Value);
                m_Dirty = true;
            }
        }

        public string Ticker
        {
            get
            {
                return m_MrTrade.Instrument.Ticker;
            }
        }

        public string Description
        {
            get
            {
                return m_MrTrade.Instrument.Description;
            }
        }

        public string UnderlyingSymbol
        {
            get
            {
                return m_MrTrade.Instrument.UnderlyingSymbol;
            }
        }

        public string ISOCurrencySymbol
        {
            get
            {
                return m_MrTrade.Instrument.ISOCurrencySymbol;
            }
        }

        public Instrument.InstrumentType Type
        {
            get
            {
                return m_MrTrade.Instrument.Type;
            }
        }

        public int TypeInt
        {
            get
            {
                return (int)Type;
            }
        }

        public decimal Multiplier
        {
            get
            {
                return m_MrTrade.Instrument.Multiplier;
            }
        }

        public DateTime? ExpirationDate
        {
            get
            {
                return m_MrTrade.Instrument.ExpirationDate;
            }
        }

        public Instrument.OptionType OptType
        {
            get
            {
                return m_MrTrade.Instrument.OptType;
            }
        }

        public decimal Strike
        {
            get
            {
                return m_MrTrade.Instrument.Strike;
            }
        }

        #endregion

        public decimal ExchangeRateToBase
        {
            get
            {
                return m_MrTrade.ExchangeRateToBase;
            }
            set
            {
                // No equality check here, unlike the basic properties, so any write marks the view
                // dirty.
                m_MrTrade.ExchangeRateToBase = value;
                m_Dirty = true;
            }
        }

        public bool Hidden
        {
            get
            {
                return m_MrTrade.Hidden;
            }
            set
            {
                // Changes the trade without marking it dirty, so a change to Hidden alone makes
                // EndNew skip the save.
                m_MrTrade.Hidden = value;
            }
        }

        public long AccountID
        {
            get
            {
                return m_MrTrade.AccountID;
            }
            set
            {
                // Any write marks the view dirty, even one with the same account ID.
                m_MrTrade.AccountID = value;
                m_Dirty = true;
            }
        }

        [Browsable(false)]
        public BindingList<DBPrice> UnderlyingPriceHistory
        {
            get
            {
                // When the instrument has an underlying ID, that underlying is loaded and its
                // price history is returned instead of the instrument's own.
                var underlyingInst = m_MrTrade.Instrument;
                if (underlyingInst.UnderlyingInstrumentID.HasValue)
                    underlyingInst = Instrument.Load(underlyingInst.UnderlyingInstrumentID.Value);

                return DBPrice.Create(underlyingInst.PriceHistory);
            }
        }

        public string Notes
        {
            get
            {
                return m_MrTrade.Notes;
            }
            set
            {
                // A null value throws NullReferenceException at Length; a longer value is cut at
                // MaxNoteSize, because Remove(n) drops everything from index n on.
                if (value.Length > Trade.MaxNoteSize)
                    m_MrTrade.Notes = value.Remove(Trade.MaxNoteSize);
                else
                    m_MrTrade.Notes = value;
                // Notes are saved at once through the trade's Update, bypassing the dirty flag and
                // the instrument check in this view's Update.
                m_MrTrade.Update();
            }
        }

        public string TagsAsString
        {
            get
            {
                const string sep = ", ";

                return string.Join(sep, TagsAsArray);
            }
            set
            {
                // The value is split on commas and each part trimmed, e.g. "a, b ,c" becomes ["a",
                // "b", "c"], and then handed to TagsAsArray.
                TagsAsArray = value.Split(',').Select(e => e.Trim()).Where(e => e.Length > 0).ToArray();
            }
        }

        public string[] TagsAsArray
        {
            get
            {
                // Tag names are sorted, so the string shows them in name order, not in the order
                // they were added.
                return m_MrTrade.Tags.OrderBy(e => e.Name).Select(e => e.Name).ToArray();
            }
            set
            {
                // The trade's tags are replaced entirely by clearing and re-adding; the view is
                // not marked dirty.
                m_MrTrade.Tags.Clear();
                foreach (var tag in value)
                    m_MrTrade.Tags.Add(tag);
            }
        }

        #region Static accessors

        public static TradeView Create(Trade trade)
        {
            return new TradeView(trade);
        }

        #endregion

        #region DO access

        public Trade GetTrade()
        {
            return m_MrTrade;
        }

        public static IEnumerable<TradeView> Create(IEnumerable<Trade> trades)
        {
            return trades.Select(e => Create(e));
        }

        public static BindingList<TradeView> CreateBindingList(IEnumerable<Trade> trades)
        {
            // ToList creates all views at once before they are wrapped in a TradesBindingList, so
            // new rows get its defaults.
            return new TradesBindingList(Create(trades).ToList());
        }

        #endregion

        #region Binding list

        private sealed partial class TradesBindingList : BindingList<TradeView>
        {
            /// <summary>
            /// Supplies the object for a new grid row: a placeholder cash instrument with
            /// DummyTicker, USD and multiplier 1 is ensured, and a trade dated now on the master
            /// account is built on it. Base is not called, so AddingNew event handlers are not
            /// raised.
            /// </summary>
            protected override void OnAddingNew(AddingNewEventArgs e)
            {
                var inst = Instrument.Ensure(Instrument.DummyTicker, "", null, "USD", Instrument.InstrumentType.Cash, 1, null, 0, 0, null, "");

                var trade = Trade.Create(100, 100, DateTime.Now, "", 1, "", inst, 0, ServiceContext.Current.ObjectModelService.MasterAccount, 1);

                var newTrade = new TradeView(trade);

                e.NewObject = newTrade;
            }

            public override void EndNew(int itemIndex)
            {
                // An index of -1 means no row is pending; a row committed without any edit is
                // never saved.
                if (itemIndex > -1 && this[itemIndex].m_Dirty)
                {
                    this[itemIndex].Update();
                    this[itemIndex].m_Dirty = false;
                }

                // The row is committed in the list only after any save has run.
                base.EndNew(itemIndex);
            }
        }

        #endregion
    }
}
