/*
 * One trade row of a position grid: the share of a trade the position holds (IPTrade), read through the stored
 * trade, scaled by the quantity modifier. Notes and tags are written to the database at once, as in TradeView.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.Utils;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;

namespace PriraTor.View
{
    /// <summary>
    /// Each view loads its trade in the constructor, so building rows costs one database load per
    /// row; all trade-based properties then read that one loaded instance.
    /// </summary>
    public class PTradeView
    {
        private readonly IPTrade _pTrade;
        private readonly TradeExt _trade;
        private readonly IQuantityModifier _quantityModifier;
        private readonly ITradeDatabaseService _tradeDatabaseService;
        private readonly ITagDatabaseService _tagDatabaseService;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Tag names sorted by name, built on the first read of TagsAsArray and dropped when tags
        /// are written.
        /// </summary>
        private string[] _tagCache;

        public PTradeView(IPTrade pTrade, IQuantityModifier quantityModifier, ITradeDatabaseService tradeDatabaseService, ITagDatabaseService tagDatabaseService, ISettingsService settingsService)
        {
            _pTrade = pTrade;
            _quantityModifier = quantityModifier;
            _tradeDatabaseService = tradeDatabaseService;
            _tagDatabaseService = tagDatabaseService;
            _settingsService = settingsService;
            _trade = tradeDatabaseService.Load(pTrade.TradeID);
        }

        public IPTrade PTrade => _pTrade;
        public long PositionID => _pTrade.PositionID;
        public InstrumentExt Instrument => _trade.Instrument;
        /// <summary>
        /// The offset from the general settings is applied at each read, so a change to those
        /// settings shows on the next read.
        /// </summary>
        public DateTime Date => _trade.Date.OffsetDateTime(_settingsService.GeneralSettings);
        /// <summary>
        /// Scaled by the modifier: 100 position shares with a Percentage of 0.5 show as 50.
        /// Commission below scales the stored trade's commission the same way, while Price and the
        /// other fields are shown unscaled.
        /// </summary>
        public decimal Shares => _pTrade.Shares * _quantityModifier.Percentage;
        public decimal Price => _trade.Price;
        public string Exchange => _trade.Exchange;
        public decimal Commission => _trade.Commission * _quantityModifier.Percentage;
        public decimal ExchangeRateToBase => _trade.ExchangeRateToBase;
        public string TransactionID => _trade.TransactionID;
        public string Ticker => _trade.Instrument.Ticker;

        public string Notes
        {
            get => _trade.Notes;
            set
            {
                // Longer text is cut to its first MaxNoteSize characters before the trade is
                // written at once; value must not be null, since its Length is read.
                _trade.Notes = value.Length > TradeExt.MaxNoteSize ? value.Remove(TradeExt.MaxNoteSize) : value;
                _tradeDatabaseService.Update(_trade);
            }
        }

        public string[] TagsAsArray
        {
            get => _tagCache ?? (_tagCache = _trade.Tags.OrderBy(t => t.Name).Select(t => t.Name).ToArray());
            set
            {
                _tagCache = null;
                // ToArray copies the current tags before RemoveTrades changes them. The new names
                // are then added one by one, so the written tags replace the old ones rather than
                // merge with them.
                _tagDatabaseService.RemoveTrades(_trade, _trade.Tags.ToArray());
                foreach (var tag in value)
                    _tagDatabaseService.AddTrade(_trade, tag);
            }
        }

        /// <summary>
        /// Returns the same instance the view edits, not a copy.
        /// </summary>
        public TradeExt GetTrade()
        {
            return _trade;
        }

        public class PTrBindingList : BindingList<PTradeView>
        {
            public PTrBindingList(IList<PTradeView> list) : base(list)
            {
                // With AllowNew off, a bound grid offers no new row, so rows come only from the
                // given list, which BindingList wraps rather than copies.
                AllowNew = false;
            }
        }
    }

    /// <summary>One virtual account (portfolio) that holds a percentage of a position.</summary>
    public class PortfolioView
    {
        private readonly IVirtualAccount_X_Positions _virtualPosition;
        private readonly IAccountDatabaseService _accountDatabaseService;

        public PortfolioView(IVirtualAccount_X_Positions virtualPosition, IAccountDatabaseService accountDatabaseService)
        {
            _virtualPosition = virtualPosition;
            _accountDatabaseService = accountDatabaseService;
        }

        public long AccountID => _virtualPosition.AccountID;
        /// <summary>
        /// Loads the account on each read, one database call each time.
        /// </summary>
        public string Name => _accountDatabaseService.Load(_virtualPosition.AccountID).Name;

        public decimal Percentage
        {
            get => _virtualPosition.Percentage;
            set
            {
                // Written to the database at once, with no range check on the value.
                _virtualPosition.Percentage = value;
                _accountDatabaseService.UpdateVirtualPosition(_virtualPosition);
            }
        }

        public IVirtualAccount_X_Positions GetVirtualPosition()
        {
            return _virtualPosition;
        }
    }

    /// <summary>The running P/L series of a position for its chart, with the currency it is in.</summary>
    public class PositionChartBadge
    {
        /// <summary>
        /// Plain holder: Data stays null until a caller sets it.
        /// </summary>
        public PriraTor.Framework.Calculation.DateAndValue[] Data { get; set; }
        public string Currency { get; set; }
    }

    /// <summary>The payoff curve of an option position for its chart.</summary>
    public class PayoffDiagramBadge
    {
        public PriraTor.Framework.Calculation.OptionsRisk[] Data { get; set; }
        public string Currency { get; set; }
    }
}
