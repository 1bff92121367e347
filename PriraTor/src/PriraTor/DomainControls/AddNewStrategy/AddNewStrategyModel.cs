/*
 * Builds the rows for closing a multi-leg option position and saves them as trades.
 * CreateFromComplexPosition fills a model from a position, with the account and underlying
 * instrument locked and one closing row for each leg. SaveTrades then reads back the underlying
 * and the account and writes a trade for each row marked Close. After that it repartitions the
 * account's positions and raises PositionsChanged, which makes subscribed report panels redraw.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.ServiceModel;
using PriraTor.View;

namespace PriraTor.DomainControls.AddNewStrategy
{
    public class AddNewStrategyModel
    {
        private readonly IInstrumentDatabaseService _InstrumentDatabaseService;
        private readonly ITradeDatabaseService _TradeDatabaseService;
        private readonly IAccountDatabaseService _AccountDatabaseService;
        /// <summary>
        /// The account that SaveTrades loads and writes every trade against.
        /// </summary>
        private long _AccountId;
        private bool _AccountEnabled;
        /// <summary>
        /// The underlying instrument's ID. SaveTrades uses its ticker, currency and type when it
        /// has to create a missing leg instrument.
        /// </summary>
        private long _InstrumentId;
        private bool _InstrumentEnabled;

        /// <summary>
        /// A BindingList, so a bound grid shows rows as they are added and edits change them in
        /// place.
        /// </summary>
        private BindingList<TradeRow> _Rows;


        public AddNewStrategyModel(IInstrumentDatabaseService instrumentDatabaseService, ITradeDatabaseService tradeDatabaseService, IAccountDatabaseService accountDatabaseService)
        {
            _InstrumentDatabaseService = instrumentDatabaseService;
            _TradeDatabaseService = tradeDatabaseService;
            _AccountDatabaseService = accountDatabaseService;

            // Both fields start editable for a new strategy. CreateFromComplexPosition turns them
            // off, because the position decides them.
            AccountEnabled = true;
            InstrumentEnabled = true;
            Rows = new BindingList<TradeRow>();
        }


        public long AccountId
        {
            get
            {
                return _AccountId;
            }
            set
            {
                _AccountId = value;
            }
        }

        public bool AccountEnabled
        {
            get
            {
                return _AccountEnabled;
            }
            private set
            {
                _AccountEnabled = value;
            }
        }

        public long InstrumentId
        {
            get
            {
                return _InstrumentId;
            }
            set
            {
                _InstrumentId = value;
            }
        }

        public bool InstrumentEnabled
        {
            get
            {
                return _InstrumentEnabled;
            }
            private set
            {
                _InstrumentEnabled = value;
            }
        }

        public BindingList<TradeRow> Rows
        {
            get
            {
                return _Rows;
            }
            private set
            {
                _Rows = value;
            }
        }


        public static AddNewStrategyModel CreateFromComplexPosition(IPositionView positionView, IInstrumentDatabaseService instrumentDatabaseService, ITradeDatabaseService tradeDatabaseService, IAccountDatabaseService accountDatabaseService)
        {
            // Setting AccountEnabled works inside this object initializer because the private
            // setter is visible within the class.
            AddNewStrategyModel result = new AddNewStrategyModel(instrumentDatabaseService, tradeDatabaseService, accountDatabaseService)
            {
                AccountId = positionView.AccountID,
                AccountEnabled = false
            };

            long? underlyingId = positionView.Instrument.UnderlyingInstrumentID;
            // If the position instrument has no underlying yet, it is taken from the first leg and
            // written back to the database. A position with no legs throws at First().
            if (!underlyingId.HasValue)
            {
                instrumentDatabaseService.EnsureUnderlying(positionView.Legs.First().Instrument);
                positionView.Instrument.UnderlyingInstrumentID = positionView.Legs.First().Instrument.UnderlyingInstrumentID;
                instrumentDatabaseService.Update(positionView.Instrument);
            }
            underlyingId = positionView.Instrument.UnderlyingInstrumentID;
            // Value throws if the first leg's instrument still has no underlying after
            // EnsureUnderlying.
            result.InstrumentId = underlyingId.Value;
            result.InstrumentEnabled = false;

            foreach (LegsView leg in positionView.Legs)
            {
                result.Rows.Add(new TradeRow
                {
                    ExpirationDate = leg.ExpirationDate,
                    Multiplier = leg.Multiplier,
                    CUP = leg.OptionType == OptionType.Underlying ? OptionKind.Underlying : leg.OptionType == OptionType.Call ? OptionKind.Call : OptionKind.Put,
                    Quantity = -1 * leg.Quantity,
                    Close = true,
                    TradeDate = DateTime.Now,
                    Instrument = leg.Instrument,
                });
            }

            return result;
        }

        public static void SaveTrades(AddNewStrategyModel model, IInstrumentDatabaseService instrumentDatabaseService, ITradeDatabaseService tradeDatabaseService, IPositionAssignmentService positionAssignmentService, IAccountDatabaseService accountDatabaseService, IUpdateService updateService)
        {
            // Loaded once and shared by every row. Only its ticker, currency and type are used,
            // and only for rows without an instrument.
            InstrumentExt underlying = instrumentDatabaseService.Load(model.InstrumentId);
            AccountExt account = accountDatabaseService.Load(model.AccountId);

            foreach (TradeRow row in model.Rows)
            {
                if (row.Close)
                {
                    InstrumentExt instrument = row.Instrument;
                    if (instrument == null)
                        instrument = instrumentDatabaseService.Ensure(GetSymbol(row, underlying.Ticker), underlying.Ticker, underlying.Ticker, underlying.ISOCurrencySymbol, underlying.Type == InstrumentType.Index ? InstrumentType.IndexOption : InstrumentType.Option, row.Multiplier, row.ExpirationDate, GetCUP(row.CUP), row.Strike, model.InstrumentId, String.Empty);
                    tradeDatabaseService.Create(
                        row.Quantity,
                        row.Price,
                        row.TradeDate,
                        Guid.NewGuid().ToString(),
                        Math.Abs(row.Commission) * -1,
                        String.Empty,
                        instrument,
                        0,
                        account,
                        1
                    );
                }
            }
            // Repartitioning runs once after all the trades are written, so the new closing trades
            // are grouped with the account's positions in a single pass.
            positionAssignmentService.RepartitionPositionsAllByAccount(account, false);
            // Raised last, so listeners read positions that are already repartitioned.
            updateService.RaisePositionsChanged();
        }

        private static OptionType GetCUP(OptionKind cup)
        {
            switch (cup)
            {
                case OptionKind.Call:
                    return OptionType.Call;
                case OptionKind.Put:
                    return OptionType.Put;
                case OptionKind.Underlying:
                    return OptionType.Underlying;
            }
            // Any OptionKind value not listed above also maps to Underlying.
            return OptionType.Underlying;
        }


        /// <summary>
        /// An underlying row uses the bare ticker. An option row becomes the ticker, a space, the
        /// six-digit yyMMdd expiration, C for a call or P for anything else, then the strike in G29
        /// format.
        /// </summary>
        private static string GetSymbol(TradeRow row, string underlyingTicker)
        {
            if (row.CUP == OptionKind.Underlying)
                return underlyingTicker;
            StringBuilder result = new StringBuilder();
            result.Append(underlyingTicker);
            result.Append(' ');
            // Option rows need an expiration date, because a null value throws here.
            result.Append(row.ExpirationDate.Value.ToString("yyMMdd"));
            result.Append(row.CUP == OptionKind.Call ? "C" : "P");
            result.Append(row.Strike.ToString("G29"));
            return result.ToString();
        }
    }
}
