/*
 * Builds series of position snapshots for an account by replaying a position's trades in date
 * order and emitting snapshots at the requested dates. Trade rows are loaded through the trade
 * database service and turned into TradeInfo records with prorated shares, prorated commission and
 * an exchange rate. The core iterator then walks a trade enumerator and a date enumerator side by
 * side. It keeps FIFO and LIFO lot lists, from which realized profit, commission, average prices
 * and unrealized profit are derived. The public GetSnapshots overloads choose how a position is
 * split: chained replays per instrument, independent option legs merged by date, or one replay for
 * everything else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using PriraTor.Common;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Service;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.ObjectModel;
using PriraTor.ServiceModel;

namespace PriraTor.Framework.ServiceModel
{
	/// <summary>
	/// Stateless apart from the injected services, so the same instance can compute snapshots for
	/// any account and position.
	/// </summary>
	public class PositionSnapshotService : IPositionSnapshotService
	{
		/// <summary>
		/// Used only by GetPrice; when it is null, every non-trade-date price falls back to the
		/// trade's own price.
		/// </summary>
		private readonly IPriceHistoryWorkingContext _priceHistoryWorkingContext;
		private readonly ITradeDatabaseService _tradeDatabaseService;
		private readonly ICurrencyRateSeachService _currencyRateSeachService;
		private readonly ISettingsService _settingsService;

		public PositionSnapshotService(IPriceHistoryWorkingContext priceHistoryWorkingContext,
			ITradeDatabaseService tradeDatabaseService, ICurrencyRateSeachService currencyRateSeachService,
			ISettingsService settingsService)
		{
			this._priceHistoryWorkingContext = priceHistoryWorkingContext;
			this._tradeDatabaseService = tradeDatabaseService;
			this._currencyRateSeachService = currencyRateSeachService;
			this._settingsService = settingsService;
		}

		public IEnumerable<PositionSnapshot> GetSnapshots(AccountExt account, InstrumentExt instrument, IPTrade[] pTrades,
			IQuantityModifier quantityModifier, bool openPositionMode, Func<DateTime, TradeInfo, decimal> getPrice = null)
		{
			// Lazy sequence: each TradeInfo is built only when the core iterator advances its
			// enumerator, so database lookups interleave with snapshot production.
			var enumTradeInfos = GetEnumPositionTradeInfos(account, pTrades, quantityModifier);

			IEnumerable<DateTime> enumDate;
			if (openPositionMode)
			{
				// Open-position mode materializes the trade dates and appends the current time, so
				// one extra snapshot is produced after the last trade showing the position as of
				// now.
				var dates = pTrades.Select(e =>
				{
					var trade = _tradeDatabaseService.GetTradeByID(e.TradeID);
					return trade.Date;
				}).ToList();
				dates.Add(DateTime.Now);

				enumDate = dates;
			}
			else
			{
				// Without open-position mode, snapshots are produced only at trade dates; the date
				// list has one entry per trade, duplicates included.
				enumDate = pTrades.Select(e =>
				{
					var trade = _tradeDatabaseService.GetTradeByID(e.TradeID);
					return trade.Date;
				});
			}

			// No previous snapshot is passed, so all running totals start from zero.
			return this.GetEnumPositionSnapshots(account, instrument, enumTradeInfos.GetEnumerator(),
				enumDate.GetEnumerator(), null, getPrice);
		}

		private IEnumerable<TradeInfo> GetPositionTradeInfos(AccountExt account, PositionExt position, IQuantityModifier quantityModifier)
		{
			// Loads the position's trade links by position ID and delegates to the enumerator
			// below.
			return this.GetEnumPositionTradeInfos(account, this._tradeDatabaseService.GetPTradesByPositionID(position.ID).ToArray(),
				quantityModifier);
		}

		private IEnumerable<TradeInfo> GetEnumPositionTradeInfos(AccountExt account, IPTrade[] pTrades,
			IQuantityModifier quantityModifier)
		{
			// Iterator: one TradeInfo per link, in the order given, with no filtering.
			foreach (var pTrade in pTrades)
			{
				var tradeExt = this._tradeDatabaseService.GetTradeByID(pTrade.TradeID);

				// The rate stays 1 when the instrument trades in the account's base currency.
				decimal exchangeRateToBase = 1;
				if (account.BaseCurrency != tradeExt.Instrument.ISOCurrencySymbol)
				{
					// A stored rate of exactly 1 on a foreign-currency trade is treated as "not
					// recorded", so the rate is searched at the trade date; if the search finds
					// nothing, the rate stays 1.
					if (tradeExt.ExchangeRateToBase == 1)
					{
						var exchangeRateModel = _currencyRateSeachService.BinarySearch(tradeExt.Instrument.ISOCurrencySymbol,
							tradeExt.Date, tradeExt.AccountID);
						if (exchangeRateModel != null)
							exchangeRateToBase = exchangeRateModel.Value;
					}
					else
					{
						exchangeRateToBase = tradeExt.ExchangeRateToBase;
					}
				}

				// Shares and commission are scaled by the modifier percentage, and commission is
				// prorated to this link's share count. For example, a 100-share trade with
				// commission 10, a 40-share link and percentage 1 gives commission 4. A trade with
				// zero shares would raise DivideByZeroException here.
				yield return new TradeInfo(tradeExt.ID, tradeExt.Instrument.Ticker, tradeExt.Date,
					pTrade.Shares*quantityModifier.Percentage, tradeExt.Price, quantityModifier.Percentage*tradeExt.Commission*pTrade.Shares/tradeExt.Shares,
					tradeExt.Instrument.ID, tradeExt.Instrument.Type, tradeExt.AccountID, tradeExt.Instrument.ISOCurrencySymbol, exchangeRateToBase,
					tradeExt.Instrument.Multiplier);
			}
		}

		/// <summary>
		/// Enumerator of Position Snapshot seperated by date
		/// </summary>
		private IEnumerable<PositionSnapshot> GetEnumPositionSnapshots(AccountExt account, InstrumentExt instrument, IEnumerator<TradeInfo> enumTrades,
			IEnumerator<DateTime> enumDate, PositionSnapshot previousSnapshot, Func<DateTime, TradeInfo, decimal> getPrice)
		{
			// Both enumerators are advanced once up front; from here on hasDate and hasTrade track
			// whether Current is valid.
			var hasDate = enumDate.MoveNext();
			var hasTrade = enumTrades.MoveNext();
			// Chooses whether converted profit and commission are computed from base-currency
			// prices or by converting original-currency amounts at a rate.
			var calculationMethod = this.GetCalculationMethodOfNonBaseCurrency(instrument.Type);
			if (getPrice == null)
			{
				getPrice = this.GetPrice;
			}

			// Running totals for the position currently being replayed: commission in original and
			// base currency, signed share count, and realized FIFO/LIFO profit in both currencies.
			decimal totalCommissionOriginal = 0, totalCommission = 0, totalShares = 0,
				totalFifoProfit = 0, totalLifoProfit = 0, totalFifoProfitOriginal = 0, totalLifoProfitOriginal = 0,
				fifoAveragePrice = 0, fifoAverageClosePrice = 0, lifoAveragePrice = 0, lifoAverageClosePrice = 0;

			// realizedCommission accumulates base-currency commission of closed lots; in
			// original-currency mode it replaces totalCommission once closings occur.
			var realizedCommission = 0m;
			var totalTradedShares = 0m;
			var averagePriceOffset = 0m;
			// When chaining instruments, the previous snapshot seeds commission and realized
			// profit. Its average price minus its average close price becomes an offset that is
			// added to later averages and subtracted again in unrealized profit.
			if (previousSnapshot != null)
			{
				totalCommissionOriginal += previousSnapshot.CommissionOriginal;
				totalCommission += previousSnapshot.CommissionInBase;
				totalLifoProfit += previousSnapshot.LifoProfitInBase;
				totalLifoProfitOriginal += previousSnapshot.LifoProfitOriginal;
				totalFifoProfit += previousSnapshot.FifoProfitInBase;
				totalFifoProfitOriginal += previousSnapshot.FifoProfitOriginal;
				averagePriceOffset = previousSnapshot.FifoAveragePrice - previousSnapshot.FifoAverageClosePrice;
			}

			// An empty date sequence yields nothing, even if trades exist.
			if (!hasDate) yield break;

			// buyTrades and sellTrades receive entries for every non-opening trade and are never
			// cleared here; they feed the average close prices computed at the bottom of the loop.
			var buyTrades = new List<Trade>();
			var sellTrades = new List<Trade>();

			// The list of buy trades of FIFO method
			var buyFifoTrades2Avg = new List<Trade>();
			// The list of buy trades of LIFO method
			var buyLifoTrades2Avg = new List<Trade>();

			// True while the position is flat; the next trade processed becomes the opening trade
			// of a new market position.
			var isNewMarketPosition = true;
			// Direction of the trade that opened, or last added to, the current position; trades
			// with the same direction add lots, and the other direction closes lots.
			var lastIPTradeDirection = enumTrades.Current.TradeDirection;

			TradeInfo previousTradeInfo = null, tradeInfo = null;
			// TradeInfos applied since the last emitted snapshot; they are attached to the next
			// snapshot as its last trades.
			var lastProfitInfosOfLastTradeInfo = new List<TradeInfo>();
			var lifoProfitInfos = new List<ProfitInfo>();
			var fifoProfitInfos = new List<ProfitInfo>();

			var previousDate = DateTime.MinValue;
			// Merge loop: each pass either emits a snapshot for the current date and advances the
			// date, or applies the current trade and advances the trade.
			while (hasDate)
			{
				// Dates must be non-decreasing; equal consecutive dates are allowed.
				if (enumDate.Current < previousDate)
					throw new Exception("Dates must be ordered!");

				// Trades are exhausted; each remaining date is reported using the state left by
				// the last trade.
				if (!hasTrade)
				{
					// No more trades: a snapshot is generated for each remaining date
					if (lastProfitInfosOfLastTradeInfo.Count != 0)
					{
						// A snapshot is emitted only if at least one trade has been applied since
						// the last reset. The trade list is not cleared afterwards, so every later
						// date also gets a snapshot.
						var exchangeRateToBase = 1m;

						// For a foreign currency, the rate at the snapshot date is preferred; the
						// last trade's rate is used when the search finds none.
						if (previousTradeInfo.Currency != account.BaseCurrency)
						{
							var tradeExchangeRate = this._currencyRateSeachService.BinarySearch(
								instrument.ISOCurrencySymbol, enumDate.Current, previousTradeInfo.AccountID);
							if (tradeExchangeRate != null)
								exchangeRateToBase = tradeExchangeRate.Value;
							else
								exchangeRateToBase = previousTradeInfo.ExchangeRateToBase;
						}

						// Market price for the date, either from the caller's getPrice or from
						// GetPrice (daily close, falling back to the trade price).
						var unitPrice = getPrice(enumDate.Current, previousTradeInfo);

						// In original-currency mode, a flat position reports only the commission
						// of closed lots. An open position re-expresses its original-currency
						// commission at the date's rate, e.g. 20 × 1.1 = 22.
						if (calculationMethod == ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency &&
							fifoProfitInfos.Count > 0)
						{
							if (totalShares == 0)
							{
								realizedCommission += fifoProfitInfos.Sum(e => e.CommissionInBase);
								totalCommission = realizedCommission;
							}
							else
								totalCommission = totalCommissionOriginal*exchangeRateToBase;
						}

						// Unrealized profit is measured against the average price with the chained
						// offset removed. The closed flag is set when the share count is zero.
						var finalPositionSnapshot = new PositionSnapshot(instrument, enumDate.Current, totalShares,
							totalCommissionOriginal, totalCommission, totalFifoProfitOriginal, totalFifoProfit,
							totalLifoProfitOriginal, totalLifoProfit,
							this.CalculateUnrealizedProfit(totalShares, fifoAveragePrice - averagePriceOffset, unitPrice, instrument.Multiplier),
							this.CalculateUnrealizedProfit(totalShares, lifoAveragePrice - averagePriceOffset, unitPrice, instrument.Multiplier),
							previousTradeInfo.AccountID, (totalShares == 0), lastProfitInfosOfLastTradeInfo.ToArray(), unitPrice,
							exchangeRateToBase, fifoProfitInfos.ToList(), lifoProfitInfos.ToList(), fifoAveragePrice, lifoAveragePrice,
							fifoAverageClosePrice, lifoAverageClosePrice, totalTradedShares);

						yield return finalPositionSnapshot;

						// Profit details are reported once; later dates carry totals but no new
						// profit entries.
						fifoProfitInfos.Clear();
						lifoProfitInfos.Clear();

						// A flat position resets its totals, so later dates report zero commission
						// and profit instead of repeating closed results.
						if (totalShares == 0)
						{
							totalCommission = totalCommissionOriginal = 0;
							totalFifoProfit = 0;
							totalFifoProfitOriginal = 0;
							totalLifoProfit = 0;
							totalLifoProfitOriginal = 0;
						}
					}

					// Records the date for the ordering check before moving to the next date.
					previousDate = enumDate.Current;
					hasDate = enumDate.MoveNext();
					continue;
				}

				// Peeked trade; it is consumed only when one of the branches below advances
				// enumTrades.
				tradeInfo = enumTrades.Current;

				// When the direction of share signs changes between two trades on the same date, a
				// snapshot of the state before the current trade is emitted first. This keeps the
				// earlier leg's results in their own snapshot.
				if (previousTradeInfo != null && Math.Sign(previousTradeInfo.Shares) != Math.Sign(tradeInfo.Shares) && previousTradeInfo.Date == tradeInfo.Date)
				{
					// Rate at the date for the snapshot's exchange-rate field; the current trade's
					// own rate is used when the search finds none.
					var exchangeRateToBaseOuputModel = _currencyRateSeachService.BinarySearch(instrument.ISOCurrencySymbol,
							enumDate.Current, tradeInfo.AccountID);
					// Despite its name, this holds the market price from getPrice for the previous
					// trade. It is passed as the snapshot's unit price and used for unrealized
					// profit.
					var exchangeRateToBase = getPrice(enumDate.Current, previousTradeInfo);

					// Closed-lot commission is accumulated before the snapshot, but
					// totalCommission is not replaced here.
					if (calculationMethod == ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency &&
						fifoProfitInfos.Count > 0)
					{
						realizedCommission += fifoProfitInfos.Sum(e => e.CommissionInBase);
					}

					previousSnapshot = new PositionSnapshot(instrument, enumDate.Current, totalShares,
						totalCommissionOriginal, totalCommission, totalFifoProfitOriginal, totalFifoProfit, totalLifoProfitOriginal,
						totalLifoProfit, this.CalculateUnrealizedProfit(totalShares, fifoAveragePrice - averagePriceOffset, exchangeRateToBase, instrument.Multiplier),
						this.CalculateUnrealizedProfit(totalShares, lifoAveragePrice - averagePriceOffset, exchangeRateToBase, instrument.Multiplier),
						tradeInfo.AccountID, false, lastProfitInfosOfLastTradeInfo.ToArray(), exchangeRateToBase,
						(exchangeRateToBaseOuputModel != null ? exchangeRateToBaseOuputModel.Value : tradeInfo.ExchangeRateToBase),
						fifoProfitInfos.ToList(), lifoProfitInfos.ToList(), fifoAveragePrice, lifoAveragePrice,
						fifoAverageClosePrice, lifoAverageClosePrice, totalTradedShares);
					yield return previousSnapshot;

					// Profit entries and the trade list are cleared so the next snapshot reports
					// only newer activity.
					fifoProfitInfos.Clear();
					lifoProfitInfos.Clear();
					lastProfitInfosOfLastTradeInfo.Clear();
				}

				// Emits a snapshot at the current date when that date precedes the next trade.
				// Also emits one when a new position starts on the same date as a different
				// previous trade while closing profits are pending, so the closed results are
				// reported before the new position opens.
				if (enumDate.Current < tradeInfo.Date ||
					(isNewMarketPosition && previousTradeInfo != null && previousTradeInfo.Date == tradeInfo.Date &&
					 previousTradeInfo.ID != tradeInfo.ID && fifoProfitInfos.Count > 0))
				{
					// Same rate lookup and fallback as the same-date direction-change case above.
					var exchangeRateToBaseOuputModel = _currencyRateSeachService.BinarySearch(instrument.ISOCurrencySymbol,
						enumDate.Current, tradeInfo.AccountID);
					var exchangeRateToBase = getPrice(enumDate.Current, previousTradeInfo);

					if (calculationMethod == ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency &&
						fifoProfitInfos.Count > 0)
					{
						realizedCommission += fifoProfitInfos.Sum(e => e.CommissionInBase);
					}

					// Snapshot for a date with no trade, valued at the date's market price.
					var newDateSnapshot = new PositionSnapshot(instrument, enumDate.Current, totalShares, totalCommissionOriginal, totalCommission,
						totalFifoProfitOriginal, totalFifoProfit, totalLifoProfitOriginal, totalLifoProfit,
						this.CalculateUnrealizedProfit(totalShares, fifoAveragePrice - averagePriceOffset, exchangeRateToBase, instrument.Multiplier),
						this.CalculateUnrealizedProfit(totalShares, lifoAveragePrice - averagePriceOffset, exchangeRateToBase,instrument.Multiplier),
						tradeInfo.AccountID, false, lastProfitInfosOfLastTradeInfo.ToArray(), exchangeRateToBase,
						(exchangeRateToBaseOuputModel != null ? exchangeRateToBaseOuputModel.Value : tradeInfo.ExchangeRateToBase),
						fifoProfitInfos.ToList(), lifoProfitInfos.ToList(), fifoAveragePrice, lifoAveragePrice,
						fifoAverageClosePrice, lifoAverageClosePrice, totalTradedShares);

					yield return newDateSnapshot;

					// Cleared so that profit entries and trades appear in only one snapshot.
					fifoProfitInfos.Clear();
					lifoProfitInfos.Clear();
					lastProfitInfosOfLastTradeInfo.Clear();

					// A flat position restarts all totals, including traded shares, before the
					// next trade.
					if (totalShares == 0)
					{
						totalCommission = totalCommissionOriginal = 0;
						totalFifoProfitOriginal = 0;
						totalFifoProfit = 0;
						totalLifoProfitOriginal = 0;
						totalLifoProfit = 0;
						totalTradedShares = 0;
					}

					// Same-date new position: the trade is applied immediately as the opening
					// trade without advancing the date, so later trades on that date are still
					// checked against it.
					if (isNewMarketPosition && previousTradeInfo != null && previousTradeInfo.Date == tradeInfo.Date &&
						previousTradeInfo.ID != tradeInfo.ID)
					{
						// A new market position is opened by this trade on the same date
						totalCommissionOriginal += tradeInfo.Commission;
						// Base-currency commission uses the trade's own rate, e.g. 5 × 1.2 = 6.
						totalCommission += tradeInfo.Commission*tradeInfo.ExchangeRateToBase;

						// Traded shares count only when the direction matches the previous
						// position's direction.
						if (lastIPTradeDirection == tradeInfo.TradeDirection)
							totalTradedShares += tradeInfo.Shares;
						totalShares += tradeInfo.Shares;

						// A new position's average starts at its first price; the loop end then
						// recomputes it from the lot lists with the offset added.
						fifoAveragePrice = tradeInfo.Price;
						lifoAveragePrice = tradeInfo.Price;

						lastIPTradeDirection = tradeInfo.TradeDirection;

						// Separate lot lists for FIFO and LIFO, because matching removes lots from
						// opposite ends.
						buyFifoTrades2Avg.Add(new Trade(tradeInfo.Shares, tradeInfo.Price, tradeInfo.PriceInBase, tradeInfo.Commission,
							(tradeInfo.Commission*tradeInfo.ExchangeRateToBase), tradeInfo.Date));
						buyLifoTrades2Avg.Add(new Trade(tradeInfo.Shares, tradeInfo.Price, tradeInfo.PriceInBase, tradeInfo.Commission,
							(tradeInfo.Commission*tradeInfo.ExchangeRateToBase), tradeInfo.Date));
						isNewMarketPosition = false;

						// Consumes the trade: records it as previous, attaches it to the next
						// snapshot and advances the trade enumerator.
						previousTradeInfo = enumTrades.Current;
						lastProfitInfosOfLastTradeInfo.Add(enumTrades.Current);

						hasTrade = enumTrades.MoveNext();
					}
					else
					{
						// Date is before the next trade, so only the date advances; the trade
						// waits for a later or equal date.
						hasDate = enumDate.MoveNext();
					}
				}
				else
				{
					// Date is at or after the trade's date, so the trade is applied.
					if (isNewMarketPosition)
					{
						// Opening trade: sets commission, shares, average prices and direction,
						// and becomes the single lot in both lists.
						totalCommissionOriginal += tradeInfo.Commission;
						totalCommission += tradeInfo.Commission*tradeInfo.ExchangeRateToBase;

						totalShares += tradeInfo.Shares;
						totalTradedShares += tradeInfo.Shares;

						fifoAveragePrice = tradeInfo.Price;
						lifoAveragePrice = tradeInfo.Price;

						lastIPTradeDirection = tradeInfo.TradeDirection;

						buyFifoTrades2Avg.Add(new Trade(tradeInfo.Shares, tradeInfo.Price, tradeInfo.PriceInBase, tradeInfo.Commission,
							(tradeInfo.Commission*tradeInfo.ExchangeRateToBase), tradeInfo.Date));
						buyLifoTrades2Avg.Add(new Trade(tradeInfo.Shares, tradeInfo.Price, tradeInfo.PriceInBase, tradeInfo.Commission,
							(tradeInfo.Commission*tradeInfo.ExchangeRateToBase), tradeInfo.Date));
						isNewMarketPosition = false;
					}
					else
					{
						// Kept to detect a reversal and to size the closing part of a trade that
						// crosses zero.
						var previousShares = totalShares;
						if (lastIPTradeDirection == tradeInfo.TradeDirection)
							totalTradedShares += tradeInfo.Shares;
						totalShares += tradeInfo.Shares;

						// Reaching exactly zero marks the position flat, so the next trade opens a
						// new one.
						if (totalShares == 0)
						{
							isNewMarketPosition = true;
						}

						// Reversal: one trade both closes the old position and opens an opposite
						// one, e.g. long 100 then a sell of −150 leaves −50.
						if ((previousShares > 0 && totalShares < 0) || (previousShares < 0 && totalShares > 0))
						{
							// The closing fraction of the trade's commission is (Shares −
							// totalShares)/Shares. In the example, (−150 − (−50))/−150 = 2/3, so
							// commission 15 gives 10 for the closing part.
							var usedCommission = tradeInfo.Commission*((tradeInfo.Shares - totalShares)/tradeInfo.Shares);
							var usedCommissionOriginal = tradeInfo.Commission*((tradeInfo.Shares - totalShares)/tradeInfo.Shares)*
														 tradeInfo.ExchangeRateToBase;

							totalCommissionOriginal += usedCommission;
							totalCommission += usedCommissionOriginal;

							// Market price for this date, used for the snapshot's unit price and
							// unrealized profit.
							var fifoExchangeRateToBase = getPrice(enumDate.Current, tradeInfo);

							// Closes the whole old position by matching −previousShares against
							// all lots; the lot lists should end up empty.
							var tempFifoProfitInfos = this.GetProfitInfos(tradeInfo.TradeDirection, -previousShares, tradeInfo.Price,
									tradeInfo.PriceInBase, usedCommission, usedCommissionOriginal, tradeInfo.Date, instrument.Multiplier, buyFifoTrades2Avg, lastIPTradeDirection,
									true, calculationMethod, tradeInfo.ExchangeRateToBase)
								.ToArray();

							var tempLifoProfitInfos = this.GetProfitInfos(tradeInfo.TradeDirection, -previousShares, tradeInfo.Price,
									tradeInfo.PriceInBase, usedCommission, usedCommissionOriginal, tradeInfo.Date, instrument.Multiplier, buyLifoTrades2Avg, lastIPTradeDirection,
									false, calculationMethod, tradeInfo.ExchangeRateToBase)
								.ToArray();

							// sell trades
							sellTrades.Add(new Trade(previousShares, tradeInfo.Price, tradeInfo.PriceInBase, usedCommission, usedCommissionOriginal, tradeInfo.Date));

							// The closing part is recorded in both close-price lists at this
							// trade's price.
							buyTrades.Add(new Trade(previousShares, tradeInfo.Price, tradeInfo.PriceInBase, usedCommission, usedCommissionOriginal, tradeInfo.Date));

							// Realized profit from the closing part is added to the totals of the
							// closing position before its snapshot.
							totalFifoProfitOriginal += tempFifoProfitInfos.Sum(e => e.ProfitInOriginal);
							totalFifoProfit += tempFifoProfitInfos.Sum(e => e.ProfitInBase);

							totalLifoProfitOriginal += tempLifoProfitInfos.Sum(e => e.ProfitInOriginal);
							totalLifoProfit += tempLifoProfitInfos.Sum(e => e.ProfitInBase);

							fifoProfitInfos.AddRange(tempFifoProfitInfos);
							lifoProfitInfos.AddRange(tempLifoProfitInfos);

							// Exchange rate for the closing snapshot: the previous trade's stored
							// rate if it is on this date and not 1. Otherwise the rate is searched
							// at the date, and stays 1 if none is found.
							var exchangeRateToBase = 1m;

							if (previousTradeInfo.Currency != account.BaseCurrency)
							{
								if (previousTradeInfo.Date == enumDate.Current && previousTradeInfo.ExchangeRateToBase != 1)
								{
									exchangeRateToBase = previousTradeInfo.ExchangeRateToBase;
								}
								else
								{
									var tradeExchangeRate = this._currencyRateSeachService.BinarySearch(
										instrument.ISOCurrencySymbol, enumDate.Current, previousTradeInfo.AccountID);
									if (tradeExchangeRate != null)
										exchangeRateToBase = tradeExchangeRate.Value;
								}
							}

							// In original-currency mode, the reported commission becomes the
							// closed-lot commission only.
							if (calculationMethod == ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency &&
								fifoProfitInfos.Count > 0)
							{
								realizedCommission += fifoProfitInfos.Sum(e => e.CommissionInBase);
								totalCommission = realizedCommission;
							}

							// Closing snapshot: shares reported as 0 and marked closed. Its
							// unrealized figures use totalShares, which now holds the new opposite
							// position.
							var positionSnapshot = new PositionSnapshot(instrument, enumDate.Current, 0, totalCommissionOriginal,
								totalCommission, totalFifoProfitOriginal, totalFifoProfit, totalLifoProfitOriginal,
								totalLifoProfit,
								this.CalculateUnrealizedProfit(totalShares, fifoAveragePrice - averagePriceOffset, fifoExchangeRateToBase,
									instrument.Multiplier),
								this.CalculateUnrealizedProfit(totalShares, lifoAveragePrice - averagePriceOffset, fifoExchangeRateToBase,
									instrument.Multiplier),
								tradeInfo.AccountID, true, new TradeInfo[] { tradeInfo },
								fifoExchangeRateToBase, exchangeRateToBase, fifoProfitInfos.ToList(), lifoProfitInfos.ToList(), 
								fifoAveragePrice, lifoAveragePrice,
								fifoAverageClosePrice, lifoAverageClosePrice, totalTradedShares);

							yield return positionSnapshot;

							// Closed results are reported once; the accumulated closed-lot
							// commission restarts at zero for the new position.
							fifoProfitInfos.Clear();
							lifoProfitInfos.Clear();
							realizedCommission = 0;

							// the rest of the trade opens the new position
							totalCommissionOriginal = tradeInfo.Commission*(totalShares/tradeInfo.Shares);
							// The remaining fraction totalShares/Shares of the commission goes to
							// the new position. In the example, 15 × (−50/−150) = 5.
							totalCommission = tradeInfo.Commission*tradeInfo.ExchangeRateToBase*(totalShares/tradeInfo.Shares);

							totalFifoProfitOriginal = 0;
							totalFifoProfit = 0;
							totalLifoProfitOriginal = 0;
							totalLifoProfit = 0;

							lastIPTradeDirection = tradeInfo.TradeDirection;

							// After a full close both lot lists must be empty; a leftover lot
							// means the matching did not consume the old position, and an
							// exception is thrown.
							if (buyFifoTrades2Avg.Count != 0)
								throw new Exception("Consistency error!");
							buyFifoTrades2Avg.Add(new Trade(totalShares, tradeInfo.Price, tradeInfo.PriceInBase, totalCommissionOriginal,
								totalCommissionOriginal*tradeInfo.ExchangeRateToBase, tradeInfo.Date));

							if (buyLifoTrades2Avg.Count != 0)
								throw new Exception("Consistency error!");
							buyLifoTrades2Avg.Add(new Trade(totalShares, tradeInfo.Price, tradeInfo.PriceInBase, totalCommissionOriginal,
								totalCommissionOriginal*tradeInfo.ExchangeRateToBase, tradeInfo.Date));
						}
						else
						{
							// Adds to or reduces the position without crossing zero.
							totalCommissionOriginal += tradeInfo.Commission;
							// Original-currency mode converts the whole commission total at this
							// trade's rate; base-currency mode adds each commission at its own
							// trade's rate.
							if (calculationMethod == ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency)
							{
								totalCommission = totalCommissionOriginal*tradeInfo.ExchangeRateToBase;
							}
							else
							{
								totalCommission += tradeInfo.Commission*tradeInfo.ExchangeRateToBase;
							}

							var tempPrice = tradeInfo.Price;
							var tempPriceInBase = tradeInfo.PriceInBase;
							// For a trade in the same direction, this appends a lot and yields no
							// profit. For the opposite direction, it consumes lots from the front
							// (FIFO) or back (LIFO). ToArray forces this immediately because the
							// helper mutates the lot list only while enumerated.
							var tFifoProfitInfos = this.GetProfitInfos(tradeInfo.TradeDirection, tradeInfo.Shares, tempPrice,
									tempPriceInBase, tradeInfo.Commission, (tradeInfo.Commission*tradeInfo.ExchangeRateToBase),
									tradeInfo.Date, instrument.Multiplier, buyFifoTrades2Avg, lastIPTradeDirection, true,
									calculationMethod, tradeInfo.ExchangeRateToBase)
								.ToArray();

							var tLifoProfitInfos = this.GetProfitInfos(tradeInfo.TradeDirection, tradeInfo.Shares, tempPrice,
									tempPriceInBase, tradeInfo.Commission, (tradeInfo.Commission*tradeInfo.ExchangeRateToBase),
									tradeInfo.Date, instrument.Multiplier, buyLifoTrades2Avg, lastIPTradeDirection, false,
									calculationMethod, tradeInfo.ExchangeRateToBase)
								.ToArray();

							// Every non-opening trade is recorded in both close-price lists.
							buyTrades.Add(new Trade(tradeInfo.Shares, tradeInfo.Price, tradeInfo.PriceInBase,
								tradeInfo.Commission, (tradeInfo.Commission*tradeInfo.ExchangeRateToBase), tradeInfo.Date));

							sellTrades.Add(new Trade(tradeInfo.Shares, tradeInfo.Price, tradeInfo.PriceInBase,
								tradeInfo.Commission, (tradeInfo.Commission*tradeInfo.ExchangeRateToBase), tradeInfo.Date));

							// Realized profit from any closed lots joins the running totals and
							// the pending profit details.
							totalFifoProfitOriginal += tFifoProfitInfos.Sum(e => e.ProfitInOriginal);
							totalFifoProfit += tFifoProfitInfos.Sum(e => e.ProfitInBase);

							totalLifoProfitOriginal += tLifoProfitInfos.Sum(e => e.ProfitInOriginal);
							totalLifoProfit += tLifoProfitInfos.Sum(e => e.ProfitInBase);

							fifoProfitInfos.AddRange(tFifoProfitInfos);
							lifoProfitInfos.AddRange(tLifoProfitInfos);
						}
					}

					// Update last trade info
					previousTradeInfo = enumTrades.Current;
					lastProfitInfosOfLastTradeInfo.Add(enumTrades.Current);

					hasTrade = enumTrades.MoveNext();
				}

				// Averages are recomputed after every pass from the remaining lots, e.g. lots
				// 100@10 and 50@13 give (1000 + 650)/150 = 11, plus the chained offset.
				if (buyFifoTrades2Avg.Count != 0)
					fifoAveragePrice = averagePriceOffset + CalculateAveragePrice(buyFifoTrades2Avg);

				if (buyLifoTrades2Avg.Count != 0)
					lifoAveragePrice = averagePriceOffset + CalculateAveragePrice(buyLifoTrades2Avg);

				// Close averages cover every trade recorded in these lists so far; they keep their
				// last value when the lists are empty.
				if (sellTrades.Count != 0)
					fifoAverageClosePrice = CalculateAveragePrice(sellTrades);

				if (buyTrades.Count != 0)
					lifoAverageClosePrice = CalculateAveragePrice(buyTrades);

				// previousDate tracks the current date for the ordering check, even when the pass
				// applied a trade.
				if (hasDate)
					previousDate = enumDate.Current;
			}
		}

		/// <summary>
		/// Default price source for snapshots between or after trades.
		/// </summary>
		private decimal GetPrice(DateTime dateTime, TradeInfo tradeInfo)
		{
			// A null trade gives price 0, which CalculateUnrealizedProfit treats as "no price" and
			// turns into zero profit.
			if (tradeInfo == null)
				return 0;

			// On the trade's own date the executed price is used rather than a daily close.
			if (dateTime == tradeInfo.Date)
				return tradeInfo.Price;

			if (this._priceHistoryWorkingContext != null)
			{
				var priceHistory = _priceHistoryWorkingContext.GetClosestDate(tradeInfo.InstrumentID,
					BarSize.Days, dateTime);
				// Uses the closest daily bar's close; a missing bar or a zero close falls back to
				// the trade price.
				if (priceHistory == null || priceHistory.Close.Value == 0)
					return tradeInfo.Price;
				else
					return priceHistory.Close.Value;
			}
			else
			{
				return tradeInfo.Price;
			}
		}

		/// <summary>
		/// Share-weighted average price; signed shares let short lots average the same way as long
		/// ones.
		/// </summary>
		private decimal CalculateAveragePrice(IEnumerable<Trade> trades)
		{
			decimal totalAmount = 0, totalShares = 0;
			foreach (var trade in trades)
			{
				totalAmount = totalAmount + trade.Shares*trade.Price;
				totalShares += trade.Shares;
			}

			// Returns 0 when shares sum to zero, including an empty list.
			if (totalShares != 0)
				return totalAmount/totalShares;

			return 0;
		}

		/// <summary>
		/// Profit of holding shares at the average price, valued at the last price and scaled by
		/// the contract multiplier.
		/// </summary>
		public decimal CalculateUnrealizedProfit(decimal shares, decimal averagePrice, decimal lastPrice, decimal multiplier)
		{
			// if lastPrice is not available
			if (lastPrice == 0)
				return 0;

			// For example, −10 shares, average 50, last 45 and multiplier 100 give (45 − 50) × −10
			// × 100 = 5000.
			return (lastPrice - averagePrice)*shares*multiplier;
		}

		/// <summary>
		/// Snapshot at one date: runs the position overload with a single date and merging on, and
		/// returns the last result or null.
		/// </summary>
		public PriraTor.ObjectModel.PositionSnapshot GetSnapshot(AccountExt account, PositionExt position, DateTime date,
			IQuantityModifier quantityModifier = null)
		{
			return GetSnapshots(account, position, new DateTime[] {date}, true, quantityModifier).LastOrDefault();
		}

		#region Position Snapshot
		/// <summary>
		/// Dispatches on the position's special type; the date sequence is enumerated once per
		/// replay, so it must be re-enumerable.
		/// </summary>
		public IEnumerable<PositionSnapshot> GetSnapshots(AccountExt account, PositionExt position, IEnumerable<DateTime> enumDate,
			bool mergeSnapshots = true, IQuantityModifier quantityModifier = null, Func<DateTime, TradeInfo, decimal> getPrice = null)
		{
			// The default modifier is used when none is given.
			if (quantityModifier == null)
				quantityModifier = OneQuantityModifier.One;

			// Single instrument snapshot
			if (position.SpecialType == Special.None)
			{
				// Plain position: each instrument is replayed separately, and each replay is
				// chained to the last snapshot of the one before it.
				var snapshots = new List<PositionSnapshot>();

				var previousSnapshot = default(PositionSnapshot);

				// Trade infos grouped by instrument, keeping their original order within each
				// instrument.
				var tradeInfos = this.GetPositionTradeInfos(account, position, quantityModifier)
					.GroupBy(e => e.InstrumentID).ToDictionary(e => e.Key, e => e.ToList());

				// Instruments are taken in order of their earliest trade; each trade's record is
				// fetched from the database twice, once for sorting and once for its instrument.
				foreach (var instrumentID in position.Trades.OrderBy(e =>
					{
						var trade = this._tradeDatabaseService.GetTradeByID(e.TradeID);
						return trade.Date;
					}).Select(e =>
					{
						var trade = this._tradeDatabaseService.GetTradeByID(e.TradeID);
						return trade.Instrument.ID;
					}).Distinct().ToList())
				{
					// Every replay is reported under the position's instrument. ToArray completes
					// each replay before the next reads previousSnapshot.
					snapshots.AddRange((this.GetEnumPositionSnapshots(account, position.Instrument, tradeInfos[instrumentID].GetEnumerator(),
						enumDate.GetEnumerator(), previousSnapshot, getPrice)).ToArray());

					// The carried snapshot seeds commission, realized profit and the average-price
					// offset of the next instrument's replay.
					previousSnapshot = snapshots.LastOrDefault();
				}

				return snapshots;
			}

			// For option spread
			if (position.SpecialType == Special.Option)
			{
				// Option spread: each distinct instrument (leg), ordered by first trade, is
				// replayed independently with no carried state.
				var instruments = position.Trades.OrderBy(e =>
					{
						var trade = this._tradeDatabaseService.GetTradeByID(e.TradeID);
						return trade.Date;
					}).Select(e =>
					{
						var trade = this._tradeDatabaseService.GetTradeByID(e.TradeID);
						return trade.Instrument;
					}).Distinct().ToList();

				var tradeInfos = this.GetPositionTradeInfos(account, position, quantityModifier)
					.GroupBy(e => e.InstrumentID).ToDictionary(e => e.Key, e => e.ToList());

				// Collects every leg's snapshots under their dates so legs can be merged date by
				// date.
				var snapshotDict = new Dictionary<DateTime, List<PositionSnapshot>>();
				foreach(var instrument in instruments)
				{
					// Each leg has its own instrument and starts from zero totals.
					foreach (var positionSnapshot in (this.GetEnumPositionSnapshots(account, instrument, tradeInfos[instrument.ID].GetEnumerator(),
						enumDate.GetEnumerator(), null, getPrice)).ToArray())
					{
						if (!snapshotDict.ContainsKey(positionSnapshot.Date))
							snapshotDict[positionSnapshot.Date] = new List<PositionSnapshot>();

						snapshotDict[positionSnapshot.Date].Add(positionSnapshot);
					}
				}

				// Merged output has one snapshot per date; unmerged output is the legs' snapshots
				// grouped by date in dictionary order.
				if (mergeSnapshots)
					return this.MergeSnapshotsOptionSpreads(account, position.Instrument, snapshotDict);

				var snapshots = new List<PositionSnapshot>();
				if (snapshotDict.Keys.Count > 0)
				{
					foreach (var kv in snapshotDict)
					{
						snapshots.AddRange(kv.Value);
					}
				}

				return snapshots;
			}

			// Position Spreads
			return this.GetEnumPositionSnapshots(account, position.Instrument, GetPositionTradeInfos(account, position, quantityModifier)
				.GetEnumerator(), enumDate.GetEnumerator(), null, getPrice);
		}

		/// <summary>
		/// Combines leg snapshots that share a date into one spread snapshot, returned in ascending
		/// date order.
		/// </summary>
		public IEnumerable<PositionSnapshot> MergeSnapshotsOptionSpreads(AccountExt account, InstrumentExt instrument,
			Dictionary<DateTime, List<PositionSnapshot>> snapshotDict)
		{
			// SortedDictionary makes the output ordered by date whatever order the keys arrive in.
			var sortedDict = new SortedDictionary<DateTime, PositionSnapshot>();

			foreach (var date in snapshotDict.Keys)
			{
				var positionSnapshotsByDate = snapshotDict[date];

				// Spread size is the sum of absolute leg shares, so legs of +2 and −2 give 4
				// rather than 0.
				var totalShares = positionSnapshotsByDate.Select(e => Math.Abs(e.TotalShares)).ToArray().Sum();
				var lastTradeInfos = new List<TradeInfo>();
				var fifoProfitInfos = new List<ProfitInfo>();
				var lifoProfitInfos = new List<ProfitInfo>();

				// Last trades and profit details of all legs are concatenated into the merged
				// snapshot.
				foreach (var positionSnapshot in snapshotDict[date])
				{
					lastTradeInfos.AddRange(positionSnapshot.LastTradeInfos);
					fifoProfitInfos.AddRange(positionSnapshot.FifoProfitInfoList);
					lifoProfitInfos.AddRange(positionSnapshot.LifoProfitInfoList);
				}

				// Money figures are summed across legs. The unit price is 0, and the rate comes
				// from the first leg. Average prices are the sum of leg averages divided by the
				// spread size, e.g. (3 + 1)/4 = 1. Traded shares equal the spread size.
				var mergedSnapshot = new PositionSnapshot(instrument, date, totalShares,
					positionSnapshotsByDate.Sum(e => e.CommissionOriginal),
					positionSnapshotsByDate.Sum(e => e.CommissionInBase),
					positionSnapshotsByDate.Sum(e => e.FifoProfitOriginal),
					positionSnapshotsByDate.Sum(e => e.FifoProfitInBase),
					positionSnapshotsByDate.Sum(e => e.LifoProfitOriginal),
					positionSnapshotsByDate.Sum(e => e.LifoProfitInBase),
					positionSnapshotsByDate.Sum(e => e.FifoUnrealizedProfit),
					positionSnapshotsByDate.Sum(e => e.LifoUnrealizedProfit), account.ID, false, lastTradeInfos.ToArray()
					, 0m, positionSnapshotsByDate[0]._ExchangeRate, fifoProfitInfos, lifoProfitInfos,
					(totalShares != 0
						? positionSnapshotsByDate.Sum(e => e.FifoAveragePrice)/totalShares
						: 0),
					(totalShares != 0
						? positionSnapshotsByDate.Sum(e => e.LifoAveragePrice)/totalShares
						: 0),
					0, 0, totalShares);

				sortedDict[date] = mergedSnapshot;
			}

			return sortedDict.Values.ToArray();
		}

		/// <summary>
		/// Matches a trade against the lot list and yields one ProfitInfo per lot consumed. It is
		/// an iterator, so the lot list changes only as results are enumerated.
		/// </summary>
		private IEnumerable<ProfitInfo> GetProfitInfos(TradeDirection tradedDirection, decimal soldShares, decimal tradePrice,
		 decimal tradePriceInBase, decimal tradeCommission, decimal tradeCommissionOriginal, DateTime tradeDate, decimal multiplier,
		 List<Trade> tradeList, TradeDirection lastPositionTradeDirection,
		 bool isFifo,
		 ProfitCalculationOfNonBaseCurrency.CalculationMethod calculationMethod,
		 decimal exchangeRateToBase)
		{
			// Buying closes a short, so profit is negated: for a short lot at 10 bought back at 8,
			// (8 − 10) × 1 × −1 = 2 per share.
			var sign = (tradedDirection == TradeDirection.Bought ? -1 : 1);

			// Same direction as the position: the trade becomes a new lot and no profit is
			// produced.
			if (tradedDirection == lastPositionTradeDirection)
			{
				tradeList.Add(new Trade(soldShares, tradePrice, tradePriceInBase, tradeCommission,
					tradeCommissionOriginal, tradeDate));

			}
			else
			{
				// Stops when the trade is fully matched or no lots remain; any unmatched remainder
				// is not added as a lot.
				while (soldShares != 0 && tradeList.Count != 0)
				{
					// FIFO consumes the oldest lot at index 0, and LIFO the newest at the end.
					var tradeMatched = tradeList[isFifo ? 0 : (tradeList.Count - 1)];

					// Profit on the matched quantity, e.g. a long lot at 10, a sell at 12 and 100
					// matched shares give 200 before the multiplier.
					var profitInOriginal = (tradePrice - tradeMatched.Price)*Math.Min(Math.Abs(soldShares), Math.Abs(tradeMatched.Shares))*sign;

					// Takes commission from both the trade and the lot in proportion to the
					// matched quantity, updating their remaining commission through ref.
					var usedCommission = CalculateUsedCommission(soldShares, ref tradeCommission, tradeMatched.Shares,
						ref tradeMatched.Commission);

					decimal convertedProfit, convertedUsedCommission;

					// Base-currency mode uses base-currency prices and the second commission pair;
					// original-currency mode converts the original amounts at the trade's rate.
					if (calculationMethod == ProfitCalculationOfNonBaseCurrency.CalculationMethod.InBaseCurrency)
					{
						convertedProfit =
							(tradePriceInBase - tradeMatched.PriceInBase)*Math.Min(Math.Abs(soldShares), Math.Abs(tradeMatched.Shares))*sign;
						convertedUsedCommission = CalculateUsedCommission(soldShares, ref tradeCommissionOriginal,
							tradeMatched.Shares, ref tradeMatched.CommissionOriginal);
					}
					else if (calculationMethod == ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency)
					{
						convertedProfit = profitInOriginal*exchangeRateToBase;
						convertedUsedCommission = usedCommission*exchangeRateToBase;
					}
					else
					{
						throw new Exception("Unknown calculation method");
					}

					// A lot larger than the remainder is reduced in place: a lot of 100 with −30
					// left becomes 70.
					if (Math.Abs(tradeMatched.Shares) > Math.Abs(soldShares))
					{
						tradeMatched.Shares = tradeMatched.Shares + soldShares;
						soldShares = 0;
					}
					else
					{
						// Otherwise the lot is removed, and its shares offset the remainder: a lot
						// of 30 with −50 left leaves −20.
						tradeList.RemoveAt(isFifo ? 0 : (tradeList.Count - 1));
						soldShares = soldShares + tradeMatched.Shares;
					}

					// Profit and the lot's commission share are scaled into ProfitInfo; profit is
					// multiplied by the contract multiplier.
					yield return new ProfitInfo(convertedProfit*multiplier, profitInOriginal*multiplier, usedCommission,
						convertedUsedCommission, tradeMatched.Date, tradeDate, tradeMatched.Shares);
				}
			}
		}

		/// <summary>
		/// Returns the commission for the matched quantity from both sides and leaves the unused
		/// part on the larger side.
		/// </summary>
		private decimal CalculateUsedCommission(decimal shares, ref decimal commission, decimal shares2, ref decimal commission2)
		{
			var shares1 = shares;

			// Trade larger than the lot: the whole lot commission plus a pro-rata slice of the
			// trade's. For −150 with commission 15 against a lot of 100 with commission 10, that
			// is 10 + 15 × 100/150 = 20, and 5 stays on the trade.
			if (Math.Abs(shares1) > Math.Abs(shares2))
			{
				var usedCommission = commission2 + commission*Math.Abs(shares2/shares);
				commission = commission*(decimal.One - Math.Abs(shares2/shares));
				return usedCommission;
			}

			// Equal sizes use up both commissions; the ref values are left unchanged because the
			// lot is removed and matching ends.
			if (Math.Abs(shares1) == Math.Abs(shares2))
				return commission + commission2;

			// Lot larger than the trade: the whole trade commission plus a slice of the lot's. For
			// −50 with commission 5 against 100 with commission 10, that is 5 + 10 × 0.5 = 10, and
			// 5 stays on the lot.
			var usedCommission1 = commission + commission2*Math.Abs(shares1/shares2);
			commission2 = commission2*(decimal.One - Math.Abs(shares1/shares2));
			return usedCommission1;
		}
		#endregion

		/// <summary>
		/// Maps an instrument type to its profit-and-loss method from the general settings; FOP,
		/// options and warrants share the option setting.
		/// </summary>
		private ProfitCalculationOfNonBaseCurrency.CalculationMethod
			GetCalculationMethodOfNonBaseCurrency(InstrumentType instrumentType)
		{
			var plcNonBaseCurrency = _settingsService.GeneralSettings.PLCalcOfNonBasecurrency;

			switch (instrumentType)
			{
				case InstrumentType.Stock:
					return plcNonBaseCurrency.Stock;
				case InstrumentType.Futures:
					return plcNonBaseCurrency.Future;
				case InstrumentType.FOP:
				case InstrumentType.Option:
				case InstrumentType.Warrant:
					return plcNonBaseCurrency.Option;
				case InstrumentType.Forex:
					return plcNonBaseCurrency.Forex;
				case InstrumentType.CFD:
					return plcNonBaseCurrency.CFD;
				case InstrumentType.IND:
					// Index instruments always use the original-currency method, whatever the
					// settings say.
					return ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency;
			}

			// Types not listed fall back to the original-currency method.
			return ProfitCalculationOfNonBaseCurrency.CalculationMethod.InOriginalCurrency;
		}
	}
}
