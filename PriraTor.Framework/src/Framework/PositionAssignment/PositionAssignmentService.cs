/*
 * Rebuilds an account's positions from its trades, either in full or incrementally from a
 * per-account, per-instrument bookmark holding the ID of a closing trade. The public repartition
 * methods choose which accounts, positions and trades are in scope. AssignPositions (through
 * AssignInstrumentGroup) or RepartitionPositionsForAnAccount then deletes the positions that new
 * trades can affect and selects trades with IDs above the bookmark. When one of those trades is
 * dated before the bookmarked trade, they clear the bookmark and rebuild from scratch. Trades
 * become positions either through explicit opening-trade links or through running share totals in
 * ApplyTrade, with recorded split legs routed to their own split positions first. Each created
 * position is then recalculated from a snapshot and saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;
using PriraTor.StrategyRecognition;

namespace PriraTor.Framework.PositionAssignment
{
	public class PositionAssignmentService : IPositionAssignmentService
	{
		/// <summary>
		/// Optional collaborator. Every use is guarded by a null check, and when it is null no
		/// progress or status is reported and the instrument count is not fetched.
		/// </summary>
		private readonly IUIFeedbackService _feedbackService;

		private readonly IPositionCalculationService _positionCalculationService;

		private readonly IStrategyAssigner _strategyAssigner;

		private readonly IAccountDatabaseService _accountDatabaseService;

		private readonly IPositionDatabaseService _positionDatabaseService;

		private readonly ILastAssignedCloseTradeDatabaseService _lastAssignedCloseTradeDatabaseService;

		private readonly ITradeDatabaseService _tradeDatabaseService;

		private readonly ISplitEventDatabaseService _splitEventDatabaseService;

		/// <summary>
		/// The constructor does not set this, so it stays null until assigned through
		/// _InstrumentDatabaseService. Assignment needs it for the instrument count when feedback
		/// is present, and for the Update at the end of both assignment methods.
		/// </summary>
		private IInstrumentDatabaseService _instrumentDatabaseService;

		private readonly IMaeMfeCalculator _maeMfeCalculator;

		private readonly IPriceHistoryWorkingContext _priceHistoryWorkingContext;

		/// <summary>
		/// Used only by RecalculatePosition, which reads profit and commission from the last
		/// snapshot it returns.
		/// </summary>
		private readonly IPositionSnapshotService _positionSnapshotService;

		private readonly IDatabaseTransactionService _databaseTransactionService;

		private readonly IDatabaseCalculationService _databaseCalculationService;

		/// <summary>
		/// Serializes AssignPositions calls on this instance. The per-instrument repartition
		/// methods do not take this lock.
		/// </summary>
		private object _syncRoot = new object();

		public IInstrumentDatabaseService _InstrumentDatabaseService
		{
			get
			{
				return _instrumentDatabaseService;
			}
			set
			{
				this._instrumentDatabaseService = value;
			}
		}

		/// <summary>
		/// Stores the collaborators. The instrument database service is not among them and must be
		/// assigned through the property.
		/// </summary>
		public PositionAssignmentService(IUIFeedbackService feedbackService, IPositionCalculationService positionCalculationService, IStrategyAssigner strategyAssigner, IAccountDatabaseService accountDatabaseService, IPositionDatabaseService positionDatabaseService, ITradeDatabaseService tradeDatabaseService, ISplitEventDatabaseService splitEventDatabaseService, IMaeMfeCalculator maeMfeCalculator, IPriceHistoryWorkingContext priceHistoryWorkingContext, IPositionSnapshotService positionSnapshotService, IDatabaseTransactionService databaseTransactionService, IDatabaseCalculationService databaseCalculationService, ILastAssignedCloseTradeDatabaseService lastAssignedCloseTradeDatabaseService)
		{
			this._feedbackService = feedbackService;
			this._positionCalculationService = positionCalculationService;
			this._strategyAssigner = strategyAssigner;
			this._accountDatabaseService = accountDatabaseService;
			this._positionDatabaseService = positionDatabaseService;
			this._tradeDatabaseService = tradeDatabaseService;
			this._lastAssignedCloseTradeDatabaseService = lastAssignedCloseTradeDatabaseService;
			this._maeMfeCalculator = maeMfeCalculator;
			this._priceHistoryWorkingContext = priceHistoryWorkingContext;
			this._positionSnapshotService = positionSnapshotService;
			this._databaseTransactionService = databaseTransactionService;
			this._databaseCalculationService = databaseCalculationService;
			this._splitEventDatabaseService = splitEventDatabaseService;
		}

		public void RepartitionPositionsAll()
		{
			this.RepartitionPositionsAll(false);
		}

		/// <summary>
		/// With destroy, AssignPositions clears every bookmark and deletes split-event positions up
		/// front, which makes all trades eligible for reassignment.
		/// </summary>
		public void RepartitionPositionsAll(bool destroy)
		{
			this.RepartitionPositionsAllAccounts(destroy);
		}

		/// <summary>
		/// Virtual accounts are skipped. Each real account runs through its own AssignPositions
		/// call, so each gets its own lock, transaction and calculation scope.
		/// </summary>
		private void RepartitionPositionsAllAccounts(bool destroy)
		{
			IEnumerable<AccountExt> accountExts = 
				from e in this._accountDatabaseService.GetAll()
				where !e.Virtual
				select e;
			foreach (AccountExt accountExt in accountExts)
			{
				this.RepartitionPositionsAllByAccount(accountExt, destroy);
			}
		}

		public void RepartitionPositionsAllByAccount(AccountExt account, bool destroy)
		{
			// Hidden trades are never assigned, while every position of the account and all of its
			// bookmarks are passed on.
			Func<TradeExt, bool> func = (TradeExt e) => !e.Hidden;
			IEnumerable<TradeExt> trades = 
				from e in account.Trades
				where func(e)
				select e;
			this.AssignPositions(account, account.Positions.ToArray<PositionExt>(), trades.ToArray<TradeExt>(), this._lastAssignedCloseTradeDatabaseService.LoadByAccountID(account.ID).ToArray<ILastAssignedCloseTrade>(), destroy);
		}

		/// <summary>
		/// Positions and non-hidden trades are narrowed to instruments with the given underlying
		/// symbol. Bookmarks are still loaded for the whole account, and AssignPositions keys them
		/// by instrument.
		/// </summary>
		public void RepartitionPositionsAllByAccountAndUnderlyingSymbol(AccountExt account, string underlyingSymbol, bool destroy)
		{
			PositionExt[] positions = (
				from p in account.Positions
				where p.Instrument.UnderlyingSymbol == underlyingSymbol
				select p).ToArray<PositionExt>();
			IEnumerable<TradeExt> trades = 
				from e in 
					from t in account.Trades
					where !t.Hidden
					select t
				where e.Instrument.UnderlyingSymbol == underlyingSymbol
				select e;
			this.AssignPositions(account, positions, trades.ToArray<TradeExt>(), this._lastAssignedCloseTradeDatabaseService.LoadByAccountID(account.ID).ToArray<ILastAssignedCloseTrade>(), destroy);
		}

		/// <summary>
		/// Gathers this account's positions and non-hidden trades from each given instrument.
		/// Unlike the other entry points, it always passes destroy as true, so the bookmark of
		/// every grouped instrument is cleared.
		/// </summary>
		public void RepartitionPositionsAllByAccountAndInstruments(AccountExt account, InstrumentExt[] instruments)
		{
			PositionExt[] accountPositions = (
				from p in instruments.SelectMany<InstrumentExt, PositionExt>((InstrumentExt e) => {
					IEnumerable<PositionExt> positions = e.Positions;
					Func<PositionExt, bool> func = (PositionExt p) => p.AccountID == account.ID;
					return 
						from p in positions
						where func(p)
						select p;
				})
				select p).ToArray<PositionExt>();
			TradeExt[] accountTrades = (
				from p in instruments.SelectMany<InstrumentExt, TradeExt>((InstrumentExt e) => {
					IEnumerable<TradeExt> trades = e.Trades.Where<TradeExt>((TradeExt t) => !t.Hidden);
					Func<TradeExt, bool> func = (TradeExt id) => id.AccountID == account.ID;
					return 
						from id in trades
						where func(id)
						select id;
				})
				select p).ToArray<TradeExt>();
			this.AssignPositions(account, accountPositions, accountTrades, this._lastAssignedCloseTradeDatabaseService.LoadByAccountID(account.ID).ToArray<ILastAssignedCloseTrade>(), true);
		}

		/// <summary>
		/// Runs the whole assignment for one account in a fixed order. The calculation scope from
		/// PositionAssignmentStart opens first and is disposed in finally even when assignment
		/// throws, and the lock is held throughout. The transaction covers deletion, reassignment,
		/// recalculation and futures rollover. Strategy restoration and the final status message
		/// happen after the transaction is disposed.
		/// </summary>
		private void AssignPositions(AccountExt account, PositionExt[] positions, TradeExt[] trades, ILastAssignedCloseTrade[] lastAssignedTrades, bool destroy)
		{
			IDisposable disposable = this._databaseCalculationService.PositionAssignmentStart();
			try
			{
				lock (this._syncRoot)
				{
					using (this._databaseTransactionService.Transaction())
					{
						int progress = 1;
						int count = 0;
						if (this._feedbackService != null)
						{
							// Progress is reported against the count of all instruments in the
							// database, while the counter advances once per processed group.
							count = this._InstrumentDatabaseService.GetCount();
						}
						// Keyed by instrument ID, so ToDictionary throws if two of the account's
						// bookmarks share an instrument. AssignInstrumentGroup also removes
						// entries from this dictionary when it deletes positions.
						Dictionary<long, ILastAssignedCloseTrade> lastAssignedByInstrument = lastAssignedTrades.ToDictionary<ILastAssignedCloseTrade, long>((ILastAssignedCloseTrade m) => m.InstrumentID);
						List<PositionExt> positionExts = new List<PositionExt>();
						IEnumerable<InstrumentGroup> instrumentGroups = InstrumentGroup.GroupByInstrument(trades, positions, destroy, this._tradeDatabaseService);
						foreach (InstrumentGroup instrumentGroup in instrumentGroups)
						{
							// A new bookmark has a null TradeID, which makes every trade of the
							// group eligible.
							if (!lastAssignedByInstrument.ContainsKey(instrumentGroup.Instrument.ID))
							{
								lastAssignedByInstrument[instrumentGroup.Instrument.ID] = this._lastAssignedCloseTradeDatabaseService.Create(account.ID, instrumentGroup.Instrument.ID, null);
							}
							ILastAssignedCloseTrade lastAssigned = lastAssignedByInstrument[instrumentGroup.Instrument.ID];
							// Clearing the bookmark leaves AssignInstrumentGroup with no bookmark
							// trade, so it deletes every non-split-event position of the group and
							// reassigns all its trades. Split-event positions are deleted here
							// instead, because AssignInstrumentGroup keeps closed ones.
							if (destroy)
							{
								lastAssigned.TradeID = null;
								this._lastAssignedCloseTradeDatabaseService.Update(lastAssigned);
								if (instrumentGroup.Instrument.Type == InstrumentType.SplitEvent)
								{
									foreach (PositionExt position in instrumentGroup.Positions)
									{
										this._positionDatabaseService.Delete(position);
									}
								}
							}
							// progress is passed by ref so every group, including an out-of-order
							// retry, advances the same counter.
							positionExts.AddRange(this.AssignInstrumentGroup(account, instrumentGroup, count, ref progress, lastAssigned, lastAssignedByInstrument));
						}
						// Recalculation runs only after all groups are assigned, inside the
						// transaction, and only on positions created in this call.
						if (positionExts.Count > 0)
						{
							foreach (PositionExt positionExt in positionExts)
							{
								this.RecalculatePosition(account, positionExt);
							}
						}
						if (account.RolloverFutures)
						{
							this._positionCalculationService.RolloverFutures(account);
						}
					}
					// Runs after the transaction is disposed but while the lock is still held.
					this._strategyAssigner.RestoreAssignedStrategies(account);
					if (this._feedbackService != null)
					{
						this._feedbackService.AddStatusText(SR.IS_AllPositionsHaveBeenCreated, MessageType.Info);
					}
				}
			}
			finally
			{
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Deletes the group's positions that the new trades can affect, assigns the trades above
		/// the bookmark, and returns the positions it created. It calls itself once with a cleared
		/// bookmark when a new trade predates the bookmarked one.
		/// </summary>
		private List<PositionExt> AssignInstrumentGroup(AccountExt account, InstrumentGroup group, int total, ref int progress, ILastAssignedCloseTrade lastAssigned, Dictionary<long, ILastAssignedCloseTrade> lastAssignedByInstrument)
		{
			if (this._feedbackService != null)
			{
				this._feedbackService.ReportProgress(SR.IS_AssigningPositionsFor + " " + group.Instrument.Ticker, total, progress);
				progress++;
			}
			TradeExt tradeExt = null;
			// The bookmarked trade is loaded only for its date, which decides which closed
			// positions are kept.
			Nullable<long> tradeID = lastAssigned.TradeID;
			if (tradeID.HasValue)
			{
				tradeExt = this._tradeDatabaseService.Load(tradeID.Value);
			}
			foreach (PositionExt position in group.Positions)
			{
				// A closed position is kept if it is a split-event position, or if a bookmark
				// trade exists and the position has no EndDate or an EndDate on or before that
				// trade's date. With the bookmark on day 10, a position closed on day 5 stays and
				// one closed on day 12 is deleted. Open positions are always deleted, and so are
				// all non-split-event positions when there is no bookmark trade.
				if (position.IsClosed)
				{
					if (position.Instrument.Type == InstrumentType.SplitEvent)
					{
						continue;
					}
					if (tradeExt != null)
					{
						DateTime? endDate = position.EndDate;
						if (!(endDate.HasValue ? tradeExt.Date < endDate.GetValueOrDefault() : false))
						{
							continue;
						}
					}
				}
				// Rebuilt for each deleted position because the loop below removes entries from
				// lastAssignedByInstrument.
				Dictionary<long, ILastAssignedCloseTrade> bookmarkByTradeID = (
					from e in lastAssignedByInstrument.Values
					where e.TradeID.HasValue
					select e).ToDictionary<ILastAssignedCloseTrade, long>((ILastAssignedCloseTrade e) => e.TradeID.Value);
				// Any bookmark, for this or another instrument, whose trade is linked to the
				// position being deleted is removed from both the database and the dictionary.
				foreach (IPTrade pTrade in this._tradeDatabaseService.GetPTradesByPositionID(position.ID))
				{
					if (bookmarkByTradeID.ContainsKey(pTrade.TradeID))
					{
						this._lastAssignedCloseTradeDatabaseService.Delete(lastAssignedByInstrument[bookmarkByTradeID[pTrade.TradeID].InstrumentID]);
						lastAssignedByInstrument.Remove(bookmarkByTradeID[pTrade.TradeID].InstrumentID);
					}
				}
				// Only the position and its trade links are deleted. The trades themselves remain
				// and are picked up again below if their IDs exceed the bookmark.
				this._positionDatabaseService.Delete(position);
				this._tradeDatabaseService.DeletePTradesForAPosition(position.ID);
			}
			// Selection is by trade ID, not date: only trades with an ID above the bookmarked one
			// are taken, and with no bookmark every trade of the group is taken.
			TradeExt[] tradesToAssign = (
				from e in @group.Trades
				where (!lastAssigned.TradeID.HasValue ? true : e.ID > lastAssigned.TradeID.Value)
				select e).ToArray<TradeExt>();
			// A trade with a higher ID but an earlier date than the bookmarked trade means the
			// kept history no longer matches trade order. The bookmark is cleared and saved, and
			// the group is processed again. In that second pass no bookmark trade is loaded, so it
			// cannot recurse again.
			bool outOfOrder = false;
			if (tradeExt != null)
			{
				for (int i = 0; i < tradesToAssign.Length; i++)
				{
					if (tradesToAssign[i].Date < tradeExt.Date)
					{
						outOfOrder = true;
						break;
					}
				}
			}
			if (outOfOrder)
			{
				lastAssigned.TradeID = null;
				this._lastAssignedCloseTradeDatabaseService.Update(lastAssigned);
				return this.AssignInstrumentGroup(account, group, total, ref progress, lastAssigned, lastAssignedByInstrument);
			}
			// Every method other than single-instrument sorting first drops leading close-long
			// trades and then uses running totals with split handling. Single-instrument sorting
			// pairs trades by their OpenTradeID links.
			if (account.AssigningMethod != ForexPositionSortingMethod.SingleInstrumentSorting)
			{
				return this.AssignWithSplitPositions(account, this.RemoveFirstCloseFlagTrades(tradesToAssign).ToArray<TradeExt>(), group.Instrument, lastAssigned);
			}
			return this.AssignByOpenTradeLinks(tradesToAssign, group.Instrument, lastAssigned);
		}

		/// <summary>
		/// For a forex pair, if any account rolls over futures, all accounts are rebuilt without
		/// destroy instead of only this instrument.
		/// </summary>
		public void RepartitionPositions(InstrumentExt instrument)
		{
			if (instrument.Type == InstrumentType.ForexPair)
			{
				if ((
					from e in this._accountDatabaseService.GetAll()
					where e.RolloverFutures
					select e).Count<AccountExt>() > 0)
				{
					this.RepartitionPositionsAll(false);
					return;
				}
			}
			this.RepartitionPositions(false, instrument);
		}

		private void RepartitionPositionsForAccountInstrument(AccountExt account, InstrumentExt instrument)
		{
			// A forex pair on a rollover account escalates to a full rebuild of every account.
			// Otherwise the pair is rerun incrementally without destroy.
			if (instrument.Type == InstrumentType.ForexPair && account.RolloverFutures)
			{
				this.RepartitionPositionsAllAccounts(false);
				return;
			}
			this.RepartitionPositionsForAnAccount(false, account, instrument);
		}

		/// <summary>
		/// Incremental repartition of one instrument for one account. It follows the same
		/// keep-or-delete and out-of-order rules as AssignInstrumentGroup, but takes no lock and
		/// opens no transaction or calculation scope of its own. RepartitionPositions(bool,
		/// InstrumentExt) supplies those.
		/// </summary>
		public void RepartitionPositionsForAnAccount(bool destroy, AccountExt account, InstrumentExt instrument)
		{
			ILastAssignedCloseTrade lastAssignedCloseTrade = this._lastAssignedCloseTradeDatabaseService.LoadByAccountAndInstrumentID(account.ID, instrument.ID);
			if (lastAssignedCloseTrade == null)
			{
				lastAssignedCloseTrade = this._lastAssignedCloseTradeDatabaseService.Create(account.ID, instrument.ID, null);
			}
			TradeExt tradeExt = null;
			Nullable<long> tradeID = lastAssignedCloseTrade.TradeID;
			if (tradeID.HasValue)
			{
				tradeExt = this._tradeDatabaseService.Load(tradeID.Value);
			}
			foreach (PositionExt position in 
				from e in instrument.Positions
				where e.AccountID == account.ID
				select e)
			{
				// Unlike AssignInstrumentGroup, closed split-event positions get no exemption.
				// They are deleted like the others, and after deletion every bookmark tied to that
				// instrument is removed through DeleteByComplexInstrument.
				if (position.IsClosed)
				{
					if (tradeExt != null)
					{
						DateTime? endDate = position.EndDate;
						if (!(endDate.HasValue ? tradeExt.Date < endDate.GetValueOrDefault() : false))
						{
							continue;
						}
					}
				}
				this._positionDatabaseService.Delete(position);
				this._tradeDatabaseService.DeletePTradesForAPosition(position.ID);
				if (position.Instrument.Type != InstrumentType.SplitEvent)
				{
					continue;
				}
				this._lastAssignedCloseTradeDatabaseService.DeleteByComplexInstrument(position.Instrument);
			}
			// Only this account's non-hidden trades with IDs above the bookmark are taken.
			TradeExt[] tradesToAssign = (
				from e in instrument.Trades
				where (e.Hidden || e.AccountID != account.ID ? false : !lastAssignedCloseTrade.TradeID.HasValue || e.ID > lastAssignedCloseTrade.TradeID.Value)
				select e).ToArray<TradeExt>();
			// A new trade dated before the bookmarked trade turns this call into a destroy, with
			// the same effect as passing destroy as true.
			if (tradeExt != null)
			{
				for (int i = 0; i < tradesToAssign.Length; i++)
				{
					if (tradesToAssign[i].Date < tradeExt.Date)
					{
						destroy = true;
						break;
					}
				}
			}
			// The bookmark is cleared and saved before the rerun. The rerun therefore loads no
			// bookmark trade and cannot set destroy again, unless the forex rollover case sends it
			// to a full rebuild.
			if (destroy)
			{
				lastAssignedCloseTrade.TradeID = null;
				this._lastAssignedCloseTradeDatabaseService.Update(lastAssignedCloseTrade);
				this.RepartitionPositionsForAccountInstrument(account, instrument);
				return;
			}
			// Nothing new to assign, so the created positions list is never built.
			if (tradesToAssign.Count<TradeExt>() <= 0)
			{
				return;
			}
			// Trades reach AssignWithSplitPositions exactly as filtered above, without
			// RemoveFirstCloseFlagTrades.
			List<PositionExt> createdPositions = (account.AssigningMethod != ForexPositionSortingMethod.SingleInstrumentSorting ? this.AssignWithSplitPositions(account, tradesToAssign, instrument, lastAssignedCloseTrade) : this.AssignByOpenTradeLinks(tradesToAssign, instrument, lastAssignedCloseTrade));
			if (createdPositions.Count > 0)
			{
				foreach (PositionExt positionExt in createdPositions)
				{
					this.RecalculatePosition(account, positionExt);
				}
			}
		}

		/// <summary>
		/// Covers every non-virtual account's incremental repartition of this instrument with one
		/// transaction and one calculation scope. The transaction is opened before the scope, the
		/// reverse of the order in AssignPositions.
		/// </summary>
		public void RepartitionPositions(bool destroy, InstrumentExt instrument)
		{
			using (this._databaseTransactionService.Transaction())
			{
				using (this._databaseCalculationService.PositionAssignmentStart())
				{
					foreach (AccountExt account in 
						from e in this._accountDatabaseService.GetAll()
						where !e.Virtual
						select e)
					{
						this.RepartitionPositionsForAnAccount(destroy, account, instrument);
					}
				}
			}
		}

		/// <summary>
		/// Lazy iterator, so hiding, saving and status messages happen only as the result is
		/// enumerated; the ToArray in AssignInstrumentGroup forces that. Leading CloseLong trades
		/// before the first CloseShort or Open are hidden, saved and dropped. For flags CloseLong,
		/// CloseLong, Open, CloseLong, the first two are hidden and the last two returned. Other
		/// flags are returned without ending the skipping.
		/// </summary>
		public IEnumerable<TradeExt> RemoveFirstCloseFlagTrades(TradeExt[] trades)
		{
			bool skipping = true;
			for (int i = 0; i < trades.Length; i++)
			{
				TradeExt tradeExt = trades[i];
				if (skipping && tradeExt.OpenClose == OpenCloseFlag.CloseLong)
				{
					if (this._feedbackService != null)
					{
						this._feedbackService.AddStatusText(string.Concat(SR.IS_TradeWithTransactionID, " ", tradeExt.Instrument.Ticker, "-", tradeExt.TransactionID, " ", SR.IS_IsACloseLeg), MessageType.Error);
					}
					tradeExt.Hidden = true;
					this._tradeDatabaseService.Update(tradeExt);
				}
				else
				{
					if (tradeExt.OpenClose == OpenCloseFlag.CloseShort || tradeExt.OpenClose == OpenCloseFlag.Open)
					{
						skipping = false;
					}
					yield return tradeExt;
				}
			}
		}

		/// <summary>
		/// Builds one position per opening trade, meaning a trade without an OpenTradeID. Each is
		/// closed by the trade whose OpenTradeID equals its ID, when that trade is in the array.
		/// Closing trades whose opening trade is absent are ignored, and two closing trades naming
		/// the same opening trade make ToDictionary throw.
		/// </summary>
		private List<PositionExt> AssignByOpenTradeLinks(TradeExt[] trades, InstrumentExt instrument, ILastAssignedCloseTrade lastAssigned)
		{
			List<PositionExt> positionExts = new List<PositionExt>();
			Dictionary<Nullable<long>, TradeExt> closingTradeByOpenID = (
				from trade in trades
				where trade.OpenTradeID.HasValue
				select trade).ToDictionary<TradeExt, Nullable<long>>((TradeExt e) => e.OpenTradeID);
			TradeExt[] openingTrades = (
				from trade in trades
				where !trade.OpenTradeID.HasValue
				select trade).ToArray<TradeExt>();
			for (int i = 0; i < openingTrades.Length; i++)
			{
				TradeExt tradeExt = openingTrades[i];
				TradeExt closingTrade = (closingTradeByOpenID.ContainsKey(new Nullable<long>(tradeExt.ID)) ? closingTradeByOpenID[new Nullable<long>(tradeExt.ID)] : null);
				// Direction comes from the sign of the opening trade: positive shares give long,
				// zero or negative shares give short.
				PositionExt positionExt = this._positionDatabaseService.Create(instrument.ID, tradeExt.Date, tradeExt.AccountID, (tradeExt.Shares > 0 ? PositionDirection.Long : PositionDirection.Short), tradeExt.ID);
				positionExts.Add(positionExt);
				this._tradeDatabaseService.AssignTradeToPosition(positionExt.ID, tradeExt.ID, tradeExt.Shares);
				positionExt.Shares = tradeExt.Shares;
				positionExt.ActualShares = tradeExt.Shares;
				positionExt.AverageOpenPrice = tradeExt.Price;
				positionExt.LastTradeDate = tradeExt.Date;
				if (closingTrade != null)
				{
					this._tradeDatabaseService.AssignTradeToPosition(positionExt.ID, closingTrade.ID, closingTrade.Shares);
					// A linked closing trade closes the whole position whatever its own size:
					// ActualShares becomes 0 and the close price is that single trade's price.
					positionExt.ActualShares = 0;
					positionExt.AverageClosePrice = closingTrade.Price;
					positionExt.EndDate = new DateTime?(closingTrade.Date);
					positionExt.LastTradeDate = closingTrade.Date;
					// The bookmark moves to this closing trade only when every position created so
					// far in this call is closed, so an earlier open position holds it back.
					if (!positionExts.Where<PositionExt>((PositionExt e) => !e.IsClosed).Any<PositionExt>())
					{
						lastAssigned.TradeID = new Nullable<long>(closingTrade.ID);
						this._lastAssignedCloseTradeDatabaseService.Update(lastAssigned);
					}
				}
			}
			this._InstrumentDatabaseService.Update(instrument);
			return positionExts;
		}

		/// <summary>
		/// Works in two passes. First, each trade's recorded split legs are applied to their split
		/// positions. Then the rest of each trade goes against open split positions of the opposite
		/// sign, and whatever remains goes to one running normal position.
		/// </summary>
		private List<PositionExt> AssignWithSplitPositions(AccountExt account, TradeExt[] trades, InstrumentExt instrument, ILastAssignedCloseTrade lastAssigned)
		{
			// Every SplitPositionID reached through an open split helper in the second pass must
			// be a key here, or the lookup throws.
			Dictionary<long, ISplitPosition> splitPositions = (
				from s in this._splitEventDatabaseService.GetSplitPositionByInstrumentAndAccountID(instrument.ID, account.ID)
				select s).ToDictionary<ISplitPosition, long>((ISplitPosition s) => s.ID);
			List<ISplitPTrade> splitPTrades = this._splitEventDatabaseService.GetByInstrumentAndAccountID(instrument.ID, account.ID).ToList<ISplitPTrade>();
			// A trade can have several legs, one per split position, and the lookup returns all of
			// them.
			ILookup<long, ISplitPTrade> splitPTradesByTrade = splitPTrades.ToLookup<ISplitPTrade, long>((ISplitPTrade e) => e.TradeID);
			PositionAssignmentHelper helper = null;
			List<PositionExt> positionExts = new List<PositionExt>();
			// Holds split positions still open, keyed by split position ID. ApplyTrade returns
			// null when one closes, and its entry is then removed.
			Dictionary<long, PositionAssignmentHelper> openSplitHelpers = new Dictionary<long, PositionAssignmentHelper>();
			decimal remainingShares = new decimal();
			List<System.Tuple<TradeExt, decimal>> remainingTrades = new List<System.Tuple<TradeExt, decimal>>();
			for (int i = 0; i < trades.Length; i++)
			{
				TradeExt tradeExt = trades[i];
				// remainingShares starts at the full quantity, and each split leg recorded for this trade is
				// subtracted from it. For example, a trade of 300 with legs of 100 and 150 leaves
				// 50 for normal assignment.
				remainingShares = tradeExt.Shares;
				// A trade with no recorded legs goes entirely to the second pass.
				if (!splitPTradesByTrade.Contains(tradeExt.ID))
				{
					remainingTrades.Add(new System.Tuple<TradeExt, decimal>(tradeExt, tradeExt.Shares));
				}
				else
				{
					foreach (ISplitPTrade splitPTrade in splitPTradesByTrade[tradeExt.ID])
					{
						if (!openSplitHelpers.ContainsKey(splitPTrade.SplitPositionID))
						{
							// The first leg of a split position creates it with isSplit set, which
							// marks the position's SpecialType and forbids reversal in ApplyTrade.
							openSplitHelpers[splitPTrade.SplitPositionID] = this.ApplyTrade(null, tradeExt, null, positionExts, instrument, splitPTrade.Shares, true);
							openSplitHelpers[splitPTrade.SplitPositionID].Position.SplitPositionID = new Nullable<long>(splitPTrade.SplitPositionID);
						}
						else
						{
							openSplitHelpers[splitPTrade.SplitPositionID] = this.ApplyTrade(openSplitHelpers[splitPTrade.SplitPositionID], tradeExt, null, positionExts, instrument, splitPTrade.Shares, true);
						}
						if (openSplitHelpers[splitPTrade.SplitPositionID] == null)
						{
							openSplitHelpers.Remove(splitPTrade.SplitPositionID);
						}
						remainingShares -= splitPTrade.Shares;
					}
					// A trade fully covered by its legs is not seen again in the second pass.
					if (remainingShares == 0)
					{
						continue;
					}
					remainingTrades.Add(new System.Tuple<TradeExt, decimal>(tradeExt, remainingShares));
				}
			}
			// Split positions still open after the first pass get their averages and Shares here,
			// because ApplyTrade sets averages only when it closes a position.
			foreach (PositionAssignmentHelper openSplitHelper in openSplitHelpers.Values)
			{
				openSplitHelper.Position.AverageOpenPrice = (openSplitHelper.SumOpenShares == 0 ? new decimal(0) : openSplitHelper.SumOpenAmount / openSplitHelper.SumOpenShares);
				openSplitHelper.Position.AverageClosePrice = (openSplitHelper.SumCloseShares == 0 ? new decimal(0) : openSplitHelper.SumCloseAmount / openSplitHelper.SumCloseShares);
				openSplitHelper.Position.Shares = openSplitHelper.SumOpenShares;
			}
			foreach (System.Tuple<TradeExt, decimal> remainingTrade in remainingTrades)
			{
				TradeExt trade = remainingTrade.Item1;
				remainingShares = remainingTrade.Item2;
				if (openSplitHelpers.Count > 0)
				{
					// Matching helpers are copied into a separate list because the loop below
					// removes entries from openSplitHelpers, which cannot change while being
					// enumerated.
					List<KeyValuePair<long, PositionAssignmentHelper>> keyValuePairs = new List<KeyValuePair<long, PositionAssignmentHelper>>();
					foreach (KeyValuePair<long, PositionAssignmentHelper> openSplit in openSplitHelpers)
					{
						// A split position qualifies only if it is not closed, started on or
						// before this trade, and holds shares of the opposite sign to the
						// remaining quantity (product below zero).
						if (splitPositions[openSplit.Key].IsClosed || splitPositions[openSplit.Key].StartDate > trade.Date || openSplit.Value.Position.ActualShares * remainingShares >= 0)
						{
							continue;
						}
						keyValuePairs.Add(openSplit);
					}
					if (keyValuePairs.Count != 0)
					{
						foreach (KeyValuePair<long, PositionAssignmentHelper> keyValuePair in keyValuePairs)
						{
							if (remainingShares == 0)
							{
								break;
							}
							decimal actualShares = keyValuePair.Value.Position.ActualShares;
							// Equal sizes: the trade closes the split position exactly, and the
							// new leg is recorded with the full remaining quantity.
							if (Math.Abs(keyValuePair.Value.Position.ActualShares) - Math.Abs(remainingShares) == 0)
							{
								if (this.ApplyTrade(keyValuePair.Value, trade, null, positionExts, instrument, remainingShares, true) != null)
								{
									// Closing a split position exactly must end it, so a returned
									// helper is treated as an error.
									throw new NotSupportedException("PositionAssignment must be null");
								}
								this._splitEventDatabaseService.CreateSplitPTrade(splitPositions[keyValuePair.Key].ID, trade.ID, remainingShares);
								openSplitHelpers.Remove(keyValuePair.Key);
							}
							else if (Math.Abs(keyValuePair.Value.Position.ActualShares) - Math.Abs(remainingShares) <= 0)
							{
								// If the trade is larger than the split position, only the split
								// position's own size is applied so that it closes without
								// flipping. The rest carries on in remainingShares.
								if (this.ApplyTrade(keyValuePair.Value, trade, null, positionExts, instrument, 0 - keyValuePair.Value.Position.ActualShares, true) != null)
								{
									throw new NotSupportedException("PositionAssignment must be null");
								}
								// The leg recorded is the negated split size, for example -100
								// against a split long of 100.
								this._splitEventDatabaseService.CreateSplitPTrade(splitPositions[keyValuePair.Key].ID, trade.ID, 0 - actualShares);
								openSplitHelpers.Remove(keyValuePair.Key);
							}
							else
							{
								// Smaller trade: the split position shrinks but stays open.
								// actualShares is set to the negated remaining quantity so the
								// line below yields zero.
								this._splitEventDatabaseService.CreateSplitPTrade(splitPositions[keyValuePair.Key].ID, trade.ID, remainingShares);
								openSplitHelpers[keyValuePair.Key] = this.ApplyTrade(keyValuePair.Value, trade, null, positionExts, instrument, remainingShares, true);
								actualShares = 0 - remainingShares;
							}
							// Adding back the pre-trade ActualShares cancels the part that was
							// consumed. For example, remainingShares of -150 against a split long of 100
							// leaves -50, and a partial case drives remainingShares to 0, which stops the
							// loop.
							remainingShares = remainingShares + actualShares;
						}
					}
				}
				if (remainingShares == 0)
				{
					continue;
				}
				// While any split position is still open the bookmark is withheld, so closing the
				// normal position does not advance it.
				ILastAssignedCloseTrade closeBookmark = lastAssigned;
				if (openSplitHelpers.Count != 0)
				{
					closeBookmark = null;
				}
				// helper carries over between trades, so consecutive trades build one running
				// position until it closes or reverses.
				helper = this.ApplyTrade(helper, trade, closeBookmark, positionExts, instrument, remainingShares, false);
			}
			// A normal position left open gets its averages and Shares here. A closed one already
			// received them in ApplyTrade.
			if (helper != null && !helper.Position.EndDate.HasValue)
			{
				helper.Position.AverageOpenPrice = (helper.SumOpenShares == 0 ? new decimal(0) : helper.SumOpenAmount / helper.SumOpenShares);
				helper.Position.AverageClosePrice = (helper.SumCloseShares == 0 ? new decimal(0) : helper.SumCloseAmount / helper.SumCloseShares);
				helper.Position.Shares = helper.SumOpenShares;
			}
			// Saved unconditionally, since ApplyTrade changes TradeID only in memory.
			this._lastAssignedCloseTradeDatabaseService.Update(lastAssigned);
			this._InstrumentDatabaseService.Update(instrument);
			return positionExts;
		}

		/// <summary>
		/// Adds a signed quantity to the running position in helper, creating the position when
		/// helper is null. It returns null when the position reaches zero, the same helper while
		/// the sign matches the direction, or a new opposite position after a reversal. Open and
		/// close sums are both signed, so average prices come out positive for both directions:
		/// buys of 100 at 10 and 50 at 13 give 1650 / 150 = 11.
		/// </summary>
		private PositionAssignmentHelper ApplyTrade(PositionAssignmentHelper helper, TradeExt trade, ILastAssignedCloseTrade lastAssigned, List<PositionExt> createdPositions, InstrumentExt instrument, decimal shares, bool isSplit)
		{
			long id = trade.ID;
			if (helper == null)
			{
				helper = new PositionAssignmentHelper()
				{
					Position = this._positionDatabaseService.Create(instrument.ID, trade.Date, trade.AccountID, (shares > 0 ? PositionDirection.Long : PositionDirection.Short), id)
				};
				if (isSplit)
				{
					helper.Position.SpecialType = Special.SplitPTransReassinment;
				}
				createdPositions.Add(helper.Position);
			}
			helper.Shares += shares;
			helper.Position.ActualShares = helper.Shares;
			helper.Position.LastTradeDate = trade.Date;
			// Reaching exactly zero counts the trade as closing, sets EndDate and final averages,
			// and moves the bookmark in memory when one was passed.
			if (helper.Shares == 0)
			{
				helper.SumCloseShares += shares;
				helper.SumCloseAmount += shares * trade.Price;
				this._tradeDatabaseService.AssignTradeToPosition(helper.Position.ID, trade.ID, shares);
				helper.Position.EndDate = new DateTime?(trade.Date);
				helper.Position.AverageOpenPrice = (helper.SumOpenShares == 0 ? new decimal(0) : helper.SumOpenAmount / helper.SumOpenShares);
				helper.Position.AverageClosePrice = (helper.SumCloseShares == 0 ? new decimal(0) : helper.SumCloseAmount / helper.SumCloseShares);
				if (lastAssigned != null)
				{
					lastAssigned.TradeID = new Nullable<long>(trade.ID);
				}
				return null;
			}
			// The running total still has the position's sign, so the trade either adds to it or
			// reduces it. Trades in the position's direction count toward the open sums, and all
			// others toward the close sums.
			if ((helper.Position.LongOrShort != PositionDirection.Long || helper.Shares >= 0) && (helper.Position.LongOrShort != PositionDirection.Short || helper.Shares <= 0))
			{
				this._tradeDatabaseService.AssignTradeToPosition(helper.Position.ID, trade.ID, shares);
				if ((helper.Position.LongOrShort == PositionDirection.Long && shares > 0) || (helper.Position.LongOrShort == PositionDirection.Short && shares < 0))
				{
					helper.SumOpenShares += shares;
					helper.Position.Shares = helper.SumOpenShares;
					helper.SumOpenAmount += shares * trade.Price;
				}
				else
				{
					helper.SumCloseShares += shares;
					helper.SumCloseAmount += shares * trade.Price;
				}
				return helper;
			}
			// On a reversal, only the part that brings the total back to zero closes this
			// position. With long 100 and a trade of -150, helper.Shares is -50, so closingShares is -150 -
			// (-50) = -100.
			decimal closingShares = shares - helper.Shares;
			helper.SumCloseShares += closingShares;
			helper.SumCloseAmount += closingShares * trade.Price;
			this._tradeDatabaseService.AssignTradeToPosition(helper.Position.ID, trade.ID, closingShares);
			helper.Position.EndDate = new DateTime?(trade.Date);
			helper.Position.AverageOpenPrice = (helper.SumOpenShares == 0 ? new decimal(0) : helper.SumOpenAmount / helper.SumOpenShares);
			helper.Position.AverageClosePrice = (helper.SumCloseShares == 0 ? new decimal(0) : helper.SumCloseAmount / helper.SumCloseShares);
			helper.Position.ActualShares = 0;
			// Split positions may not reverse into a new position, so this throws.
			if (isSplit)
			{
				throw new NotSupportedException("New position creation is not supported for split positions");
			}
			// The leftover quantity opens the new position at this trade's price. With long 100
			// and a trade of -150, the same trade is linked as -100 to the old position and -50 to
			// the new short.
			PositionAssignmentHelper reversedHelper = new PositionAssignmentHelper()
			{
				Position = this._positionDatabaseService.Create(instrument.ID, trade.Date, trade.AccountID, (shares > 0 ? PositionDirection.Long : PositionDirection.Short), id)
			};
			createdPositions.Add(reversedHelper.Position);
			this._tradeDatabaseService.AssignTradeToPosition(reversedHelper.Position.ID, trade.ID, helper.Shares);
			reversedHelper.Position.LastTradeDate = trade.Date;
			reversedHelper.SumOpenShares = helper.Shares;
			reversedHelper.SumOpenAmount = helper.Shares * trade.Price;
			reversedHelper.Position.Shares = reversedHelper.SumOpenShares;
			reversedHelper.Position.ActualShares = reversedHelper.SumOpenShares;
			reversedHelper.Shares = helper.Shares;
			return reversedHelper;
		}

		/// <summary>
		/// Takes the last snapshot at EndDate, or at the current time while the position is open.
		/// It copies FIFO profit and commission (original and base values) onto the position, runs
		/// the general, initial-risk, current-risk and MAE/MFE calculations, then saves the
		/// position once.
		/// </summary>
		private void RecalculatePosition(AccountExt account, PositionExt position)
		{
			List<DateTime> dateTimes = new List<DateTime>();
			if (!position.EndDate.HasValue)
			{
				dateTimes.Add(DateTime.Now);
			}
			else
			{
				dateTimes.Add(position.EndDate.Value);
			}
			PositionSnapshot positionSnapshot = this._positionSnapshotService.GetSnapshots(account, position, dateTimes.ToArray(), true, null, null).Last<PositionSnapshot>();
			position.Profit = positionSnapshot.FifoProfitOriginal;
			position.ProfitInBase = positionSnapshot.FifoProfitInBase;
			position.Commission = positionSnapshot.CommissionOriginal;
			position.CommissionInBase = positionSnapshot.CommissionInBase;
			this._positionCalculationService.RecalculateAll(position);
			this._positionCalculationService.CalculateInitialRisk(position);
			this._positionCalculationService.CalculateCurrentRisk(position);
			this._maeMfeCalculator.Calculate(account, position, false, false);
			this._positionDatabaseService.Update(position);
		}
	}
}
